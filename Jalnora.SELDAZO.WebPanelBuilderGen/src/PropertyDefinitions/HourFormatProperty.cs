/*
 * Binds the shared hour-format control-info property to ControlInfoResolverProxy.Instance and
 * exposes one static Instance for this generator.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class HourFormatProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.HourFormatProperty
    {
        public static HourFormatProperty Instance { get; } = new HourFormatProperty();

        protected HourFormatProperty()
            : base(ControlInfoResolverProxy.Instance)
        { }
    }
}
