/*
 * Decides whether the collapsible property is shown for a component group. It is hidden only when
 * the entity manager defines its UI in components and the group sits directly under that entity
 * manager. Otherwise it is visible, including when there is no entity manager.
 */
using Artech.Common.Properties;

namespace GarmeLin.GarroTix.Editor
{
	public class ComponentGroupCollapsibleResolver : ComponentsResolverBase, IVisibleResolver
    {
        #region IVisibleResolver Members

        public string[] GetDependencies()
        {
            // Declares the title property as the only dependency.
            return new string[] { PropertiesNames.TITLE };
        }

        public bool IsVisible(IPropertyBag properties)
        {
            var elementAttributes = GetPatternElement(properties);

            var entityManagerElement = GetEntityManagerElement(elementAttributes);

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
