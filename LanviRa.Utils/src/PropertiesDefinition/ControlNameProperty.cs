/*
 * Declares the string property "ControlName" as a singleton, reusing the HTML attribute display
 * name.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class ControlNameProperty : Property<string>
    {
        public static readonly ControlNameProperty Instance = new ControlNameProperty();

        private ControlNameProperty() : base("ControlName", HTMLATT.ControlName_DisplayName) { }
    }
}
