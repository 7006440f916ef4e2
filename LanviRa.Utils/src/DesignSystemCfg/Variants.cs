/*
 * Variants with explicit values; RoundedXSmall is declared second but holds 7, so declaration
 * order differs from value order.
 */
namespace LanviRa.Utils.DesignSystemCfg
{
    internal enum Variants
    {
        Square = 1,
        RoundedXSmall = 7,
        RoundedSmall = 2,
        RoundedMedium = 3,
        RoundedLarge = 4,
        RoundedXLarge = 5,
        Eliptical = 6
    }
}
