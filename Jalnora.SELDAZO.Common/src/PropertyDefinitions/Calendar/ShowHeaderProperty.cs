using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
    /// <summary>
    /// Defines the class for GeneXus properties
    /// </summary>
    public class ShowHeaderProperty : Property<bool>
    {
        public const string PropertyName = "ShowHeader";

        /// <summary>
        /// Gets the singleton instance of the property.
        /// </summary>
        public static readonly ShowHeaderProperty Instance = new ShowHeaderProperty();

        /// <summary>
        /// Prevents a default instance of the <see cref="ShowHeaderProperty"/> class from being created.
        /// </summary>
        private ShowHeaderProperty() : base(PropertyName)
        {
            Category = "item\\UI Controls";
            // The header is shown by default.
            DefaultValue = true;
        }
    }
}
