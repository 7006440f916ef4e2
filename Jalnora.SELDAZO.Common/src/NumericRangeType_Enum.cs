/*
 * Values that name how the range of a numeric filter is set up.
 */
namespace Jalnora.SELDAZO.Common
{
    public enum NumericRangeType_Enum
    {
        Manual,
        DynamicRangeSet,
        Dynamic,
        NoNumericRange,
        Range,
        Semantic,
        Single,
        Slider
    }
}
