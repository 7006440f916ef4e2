using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
    /// <summary>
    /// Defines the class for GeneXus properties
    /// </summary>
    public class ReadonlyProperty : Property<bool>
    {
        public const string PropertyName = "Readonly";

        /// <summary>
        /// Gets the singleton instance of the property.
        /// </summary>
        public static readonly ReadonlyProperty Instance = new ReadonlyProperty();

        /// <summary>
        /// Prevents a default instance of the <see cref="ReadonlyProperty"/> class from being created.
        /// </summary>
        private ReadonlyProperty() : base(PropertyName)
        {
            Category = "item\\Behavior";
            // Defaults to false, so the calendar is editable unless this is set.
            DefaultValue = false;
        }
    }
}
