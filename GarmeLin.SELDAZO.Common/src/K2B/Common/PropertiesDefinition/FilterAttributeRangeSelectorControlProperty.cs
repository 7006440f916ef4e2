/*
 * Defines which control a date or numeric range filter uses to pick its range. The default depends
 * on DisplayIn: a range slider in advanced filters and a combo box otherwise. The setting is
 * visible only when the filter's range type is Range.
 */
using System;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Artech.Common.Properties;
using GarmeLin.K2B.Common.Helpers;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.K2B.Common.PropertiesDefinition
{
    public class FilterAttributeRangeSelectorControlProperty : Property<RangeSelectorControl_Enum>
    {
        public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }

        protected FilterAttributeRangeSelectorControlProperty() : base(PropertyKeys.RangeSelectorControl, PropertyDescriptions.RangeSelectorControl)
        {
            // The doubled backslash is the C# escape for a single backslash in the category text.
            Category = "item\\Date/Numeric Range Filter";
            DefaultResolver = new LocalDefaultResolver();
            VisibleResolver = new LocalVisibleResolver();
        }
        static public FilterAttributeRangeSelectorControlProperty Instance { get; } = new FilterAttributeRangeSelectorControlProperty();

        #region LocalResolver
        private class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = RangeSelectorControl_Enum.Combobox;

                // For example, an attribute shown in advanced filters defaults to RangeSlider,
                // while one shown in the grid keeps Combobox.
                if (properties.GetPropertyValue<FilterDisplayIn_Enum>(PropertyKeys.DisplayIn) == FilterDisplayIn_Enum.AdvancedFilters)
                {
                    value= RangeSelectorControl_Enum.RangeSlider;
                }
                return true;
            }

            public string[] GetDependencies()
            {
                // Lists DisplayIn so the default is worked out again when it changes.
                return new string[] {PropertyKeys.DisplayIn };
            }
        }

        private class LocalVisibleResolver : IVisibleResolver
        {
            public string[] GetDependencies()
            {
                // All three keys read in IsVisible are listed, so visibility follows each of them.
                return new string[] { PropertyKeys.FilterType, PropertyKeys.DateRangeType, PropertyKeys.NumericRangeType };
            }

            public bool IsVisible(IPropertyBag properties)
            {
                // Range types are stored as strings, so they are compared with the enum member's
                // ToString text. A DateRange filter with any other type falls through to false.
                if (properties.GetPropertyValue<string>(PropertyKeys.FilterType) == FilterTypes.DateRange && properties.GetPropertyValue<string>(PropertyKeys.DateRangeType) == DateRangeType_Enum.Range.ToString())
                {
                    return true;
                }
                else if (properties.GetPropertyValue<string>(PropertyKeys.FilterType) == FilterTypes.NumericRange)
                {
                    // A NumericRange filter shows the setting only for the Range type. Every other
                    // filter type is hidden.
                    return properties.GetPropertyValue<string>(PropertyKeys.NumericRangeType) == NumericRangeType_Enum.Range.ToString();
                }

                return false;
            }
        }
        #endregion

    }
}
