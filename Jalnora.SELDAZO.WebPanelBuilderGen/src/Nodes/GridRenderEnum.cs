/*
 * Three grid rendering kinds: plain grid, free-style grid, dynamic layout.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public enum GridRenderEnum
    {
        Grid,
        FreeStyleGrid,
        DynamicLayout
    }
}
