using System;
using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
    /// <summary>
    /// Defines the class for GeneXus properties
    /// </summary>
    public class EndHourProperty : Property<int>
    {
        public const String PropertyName = "EndHour";

        /// <summary>
        /// Gets the singleton instance of the property.
        /// </summary>
        public static readonly EndHourProperty Instance = new EndHourProperty();

        /// <summary>
        /// Prevents a default instance of the <see cref="EndHourProperty"/> class from being created.
        /// </summary>
        private EndHourProperty() : base(PropertyName)
        {
            Category = "item\\UI Controls";
            // The calendar's last hour defaults to 20; nothing here checks it against StartHour or
            // limits its range.
            DefaultValue = 20;
        }
    }
}
