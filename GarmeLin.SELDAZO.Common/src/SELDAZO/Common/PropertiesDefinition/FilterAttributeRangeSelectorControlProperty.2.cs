/*
 * Defines a singleton property whose values come from RangeSelectorControl_Enum, with a default
 * and a visibility that both depend on sibling properties in the same bag. The default resolver
 * reads displayIn. The visible resolver reads filterType together with dateRangeType or
 * numericRangeType. Each GetDependencies must list exactly the keys its resolver reads, so these
 * arrays have to change whenever the reads do.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns.Engine.Processors.Elements;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using Jalnora.Udm.Framework.References;
using Jalnora.Udm.Framework;
using Jalnora.Common.Helpers.Structure;

using Jalnora.SELDAZO.SELDAZOCommon;
using LanviRa.Utils;

using CommonHelpers = Jalnora.Packages.Patterns.Helpers;

namespace GarmeLin.SELDAZO.Common.PropertiesDefinition
{
    public class FilterAttributeRangeSelectorControlProperty : Property<RangeSelectorControl_Enum>
    {
        private static FilterAttributeRangeSelectorControlProperty instance;

        static FilterAttributeRangeSelectorControlProperty()
        {
            instance = new FilterAttributeRangeSelectorControlProperty();
        }

        public static FilterAttributeRangeSelectorControlProperty Instance { get { return instance; } }
        public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }
        private class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // A GridHeader display gives None, any other displayIn value gives Slider, and the
                // resolver always reports success.
                if (properties.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.GridHeader)
                    value = RangeSelectorControl_Enum.None;
                else value = RangeSelectorControl_Enum.Slider;
                return true;
            }

            public string[] GetDependencies() { return new string[] { "displayIn" }; }
        }

        private class LocalVisibleResolver : IVisibleResolver
        {
            public string[] GetDependencies() { return new string[] { "filterType", "dateRangeType", "numericRangeType" }; }

            public bool IsVisible(IPropertyBag properties)
            {
                // A DateRange filter is visible only when its date type matches MartialDate. Other
                // date types fall through to the numeric check below, which fails because
                // filterType is not NumericRange.
                if (properties.GetPropertyValue<string>("filterType") == "DateRange")
                    if (properties.GetPropertyValue<string>("dateRangeType") == DateRangeType_Enum.MartialDate.ToString()) return true;

                // For example, NumericRange with TwoTextboxes is visible, while any other numeric
                // type or filter type stays hidden.
                if (properties.GetPropertyValue<string>("filterType") != "NumericRange") return false;
                return properties.GetPropertyValue<string>("numericRangeType") == NumericRangeType_Enum.TwoTextboxes.ToString();
            }
        }
    }
}
