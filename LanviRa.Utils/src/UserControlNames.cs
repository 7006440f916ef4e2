/*
 * Collects user-control names as string constants, and groups under nested classes the property,
 * method and event names belonging to some of those controls. Member names often differ from their
 * values; for example, AccordionMenuUserControl holds SELDAZOAccordionMenu.
 */
namespace LanviRa.Utils
{
    public static class UserControlNames
    {
        /// <summary>
        /// Every value here except QueryViewer starts with SELDAZO. QueryViewer is the only
        /// unprefixed value and matches its member name exactly.
        /// </summary>
        public const string AccordionMenuUserControl = "SELDAZOAccordionMenu";
        public const string BeautifyUser = "SELDAZOControlBeautify";
        public const string HorizontalMenu = "SELDAZOHorizontalMenu";
        public const string DateRangePickerUserControl = "SELDAZODateRangePicker";
        public const string SELDAZOTagsViewerUserControl = "SELDAZOTagsViewer";
        public const string ListViewerUserControl = "SELDAZOListViewer";
        public const string RangeSliderUserControl = "SELDAZORangeSlider";
        public const string Popover = "SELDAZOPopOver";
        public const string QueryViewer = "QueryViewer";
        public const string SELDAZOContextHelpResponsive = "SELDAZOContextHelpResponsive";
        public const string SELDAZOGridExtensions = "SELDAZOGridExtensions";
        public const string SELDAZODesktopNotification = "SELDAZODesktopNotification";
        public const string CalendarView = "SELDAZOCalendarView";
        public const string SELDAZOPillViewer = "SELDAZOPillViewer";

        /// <summary>
        /// The GridExtensionProperties, GridExtensionMethods and GridExtensionEvents classes share
        /// the GridExtension prefix with SELDAZOGridExtensions. Their events ColumnOrderChanged and
        /// OrderByChanged use the same column-order and order-by terms as the SelectedColumnOrder
        /// and SelectedOrderBy properties.
        /// </summary>
        public static class GridExtensionProperties
        {
            public const string GridMetadata = "GridMetadata";
            public const string SelectedOrderBy = "SelectedOrderBy";
            public const string SelectedColumnOrder = "SelectedColumnOrder";
            public const string ShowColumnFiltersInFilterRow = "ShowColumnFiltersInFilterRow";
            public const string ClickedRowId = "ClickedRowId";
            /// <summary>
            /// Three properties end in ControlName and name the section, grid and container
            /// controls separately.
            /// </summary>
            public const string GridExtensionSectionControlName = "GridExtensionSectionControlName";
            public const string GridControlName = "GridControlName";
            public const string GridContainerControlName = "GridContainerControlName";
        }

        public static class GridExtensionMethods
        {
            public const string OpenRowDetails = "OpenRowDetails";
        }

        public static class GridExtensionEvents
        {
            public const string ColumnOrderChanged = "ColumnOrderChanged";
            public const string OrderByChanged = "OrderByChanged";
        }

        /// <summary>
        /// SelectedValues is the only property listed for collection-type controls.
        /// </summary>
        public static class CollectionControlTypeUserControlProperties
        {
            public const string SelectedValues = "SelectedValues";
        }

        /// <summary>
        /// Pills and ShowPillsOnly share the Pill term with the SELDAZOPillViewer control named
        /// above.
        /// </summary>
        public static class PillViewerProperties
        {
            public const string Pills = "Pills";
            public const string ShowPillsOnly = "ShowPillsOnly";
        }

        /// <summary>
        /// This class carries the value of CalendarView above, SELDAZOCalendarView, as its name,
        /// and splits that control's names into Methods, Events and Properties.
        /// </summary>
        public static class SELDAZOCalendarView
        {
            public static class Methods
            {
                /// <summary>
                /// Besides SetPeriodAppointments, the methods move the view (GoToDate, and next or
                /// previous period), switch it, or refresh it.
                /// </summary>
                public const string SetPeriodAppointments = "SetPeriodAppointments";
                public const string GoToDate = "GoToDate";
                public const string GoToNextPeriod = "GoToNextPeriod";
                public const string GoToPreviousPeriod = "GoToPreviousPeriod";
                public const string SwitchView = "SwitchView";
                public const string Refresh = "Refresh";
            }

            public static class Events
            {
                /// <summary>
                /// OnNewDraft and OnDraftCancelled share the Draft term with the DraftItem
                /// property. Item and action clicks match SelectedItem and ExecutedAction.
                /// </summary>
                public const string LoadCalendarEvents = "LoadCalendarEvents";
                public const string OnNewDraft = "OnNewDraft";
                public const string OnDraftCancelled = "OnDraftCancelled";
                public const string OnItemClicked = "OnItemClicked";
                public const string OnActionClicked = "OnActionClicked";
            }

            public static class Properties
            {
                public const string DraftItem = "DraftItem";
                public const string SelectedItem = "SelectedItem";
                public const string SelectedCalendar = "SelectedCalendar";
                public const string ExecutedAction = "ExecutedAction";
                public const string DateFrom = "DateFrom";
                public const string DateTo = "DateTo";
                public const string ShowHeader = "ShowHeader";
                public const string ShowCalendarNavigation = "ShowCalendarNavigation";
                public const string ShowPeriodNavigation = "ShowPeriodNavigation";
                public const string ShowCalendarSelection = "ShowCalendarSelection";
                public const string ShowViewSelection = "ShowViewSelection";
                public const string StartHour = "StartHour";
                public const string EndHour = "EndHour";
                public const string Readonly = "Readonly";
                /// <summary>
                /// The value spells Perday with a lowercase d, unlike the member name's PerDay.
                /// Under case-sensitive comparison only the value's spelling counts.
                /// </summary>
                public const string ItemsPerDayInMonthView = "ItemsPerdayInMonthView";
                /// <summary>
                /// The four ViewEnabled names cover day, week, work-week and month views.
                /// </summary>
                public const string DayViewEnabled = "DayViewEnabled";
                public const string WeekViewEnabled = "WeekViewEnabled";
                public const string WorkWeekViewEnabled = "WorkWeekViewEnabled";
                public const string MonthViewEnabled = "MonthViewEnabled";
                public const string WeekStartDay = "WeekStartDay";
            }
        }
    }
}
