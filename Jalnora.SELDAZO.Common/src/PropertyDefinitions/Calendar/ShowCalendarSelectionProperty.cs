using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
    /// <summary>
    /// Defines the class for GeneXus properties
    /// </summary>
    public class ShowCalendarSelectionProperty : Property<bool>
    {
        public const string PropertyName = "ShowCalendarSelection";

        /// <summary>
        /// Gets the singleton instance of the property.
        /// </summary>
        public static readonly ShowCalendarSelectionProperty Instance = new ShowCalendarSelectionProperty();

        /// <summary>
        /// Prevents a default instance of the <see cref="ShowCalendarSelectionProperty"/> class from being created.
        /// </summary>
        private ShowCalendarSelectionProperty() : base(PropertyName)
        {
            Category = "item\\UI Controls";
            // Calendar selection is shown by default.
            DefaultValue = true;
        }
    }
}
