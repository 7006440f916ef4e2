/*
 * Two input modes for the decimal separator: implicit or explicit.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public enum DecimalSeparatorInput
    {
        Implicit = 0,
        Explicit = 1
    }
}
