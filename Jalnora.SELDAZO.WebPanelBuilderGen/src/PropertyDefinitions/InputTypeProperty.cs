/*
 * Binds the shared input-type control-info property to ControlInfoResolverProxy.Instance and
 * exposes one static Instance for this generator.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class InputTypeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.InputTypeProperty
    {
        public static InputTypeProperty Instance { get; } = new InputTypeProperty();

        protected InputTypeProperty()
            : base(ControlInfoResolverProxy.Instance)
        { }
    }
}
