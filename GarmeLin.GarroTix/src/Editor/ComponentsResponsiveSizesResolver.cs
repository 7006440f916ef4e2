/*
 * Shows the responsive sizes property only when there is no entity manager, or when the entity
 * manager defines its UI in components. In both cases the element's own distribution must also be
 * cards.
 */
using Artech.Common.Properties;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
	public class ComponentsResponsiveSizesResolver : ComponentsResolverBase, IVisibleResolver
    {
        #region IResolver Members

        public string[] GetDependencies()
        {
            // Distribution is a dependency because the visibility test reads it.
            return new string[] { PropertiesNames.COMPONENT_DISTRIBUTION };
        }

        public bool IsVisible(IPropertyBag properties)
        {
            var elementAttributesAttributes = GetPatternElement(properties);

            var entityManagerElement = GetEntityManagerElement(elementAttributesAttributes);
            
            // For example, a tabs distribution hides the property even when there is no entity
            // manager.
            return (entityManagerElement == null || entityManagerElement.Attributes.GetPropertyValue<string>(PropertiesNames.COMPONENTS_UI_GENERATION) == UIGeneration.DefinedInComponents) && elementAttributesAttributes.Attributes.GetPropertyValue<string>(PropertiesNames.COMPONENT_DISTRIBUTION) == ComponentsDistribution.Cards;
        }

        #endregion
    }
}
