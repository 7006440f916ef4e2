/*
 * Binds the shared hour invite message control-info property to ControlInfoResolverProxy.Instance
 * and exposes one static Instance for this generator.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class HourInviteMessageProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.HourInviteMessageProperty
    {
        public static HourInviteMessageProperty Instance { get; } = new HourInviteMessageProperty();
        
        protected HourInviteMessageProperty()
            : base(ControlInfoResolverProxy.Instance)
        { }
    }
}
