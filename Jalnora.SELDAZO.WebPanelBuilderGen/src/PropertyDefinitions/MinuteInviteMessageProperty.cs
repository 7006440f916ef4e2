/*
 * Binds the shared minute invite message control-info property to
 * ControlInfoResolverProxy.Instance and exposes one static Instance for this generator.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class MinuteInviteMessageProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.MinuteInviteMessageProperty
    {
        public static MinuteInviteMessageProperty Instance { get; } = new MinuteInviteMessageProperty();

        protected MinuteInviteMessageProperty()
            : base(ControlInfoResolverProxy.Instance)
        { }
    }
}
