/*
 * Reuses the shared include-in-filter-summary property through a single Instance, giving it a
 * default resolver that reads visibility from the property named visible.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions.FilterAttribute;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.K2B.Common.PropertiesDefinition
{
    public class IncludeInFilterSummaryProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.FilterAttribute.IncludeInFilterSummaryProperty
    {
        static public IncludeInFilterSummaryProperty Instance { get; } = new IncludeInFilterSummaryProperty();

        private  IncludeInFilterSummaryProperty():base( new IncludeInFilterSummaryDefaultResolver())
        {
            // Do Nothing
        }

    }
    public class IncludeInFilterSummaryDefaultResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.FilterAttribute.IncludeInFilterSummaryDefaultResolver
    {
        /// <summary>
        /// Points the base resolver at the visible property when it asks which property holds the
        /// element's visibility.
        /// </summary>
        protected override string GetIsVisiblePropertyName()
        {
            return "visible";
        }
    }
}
