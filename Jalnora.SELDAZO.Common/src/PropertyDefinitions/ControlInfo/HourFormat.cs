/*
 * The member is named _24H because identifiers cannot start with a digit; its Description gives
 * the label.
 */
using System.ComponentModel;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public enum HourFormat
    {
        [Description("AM/PM")]
        AMPM,
        [Description("24H")]
        _24H
    }
}
