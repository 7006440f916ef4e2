/*
 * Supplies the property names for the filter type and date range type, plus getters that read
 * those values from a given property bag.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.FilterAttribute;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public interface IFilterAttributeResolverProxy
    {
        string DateRangeTypePropertyName { get; }
        string FilterTypePropertyName { get; }

        FilterType GetFilterType(IPropertyBag properties);
        DateRangeType_Enum GetDateRangeType(IPropertyBag properties);
    }
}
