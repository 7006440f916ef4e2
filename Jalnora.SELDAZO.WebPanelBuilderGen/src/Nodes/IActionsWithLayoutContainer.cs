/*
 * Gives the control name for an action region, plus a layout object.
 */
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public interface IActionsWithLayoutContainer
    {
        string GetControlNameForActionRegion(string region);

        LayoutObject GetLayoutObject();
    }
}
