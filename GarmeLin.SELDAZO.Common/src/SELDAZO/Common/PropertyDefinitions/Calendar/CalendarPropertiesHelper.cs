// 009's K2BESCustomProperties calls CalendarPropertiesHelper.AddCalendarProperties and
// AddCalendarViewProperties for an instance's "Calendar" and "CalendarView" elements. It adds
// the definitions CommonCalendarNode and CommonCalendarViewNode read from those elements, in the order they read them.
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions.Calendar
{
	public static class CalendarPropertiesHelper
	{
		public static void AddCalendarProperties(PatternElementCustomProperties properties)
		{
			properties.Properties.Add(CalendarIdProperty.Instance.Definition);
			properties.Properties.Add(DescriptionProperty.Instance.Definition);
			properties.Properties.Add(DataSourceFromProperty.Instance.Definition);
			properties.Properties.Add(DataProviderReferenceProperty.Instance.Definition);
			properties.Properties.Add(ItemIdProperty.Instance.Definition);
			properties.Properties.Add(ItemDescriptionProperty.Instance.Definition);
			properties.Properties.Add(ItemDateFromProperty.Instance.Definition);
			properties.Properties.Add(ItemDateToProperty.Instance.Definition);
		}

		public static void AddCalendarViewProperties(PatternElementCustomProperties properties)
		{
			properties.Properties.Add(CalendarViewControlNameProperty.Instance.Definition);
			properties.Properties.Add(ShowHeaderProperty.Instance.Definition);
			properties.Properties.Add(ShowCalendarNavigationProperty.Instance.Definition);
			properties.Properties.Add(ShowPeriodNavigationProperty.Instance.Definition);
			properties.Properties.Add(ShowCalendarSelectionProperty.Instance.Definition);
			properties.Properties.Add(ShowViewSelectionProperty.Instance.Definition);
			properties.Properties.Add(StartHourProperty.Instance.Definition);
			properties.Properties.Add(EndHourProperty.Instance.Definition);
			properties.Properties.Add(ItemsPerDayInMonthViewProperty.Instance.Definition);
			properties.Properties.Add(ReadonlyProperty.Instance.Definition);
			properties.Properties.Add(DayViewEnabledProperty.Instance.Definition);
			properties.Properties.Add(WeekViewEnabledProperty.Instance.Definition);
			properties.Properties.Add(WorkWeekViewEnabledProperty.Instance.Definition);
			properties.Properties.Add(MonthViewEnabledProperty.Instance.Definition);
			properties.Properties.Add(DefaultContentViewProperty.Instance.Definition);
			properties.Properties.Add(WeekStartDayProperty.Instance.Definition);
		}
	}
}
