using System;
using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
    /// <summary>
    /// Defines the class for GeneXus properties
    /// </summary>
    public class StartHourProperty : Property<int>
    {
        public const String PropertyName = "StartHour";

        /// <summary>
        /// Gets the singleton instance of the property.
        /// </summary>
        public static readonly StartHourProperty Instance = new StartHourProperty();

        /// <summary>
        /// Prevents a default instance of the <see cref="StartHourProperty"/> class from being created.
        /// </summary>
        private StartHourProperty() : base(PropertyName)
        {
            Category = "item\\UI Controls";
            // The first hour defaults to 8, giving an 8 to 20 range with EndHour's default; the
            // order of the two hours is not enforced here.
            DefaultValue = 8;
        }
    }
}
