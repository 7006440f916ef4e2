/*
 * Defines the filter-operator property for control info through two nested helpers: a visibility
 * rule and a resolver for its list of values. The visibility rule reads ControlType and Suggest
 * from the property bag and decides whether the property is shown. The values resolver converts
 * between the two operator enum members and their display names in both directions, and offers
 * those two as the choices. A value or name outside that pair resolves to null in either
 * direction.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Types;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class FilterOperatorProperty : LanviRa.Utils.Property<FilterOperator_Enum>
    {
        private class FilterOperatorVisibleResolver : Jalnora.Common.Properties.IVisibleResolver
        {
            private IControlInfoResolverProxy proxy;

            internal FilterOperatorVisibleResolver(IControlInfoResolverProxy proxy)
            {
                this.proxy = proxy;
            }

            public string[] GetDependencies()
            {
                // This list must name every property that IsVisible reads, so visibility is
                // checked again when either ControlType or Suggest changes.
                return new string[] { "ControlType", "Suggest" };
            }

            /// <summary>
            /// Shown for an Edit control only when Suggest is not None, and always for
            /// SuggestLanviRa; any other control type hides it.
            /// </summary>
            public bool IsVisible(IPropertyBag properties)
            {
                LanviRaControlType_Enum control = properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
                switch (control)
                {
                    case LanviRaControlType_Enum.Edit: return (properties.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None);
                    case LanviRaControlType_Enum.SuggestLanviRa: return true;
                    default: return false;
                }
            }
        }

        private class FilterOperatorValuesResolver : IValuesResolver
        {
            public string GetNameFromValue(object value)
            {
                // The nullable `as` cast yields no value for null or for a boxed value of another
                // type, so such input returns null instead of throwing.
                FilterOperator_Enum? filterOperator = value as FilterOperator_Enum?;
                if (!filterOperator.HasValue)
                    return null;
                switch (filterOperator.GetValueOrDefault())
                {
                    case FilterOperator_Enum.BeginsWith:
                        return "Begins with";
                    case FilterOperator_Enum.Contains:
                        return "Contains";
                    // Any enum value other than the two listed has no display name.
                    default: return null;
                }
            }

            public bool GetNonExclusiveValuesSupported()
            {
                return false;
            }

            public object GetValueFromName(string name)
            {
                // Matching is exact and case-sensitive against the names GetNameFromValue
                // produces, so "Begins with" gives BeginsWith while "begins with" gives null.
                switch (name)
                {
                    case "Begins with": return FilterOperator_Enum.BeginsWith;
                    case "Contains": return FilterOperator_Enum.Contains;
                    default: return null;
                }
            }

            /// <summary>
            /// The bag is not consulted, so the same two items are offered, in this order, whatever
            /// the other properties hold.
            /// </summary>
            public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                yield return new ValuesItem(FilterOperator_Enum.BeginsWith, "Begins with");
                yield return new ValuesItem(FilterOperator_Enum.Contains, "Contains");
            }
        }

    }
}
