/*
 * Order of the day, month and year fields. Default is value 0, and so the enum default, and
 * follows the language; each Description attribute gives the display label with a sample date.
 */
using System.ComponentModel;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public enum DateFieldOrder
    {
        [Description("Language default")]
        Default,
        [Description("Day/Month/Year (31/12/2019)")]
        DMY,
        [Description("Year/Month/Day (2019/12/31)")]
        YMD,
        [Description("Month/Day/Year (12/31/2019)")]
        MDY
    }
}
