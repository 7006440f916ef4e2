/*
 * Declares the abstract string-valued base shared by the NumericControlType Max, Min and Step
 * properties.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class NumericInStringProperty : LanviRa.Utils.Property<string>
    {
    }
}
