using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
    /// <summary>
    /// Defines the class for GeneXus properties
    /// </summary>
    public class ShowPeriodNavigationProperty : Property<bool>
    {
        public const string PropertyName = "ShowPeriodNavigation";

        /// <summary>
        /// Gets the singleton instance of the property.
        /// </summary>
        public static readonly ShowPeriodNavigationProperty Instance = new ShowPeriodNavigationProperty();

        /// <summary>
        /// Prevents a default instance of the <see cref="ShowPeriodNavigationProperty"/> class from being created.
        /// </summary>
        private ShowPeriodNavigationProperty() : base(PropertyName)
        {
            Category = "item\\UI Controls";
            // Period navigation is shown by default.
            DefaultValue = true;
        }
    }
}
