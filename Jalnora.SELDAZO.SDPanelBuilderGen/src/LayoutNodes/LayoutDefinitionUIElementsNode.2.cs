/*
 * Designer node for the components group shown as "Layout", with its internal name hidden; it adds
 * only a fixed help page id to the base node.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
    [NodeDefinitionAttribute("LayoutDefinitionUIElementsNode", false, "Layout",
         InternalNameVisible = false, Description = "Components")]
    public class LayoutDefinitionUIElementsNode : BaseDesignerNode
    {
        public override int GetHelpPageId() => 20788;
    }
}
