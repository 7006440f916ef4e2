/*
 * Decides whether the granularity property of a filter is shown. It uses the filter's BASED_ON
 * type and, for DateRange filters, the range type, the manual-option flag and the manual input
 * type. All five are listed as dependencies, so visibility is recomputed when any of them changes.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using DateRangeType = GarmeLin.GarroTix.FilterAttributeElement.DateRangeTypeValue;
using DateRangeManualInputTypes = GarmeLin.GarroTix.FilterAttributeElement.DateRangeManualInputTypeValue;

namespace GarmeLin.GarroTix.Editor
{
	internal class DateTimeFilterGranularityVisibleResolver : IVisibleResolver
    {
        #region IResolver Members

        public string[] GetDependencies()
        {
            return new string[] { PropertiesNames.BASED_ON, PropertiesNames.FILTER_TYPE, PropertiesNames.DATE_RANGE_TYPE, PropertiesNames.DATE_RANGE_MANUAL_INPUT_TYPE, PropertiesNames.INCLUDE_MANUAL_OPTION };
        }

        /// <summary>
        /// Requires a DATE_TIME-typed BASED_ON. For DateRange filters it is also hidden when the
        /// range is manual, or the manual option is included, and input is one field.
        /// </summary>
        public bool IsVisible(IPropertyBag properties)
        {
            // These values are read before the null check but only matter inside the typed branch.
            string filterType = properties.GetPropertyValue<string>(PropertiesNames.FILTER_TYPE),
                dateRangeType = properties.GetPropertyValue<string>(PropertiesNames.DATE_RANGE_TYPE),
                dateRangeManualInputType = properties.GetPropertyValue<string>(PropertiesNames.DATE_RANGE_MANUAL_INPUT_TYPE);
            bool includeManualOption = properties.GetPropertyValue<bool>(PropertiesNames.INCLUDE_MANUAL_OPTION);

            KBObject basedOn = properties.GetPropertyValue<KBObject>(PropertiesNames.BASED_ON);
            // A null or untyped BASED_ON always hides the property.
            if (basedOn == null)
            {
                return false;
            
            }

            if (basedOn is ITypedObject)
            {
                // A DATE_TIME attribute under a Standard filter is visible. Under a DateRange
                // filter with a Manual type and OneField input it is hidden. With a non-Manual
                // type and the manual option off, it stays visible even with OneField input. A
                // DATE-typed BASED_ON is never visible here.
                return (basedOn as ITypedObject).Type == eDBType.DATE_TIME && (filterType != FilterTypes.DateRange || (dateRangeType != DateRangeType.Manual && includeManualOption != true) || dateRangeManualInputType != DateRangeManualInputTypes.OneField); 
            }

            // Reached when BASED_ON is set but is not an ITypedObject.
            return false;
        }

        #endregion
    }
}
