/*
 * Declares the control type enum property "ControlType" as a singleton, defaulting to EDIT.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class ControlTypeProperty : Property<ATT.ControlType_Enum>
    {
        public static readonly ControlTypeProperty Instance = new ControlTypeProperty();

        private ControlTypeProperty() : base("ControlType", ATT.ControlType_DisplayName)
        {
            // ValuesType names the type that lists the allowed choices for this enum property.
            ValuesType = typeof(ATT.ControlType_Values);
            DefaultValue = ATT.ControlType_Enum.EDIT;
        }
    }
}
