/*
 * Binds the shared suggest-max-items control-info property to ControlInfoResolverProxy.Instance
 * and exposes one static Instance for this generator.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class SuggestMaxItemsProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SuggestMaxItemsProperty
    {
        public static SuggestMaxItemsProperty Instance { get; } = new SuggestMaxItemsProperty();

        protected SuggestMaxItemsProperty()
            : base(ControlInfoResolverProxy.Instance)
        { }
    }
}
