/*
 * Holds the control types, StepperLanviRa and NumericSliderLanviRa, that are treated as supporting
 * a range; the array is typed only as object.
 */
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    internal static class NumericControlTypePropertiesConstants
    {
        internal static readonly object ControlsSupportingRange = new[] { LanviRaControlType_Enum.StepperLanviRa, LanviRaControlType_Enum.NumericSliderLanviRa };
    }
}
