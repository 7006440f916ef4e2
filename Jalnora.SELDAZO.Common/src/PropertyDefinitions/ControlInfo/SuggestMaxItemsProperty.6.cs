/*
 * Defines the integer property that limits suggest items, with a resolver that shows it under the
 * same rule as the filter operator. That rule combines the Suggest and ControlType values.
 */
using Artech.Architecture.UI.Framework.Properties;
using Jalnora.SELDAZO.Common.Options;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class SuggestMaxItemsProperty : Property<int>
    {
        private class SuggestMaxItemsVisibleResolver : IVisibleResolver
        {
            private IControlInfoResolverProxy proxy;

            public SuggestMaxItemsVisibleResolver(IControlInfoResolverProxy proxy)
            {
                this.proxy = proxy;
            }

            #region IResolver Members

            public string[] GetDependencies()
            {
                // Lists the same two properties as the filter operator resolver, in a different
                // order.
                return new string[] { "Suggest", "ControlType" };
            }

            #endregion IResolver Members

            #region IVisibleResolver Members

            /// <summary>
            /// Examples: Suggest None with SuggestLanviRa returns true, and Suggest set with any
            /// control type other than Edit or SuggestLanviRa returns false.
            /// </summary>
            public bool IsVisible(IPropertyBag properties)
            {
                Suggest_Enum suggest = properties.GetPropertyValue<Suggest_Enum>("Suggest");
                LanviRaControlType_Enum controlType = properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
                // Same rule as the filter operator: Edit with Suggest not None, or the
                // SuggestLanviRa type whatever Suggest is.
                return (((suggest != Suggest_Enum.None) && (controlType == LanviRaControlType_Enum.Edit)) || (controlType == LanviRaControlType_Enum.SuggestLanviRa));
            }
            #endregion IVisibleResolver Members
        }
    }
}
