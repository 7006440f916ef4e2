/*
 * Decides whether the start-collapsed property is shown. It is hidden only when all four
 * conditions hold: an entity manager exists, it defines its UI in components, the element is its
 * direct child, and the element's own collapsible flag is off. If any one of these fails, the
 * property is visible.
 */
using Artech.Common.Properties;

namespace GarmeLin.GarroTix.Editor
{
	public class ComponentStartCollapsedResolver : ComponentsResolverBase, IVisibleResolver
    {
        #region IResolver Members

        public string[] GetDependencies()
        {
            // The collapsible flag is a dependency because it is read below.
            return new string[] { PropertiesNames.DESCRIPTION, PropertiesNames.COLLAPSIBLE };
        }

        public bool IsVisible(IPropertyBag properties)
        {
            var elementAttributes = GetPatternElement(properties);

            var entityManagerElement = GetEntityManagerElement(elementAttributes);

            if (entityManagerElement != null 
                && entityManagerElement.Attributes.GetPropertyValue<string>(PropertiesNames.COMPONENTS_UI_GENERATION) == UIGeneration.DefinedInComponents
                && elementAttributes.Parent == entityManagerElement
                && !elementAttributes.Attributes.GetPropertyValue<bool>(PropertiesNames.COLLAPSIBLE))
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
