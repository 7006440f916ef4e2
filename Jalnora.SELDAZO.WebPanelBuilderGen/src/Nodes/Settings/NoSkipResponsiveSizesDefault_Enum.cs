/*
 * Two default choices for responsive sizes: align fields or maximize space usage.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings
{
    public enum NoSkipResponsiveSizesDefault_Enum
    {
        AlignFields,
        MaximizeSpaceUsage
    }
}
