/*
 * Gives subclasses one shared visibility test for datepicker-related properties. The test reads
 * BASED_ON, FILTER_TYPE and the two date range settings from the property bag.
 */
namespace GarmeLin.GarroTix.Editor
{
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Properties;
using Artech.Genexus.Common;
    using DateRangeType = GarmeLin.GarroTix.FilterAttributeElement.DateRangeTypeValue;
    using DateRangeManualInputTypes = GarmeLin.GarroTix.FilterAttributeElement.DateRangeManualInputTypeValue;

    public abstract class DatepickerPropertiesBase
    {
        /// <summary>
        /// Requires a date or datetime BASED_ON. DateRange filters qualify only when the range is
        /// not Semantic and input is not a single field.
        /// </summary>
        protected static bool ShouldDisplayDatepickerProperties(IPropertyBag properties)
        {
            KBObject basedOn = properties.GetPropertyValue<KBObject>(PropertiesNames.BASED_ON);
            if (basedOn == null)
            {
                // A missing BASED_ON, or one that is not an ITypedObject, hides the properties.
                return false;
            }

            if (basedOn is ITypedObject)
            {
                var typedOnj = basedOn as ITypedObject;
                string filterType = properties.GetPropertyValue<string>(PropertiesNames.FILTER_TYPE),
                       dateRangeType = properties.GetPropertyValue<string>(PropertiesNames.DATE_RANGE_TYPE),
                       dateRangeManualInputType = properties.GetPropertyValue<string>(PropertiesNames.DATE_RANGE_MANUAL_INPUT_TYPE);

                // A DATE attribute under a DateRange filter with a non-Semantic type and two-field
                // input qualifies. Switching either setting to Semantic or OneField hides it.
                // Unlike the granularity test, DATE counts too and the manual option is ignored.
                return (typedOnj.Type == eDBType.DATE || typedOnj.Type == eDBType.DATE_TIME) && (filterType != FilterTypes.DateRange || (dateRangeType != DateRangeType.Semantic && dateRangeManualInputType != DateRangeManualInputTypes.OneField));
            }

            return false;
        }
    }
}
