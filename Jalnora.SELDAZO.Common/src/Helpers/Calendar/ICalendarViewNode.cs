/*
 * Describes a calendar view: which day, week, work-week and month views are enabled, the default
 * content view, the start and end hours, items per day in month view, which header, navigation and
 * selection parts show, the first day of the week, and read-only mode. Its Get...Name methods
 * return variable names and the user control name. GetCalendars lists the calendars shown, and
 * GetCalendarActions takes one of them, so actions are fetched calendar by calendar. StartHour and
 * EndHour are plain ints with no range set by the contract.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.Common.Helpers.Calendar
{
    public interface ICalendarViewNode
    {
        string GetCalendarItemVariableName();

        bool DayViewEnabled { get; }

        bool WeekViewEnabled { get; }

        bool WorkWeekViewEnabled { get; }

        bool MonthViewEnabled { get; }

        bool Readonly { get; }

        ICollectionView GetCollectionView();

        int EndHour { get; }

        IFilterContext GetFilterContext();

        int ItemsPerDayInMonthView { get; }

        bool ShowCalendarNavigation { get; }

        bool ShowHeader { get; }

        bool ShowCalendarSelection { get; }

        bool ShowViewSelection { get; }

        bool ShowPeriodNavigation { get; }

        int StartHour { get; }

        WeekStartDay_Values WeekStartDay { get; }

        ContentViewOptions DefaultContentView { get; }

        string GetCalendarsVariableName();

        string GetCalendarUserControlName();


        string GetCalendarVariableName();

        string GetDateFromVariableName();

        string GetDateToVariableName();

        string GetDraftItemVariableName();

        string GetSelectedItemVariableName();

        string GetSelectedCalendarVariableName();

        string GetExecutedActionVariableName();

        string GetSetPeriodAppointmentsParmVariableName();

        string GetCalendarActionVariableName();

        IEnumerable<ICalendarNode> GetCalendars();


        IEnumerable<CalendarActionDefinition> GetCalendarActions(ICalendarNode calendarNode);
    }
}
