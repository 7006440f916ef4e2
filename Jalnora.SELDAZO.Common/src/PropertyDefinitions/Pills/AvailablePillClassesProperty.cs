/*
 * Defines a singleton string property under the General category whose default is a
 * comma-separated list of pill class names; the protected constructor runs once through the static
 * Instance.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Pills
{
    /// <summary>
    /// The comma-separated list of class names offered for pills; the order here is the default
    /// order.
    /// </summary>
    public class AvailablePillClassesProperty : Property<string>
    {
        public const string PropertyName = "AvailablePillClasses";

        protected AvailablePillClassesProperty() : base(PropertyName)
        {
            Category = @"\General";
            // Thirteen names are joined into one string with no spaces after the commas, so code
            // that splits it on commas gets them in this order.
            DefaultValue = "K2BT_PillDefault," +
                           "K2BT_PillSuccess,K2BT_PillMessage,K2BT_PillWarning,K2BT_PillError," +
                           "K2BT_PillIconSuccess,K2BT_PillIconMessage,K2BT_PillIconWarning,K2BT_PillIconError," +
                           "K2BT_PillLightSuccess,K2BT_PillLightMessage,K2BT_PillLightWarning,K2BT_PillLightError";
        }

        public static readonly AvailablePillClassesProperty Instance = new AvailablePillClassesProperty();
    }
}
