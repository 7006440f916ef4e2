/*
 * Decides whether a table grouping property is visible. The element's componentDistribution must
 * be "Cards", and its nearest "entityManager" ancestor, if one exists, must have
 * componentsUIGeneration set to "DefinedInComponents".
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
    internal class TableGroupingResolver: IVisibleResolver, IResolver
    {

        #region IResolver Members

        public string[] GetDependencies()
        {
            // Names componentDistribution, the only property of the element's own bag that
            // IsVisible reads. componentsUIGeneration lives on an ancestor.
            return new string[]{"componentDistribution"};
        }

        public bool IsVisible(IPropertyBag properties)
        {
            PatternInstanceElement element = GetPatternElement(properties);
            PatternInstanceElement entityManagerElement = element.Parent;
            // Climbs from the parent until it finds an element named "entityManager" or runs past
            // the root.
            while (entityManagerElement != null && entityManagerElement.Name != "entityManager")
            {
                entityManagerElement = entityManagerElement.Parent;
            }
            // When there is no entityManager ancestor, the first part is true, so only the "Cards"
            // check decides.
            return (entityManagerElement == null || entityManagerElement.Attributes.GetPropertyValue<string>("componentsUIGeneration") == "DefinedInComponents") && element.Attributes.GetPropertyValue<string>("componentDistribution") == "Cards";
        }

        private static PatternInstanceElement GetPatternElement(IPropertyBag properties)
        {
            // The `as` casts turn a wrong type into null, so a mismatched bag raises
            // NullReferenceException here rather than InvalidCastException.
            return  (((properties as PropertyManager).Owner) as PatternInstanceElementAttributes).Element;
        }

        #endregion
    }
}
