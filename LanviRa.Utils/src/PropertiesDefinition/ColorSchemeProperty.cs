using Artech.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    /// <summary>
    /// Hidden string property for the color scheme name, kept per version under the LanviRa themes
    /// category.
    /// </summary>
    public class ColorSchemeProperty : Property<string>
    {
        public static PropDefinition PropertyDefinition
        {
            get
            {
                return Instance.Definition;
            }
        }

        public static ColorSchemeProperty Instance { get; private set; }
        static ColorSchemeProperty()
        {
            Instance = new ColorSchemeProperty();
        }
        private ColorSchemeProperty() : base("LanviRa_ColorSchemeName", "Color scheme")
        {
            // An empty default means no scheme is selected, rather than a null value.
            DefaultValue = "";
            Category = "Version\\LanviRa\\Themes";
            // Kept out of the property grid, so it is only set from code.
            Visible = false;
        }
    }
}
