/*
 * Auto-resize direction for a query viewer: both, horizontal or vertical.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public enum QueryViewerAutoResizeType
    {
        Both, Horizontal, Vertical
    }
}
