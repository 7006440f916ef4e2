/*
 * Declares the integer property for the maximum number of suggest items, with a visibility rule
 * that reads Suggest and ControlType from the bag. The rule is the same as the filter-operator
 * one: the property shows for Edit with a Suggest other than None, or for SuggestLanviRa.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class SuggestMaxItemsProperty : LanviRa.Utils.Property<int>
    {
        private class SuggestMaxItemsVisibleResolver : Jalnora.Common.Properties.IVisibleResolver
        {
            private IControlInfoResolverProxy proxy;

            public SuggestMaxItemsVisibleResolver(IControlInfoResolverProxy proxy)
            {
                this.proxy = proxy;
            }

            public string[] GetDependencies()
            {
                // Both properties read in IsVisible are listed, so a change to either one makes
                // the rule run again.
                return new string[] { "Suggest", "ControlType" };
            }

            public bool IsVisible(IPropertyBag properties)
            {
                // Both values are read before the test; for example, Edit with Suggest None makes
                // both clauses false, so the property is hidden.
                Suggest_Enum suggest = properties.GetPropertyValue<Suggest_Enum>("Suggest");
                LanviRaControlType_Enum control = properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
                // Edit needs Suggest set to something other than None; SuggestLanviRa shows it
                // whatever Suggest is.
                return (suggest != Suggest_Enum.None && control == LanviRaControlType_Enum.Edit) || control == LanviRaControlType_Enum.SuggestLanviRa;
            }
        }
    }
}
