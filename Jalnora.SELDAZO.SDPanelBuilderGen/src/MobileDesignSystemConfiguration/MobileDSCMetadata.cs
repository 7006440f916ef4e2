/*
 * Maps the design-system metadata file onto classes for XmlSerializer: a mobileDSCMetadata root
 * holding preset and theme lists, with attributes mapped to fields. The list fields start out
 * empty, so an element left out of the XML gives an empty list rather than null.
 * MobileDSCController deserializes this once and then looks themes up by Name.
 */
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration
{
    [XmlRoot("mobileDSCMetadata")]
    public class MobileDSCMetadata
    {
        [XmlArray("presets")]
        [XmlArrayItem("preset")]
        public List<Preset> Presets = new List<Preset>();

        [XmlArray("themes")]
        [XmlArrayItem("theme")]
        public List<ThemeDefinition> Themes = new List<ThemeDefinition>();
    }
    public class Preset
    {
        [XmlAttribute("name")]
        public string Name; 
        [XmlAttribute("description")]
        public string Description;
        [XmlAttribute("theme")]
        public string ThemeName;
        [XmlAttribute("menuObjectName")]
        public string MenuObjectName;
        [XmlAttribute("colorSchemeName")]
        public string ColorSchemeName;
        [XmlAttribute("previewImage")]
        public string PreviewImageName;
        /// <summary>
        /// Computed rather than serialized: the preview image file name resolved under the
        /// design-system folder in the tools directory.
        /// </summary>
        [XmlIgnore]
        public string PreviewImage => 
            Path.Combine(LanviRa.Utils.Constants.ToolsDirectory, MobileDSCController.DSCFolderName, PreviewImageName);
    }

    public class ThemeDefinition {
        [XmlAttribute("name")]
        public string Name;
        /// <summary>
        /// Must parse with Version.Parse. It is compared with the version stored in the model to
        /// decide whether the theme needs reapplying.
        /// </summary>
        [XmlAttribute("version")]
        public string Version;
        [XmlAttribute("xpz")]
        public string XPZPath;
        [XmlAttribute("androidThemeName")]
        public string AndroidThemeName;
        [XmlAttribute("iosThemeName")]
        public string IOSThemeName;
        [XmlAttribute("loginObjectName")]
        public string LoginObjectName;
        [XmlAttribute("notAuthorizedObjectName")]
        public string NotAuthorizedObjectName;
        /// <summary>
        /// Derived from the two platform theme names, Android first. UpdateThemeObjects recolors
        /// the stylesheets of exactly these two theme objects.
        /// </summary>
        public string[] ThemeObjectNames => new string[] { AndroidThemeName, IOSThemeName };

        [XmlArray("menuvariants")]
        [XmlArrayItem("menuvariant")]
        public List<MenuVariant> MenuVariants = new List<MenuVariant>();
        [XmlArray("colors")]
        [XmlArrayItem("color")]
        public List<ThemeColor> Colors = new List<ThemeColor>();
        /// <summary>
        /// The first scheme is taken as the default palette that theme images and stylesheets were
        /// drawn in.
        /// </summary>
        [XmlArray("colorSchemes")]
        [XmlArrayItem("scheme")]
        public List<LanviRa.Utils.ColorScheme> ColorSchemes = new List<LanviRa.Utils.ColorScheme>();
        [XmlArray("images")]
        [XmlArrayItem("image")]
        public List<ImageDefinition> Images = new List<ImageDefinition>();
        [XmlArray("gamObjects")]
        [XmlArrayItem("gamObject")]
        public List<string> GAMObjects = new List<string>();
        /// <summary>
        /// Objects named here are imported only when missing from the KB.
        /// </summary>
        [XmlArray("onlyImportOnceObjects")]
        [XmlArrayItem("objectName")]
        public List<string> OnlyImportOnceObjects = new List<string>();
    }

    public class MenuVariant
    {
        /// <summary>
        /// Matched against the chosen MenuObjectName. Preview is a file name relative to the
        /// design-system folder.
        /// </summary>
        [XmlAttribute("objectName")]
        public string ObjectName;
        [XmlAttribute("description")]
        public string Description;
        [XmlAttribute("preview")]
        public string Preview;
    }
}
