using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
    /// <summary>
    /// Defines the class for GeneXus properties
    /// </summary>
    public class ShowCalendarNavigationProperty : Property<bool>
    {
        public const string PropertyName = "ShowCalendarNavigation";

        /// <summary>
        /// Gets the singleton instance of the property.
        /// </summary>
        public static readonly ShowCalendarNavigationProperty Instance = new ShowCalendarNavigationProperty();

        /// <summary>
        /// Prevents a default instance of the <see cref="ShowCalendarNavigationProperty"/> class from being created.
        /// </summary>
        private ShowCalendarNavigationProperty() : base(PropertyName)
        {
            Category = "item\\UI Controls";
            // Calendar navigation is shown by default.
            DefaultValue = true;
        }
    }
}
