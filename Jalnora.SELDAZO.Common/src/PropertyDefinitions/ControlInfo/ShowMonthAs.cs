/*
 * Month shown as Name, ShortName or Number; Name is value 0.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public enum ShowMonthAs
    {
        Name,
        ShortName,
        Number
    }
}
