/*
 * Choices for whether an output value keeps its mask.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public enum OutputValue
    {
        WithMask = 0,
        WithoutMask = 1
    }
}
