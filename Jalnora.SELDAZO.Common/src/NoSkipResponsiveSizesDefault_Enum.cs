/*
 * Two defaults for responsive sizes: align fields or maximize space usage.
 */
namespace Jalnora.SELDAZO.Common
{
    public enum NoSkipResponsiveSizesDefault_Enum
    {
        AlignFields,
        MaximizeSpaceUsage
    }
}
