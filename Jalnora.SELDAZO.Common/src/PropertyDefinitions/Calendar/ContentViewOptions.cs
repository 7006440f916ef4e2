/*
 * Calendar content views for ICalendarViewNode.DefaultContentView; Day is 0, the default.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
    public enum ContentViewOptions
    {
        Day,
        Week,
        WorkWeek,
        Month
    }
}
