/*
 * Binds the shared minute-step control-info property to ControlInfoResolverProxy.Instance and
 * exposes one static Instance for this generator.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class MinuteStepProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.MinuteStepProperty
    {
        public static MinuteStepProperty Instance { get; } = new MinuteStepProperty();

        protected MinuteStepProperty()
            : base(ControlInfoResolverProxy.Instance)
        { }
    }
}
