/*
 * Specializes the shared aggregate-by property as a single Instance whose include-aggregation
 * setting reads the attribute's includeAggregation pattern key.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using LanviRa.Utils;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    public class AggregateByProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.AggregateByProperty
    {
        static public AggregateByProperty Instance { get; } = new AggregateByProperty();
        protected override string IncludeAggregationPropertyName => PatternKeys.AttributeProperty_includeAggregation;
    }
}
