/*
 * Defines property classes for control settings and the nested resolvers that supply their allowed
 * values and decide when they are shown. Each visibility resolver reads ControlType, and sometimes
 * Suggest, from the property bag passed in, and lists those same names in GetDependencies. The
 * filter operator's value resolver maps two enum members to display strings in both directions and
 * enumerates them as the choice list. RadioDirectionProperty exposes one shared static instance.
 */
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Customization;
using Artech.Common.Helpers.Threads;
using Artech.Common.Objects.Properties;
using Artech.Common.Properties.Proxies;
using Artech.Common.Util;
using Artech.Genexus.Common.Properties.ATT;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Services;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    /// <summary>
    /// FilterOperator Property class.
    /// </summary>
    public class FilterOperatorProperty : Property<FilterOperator_Enum>
    {
        /// <summary>
        /// The three lookups must use the same display strings: GetValueFromName("Contains") gives
        /// CONTAINS, and GetNameFromValue(CONTAINS) gives "Contains" back.
        /// </summary>
        private class FilterOperatorValuesResolver : IValuesResolver
        {
            public string GetNameFromValue(object value)
            {
                // The nullable cast turns a null or a value of any other type into null, which
                // falls to default and returns null.
                switch (value as FilterOperator_Enum?)
                {
                    case FilterOperator_Enum.BEGINS_WITH:
                        return "Begins with";
                    case FilterOperator_Enum.CONTAINS:
                        return "Contains";
                    default:
                        break;
                }

                return null;
            }

            /// <summary>
            /// Returning false declares that only one of the listed values is chosen at a time.
            /// </summary>
            public bool GetNonExclusiveValuesSupported()
            {
                return false;
            }
            
            /// <summary>
            /// The match is exact and case-sensitive, so "contains" or any unknown name returns
            /// null.
            /// </summary>
            public object GetValueFromName(string name)
            {
                switch (name)
                {
                    case "Begins with":
                        return FilterOperator_Enum.BEGINS_WITH;
                    case "Contains":
                        return FilterOperator_Enum.CONTAINS;
                    default:
                        break;
                }

                return null;
            }

            /// <summary>
            /// The choices are yielded in this order, BEGINS_WITH first.
            /// </summary>
            public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                yield return new ValuesItem(FilterOperator_Enum.BEGINS_WITH, "Begins with");
                yield return new ValuesItem(FilterOperator_Enum.CONTAINS, "Contains");
            }

        }

        private class FilterOperatorVisibleResolver : IVisibleResolver
        {
            private IControlInfoResolverProxy proxy;

            internal FilterOperatorVisibleResolver(IControlInfoResolverProxy proxy)
            {
                this.proxy = proxy;	
            }

            /// <summary>
            /// These names match the two properties that IsVisible reads.
            /// </summary>
            public string[] GetDependencies()
            {
                string[] ret = { "ControlType", "Suggest" };

                return ret;
            }

            public bool IsVisible(IPropertyBag properties)
            {
                Types.LanviRaControlType_Enum controlType = properties.GetPropertyValue<Types.LanviRaControlType_Enum>("ControlType");

                // Shown when the control is an Edit with suggestions turned on, or when it is the
                // SuggestLanviRa type, which suggests by itself; every other combination
                // hides the filter operator.
                if ((controlType == Types.LanviRaControlType_Enum.Edit &&
                    properties.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NONE) ||
                    controlType == Types.LanviRaControlType_Enum.SuggestLanviRa)
                    return true;
                else
                    return false;

            }
        }
    }

    /// <summary>
    /// Property class.
    /// </summary>
    public class InputTypeProperty : Property<InputType_Enum>
    {
        /// <summary>
        /// Visible only when ControlType is Edit, with no other property involved.
        /// </summary>
        private class InputTypeVisibleResolver : IVisibleResolver
        {
            private IControlInfoResolverProxy proxy;

            internal InputTypeVisibleResolver(IControlInfoResolverProxy proxy)
            {
                this.proxy = proxy;	
            }

            public string[] GetDependencies()
            {
                // Only ControlType is listed because IsVisible reads nothing else.
                string[] ret = { "ControlType" };

                return ret;
            }

            public bool IsVisible(IPropertyBag properties)
            {
                if (properties.GetPropertyValue<Types.LanviRaControlType_Enum>("ControlType") == Types.LanviRaControlType_Enum.Edit)
                    return true;
                else
                    return false;

            }
        }
    }

    /// <summary>
    /// Property class.
    /// </summary>
    public class RadioDirectionProperty : Property<RadioDirection_Enum>
    {
		/// <summary>
		/// The static initializer creates the single instance the first time the class is used, and
		/// Instance always returns that object.
		/// </summary>
		private static RadioDirectionProperty _instance = new RadioDirectionProperty();
        /// <summary>
        /// Property instance.
        /// </summary>
        public static RadioDirectionProperty Instance { get { return _instance; } }

    }

    /// <summary>
    /// Property class.
    /// </summary>
    public class SuggestMaxItemsProperty : Property<int>
    {
        /// <summary>
        /// Uses the same visibility rule as the filter operator, so the two properties appear and
        /// disappear together.
        /// </summary>
        private class SuggestMaxItemsVisibleResolver : IVisibleResolver
        {
            private IControlInfoResolverProxy proxy;

            public SuggestMaxItemsVisibleResolver(IControlInfoResolverProxy proxy)
            {
                this.proxy = proxy;
            }

            public string[] GetDependencies()
            {
                // Both names are listed because IsVisible reads both values.
                string[] result = { "Suggest", "ControlType" };
                return result;
            }

            public bool IsVisible(IPropertyBag properties)
            {
                Suggest_Enum suggest = properties.GetPropertyValue<Suggest_Enum>("Suggest");
                Types.LanviRaControlType_Enum controlType = properties.GetPropertyValue<Types.LanviRaControlType_Enum>("ControlType");
                // Example: Edit with Suggest NONE gives false, Edit with any other Suggest value
                // gives true, and SuggestLanviRa gives true whatever Suggest holds.
                return (suggest != Suggest_Enum.NONE && controlType == Types.LanviRaControlType_Enum.Edit) ||
                    controlType == Types.LanviRaControlType_Enum.SuggestLanviRa;
            }
        }
    }
}
