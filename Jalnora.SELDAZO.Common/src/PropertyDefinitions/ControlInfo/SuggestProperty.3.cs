/*
 * Defines the Suggest property and two nested resolvers: one shows the property only for Edit
 * controls, the other translates Suggest_Enum members to and from display names. The values
 * resolver keeps the same three pairings, None with "No", OnRequest with "On Request" and
 * Incremental with "Incremental", in GetNameFromValue, GetValueFromName and GetValues, so a new
 * member must be added to all three.
 */
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using LanviRa.Utils;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class SuggestProperty : Property<Suggest_Enum>
    {
        private class SuggestPropertyVisibleResolver : IVisibleResolver
        {
            private readonly IControlInfoResolverProxy proxy;

            internal SuggestPropertyVisibleResolver(IControlInfoResolverProxy proxy)
            {
                this.proxy = proxy;
            }

            public string[] GetDependencies()
            {
                return new[] { "ControlType" };
            }

            public bool IsVisible(IPropertyBag properties)
            {
                // ControlType Edit makes the property visible; any other control type hides it.
                return properties.GetPropertyValue<Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum>("ControlType") == Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum.Edit;
            }
        }

        private class SuggestPropertyValuesResolver : IValuesResolver
        {
            public string GetNameFromValue(object value)
            {
                // A boxed Suggest_Enum unboxes here; any other object, or null, gives a null
                // nullable, and the method returns null.
                Suggest_Enum? suggestValue = value as Suggest_Enum?;

                if (suggestValue != null)
                {
                    switch (suggestValue.Value)
                    {
                        case Suggest_Enum.None:
                            return "No";
                        case Suggest_Enum.OnRequest:
                            return "On Request";
                        case Suggest_Enum.Incremental:
                            return "Incremental";
                    }
                }

                return null;
            }

            public bool GetNonExclusiveValuesSupported()
            {
                return false;
            }

            public object GetValueFromName(string name)
            {
                // Names are compared exactly and case-sensitively, so "on request" or "OnRequest"
                // returns null.
                if (name == "No")
                {
                    return Suggest_Enum.None;
                }
                else if (name == "Incremental")
                {
                    return Suggest_Enum.Incremental;
                }
                else if (name == "On Request")
                {
                    return Suggest_Enum.OnRequest;
                }

                return null;
            }

            public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                // Items are yielded lazily in this fixed order: None, OnRequest, Incremental.
                yield return new ValuesItem(Suggest_Enum.None, "No");
                yield return new ValuesItem(Suggest_Enum.OnRequest, "On Request");
                yield return new ValuesItem(Suggest_Enum.Incremental, "Incremental");
            }
        }
    }
}
