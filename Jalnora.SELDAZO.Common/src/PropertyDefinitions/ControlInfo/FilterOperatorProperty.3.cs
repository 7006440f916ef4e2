/*
 * Defines a filter-operator property with two choices, Begins with and Contains, and shows it only
 * for certain ControlType and Suggest values in the same property bag. The constructor installs
 * both resolvers, and SetValuesResolver lets code in this assembly swap the value resolver
 * afterwards. The display strings in GetNameFromValue, GetValueFromName and GetValues must stay
 * identical, because a name produced by one is mapped back to a value by another.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public partial class FilterOperatorProperty : Property<FilterOperator_Enum>
    {
        public FilterOperatorProperty()
        {
            this.VisibleResolver = new FilterOperatorVisibleResolver(this.proxy);
            this.ValuesResolver = new FilterOperatorValuesResolver();
        }

        /// <summary>
        /// Replaces the default two-value resolver installed by the constructor, so later name
        /// lookups and value lists come from irv.
        /// </summary>
        internal void SetValuesResolver(IValuesResolver irv)
        {
            this.ValuesResolver = irv;
        }

        private class FilterOperatorVisibleResolver : IVisibleResolver
        {
            private IControlInfoResolverProxy proxy;

            internal FilterOperatorVisibleResolver(IControlInfoResolverProxy proxy)
            {
                this.proxy = proxy;
            }

            public string[] GetDependencies()
            {
                // These are the two properties IsVisible reads, so keep this list in step with it.
                return new[] { "ControlType", "Suggest" };
            }

            public bool IsVisible(IPropertyBag properties)
            {
                LanviRaControlType_Enum type = properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");

                // With suggestions off, only SuggestLanviRa keeps the operator; with any other
                // Suggest value, an Edit control also shows it.
                if (properties.GetPropertyValue<Suggest_Enum>("Suggest") == Suggest_Enum.No)
                {
                    return type == LanviRaControlType_Enum.SuggestLanviRa;
                }

                return type == LanviRaControlType_Enum.Edit || type == LanviRaControlType_Enum.SuggestLanviRa;
            }
        }

        private class FilterOperatorValuesResolver : IValuesResolver
        {
            public string GetNameFromValue(object value)
            {
                // The as cast gives null for a null or non-enum argument, so such input falls
                // through to the null return.
                FilterOperator_Enum? valueEnum = value as FilterOperator_Enum?;

                if (valueEnum != null)
                {
                    FilterOperator_Enum enumVal = valueEnum.GetValueOrDefault();

                    switch (enumVal)
                    {
                        case (FilterOperator_Enum.BeginsWith):
                            return "Begins with";
                        case (FilterOperator_Enum.Contains):
                            return "Contains";
                    }
                }
                // Null also covers any enum member without a case above.
                return null;
            }

            public bool GetNonExclusiveValuesSupported()
            {
                // False means only one operator can be chosen at a time.
                return false;
            }

            public object GetValueFromName(string name)
            {
                // The comparison is exact and case-sensitive, so "begins with" maps to null.
                if (name == "Begins with")
                {
                    return FilterOperator_Enum.BeginsWith;
                }
                else if (name == "Contains")
                {
                    return FilterOperator_Enum.Contains;
                }
                return null;
            }

            public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                {
                    // The properties argument is ignored, so every bag gets the same list, in this
                    // order.
                    yield return new ValuesItem(FilterOperator_Enum.BeginsWith, "Begins with");
                    yield return new ValuesItem(FilterOperator_Enum.Contains, "Contains");
                }
            }
        }
    }
}
