/*
 * Generates the GeneXus source text for a calendar user control: the abstract web form markup, the
 * load-events event and subroutine, the code run when the view becomes active, and the variables
 * this code uses. The control, container, event and subroutine names all come from the node's
 * calendar user control name through the name patterns, so they stay matched. On a load, the event
 * code sets the date range on the parameter variable and runs the subroutine, which rebuilds the
 * calendars collection from each calendar node. The event code then copies that collection into
 * the parameter and passes it to SetPeriodAppointments.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VariableDefinition = LanviRa.Utils.VariableDefinition;

namespace Jalnora.SELDAZO.Common.Helpers.Calendar
{

    /// <summary>
    /// Data holder for one action offered on calendar items; Condition is kept as text, not as an
    /// evaluated value.
    /// </summary>
    public class CalendarActionDefinition
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public Image Image { get; set; }
        public string Condition { get; set; }
    }

    public static class CalendarViewHelper
    {
        /// <summary>
        /// Identifiers of the variables that GetVariables declares, one constant per declared
        /// variable.
        /// </summary>
        public static class VariableIds
        {
            public const string DraftItem = "K2BT_CalendarDraftItem";
            public const string SelectedItem = "K2BT_CalendarSelectedItem";
            public const string SelectedCalendar = "K2BT_CalendarSelectedCalendar";
            public const string ExecutedAction = "K2BT_CalendarExecutedAction";
            public const string DateFrom = "K2BT_CalendarDateFrom";
            public const string DateTo = "K2BT_CalendarDateTo";
            public const string Calendars = "K2BT_Calendars";
            public const string Calendar = "K2BT_Calendar";
            public const string Action = "K2BT_CalendarAction";
            public const string CalendarItem = "K2BT_CalendarItem";
            public const string SetPeriodAppointmentsParms = "K2BT_SetPeriodAppointmentsParms";
        }

        /// <summary>
        /// Each pattern's "{InternalName}" placeholder is replaced with the calendar user control
        /// name; a control named Cal1 gives "Cal1_Container".
        /// </summary>
        public const string ContainerNamePattern = "{InternalName}_Container";
   
        /// <summary>
        /// The single quotes are part of the pattern, so the returned name is already quoted, e.g.
        /// 'Cal1_LoadEvents', and can follow "Sub " or "Do " directly.
        /// </summary>
        public const string LoadCalendarEventsSubrutineNamePattern = "'{InternalName}_LoadEvents'";
        public const string LoadCalendarEventsEventNamePattern = "{InternalName}.LoadCalendarEvents";

        public static string GetContainerControlName(this ICalendarViewNode node)
        {
            return ContainerNamePattern.Replace("{InternalName}", node.GetCalendarUserControlName());
        }
        
        public static string GetLoadCalendarEventsSubroutineName(this ICalendarViewNode node)
        {
            return LoadCalendarEventsSubrutineNamePattern.Replace("{InternalName}", node.GetCalendarUserControlName());
        }

        public static string GetLoadCalendarEventsEventName(this ICalendarViewNode node)
        {
            return LoadCalendarEventsEventNamePattern.Replace("{InternalName}", node.GetCalendarUserControlName());
        }

        /// <summary>
        /// Properties bound to variables are given as "&amp;" plus the variable name, so the
        /// control references the variable; the Show*, hour and view properties pass the node's
        /// current values. The keys are passed through as written, including
        /// "ItemsPerdayInMonthView".
        /// </summary>
        public static string GetAbstractWebForm(this ICalendarViewNode node, KBModel model)
        {
            Dictionary<String, object> componentProperties = new Dictionary<string, object>{
                {"DraftItem", "&" + node.GetDraftItemVariableName()},
                {"SelectedItem", "&" + node.GetSelectedItemVariableName()},
                {"SelectedCalendar", "&" + node.GetSelectedCalendarVariableName()},
                {"ExecutedAction", "&" + node.GetExecutedActionVariableName()},
                {"DateFrom", "&" + node.GetDateFromVariableName()},
                {"DateTo", "&" + node.GetDateToVariableName()},
                {"ShowHeader", node.ShowHeader},
                {"ShowCalendarNavigation", node.ShowCalendarNavigation},
                {"ShowPeriodNavigation", node.ShowPeriodNavigation},
                {"ShowCalendarSelection", node.ShowCalendarSelection},
                {"ShowViewSelection", node.ShowViewSelection},
                {"StartHour", node.StartHour},
                {"EndHour", node.EndHour},
                {"Readonly", node.Readonly},
                {"ItemsPerdayInMonthView", node.ItemsPerDayInMonthView},
                {"DayViewEnabled", node.DayViewEnabled},
                {"WeekViewEnabled", node.WeekViewEnabled},
                {"WorkWeekViewEnabled", node.WorkWeekViewEnabled},
                {"MonthViewEnabled", node.MonthViewEnabled},
                {"WeekStartDay", node.WeekStartDay}
            };

            return WebLayoutHelper.UserControl(model, node.GetCalendarUserControlName(), "K2BCalendarView", componentProperties);
        }

        /// <summary>
        /// Wraps the event body between a header such as "Event Cal1.LoadCalendarEvents" and
        /// "EndEvent"; the body is the same text that AppendOnActiveViewCode inlines.
        /// </summary>
        public static void AppendLoadCalendarEventsEvent(this ICalendarViewNode calendarView, StringBuilder sb)
        {
            sb.AppendLine("Event " + calendarView.GetLoadCalendarEventsEventName());
            calendarView.AppendLoadCalendarEventsEventContents(sb);
            sb.AppendLine("EndEvent");
        }

        /// <summary>
        /// Wraps the subroutine body between "Sub 'Cal1_LoadEvents'" and "EndSub", so the Do
        /// statement in the event code reaches it.
        /// </summary>
        public static void AppendLoadCalendarEventsSubroutine(this ICalendarViewNode calendarView, StringBuilder sb, Artech.Architecture.Common.Objects.KBModel model)
        {
            sb.AppendLine("Sub " + calendarView.GetLoadCalendarEventsSubroutineName());
            calendarView.AppendLoadCalendarEventsSubroutineContents(sb, model);
            sb.AppendLine("EndSub");
        }

        /// <summary>
        /// The order of these lines matters. The parameter is created and its dates are set before
        /// the Do, and Calendars is copied only after the subroutine has filled it. Copying it
        /// earlier would pass the previous or empty collection to SetPeriodAppointments.
        /// </summary>
        public static void AppendLoadCalendarEventsEventContents(this ICalendarViewNode calendarView, StringBuilder sb)
        {
            sb.AppendLine("&" + calendarView.GetSetPeriodAppointmentsParmVariableName() + " = new()");
            sb.AppendLine("&" + calendarView.GetSetPeriodAppointmentsParmVariableName() + ".DateFrom = &" + calendarView.GetDateFromVariableName());
            sb.AppendLine("&" + calendarView.GetSetPeriodAppointmentsParmVariableName() + ".DateTo = &" + calendarView.GetDateToVariableName());
            sb.AppendLine("Do " + calendarView.GetLoadCalendarEventsSubroutineName());
            sb.AppendLine("&" + calendarView.GetSetPeriodAppointmentsParmVariableName() +".Calendars = &" + calendarView.GetCalendarsVariableName());
            sb.AppendLine(calendarView.GetCalendarUserControlName() 
                + ".SetPeriodAppointments(&" + calendarView.GetSetPeriodAppointmentsParmVariableName() + ")");
        }

        /// <summary>
        /// The calendars collection is reset with new() first, so repeated loads do not pile up
        /// items; each calendar node then appends its own loading code. With no calendar nodes, the
        /// result is just the empty collection.
        /// </summary>
        public static void AppendLoadCalendarEventsSubroutineContents(this ICalendarViewNode calendarView, StringBuilder sb, KBModel model)
        {
            sb.AppendLine("&" + calendarView.GetCalendarsVariableName() + " = new()");
            foreach (ICalendarNode node in calendarView.GetCalendars())
            {
                CalendarHelper.AppendLoadCalendarEventsCode(node, sb, model);
            }
        }

        /// <summary>
        /// Runs the same load code inline rather than calling the event, then switches to the
        /// default view. A DefaultContentView of Month yields
        /// "Cal1.SwitchView(LanviRa.Controls.Calendar.ContentViewOption.Month)".
        /// </summary>
        public static void AppendOnActiveViewCode(this ICalendarViewNode calendarView, StringBuilder sb)
        {
            calendarView.AppendLoadCalendarEventsEventContents(sb);
            sb.AppendLine(string.Format("{0}.SwitchView({1}.{2})", calendarView.GetCalendarUserControlName(),
                "LanviRa.Controls.Calendar.ContentViewOption", calendarView.DefaultContentView));
        }

        /// <summary>
        /// A lazy iterator that yields ten definitions every time. The second argument is a
        /// structured type name, a database type or a "Type, Module" string. GetCalendars is called
        /// again on each enumeration.
        /// </summary>
        public static IEnumerable<VariableDefinition> GetVariables(this ICalendarViewNode cal)
        {
            yield return new VariableDefinition(VariableIds.DraftItem, LanviRa.Utils.BasicObjectNames.SDTNames.CalendarItem);
            yield return new VariableDefinition(VariableIds.DateFrom, eDBType.DATETIME);
            yield return new VariableDefinition(VariableIds.DateTo, eDBType.DATETIME);
            yield return new VariableDefinition(VariableIds.SelectedCalendar, eDBType.CHARACTER);
            yield return new VariableDefinition(VariableIds.ExecutedAction, eDBType.CHARACTER);
            yield return new VariableDefinition(VariableIds.SelectedItem, LanviRa.Utils.BasicObjectNames.SDTNames.CalendarItem);
            yield return new VariableDefinition(VariableIds.Calendars, "Calendars, LanviRa.Controls.Calendar");
            yield return new VariableDefinition(VariableIds.Calendar, "Calendars.Calendar, LanviRa.Controls.Calendar");
            yield return new VariableDefinition(VariableIds.CalendarItem, LanviRa.Utils.BasicObjectNames.SDTNames.CalendarItem);
            yield return new VariableDefinition(VariableIds.SetPeriodAppointmentsParms, "SetPeriodAppointmentsParm, LanviRa.Controls.Calendar");

            // The action variable is declared only when at least one calendar has at least one
            // action, so views without actions do not get an unused variable.
            if (cal.GetCalendars().Any(c => cal.GetCalendarActions(c).Any()))
                yield return new VariableDefinition(VariableIds.Action, "CalendarItem.ActionsItem, LanviRa.Controls.Calendar");
        }
    }
}
