/*
 * Decides whether the collapsible property is shown for a component element. The property is
 * hidden only when the owning entity manager generates its UI from components and the element sits
 * directly under that entity manager, as a first-level tab or card. Every other case shows it.
 */
using Artech.Common.Properties;

namespace GarmeLin.GarroTix.Editor
{
	public class ComponentCollapsibleResolver : ComponentsResolverBase, IVisibleResolver
    {
        #region IResolver Members

        public string[] GetDependencies()
        {
            // Declares the description property as the only dependency.
            return new string[] { PropertiesNames.DESCRIPTION };
        }

        public bool IsVisible(IPropertyBag properties)
        {
            var elementAttributes = GetPatternElement(properties);

            var entityManagerElement = GetEntityManagerElement(elementAttributes);

            // When no entity manager element is returned, the check is skipped and the property
            // stays visible.
            if (entityManagerElement != null && entityManagerElement.Attributes.GetPropertyValue<string>(PropertiesNames.COMPONENTS_UI_GENERATION) == UIGeneration.DefinedInComponents)
            {
                // Collapsible property is not applied to first level components (tabs, cards)
                if (elementAttributes.Parent == entityManagerElement) return false;
            }

            return true;
        }

        #endregion
    }
}
