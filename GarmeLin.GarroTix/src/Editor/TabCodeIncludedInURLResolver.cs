/*
 * Defaults and shows the flag that puts a tab code in the URL. The default is false when a tabbed
 * Components ancestor lies between the element and the entity manager, and true otherwise.
 * Visibility requires the entity manager to define its UI in components and the element's own
 * distribution to be tabs.
 */
using Artech.Packages.Patterns.Objects;
using Artech.Common.Properties;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
	public class TabCodeIncludedInURLResolver : ComponentsResolverBase, IVisibleResolver, IDefaultResolver
    {
        #region IDefaultResolver Members

        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            PatternInstanceElement element = GetPatternElement(properties);

            PatternInstanceElement parent = element.Parent;

            // Starts at the parent, so the element itself is never tested. For example, a group
            // directly under the entity manager stops at once and gets true, while a group nested
            // inside a tabbed group gets false. Reaching the root also gives true.
            while (parent != null && parent.Name != ElementTypes.EntityManager)
            {
                if (parent.Name == ElementTypes.Components && parent.Attributes.GetPropertyValue<string>(PropertiesNames.COMPONENT_DISTRIBUTION) == ComponentsDistribution.Tabs)
                {
                    value = false;
                    return true;
                }

                parent = parent.Parent;
            }

            value = true;
            return true;
        }

        #endregion

        #region IResolver Members

        public string[] GetDependencies()
        {
            // Distribution is the declared dependency.
            return new string[] { PropertiesNames.COMPONENT_DISTRIBUTION };
        }

        public bool IsVisible(IPropertyBag properties)
        {
            var el = GetPatternElement(properties);

            return GetEntityManagerElement(el).Attributes.GetPropertyValue<string>(PropertiesNames.COMPONENTS_UI_GENERATION) == UIGeneration.DefinedInComponents && el.Attributes.GetPropertyValue<string>(PropertiesNames.COMPONENT_DISTRIBUTION) == ComponentsDistribution.Tabs;
        }

        #endregion
    }
}
