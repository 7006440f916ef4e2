/*
 * Defines the designer node for a layout's components section; it adds no behaviour of its own
 * beyond its node attributes and a fixed help page id.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using static Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    [NodeDefinition("LayoutDefinitionUIElements", false, "Layout", InternalNameVisible = false, Description = "Components")]
    public class LayoutDefinitionUIElementsNode : BaseDesignerNode
    {
        public override int GetHelpPageId()
        {
            return 20788;
        }
    }
}
