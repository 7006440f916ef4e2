/*
 * Binds the shared empty-item control-info property to ControlInfoResolverProxy.Instance and
 * exposes one static Instance for this generator.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class EmptyItemProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.EmptyItemProperty
    {
        public static EmptyItemProperty Instance { get; } = new EmptyItemProperty();

        protected EmptyItemProperty()
            : base(ControlInfoResolverProxy.Instance)
        { }
    }
}
