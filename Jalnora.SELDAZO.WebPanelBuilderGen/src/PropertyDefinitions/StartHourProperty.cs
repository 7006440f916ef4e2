/*
 * Binds the shared start-hour control-info property to ControlInfoResolverProxy.Instance and
 * exposes one static Instance for this generator.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class StartHourProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.StartHourProperty
    {
        public static StartHourProperty Instance { get; } = new StartHourProperty();

        protected StartHourProperty()
            : base(ControlInfoResolverProxy.Instance)
        { }
    }
}
