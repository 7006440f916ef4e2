/*
 * Defines the filter operator property, which offers two values, Begins with and Contains, through
 * a nested pair of resolvers. The visible resolver reads ControlType and Suggest from the property
 * bag and decides whether the property is shown. The values resolver converts between the enum and
 * its display text in both directions. The same two strings appear in three methods and must stay
 * identical there, or a name will not convert back to its value.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.BL.Framework.Model;
using Artech.Common.Framework.Options;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.Options;
using Jalnora.SELDAZO.Common.Patterns;
using Jalnora.SELDAZO.Common.Types;
using System.Collections;
using Artech.Common;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class FilterOperatorProperty : LanviRa.Utils.Property<FilterOperator_Enum>
    {
        private class FilterOperatorVisibleResolver : IVisibleResolver
        {
            private IControlInfoResolverProxy proxy;

            internal FilterOperatorVisibleResolver(IControlInfoResolverProxy proxy)
            {
                this.proxy = proxy;
            }

            #region IResolver Members

            /// <summary>
            /// Names exactly the properties IsVisible reads, so if IsVisible starts reading another
            /// property, add it here too.
            /// </summary>
            public string[] GetDependencies()
            {
                return new string[] { "ControlType", "Suggest" };
            }

            #endregion IResolver Members

            #region IVisibleResolver Members

            /// <summary>
            /// Shown for an Edit control with any suggest mode other than None, or for a
            /// SuggestLanviRa control regardless of Suggest.
            /// </summary>
            public bool IsVisible(IPropertyBag properties)
            {
                LanviRaControlType_Enum controlType = properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
                // Example: with Suggest None and an Edit control this test fails, and the control
                // falls through to the SuggestLanviRa check, which returns false.
                if ((properties.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.None) && (controlType == LanviRaControlType_Enum.Edit))
                    return true;
                return controlType == LanviRaControlType_Enum.SuggestLanviRa;
            }

            #endregion IVisibleResolver Members
        }

        /// <summary>
        /// Maps FilterOperator_Enum values to display names and back, and lists the values in a
        /// fixed order.
        /// </summary>
        private class FilterOperatorValuesResolver : IValuesResolver
        {
            #region IValuesResolver Members

            public string GetNameFromValue(object value)
            {
                // The nullable `as` cast yields null for a null argument or any other boxed type,
                // so those inputs return null, as does an enum value that neither case handles.
                FilterOperator_Enum? valueAsEnum = value as FilterOperator_Enum?;
                if (valueAsEnum.HasValue)
                {
                    switch (valueAsEnum.Value)
                    {
                        case FilterOperator_Enum.BeginsWith:
                            return "Begins with";

                        case FilterOperator_Enum.Contains:
                            return "Contains";
                    }
                }

                return null;
            }

            /// <summary>
            /// Returning false reports that the values cannot be combined, so only one operator is
            /// chosen at a time.
            /// </summary>
            public bool GetNonExclusiveValuesSupported()
            {
                return false;
            }

            public object GetValueFromName(string name)
            {
                // The match is exact and case-sensitive: "begins with" returns null. These strings
                // must equal those returned by GetNameFromValue and GetValues.
                switch (name)
                {
                    case "Begins with":
                        return FilterOperator_Enum.BeginsWith;

                    case "Contains":
                        return FilterOperator_Enum.Contains;
                }

                return null;
            }

            public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                // The property bag is ignored, so every caller gets the same two items in this
                // order.
                yield return new ValuesItem(FilterOperator_Enum.BeginsWith, "Begins with");
                yield return new ValuesItem(FilterOperator_Enum.Contains, "Contains");
            }

            #endregion IValuesResolver Members
        }
    }
}
