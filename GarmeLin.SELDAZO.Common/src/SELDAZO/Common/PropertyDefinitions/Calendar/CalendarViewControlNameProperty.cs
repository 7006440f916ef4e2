// The control name of a grid's calendar view (CommonCalendarViewNode reads it
// from the view's element): a concrete ControlNameProperty.
namespace GarmeLin.SELDAZO.Common.PropertyDefinitions.Calendar
{
    public class CalendarViewControlNameProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlNameProperty
    {
        public static CalendarViewControlNameProperty Instance { get; } = new CalendarViewControlNameProperty();
    }
}
