/*
 * Declares the enum property "DefaultWebFormEditor", exposed as a singleton plus its
 * PropDefinition, with Classic_Editor as the default.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class DefaultWebFormEditorProperty : Property<MODEL.DefaultWebFormEditor_Enum>
    {
        public static PropDefinition PropertyDefinition
        {
            get
            {
                return Instance.Definition;
            }
        }
        public static DefaultWebFormEditorProperty Instance { get; private set; }
        static DefaultWebFormEditorProperty()
        {
            Instance = new DefaultWebFormEditorProperty();
        }
        private DefaultWebFormEditorProperty() : base("DefaultWebFormEditor", MODEL.DefaultWebFormEditor_DisplayName)
        {
            // ValuesType names the type holding the choices; DefaultValue applies whenever no
            // value has been stored.
            ValuesType = typeof(MODEL.DefaultWebFormEditor_Values);
            DefaultValue = MODEL.DefaultWebFormEditor_Enum.Classic_Editor;
        }
    }
}
