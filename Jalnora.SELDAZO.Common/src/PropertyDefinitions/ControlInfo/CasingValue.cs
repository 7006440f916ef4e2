/*
 * Casing choices for a control: none or uppercase.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public enum CasingValue
    {
        None = 0,
        Uppercase = 1
    }
}
