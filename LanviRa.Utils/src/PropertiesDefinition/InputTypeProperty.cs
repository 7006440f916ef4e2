/*
 * Declares the input type enum property "InputType" as a singleton, reusing the attribute display
 * name.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class InputTypeProperty : Property<ATT.InputType_Enum>
    {
        public static readonly InputTypeProperty Instance = new InputTypeProperty();

        private InputTypeProperty() : base("InputType", ATT.InputType_DisplayName) { }
    }
}
