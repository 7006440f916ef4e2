/*
 * Three toggle styles; SmallChip is 0 and the default.
 */
namespace Jalnora.SELDAZO.Common.Types
{
    public enum ToggleStyle
    {
        SmallChip,
        MediumChip,
        Rectangle
    }
}
