/*
 * Scroll bar placement choices that LayoutContentNode.GetScrollBar returns by name.
 */
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [PropEnumWithCaptionAttribute("")]
    public enum ScrollBar
    {
        Form,
        Grid
    }

}
