/*
 * Defines a Suggest_Enum property type with two private resolvers. The first shows the property
 * only when the bag's ControlType is Edit. The second maps each Suggest_Enum value to and from its
 * display text. That mapping is written out separately in GetNameFromValue, GetValueFromName and
 * GetValues, so adding an enum member means changing all three for it to be listed and to
 * round-trip.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class SuggestProperty : LanviRa.Utils.Property<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>
    {
        private class SuggestPropertyVisibleResolver : Jalnora.Common.Properties.IVisibleResolver
        {
            private IControlInfoResolverProxy proxy;

            internal SuggestPropertyVisibleResolver(IControlInfoResolverProxy proxy)
            {
                this.proxy = proxy;
            }

            /// <summary>
            /// Lists ControlType as the one property IsVisible depends on, so keep this list in
            /// step with what IsVisible reads.
            /// </summary>
            public string[] GetDependencies()
            {
                return new string[1] { "ControlType" };
            }

            /// <summary>
            /// Returns true only for the Edit control type, so any other ControlType value hides
            /// the property.
            /// </summary>
            public bool IsVisible(Jalnora.Common.Properties.IPropertyBag properties)
            {
                return properties.GetPropertyValue<Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum>("ControlType") == Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum.Edit;
            }
        }

        private class SuggestPropertyValuesResolver : Jalnora.Common.Properties.IValuesResolver
        {
            public string GetNameFromValue(object value)
            {
                // The as-cast yields null for anything that is not a boxed Suggest_Enum, so such
                // input falls through to the null return.
                Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum? val = value as Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum?;
                switch (val)
                {
                    case Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.No:
                        return "No";
                    case Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.OnRequest:
                        return "On Request";
                    case Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.Incremental:
                        return "Incremental";
                }

                return null;
            }

            public bool GetNonExclusiveValuesSupported()
            {
                return false;
            }

            /// <summary>
            /// Matches the display names exactly and case-sensitively. For example, "On Request"
            /// gives OnRequest, while "OnRequest" or "no" return null.
            /// </summary>
            public object GetValueFromName(string name)
            {
                if (name == "No")
                {
                    return (Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum)Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.No;
                }
                else if (name == "Incremental")
                {
                    return (Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum)Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.Incremental;
                }
                else if (name == "On Request")
                {
                    return (Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum)Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.OnRequest;
                }

                return null;
            }

            /// <summary>
            /// Yields No, Incremental and On Request in that order whatever the bag holds. Each
            /// display text must match GetNameFromValue for values to round-trip.
            /// </summary>
            public System.Collections.Generic.IEnumerable<Jalnora.Common.Properties.ValuesItem> GetValues(Jalnora.Common.Properties.IPropertyBag properties)
            {
                yield return new Jalnora.Common.Properties.ValuesItem(Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.No, "No");
                yield return new Jalnora.Common.Properties.ValuesItem(Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.Incremental, "Incremental");
                yield return new Jalnora.Common.Properties.ValuesItem(Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.OnRequest, "On Request");
            }
        }
    }
}
