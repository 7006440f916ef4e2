/*
 * Reads an XML file of mobile design-system presets and themes from the tools directory once and
 * caches it, then answers preset, menu-variant, color and color-scheme queries from it. GetPreview
 * loads the HTML preview of the chosen menu variant, fills in the CSS color placeholder, recolors
 * tagged PNG images and swaps in the app icon. ApplyChanges saves the options to the panel
 * designer settings and imports the theme's xpz. It then recolors the theme stylesheets and
 * images, builds the main SD panel from the menu object, points the platform settings at the theme
 * and records the applied theme version as a model property. The options must be saved first,
 * because UpdateThemeObjects and UpdateGAMObjectReferencesInModel read them back through
 * GetLastSavedOptions instead of taking them as an argument. CheckThemeDefinition runs
 * ApplyChanges again when the stored version is older than the metadata's version.
 */
using Artech.Architecture.BL.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Packages.Patterns.WorkWithDevices;
using Artech.Udm.Framework;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Artech.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.WorkWithDevices.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using System.Xml.Xsl;
using LanviRa.Resources;
using Constants=LanviRa.Utils.Constants;
using Messages = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration
{
    public static class MobileDSCController
    {
        public const string DSCFolderName = "MobileDesignSystemConfiguration";
        private const string MobileDSCMetadataFileName = "MobileDSCMetadata.xml";
        private const string ColorsStylePlaceHolder = @"--K2BT_Colors_CSS--";

        private static readonly string MobileDSCMetadataPath = Path.Combine(Constants.ToolsDirectory, DSCFolderName, MobileDSCMetadataFileName);
        /// <summary>
        /// Set only by the Metadata getter on first access and never reset here, so the file is
        /// parsed once and later edits to it are not picked up.
        /// </summary>
        private static MobileDSCMetadata m_metadata = null;
        private static MobileDSCMetadata Metadata
        {
            get
            {
                if (m_metadata == null)
                {
                    m_metadata = LoadMetadata();
                }
                return m_metadata;
            }
        }

        private static MobileDSCMetadata LoadMetadata()
        {
            MobileDSCMetadata metadata = null;
            XmlSerializer serializer = new XmlSerializer(typeof(MobileDSCMetadata));
            using (TextReader reader = new StreamReader(MobileDSCMetadataPath))
            {
                metadata = serializer.Deserialize(reader) as MobileDSCMetadata;
            }
            // Gives every color scheme of every theme a reference to that theme's color list, so
            // code that holds only a scheme can reach the color definitions.
            foreach (var theme in metadata.Themes)
            {
                foreach (var colorScheme in theme.ColorSchemes)
                {
                    colorScheme.ColorsDefinition = theme.Colors;
                }
            }
            return metadata;
        }

        public static List<Preset> GetAllPresetOptions()
        {
            return Metadata.Presets;
        }

        public static List<MenuVariant> GetMenuVariantsForTheme(string themeName)
        {
            // An unknown theme name yields a new empty list rather than null; the two methods
            // below follow the same rule.
            return Metadata.Themes.FirstOrDefault(t => t.Name == themeName)?.MenuVariants ?? new List<MenuVariant>();
        }

        public static List<LanviRa.Utils.DesignSystemCfg.ThemeColor> GetThemeColors(string themeName)
        {
            return Metadata.Themes.FirstOrDefault(t => t.Name == themeName)?.Colors ?? new List<LanviRa.Utils.DesignSystemCfg.ThemeColor>();
        }

        public static List<LanviRa.Utils.ColorScheme> GetColorSchemes(string themeName)
        {
            return Metadata.Themes.FirstOrDefault(t => t.Name == themeName)?.ColorSchemes ?? new List<LanviRa.Utils.ColorScheme>();
        }

        public static string GetPreview(MobileDSCOptions result, Artech.Architecture.Common.Objects.KBModel model)
        {
            // Matches the theme by name, then the menu variant whose object name equals the chosen
            // menu object.
            var menuvariant = Metadata.Themes.FirstOrDefault(t => t.Name == result.ThemeName).MenuVariants
                                .FirstOrDefault(mv => mv.ObjectName == result.MenuObjectName);
            if (menuvariant != null)
            {
                // The variant's Preview value is a file name relative to the design-system folder
                // in the tools directory.
                string PreviewFileName = Path.Combine(Constants.ToolsDirectory, DSCFolderName, menuvariant.Preview);
                string htmlSource = File.ReadAllText(PreviewFileName);
                // The placeholder is replaced as plain text first; the next two steps parse the
                // page with XmlDocument, so the preview file must be well-formed XML.
                htmlSource = UpdateColorDefinitionInCSS(result, htmlSource);
                htmlSource = UpdateImagesColors(result, htmlSource);
                htmlSource = UpdateUserImages(result, model, htmlSource);
                return htmlSource;
            }
            else
            {
                // When no variant matches, the caller gets an empty string instead of HTML.
                return string.Empty;
            }
        }

        private static string UpdateUserImages(MobileDSCOptions result, KBModel model, string htmlSource)
        {
            // If no icon file and no icon object are set, the HTML is returned as it is, without
            // being parsed.
            if (!string.IsNullOrEmpty(result.AppIconMenuImagePath) || result.AppIconMenuObject != null)
            {
                string backgroundRepresentation;
                // A file path takes precedence over a KB image object. The file bytes are embedded
                // under a PNG data-URL prefix whatever the file's real format is.
                if (!string.IsNullOrEmpty(result.AppIconMenuImagePath))
                {
                    backgroundRepresentation = @"data:image/png;base64," + Convert.ToBase64String(File.ReadAllBytes(result.AppIconMenuImagePath));
                }
                else
                {
                    var image = result.AppIconMenuObject.GetKBObject(model) as Image;
                    // Prefers the image variant whose theme reference names the selected theme and
                    // falls back to the first variant.
                    backgroundRepresentation = LanviRa.Utils.ImageHandling.ImageUtils.GetImageItemUrlEncoding(image.LocalizableImagePart.Images.FirstOrDefault(i => i.ThemeReference?.GetName(model) == result.ThemeName) ??
                                                image.LocalizableImagePart.Images.FirstOrDefault());
                }
                var doc = new XmlDocument();
                doc.LoadXml(htmlSource);
                // The XPath compares the whole class attribute, so an img whose class list holds
                // more than "menu-app-icon" is not matched.
                foreach (XmlNode nodo in doc.SelectNodes(@"//img[@class='menu-app-icon']")) {
                    nodo.Attributes["src"].Value = backgroundRepresentation;
                }
                return doc.OuterXml;
            }
            return htmlSource;
        }

        /// <summary>
        /// Recolours embedded PNGs tagged with data-lanvira-color from the theme's first colour
        /// scheme to the user's selected colour. Identical image payloads are converted once and
        /// reused through colorDic.
        /// </summary>
        private static string UpdateImagesColors(MobileDSCOptions result, string htmlSource)
        {
            var doc = new XmlDocument();
            doc.LoadXml(htmlSource);
            // The first scheme of the theme is taken as the palette the embedded images were drawn
            // in, and is the source color for the conversion.
            LanviRa.Utils.ColorScheme currentColorScheme = GetColorSchemes(result.ThemeName).First();
            Dictionary<string, string> colorDic = new Dictionary<string, string>();
            foreach (XmlNode nodo in doc.SelectNodes(@"//img[@data-lanvira-color]"))
            {
                // The raw base64 payload, without its data-URL prefix, is both the conversion
                // input and the cache key.
                string imageContent = nodo.Attributes["src"].Value.Replace("data:image/png;base64,", string.Empty);
                string destImageContent;
                // The cache is keyed by payload alone, so a later image with the same payload
                // reuses the earlier result whatever its color attribute says.
                if (colorDic.ContainsKey(imageContent))
                {
                    destImageContent = colorDic[imageContent];
                }
                else
                {
                    string colorName = nodo.Attributes["data-lanvira-color"].Value;
                    // First throws if the color name is missing from either the default scheme or
                    // the selected colors.
                    string defColor = currentColorScheme.Colors.First(c => c.Name == colorName).HtmlColorString(); ;
                    string newColor = result.SelectedColors.First(c => c.Name == colorName).Value;
                    destImageContent = LanviRa.Utils.ImageHandling.ImageUtils.ConvertBase64PNGImageColor(defColor, newColor, imageContent);
                    colorDic[imageContent] = destImageContent;
                }
                nodo.Attributes["src"].Value = @"data:image/png;base64," + destImageContent;
            }
            return doc.OuterXml;
        }

        private static string UpdateColorDefinitionInCSS(MobileDSCOptions result, string htmlSource)
        {
            // Example: selected colors primary=#112233 and accent=#abcdef give
            // ":root{--color-primary:#112233;--color-accent:#abcdef}".
            string cssColor = @":root{" +
                              string.Join(";", result.SelectedColors.Select(c => $"--color-{c.Name}:{c.Value}").ToArray()) +
                              @"}";
            // Replaces every occurrence of the placeholder; if the page has none, it is returned
            // unchanged.
            htmlSource = htmlSource.Replace(ColorsStylePlaceHolder, cssColor);
            return htmlSource;
        }

        /// <summary>
        /// A missing version property reads as 0.0. Version compares by component, so stored "1.9"
        /// against metadata "1.10" returns false.
        /// </summary>
        internal static bool IsUpToDateThemeDefinition(KBModel model)
        {
            MobileDSCOptions options = GetLastSavedOptions(model);
            return GetThemeVersion(model, options.ThemeName) >= Version.Parse(Metadata.Themes.FirstOrDefault(t => t.Name == options.ThemeName).Version);
        }

        internal static void CheckThemeDefinition(KBModel model)
        {
            MobileDSCOptions options = GetLastSavedOptions(model);
            // Reapplies the last saved options only when the stored version is lower, so calling
            // this repeatedly after an update does nothing more.
            if (GetThemeVersion(model, options.ThemeName) < Version.Parse(Metadata.Themes.FirstOrDefault(t => t.Name == options.ThemeName).Version))
            {
                ApplyChanges(model, options);
            }
        }

        public static MobileDSCOptions GetLastSavedOptions(KBModel model)
        {
            // Falls back to options built from the first preset when the settings hold none.
            return SDPanelDesignerSettings.Get(model).MobileDSCOptions ?? GetDefaultOptions();
        }

        public static MobileDSCOptions GetDefaultOptions()
        {
            MobileDSCOptions result = new MobileDSCOptions();
            result.LoadFromPreset(Metadata.Presets.First());
            return result;
        }

        public static void ApplyChanges(Artech.Architecture.Common.Objects.KBModel model, MobileDSCOptions options)
        {
            SaveOptions(model, options);
            // Others
            if (!model.GetPropertyValue<bool>("EnableIntegratedSecurity") && options.ImportGAMObjects) {
                SELDAZOOutput.Warning(Messages.SDGAMObjectsNotimportedWarning);
            }
            // Update theme
            UpdateThemeObjects(model, true);
            // Runs before UpdateMainProgram because it can set AppIconMenuObject to SDLoginLogo.
            // With that name, UpdateMainProgram skips its own icon substitution.
            UpdateApplicationLogoImage(model, options);
            // Update main program
            UpdateMainProgram(model, options);

            UpdateWorkWithDevicesPatternSettings(model, options);
            if (options.ImportGAMObjects)
            {
                // Follows the theme import, which brings in the login and not-authorized panels
                // this step looks up by name.
                UpdateGAMObjectReferencesInModel(model);
            }
            // Save theme version
            SetThemeVersion(model, options.ThemeName, Version.Parse(Metadata.Themes.First(t => t.Name == options.ThemeName).Version));
            // Persists the model property values set by the steps above, including the theme
            // version.
            model.Save();
        }

        private static void SaveOptions(Artech.Architecture.Common.Objects.KBModel model, MobileDSCOptions options)
        {
            var settings = SDPanelDesignerSettings.Get(model);
            settings.MobileDSCOptions = options;
            settings.Save();
        }

        private static void UpdateApplicationLogoImage(Artech.Architecture.Common.Objects.KBModel model, MobileDSCOptions options)
        {
            // Acts only for an icon file path and only when an SDLoginLogo image object already
            // exists; otherwise nothing changes.
            if (!string.IsNullOrEmpty(options.AppIconMenuImagePath))
            {
                var sdLoginLogo = Image.Get(model, "SDLoginLogo");
                if (sdLoginLogo != null)
                {
                    // Clears every existing image item, so the logo holds only the new file.
                    sdLoginLogo.LocalizableImagePart.Images.RemoveAll(x => true);
                    var newImageItem = new ImageItem(model) {
                        Image = SingleImage.FromFile(model, options.AppIconMenuImagePath)
                    };
                    sdLoginLogo.LocalizableImagePart.Images.Add(newImageItem);
                    sdLoginLogo.Save();
                    // Changes the caller's options object and saves it again, so later steps and
                    // later sessions use the KB image instead of the file path.
                    options.AppIconMenuObject = new LocalizableImageReference(sdLoginLogo.Key);
                    SaveOptions(model, options);
                }
            }
        }

        private static void UpdateGAMObjectReferencesInModel(KBModel model)
        {
            // Reads the saved options rather than taking them as a parameter, so SaveOptions must
            // have run first.
            MobileDSCOptions options = GetLastSavedOptions(model);
            ThemeDefinition themeDefinition = Metadata.Themes.FirstOrDefault(t => t.Name == options.ThemeName);
            var nativeLogin = SDPanel.Get(model, new QualifiedName(themeDefinition.LoginObjectName));
            var nativeNotAllowed = SDPanel.Get(model, new QualifiedName(themeDefinition.NotAuthorizedObjectName));
            
            // Each model property is set only when its panel exists, which leaves an earlier value
            // in place otherwise.
            if (nativeLogin != null)
            {
                model.SetPropertyValue("IntegratedSecurityLoginSD",new KBObjectReference(nativeLogin));
            }
            if (nativeNotAllowed != null)
            {
                model.SetPropertyValue("IntegratedSecurityNotAuthorizedSD", new KBObjectReference(nativeNotAllowed));
            }
        }

        private static void UpdateWorkWithDevicesPatternSettings(KBModel model, MobileDSCOptions options)
        {
            ThemeDefinition themeDefinition = Metadata.Themes.FirstOrDefault(t => t.Name == options.ThemeName);
            var kbSettings = PatternSettings.Get(model, PatternEngine.GetPatternDefinition(Constants.WorkWithDevicesGuid));
            var settings = WorkWithDevicesSettings.Get(model);
            // Every Android and Apple platform gets the theme object for its own OS. Navigation
            // switches to "Slide" only when a main object is being generated.
            foreach (var androidPlatform in settings.Platforms.Where(p => p.OS == "Android"))
            {
                androidPlatform.Theme = Theme.Get(model, themeDefinition.AndroidThemeName);
                if (!string.IsNullOrEmpty(options.MainObjectName))
                {
                    androidPlatform.NavigationStyle = "Slide";
                }
            }
            foreach (var iosPlatform in settings.Platforms.Where(p => p.OS == "Apple"))
            {
                iosPlatform.Theme = Theme.Get(model, themeDefinition.IOSThemeName);
                if (!string.IsNullOrEmpty(options.MainObjectName))
                {
                    iosPlatform.NavigationStyle = "Slide";
                }
            }
            // The changes reach the KB only after they are written back into the pattern settings
            // object and that object is saved.
            settings.SaveTo(kbSettings);
            kbSettings.Save();
        }

        private static string GetXPZPathForTheme(string themeName)
        {
            // Theme xpz files resolve under a fixed resources subfolder of the tools directory,
            // not the design-system folder that holds the metadata.
            string ProgramFiles =  Path.Combine(Constants.ToolsDirectory, @"K2BObjectDesigner\SD Panel Designer\Resources");
            return Path.Combine(ProgramFiles, Metadata.Themes.FirstOrDefault(t => t.Name == themeName).XPZPath);
        }
        private static ImportExport.Xpz GetThemeXPZ(MobileDSCOptions options){
            return new ImportExport.Xpz(GetXPZPathForTheme(options.ThemeName));
        }
    
        private static void UpdateMainProgram(Artech.Architecture.Common.Objects.KBModel model, MobileDSCOptions options)
        {
            // With no main object name, no panel is created or touched.
            if (!string.IsNullOrEmpty(options.MainObjectName))
            {
                SDPanel sdPanel = SDPanel.Get(model, new QualifiedName(options.MainObjectName));
                // An existing panel is kept, with a warning, unless OverwriteMainProgram is set;
                // in that case it is reimported in place.
                if (sdPanel != null && !options.OverwriteMainProgram) {
                    SELDAZOOutput.Warning(string.Format(Messages.MainSDPanelAlreadyExists, options.MainObjectName));
                    return;
                }
                if (sdPanel == null)
                {
                    sdPanel = new SDPanel(model);
                }
                // Main program MenuObject
                string xmlSDPanel = GetThemeXPZ(options).GetObjectXml(new QualifiedName(options.MenuObjectName)).OuterXml;
                // Substitution happens only for a custom icon object; the SDLoginLogo case keeps
                // the template's own image reference.
                if ((options.AppIconMenuObject != null) && (options.AppIconMenuObject.GetName(model) != @"SDLoginLogo")) {
                    XmlDocument itemXml = new XmlDocument();
                    itemXml.LoadXml(xmlSDPanel);
                    // The matching Data node's inner text is itself a layout XML document, so it
                    // is parsed separately.
                    var dataItemFound = itemXml.SelectSingleNode(string.Format(@"//Data[@Pattern='{0}']", "15CF49B5-FC38-4899-91B5-395D02D79889".ToLowerInvariant()));

                    if (dataItemFound != null) {
                        XmlDocument xmlLayout = new XmlDocument();
                        xmlLayout.LoadXml(dataItemFound.InnerText);

                        var found = false;
                        foreach (XmlNode nodo in xmlLayout.SelectNodes(@"//image[@controlName='AppIcon']")) {
                            found = true;
                            Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.SetProperty(nodo, @"image", options.AppIconMenuObject);
                        }
                        if (found) {
                            // Replaces the node's first child with a CDATA section holding the
                            // edited layout. The panel XML is re-serialized only if an AppIcon
                            // control was found.
                            dataItemFound.RemoveChild(dataItemFound.FirstChild);
                            dataItemFound.AppendChild(itemXml.CreateCDataSection(xmlLayout.OuterXml));

                            xmlSDPanel = itemXml.OuterXml;
                        }
                    }
                }
                
                // Imports into the existing or new panel; the name, description and parent set
                // afterwards override the template's values.
                LanviRa.Utils.ImportExport.ImportInObject(
                    xmlSDPanel,
                    LanviRa.Utils.ImportExport.DoNotUpdateToolsImportOptions, 
                    sdPanel);

                sdPanel.Name = options.MainObjectName;
                sdPanel.Description = options.MainObjectDescription;
                sdPanel.Parent = Module.GetRoot(model);

                sdPanel.Save();
            }
        }

        private static void UpdateThemeObjects(KBModel model, bool force)
        {
            var options = GetLastSavedOptions(model);
            ThemeDefinition themeDefinition = Metadata.Themes.FirstOrDefault(t => t.Name == options.ThemeName);
            // With force false, nothing is imported or recolored.
            if (force)
            {
                ImportExport.Xpz themeXPZ = GetThemeXPZ(options);
                ImportOptions importOptions = LanviRa.Utils.ImportExport.DoNotUpdateToolsImportOptions;
                importOptions.ThemeImportBehavior = ImportOptions.ThemeOptions.Nothing;
                // Filters each object in the xpz through MobileDSCThemeImportType; objects on the
                // theme's gamObjects list come in only when integrated security and
                // ImportGAMObjects are both on.
                importOptions.ImportType =
                    new MobileDSCThemeImportType(
                        model.GetPropertyValue<bool>("EnableIntegratedSecurity") && options.ImportGAMObjects,
                        themeDefinition.GAMObjects ?? new List<string>(),
                        themeDefinition.OnlyImportOnceObjects ?? new List<string>());
                BLServices.KnowledgeManager.ImportFile(themeXPZ.FullXmlFileName, model, importOptions);

                LanviRa.Utils.ColorScheme defColorScheme = themeDefinition.ColorSchemes.FirstOrDefault();
                // Maps each theme color name to its default-scheme color, given twice, and the
                // user's selected value. FirstOrDefault(...).Value throws when a theme color has
                // no selected entry.
                Dictionary<string, HtmlColorMap> dicColors = themeDefinition.Colors.Select(c => new HtmlColorMap(c.Name, defColorScheme.GetSchemeColor(c.Name).HtmlColorString(), defColorScheme.GetSchemeColor(c.Name).HtmlColorString(), options.SelectedColors.FirstOrDefault(sc => sc.Name == c.Name).Value)).ToDictionary(h => h.Name);
                foreach (var kbtheme in themeDefinition.ThemeObjectNames.Select(name => Theme.Get(model, name)))
                {
                    var stylesheet = new StyleObject(kbtheme);
                    // A stylesheet is saved only when UpdateColors reports that it changed.
                    if (stylesheet.UpdateColors(dicColors, false))
                    {
                        stylesheet.Save();
                    }
                }
                
                // Each listed image is recolored from its named color's default to the selected
                // value; Dirty is set so Save writes it.
                foreach (var imgDef in themeDefinition.Images) {
                    var image = Image.Get(model, imgDef.Name);
                    LanviRa.Utils.ImageHandling.ImageUtils.ChangeImageColor(image, dicColors[imgDef.color].DefaultColor, dicColors[imgDef.color].SelectedColor, null, model);
                    image.Dirty = true;
                    image.Save();
                }
            }
        }
        internal static IEnumerable<string> GetAllNativeMobileThemePropertyNames() 
        {
            return Metadata.Themes.Select(t => GetThemeVersionPropertyName(t.Name));
        }
        private static string GetThemeVersionPropertyName(string name)
        {
            // One model property per theme, for example theme "Base" gives
            // "LanviRa_MobileTheme_Base_Version".
            return $"LanviRa_MobileTheme_{name}_Version";
        }
        public static Version GetThemeVersion(KBModel model, string name)
        {
            var value = model.GetPropertyValue<string>(GetThemeVersionPropertyName(name));
            if (value != null)
            {
                // The stored string must parse as a Version, or the constructor throws.
                return new Version(value);
            }
            return new Version("0.0");
        }
        public static void SetThemeVersion(KBModel model, string themeName, System.Version themeVersion)
        {
            model.SetPropertyValue(GetThemeVersionPropertyName(themeName), themeVersion.ToString());
        }

    }
    /// <summary>
    /// Decides per xpz object whether the theme import includes it. Objects that may be imported
    /// only once are checked first, so an object on both lists that already exists is skipped
    /// whatever the GAM flag says.
    /// </summary>
    internal class MobileDSCThemeImportType : ImportType
    {
        private readonly bool m_importGAMObjects;
        private readonly List<string> m_gamObjects;
        private readonly List<string> m_onlyImportOnceObjects;

        public MobileDSCThemeImportType(bool importGAMObjects, List<string> gamObjects, List<string> onlyImportOnceObjects)
        {
            m_importGAMObjects = importGAMObjects;
            m_gamObjects = gamObjects;
            m_onlyImportOnceObjects = onlyImportOnceObjects;
        }
        public override bool Include(IExportItem exportItem, KBObject current)
        {
            if (m_onlyImportOnceObjects.Contains(exportItem.ObjectName))
            {
                // Included only when the KB has no such object yet, so user edits to these objects
                // survive reapplying the theme.
                return current == null;
            }
            if (m_gamObjects.Contains(exportItem.ObjectName))
            {
                return m_importGAMObjects;
            }
            // Objects on neither list are always imported and overwrite existing ones.
            return true;
        }
    }
}
