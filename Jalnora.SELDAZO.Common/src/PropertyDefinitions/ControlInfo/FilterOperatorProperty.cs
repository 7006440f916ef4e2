/*
 * Defines the FilterOperator property for suggest inputs, with BeginsWith as the default. Its
 * private visibility resolver reads ControlType and Suggest from the property bag. Its values
 * resolver maps each of the two FilterOperator_Enum members to a display string and back, so the
 * designer offers just those two choices.
 */
using Artech.Common.Properties;
using static Artech.Genexus.Common.Properties.ATT;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class FilterOperatorProperty : LanviRa.Utils.Property<FilterOperator_Enum>
    {
        public const string PropertyName = "FilterOperator";

        public FilterOperatorProperty(IControlInfoResolverProxy proxy) : base(PropertyName)
        {
            Description = "Filter operator used to select suggest options.";
            Category = "item\\Suggest";
            DefaultValue = FilterOperator_Enum.BeginsWith;
            VisibleResolver = new FilterOperatorVisibleResolver(proxy);
            ValuesResolver = new FilterOperatorValuesResolver();
        }

        private class FilterOperatorVisibleResolver : IVisibleResolver
        {
            private readonly IControlInfoResolverProxy proxy;

            internal FilterOperatorVisibleResolver(IControlInfoResolverProxy proxy)
            {
                this.proxy = proxy;
            }

            public string[] GetDependencies()
            {
                // Both values read by IsVisible are listed, because the Suggest setting changes
                // the result for Edit controls.
                return new[] { "ControlType", "Suggest" };
            }

            public bool IsVisible(IPropertyBag properties)
            {
                Types.LanviRaControlType_Enum controlType = properties.GetPropertyValue<Types.LanviRaControlType_Enum>("ControlType");
                // Because && binds tighter than ||, this is read as (Suggest is not No and the
                // control is Edit) or the control is SuggestLanviRa. For the suggest control
                // type, the Suggest setting is not taken into account.
                return properties.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.No && controlType == Types.LanviRaControlType_Enum.Edit || controlType == Types.LanviRaControlType_Enum.SuggestLanviRa;
            }
        }

        /// <summary>
        /// The same two constant strings are used for display and for parsing, so a name produced
        /// by GetNameFromValue always maps back to its value.
        /// </summary>
        private class FilterOperatorValuesResolver : IValuesResolver
        {
            private const string BeginsWith_Description = "Begins with";
            private const string Contains_Description = "Contains";

            /// <summary>
            /// Returns null for anything that is not a FilterOperator_Enum, and for any member
            /// other than the two mapped ones.
            /// </summary>
            public string GetNameFromValue(object value)
            {
                if (value is FilterOperator_Enum)
                {
                    switch ((FilterOperator_Enum)value)
                    {
                        case FilterOperator_Enum.BeginsWith:
                            return BeginsWith_Description;
                        case FilterOperator_Enum.Contains:
                            return Contains_Description;
                    }
                }
                return null;
            }

            public bool GetNonExclusiveValuesSupported()
            {
                // Only one operator can be chosen at a time.
                return false;
            }

            public object GetValueFromName(string name)
            {
                // Exact, case-sensitive match on the display text: "Contains" gives
                // FilterOperator_Enum.Contains, while "contains" gives null.
                switch (name)
                {
                    case BeginsWith_Description:
                        return FilterOperator_Enum.BeginsWith;
                    case Contains_Description:
                        return FilterOperator_Enum.Contains;
                    default:
                        return null;
                }
            }

            /// <summary>
            /// The order of the yields sets the list order: Begins with first, then Contains.
            /// </summary>
            public System.Collections.Generic.IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                yield return new ValuesItem(FilterOperator_Enum.BeginsWith, BeginsWith_Description);
                yield return new ValuesItem(FilterOperator_Enum.Contains, Contains_Description);
            }
        }
    }
}
