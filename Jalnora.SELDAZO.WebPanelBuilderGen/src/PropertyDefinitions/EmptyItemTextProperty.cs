/*
 * Binds the shared empty-item-text control-info property to ControlInfoResolverProxy.Instance and
 * exposes one static Instance for this generator.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class EmptyItemTextProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.EmptyItemTextProperty
    {
        public static EmptyItemTextProperty Instance { get; } = new EmptyItemTextProperty();

        protected EmptyItemTextProperty()
            : base(ControlInfoResolverProxy.Instance)
        { }
    }
}
