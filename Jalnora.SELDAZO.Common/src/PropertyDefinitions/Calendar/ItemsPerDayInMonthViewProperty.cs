using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
    /// <summary>
    /// Defines the class for GeneXus properties
    /// </summary>
    public class ItemsPerDayInMonthViewProperty : Property<int>
    {
        public const string PropertyName = "ItemsPerDayInMonthView";

        /// <summary>
        /// Gets the singleton instance of the property.
        /// </summary>
        public static readonly ItemsPerDayInMonthViewProperty Instance = new ItemsPerDayInMonthViewProperty();

        /// <summary>
        /// Prevents a default instance of the <see cref="ItemsPerDayInMonthViewProperty"/> class from being created.
        /// </summary>
        private ItemsPerDayInMonthViewProperty() : base(PropertyName)
        {
            Category = "item\\UI Controls";
            // At most 8 items per day are the default in month view; no range is enforced here.
            DefaultValue = 8;
        }
    }
}
