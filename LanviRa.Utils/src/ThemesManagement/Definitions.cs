/*
 * Reads a Resources.xml file from the LanviRa packages folder once, then builds a name-keyed
 * dictionary of importable themes from its Theme elements and fills the public default fields from
 * the attributes of its Themes element. The defaults and the auxiliary resources name are set only
 * as a side effect of the first access to ThemesToImportList. Until GetAllAvailableThemes or
 * GetTheme with a non-null name has run, those fields hold null or the enum's zero value. Color
 * schemes and images by color come from DesignSystemCfg, not from the XML. Images are read
 * separately from Image elements.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.IO;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.PropertiesDefinition;

namespace LanviRa.Utils.ThemesManagement
{
    public static class Definitions
    {
        /// <summary>
        /// Null until ThemesToImportList is first built.
        /// </summary>
        private static string m_auxiliaryResources;
        private static XmlDocument m_resourcesDocument;
        /// <summary>
        /// These four defaults are written only while ThemesToImportList is being built, from
        /// attributes of the Themes element.
        /// </summary>
        public static string DefaultThemeName;
        public static DesignSystemFamily DefaultUXInteraction;
        public static string DefaultUIHTML;
        public static DesignSystemFamily DefaultUIHtmlInteraction;

        /// <summary>
        /// Returns null unless ThemesToImportList has already been accessed.
        /// </summary>
        public static string GetAuxiliaryResourcesFileName()
        {
            return m_auxiliaryResources;
        }
        public static XmlDocument ResourcesDocument
        {
            get
            {
                // The field is assigned before Load runs. If Load throws, later accesses return
                // that unloaded document instead of trying again.
                if (m_resourcesDocument == null)
                {
                    // Path.Combine keeps the backslash inside the relative part, so the file is
                    // expected at PackagesPath\LanviRa\Resources.xml.
                    string resourcesPath = System.IO.Path.Combine(PathHelper.PackagesPath, "LanviRa\\Resources.xml");
                    m_resourcesDocument = new XmlDocument();
                    m_resourcesDocument.Load(resourcesPath);
                }
                return m_resourcesDocument;
            }
        }
        static Dictionary<string, ThemeToImport> m_ThemesToImportList;
        static Dictionary<string, ThemeToImport> ThemesToImportList
        {
            get
            {
                if (m_ThemesToImportList == null)
                {
                    // The dictionary is stored before it is filled. If any theme fails to parse,
                    // later accesses return the partial dictionary and skip the loading.
                    m_ThemesToImportList = new Dictionary<string, ThemeToImport>();
                    // Takes the first Themes element at any depth. Each attribute is read through
                    // the indexer and .Value, so a missing one throws NullReferenceException.
                    // Enum.Parse is case-sensitive and throws on a name that is not a member.
                    XmlNode aux = ResourcesDocument.SelectSingleNode("//Themes");
                    m_auxiliaryResources = aux.Attributes["auxilaryResources"].Value;
                    DefaultThemeName = aux.Attributes["default"].Value;
                    DefaultUXInteraction = (DesignSystemFamily)Enum.Parse(typeof(DesignSystemFamily), aux.Attributes["defaultUXInteraction"].Value);
                    DefaultUIHTML = aux.Attributes["defaultUIHTML"].Value;
                    DefaultUIHtmlInteraction = (DesignSystemFamily)Enum.Parse(typeof(DesignSystemFamily), aux.Attributes["defaultUIHtmlInteraction"].Value);

                    // "//Theme" matches Theme elements anywhere in the document, not only under
                    // Themes. Add throws ArgumentException when two themes share a Name, and the
                    // keys are case-sensitive.
                    foreach (XmlNode themeToImport in ResourcesDocument.SelectNodes("//Theme"))
                    {
                        string themeName = GetThemeName(themeToImport);
                        // GetStylesToRemove returns a lazy iterator bound to this XmlNode, so the
                        // StyleToRemove children are queried again each time the result is
                        // enumerated.
                        ThemeToImport oTheme = new ThemeToImport(themeName, GetVersion(themeToImport), GetXpz(themeToImport), GetPreviewPath(themeToImport), GetStylesToRemove(themeToImport), GetStyleType(themeToImport), GetDesignSystemFamily(themeToImport));
                        oTheme.LoadConvertions(themeToImport);
                        m_ThemesToImportList.Add(themeName, oTheme);
                    }
                }
                return m_ThemesToImportList;
            }
        }
        public static IEnumerable<ThemeToImport> GetAllAvailableThemes()
        {
            return ThemesToImportList.Values;
        }
        public static ThemeToImport GetTheme(string themeName)
        {
            // A null name returns null without loading the list. An unknown name throws
            // KeyNotFoundException from the indexer.
            if (themeName == null)
            {
                return null;
            }
            return ThemesToImportList[themeName];
        }
        static string GetPreviewPath(XmlNode themeNode)
        {
            // Optional attribute; null when absent.
            return themeNode.Attributes["Preview"]?.Value;
        }
        /// <summary>
        /// Deferred: yields the inner text of each direct StyleToRemove child, re-running the query
        /// on every enumeration.
        /// </summary>
        public static IEnumerable<string> GetStylesToRemove(XmlNode themeNode)
        {
            foreach (XmlNode styleNode in themeNode.SelectNodes("StyleToRemove"))
            {
                yield return styleNode.InnerText;
            }
        }

        /// <summary>
        /// Reads DesignSystemCfg rather than Resources.xml. Returns null for an unknown theme,
        /// otherwise the Clone of the scheme named by ActualDefaultColorSchemeName.
        /// </summary>
        public static LanviRa.Utils.ColorScheme GetDefaultColorScheme(string themeName)
        {
            LanviRa.Utils.ColorScheme defaultColorScheme = null;

            DscTheme theme = DesignSystemCfg.DesignSystemCfg.GetTheme(themeName);
            if (theme != null)
            {
                defaultColorScheme = theme.GetColorScheme(theme.ActualDefaultColorSchemeName).Clone();
            }

            return defaultColorScheme;
        }
        static List<ThemeImage> m_images;
        public static List<ThemeImage> Images
        {
            get
            {
                if (m_images == null)
                {
                    m_images = new List<ThemeImage>();
                    // ".//Image" from the document node matches Image elements anywhere in the
                    // file. Both name and color are required, or the loop throws.
                    foreach (XmlNode imageXmlNode in ResourcesDocument.SelectNodes(".//Image"))
                    {
                        m_images.Add(new ThemeImage((imageXmlNode.Attributes["name"].Value), imageXmlNode.Attributes["color"].Value));
                    }
                }
                return m_images;
            }
        }

        /// <summary>
        /// Nothing runs until the result is enumerated. A null theme or color yields an empty
        /// sequence. The match uses ordinal string equality, so for color "Primary" only images
        /// whose ColorName is exactly "Primary" are returned.
        /// </summary>
        public static IEnumerable<string> GetImagesWithColor(DscTheme theme, string color)
        {
            if (theme != null && color != null)
            {
                foreach (ImageDescription imageDescription in theme.ActualImages.FindAll(x => x.ColorName == color))
                {
                    yield return imageDescription.Name;
                }
            }
        }
        public static IEnumerable<string> GetImagesWithColor(string themeName, string color)
        {
            // Passes on whatever the name lookup returns, so a null theme gives an empty sequence.
            return GetImagesWithColor(DesignSystemCfg.DesignSystemCfg.GetTheme(themeName), color);
        }
        static string GetThemeName(XmlNode themeNode)
        {
            return themeNode.Attributes["Name"].Value;
        }
        static string GetDesignSystemFamily(XmlNode themeNode)
        {
            // A missing attribute becomes an empty string, which ThemeToImport.UX fails to parse,
            // so it falls back to matching on the name.
            return themeNode.Attributes["DesignSystemFamily"]?.Value ?? string.Empty;
        }
        static Version GetVersion(XmlNode themeNode)
        {
            // Version(string) needs at least major.minor: "1.2" parses, while "1" or a missing
            // attribute throws.
            return new Version(themeNode.Attributes["Version"].Value);
        }
        static string GetXpz(XmlNode themeNode)
        {
            return themeNode.Attributes["Xpz"].Value;
        }
        static StyleTypes GetStyleType(XmlNode themeNode)
        {
            string styleType = themeNode.Attributes["type"]?.Value;
            if (styleType == null)
            {
                // With no type attribute, the style is treated as StyleTypes.Theme.
                styleType = StyleTypes.Theme.ToString();
            }
            return EnumUtils.ParseEnum<StyleTypes>(styleType);
        }

    }
}
