/*
 * Binds the shared suggest control-info property to ControlInfoResolverProxy.Instance and exposes
 * one static Instance for this generator.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class SuggestProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SuggestProperty
    {
        public static SuggestProperty Instance { get; } = new SuggestProperty();

        protected SuggestProperty() : base(ControlInfoResolverProxy.Instance)
        {}
    }
}
