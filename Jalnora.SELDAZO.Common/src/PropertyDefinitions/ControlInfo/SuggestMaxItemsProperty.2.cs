using Artech.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    /// <summary>
    /// Maximum number of suggestions shown, as a plain integer.
    /// </summary>
    public class SuggestMaxItemsProperty : Property<int>
    {
        public SuggestMaxItemsProperty()
        {
            this.VisibleResolver = new SuggestMaxItemsVisibleResolver(this.proxy);
        }

        private class SuggestMaxItemsVisibleResolver : IVisibleResolver
        {
            private IControlInfoResolverProxy proxy;

            public SuggestMaxItemsVisibleResolver(IControlInfoResolverProxy proxy)
            {
                this.proxy = proxy;
            }

            public string[] GetDependencies()
            {
                return new[] { "Suggest", "ControlType" };
            }

            public bool IsVisible(IPropertyBag properties)
            {
                Suggest_Enum suggest = properties.GetPropertyValue<Suggest_Enum>("Suggest");
                LanviRaControlType_Enum type = properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");

                // SuggestLanviRa always shows the limit, whatever Suggest is; Edit shows it only
                // when Suggest is not No. Example: Edit with Suggest No hides it, SuggestLanviRa
                // with Suggest No shows it.
                return ((suggest != Suggest_Enum.No) && (type == LanviRaControlType_Enum.Edit))
                        || type == LanviRaControlType_Enum.SuggestLanviRa;
            }
        }
    }
}
