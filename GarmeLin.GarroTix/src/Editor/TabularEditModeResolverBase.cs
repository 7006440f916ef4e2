/*
 * Holds the navigation shared by the tabular edit mode resolvers. It finds the element that owns a
 * property bag, then finds that element's nearest "entityManager" ancestor.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
    internal abstract class TabularEditModeResolverBase
    {
        protected static PatternInstanceElement GetPatternElement(IPropertyBag properties)
        {
            // A bag of another type gives null through the `as` casts and throws
            // NullReferenceException on Element.
            return (((properties as PropertyManager).Owner) as PatternInstanceElementAttributes).Element;
        }

        protected static PatternInstanceElement GetEntityManagerElement(PatternInstanceElement element)
        {
            // The argument itself is never returned, even when it is named "entityManager". The
            // result is null when no ancestor matches.
            PatternInstanceElement entityManagerElement = element.Parent;
            while (entityManagerElement != null && entityManagerElement.Name != "entityManager")
            {
                entityManagerElement = entityManagerElement.Parent;
            }
            return entityManagerElement;
        }
    }
}
