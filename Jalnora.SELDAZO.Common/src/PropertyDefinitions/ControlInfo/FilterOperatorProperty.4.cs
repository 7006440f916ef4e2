/*
 * Supplies the two resolvers nested in FilterOperatorProperty. One maps the filter operator enum
 * to and from its display text and lists the selectable choices. The other decides from the
 * ControlType and Suggest values in the same property bag whether the operator is shown. The
 * display strings "Contains" and "Begins with" appear in three methods, so a change to one must be
 * repeated in the others for names and values to round-trip.
 */
using Artech.Common.Properties;
using Artech.Common.Types;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.PropertyDefinitions._Base;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
        public partial class FilterOperatorProperty : Property<FilterOperator_Enum>
        {
                private class FilterOperatorValuesResolver : IValuesResolver, IResolver
                {
                        // Methods
                        public string GetNameFromValue(object value)
                        {
                                // The as-cast gives null both for a null argument and for any
                                // object that is not a boxed FilterOperator_Enum, so both cases
                                // return null.
                                FilterOperator_Enum? nullable = value as FilterOperator_Enum?;
                                if (!nullable.HasValue)
                                {
                                        return null;
                                }
                                // GetValueOrDefault is safe here because the HasValue check above
                                // has already returned for the empty case.
                                if (nullable.GetValueOrDefault() == FilterOperator_Enum.BeginWith)
                                {
                                        return "Begins with";
                                }
                                if (nullable.GetValueOrDefault() == FilterOperator_Enum.Contains)
                                {
                                        return "Contains";
                                }
                                // Any other enum member has no display text and also yields null.
                                return null;
                        }

                        public bool GetNonExclusiveValuesSupported()
                        {
                                return false;
                        }

                        public object GetValueFromName(string name)
                        {
                                // The comparison is exact and case-sensitive, so text such as
                                // "contains" or a null name falls through to return null.
                                if (name == "Begins with")
                                {
                                        return FilterOperator_Enum.BeginWith;
                                }
                                if (name == "Contains")
                                {
                                        return FilterOperator_Enum.Contains;
                                }
                                return null;
                        }

                        public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
                        {
                                // Contains is listed first, and it is also the DefaultValue set on
                                // FilterOperatorProperty.
                                yield return new ValuesItem(FilterOperator_Enum.Contains, "Contains");
                                yield return new ValuesItem(FilterOperator_Enum.BeginWith, "Begins with");
                        }
                }

                private class FilterOperatorVisibleResolver : IVisibleResolver, IResolver
                {
                        private IControlInfoResolverProxy proxy;

                        // Methods
                        internal FilterOperatorVisibleResolver(IControlInfoResolverProxy proxy)
                        {
                                this.proxy = proxy;
                        }

                        public string[] GetDependencies()
                        {
                                // These names must match the property keys read in IsVisible for
                                // visibility to be recomputed when either one changes.
                                return new string[] { "ControlType", "Suggest" };
                        }

                        public bool IsVisible(IPropertyBag properties)
                        {
                                LanviRaControlType_Enum propertyValue = properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
                                // For example, Edit with Suggest set to None fails here and then
                                // fails the SuggestLanviRa check below, so it returns false.
                                if ((properties.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None) && (propertyValue == LanviRaControlType_Enum.Edit))
                                {
                                        return true;
                                }
                                // SuggestLanviRa shows the operator whatever Suggest is set to.
                                return (propertyValue == LanviRaControlType_Enum.SuggestLanviRa);
                        }
                }
        }

}
