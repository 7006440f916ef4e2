/*
 * Declares the hook that rebuilds a layout node's child slot nodes.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    interface ILayoutContent
    {
        void GenerateVariableNodesForLayoutSlots();
    }
}
