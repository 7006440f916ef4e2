/*
 * Declares the control values property "ControlValues" with a custom GXTXVAL value type, exposed
 * as a singleton along with its PropDefinition.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class ControlValuesProperty : Property<CT_GXTXVAL_type>
    {
        public static PropDefinition PropertyDefinition
        {
            get
            {
                return Instance.Definition;
            }
        }
        public static ControlValuesProperty Instance { get; private set; }
        static ControlValuesProperty()
        {
            Instance = new ControlValuesProperty();
        }
        private ControlValuesProperty() : base("ControlValues", Artech.Genexus.Common.Properties.HTMLATT.Values_DisplayName) { }
    }
}
