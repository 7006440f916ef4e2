/*
 * Visual styles for a toggle: two chip sizes or a rectangle.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public enum ToggleStyle
    {
        SmallChip = 0,
        MediumChip = 1,
        Rectangle = 2
    }
}
