/*
 * Decides when the empty item text shows. It builds on EmptyItemVisibleResolver and also uses the
 * EmptyItem flag, the proxy's collection-context check and the SuggestLanviRa control type.
 */
using Artech.Common.Properties;
using System.Linq;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    internal class EmptyItemTextVisibleResolver : EmptyItemVisibleResolver
    {
        /// <summary>
        /// The reference used for the collection-context check in IsVisible.
        /// </summary>
        private readonly IControlInfoResolverProxy proxy;
        public EmptyItemTextVisibleResolver(IControlInfoResolverProxy proxy) : base(proxy)
        {
            this.proxy = proxy;
        }

        public override string[] GetDependencies()
        {
            // EmptyItem is appended so that turning it on or off makes visibility be evaluated
            // again.
            return base.GetDependencies().Append("EmptyItem").ToArray(); 
        }

        public override bool IsVisible(IPropertyBag properties)
        {
            return (base.IsVisible(properties) &&
                   (properties.GetPropertyValue<bool>("EmptyItem")) ||
                   proxy.IsInCollectionContext(properties) ||
                   properties.GetPropertyValue<Types.LanviRaControlType_Enum>("ControlType") == Types.LanviRaControlType_Enum.SuggestLanviRa);
        }
    }
}
