/*
 * First day of the week for ICalendarViewNode.WeekStartDay; Sunday is 0, so an unset value means
 * Sunday.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
    public enum WeekStartDay_Values
    {
        Sunday,
        Monday
    }
}
