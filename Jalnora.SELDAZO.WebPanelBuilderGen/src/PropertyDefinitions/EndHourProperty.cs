/*
 * Binds the shared end-hour control-info property to ControlInfoResolverProxy.Instance and exposes
 * one static Instance for this generator.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class EndHourProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.EndHourProperty
    {
        public static EndHourProperty Instance { get; } = new EndHourProperty();

        protected EndHourProperty()
            : base(ControlInfoResolverProxy.Instance)
        { }
    }
}
