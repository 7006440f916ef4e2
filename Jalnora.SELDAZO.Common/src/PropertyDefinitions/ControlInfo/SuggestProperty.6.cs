/*
 * Defines a property over Suggest_Enum together with two nested resolvers. One resolver shows the
 * property only when the bag's ControlType is Edit. The other maps each of the three enum values
 * to and from its display name, and offers those values in a fixed order. The visibility resolver
 * declares ControlType as its dependency, which is the only property its check reads.
 */
using LanviRa.Utils;

using Artech.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.Types;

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
                // This list must name every property that IsVisible reads, and ControlType is the
                // only one.
                return new string[] { "ControlType" };
            }

            public bool IsVisible(IPropertyBag properties)
            {
                LanviRaControlType_Enum controlType = properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");

                // Any control type other than Edit hides the property.
                return controlType == LanviRaControlType_Enum.Edit;
            }
        }

        private class SuggestPropertyValuesResolver : IValuesResolver
        {
            public string GetNameFromValue(object value)
            {
                // The as-cast yields null for anything that is not a boxed Suggest_Enum, such as
                // null or a string, so such values get a null name.
                Suggest_Enum? controlType = value as Suggest_Enum?;
                if (!controlType.HasValue)
                    return null;
                switch (controlType.Value)
                {
                    case Suggest_Enum.No:
                        return "No";
                    case Suggest_Enum.Incremental:
                        return "Incremental";
                    case Suggest_Enum.On_Request:
                        return "On Request";
                }
                // A Suggest_Enum value outside the three named cases, for example one cast from an
                // out-of-range integer, also yields null.
                return null;
            }
            public bool GetNonExclusiveValuesSupported()
            {
                // Only one Suggest_Enum value can be chosen at a time.
                return false;
            }
            public object GetValueFromName(string name)
            {
                // Names match exactly and case-sensitively, and "On Request" keeps its space, so
                // these must stay in step with GetNameFromValue; an unknown name returns null.
                switch (name)
                {
                    case "No":
                        return Suggest_Enum.No;
                    case "Incremental":
                        return Suggest_Enum.Incremental;
                    case "On Request":
                        return Suggest_Enum.On_Request;
                }
                return null;
            }
            public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                // Callers receive the values in this order, and each display name must match the
                // names in GetValueFromName.
                yield return new ValuesItem(Suggest_Enum.No, "No");
                yield return new ValuesItem(Suggest_Enum.Incremental, "Incremental");
                yield return new ValuesItem(Suggest_Enum.On_Request, "On Request");
            }
        }
   }
}
