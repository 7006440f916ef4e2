using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
    /// <summary>
    /// Defines the class for GeneXus properties
    /// </summary>
    public class ShowViewSelectionProperty : Property<bool>
    {
        public const string PropertyName = "ShowViewSelection";

        /// <summary>
        /// Gets the singleton instance of the property.
        /// </summary>
        public static readonly ShowViewSelectionProperty Instance = new ShowViewSelectionProperty();

        /// <summary>
        /// Prevents a default instance of the <see cref="ShowViewSelectionProperty"/> class from being created.
        /// </summary>
        private ShowViewSelectionProperty() : base(PropertyName)
        {
            Category = "item\\UI Controls";
            // The view selector is shown by default.
            DefaultValue = true;
        }
    }
}
