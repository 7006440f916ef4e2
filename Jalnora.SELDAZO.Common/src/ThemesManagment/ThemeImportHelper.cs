/*
 * Keeps the theme (style) objects of a knowledge base model in step with the themes the tool
 * ships, and adjusts the settings that depend on them. UpdateThemes and ShouldUpdateThemes decide
 * whether any work is due by checking recorded theme versions against shipped ones. UpdateTheme
 * then imports auxiliary resources and runs ConvertAndImport, which applies versioned XML
 * conversions to the existing theme before importing the theme package with filters. Afterwards it
 * records the version and reapplies the design system configuration, old colors and the
 * application logo. The static _runUpdateThemes flag is shared by both entry points, so the
 * automatic update runs once until ResetCacheUpdateThemes re-arms it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Themes;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using static LanviRa.Utils.DesignSystemOptions.Definitions;
using static LanviRa.Utils.ImportExport;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils.ThemeChanges;
using LanviRa.Utils.ThemesManagement;
using Artech.Architecture.BL.Framework.Services;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Helpers;
using LanviRa.Utils.Services;
using System.Resources;
using Artech.Architecture.UI.Framework.Services;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Newtonsoft.Json;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using CommonServices = LanviRa.Utils.Services.CommonServices;
using Context = LanviRa.Utils.Context;
using Image = Artech.Genexus.Common.Objects.Image;
using Messages = LanviRa.Resources.Messages;
using OutputError = Artech.Common.Diagnostics.OutputError;



namespace Jalnora.SELDAZO.Common.ThemesManagment
{
    public static class ThemeImportHelper
    {
        /// <summary>
        /// Public constant for the logo image name; the logo written into master pages by
        /// UpdateTheme comes from ModelThemeProperties.GetApplicationLogo, not from this name.
        /// </summary>
        public const string APPLICATION_LOGO_IMAGE_NAME = "K2BLogotipo";

        /// <summary>
        /// Process-wide and not kept per model: true means the theme check is still pending.
        /// UpdateThemes clears it only when it reaches its end, so after one model has been
        /// processed, every other model skips the check until ResetCacheUpdateThemes is called.
        /// </summary>
        private static bool _runUpdateThemes = true;

        /// <summary>
        /// Sets the pending flag again so the next ShouldUpdateThemes or UpdateThemes call
        /// re-evaluates the model.
        /// </summary>
        public static void ResetCacheUpdateThemes()
        {
            _runUpdateThemes = true;
        }

        /// <summary>
        /// True when any shipped theme has a recorded version above 0.0, or when the theme for the
        /// model's current design system family exists as an object. For example, a theme whose
        /// object exists but whose recorded version is 0.0 counts only if its UX equals the model's
        /// family.
        /// </summary>
        public static bool HasAvailableThemeInKB(KBModel model)
        {
            DesignSystemFamily dsFamily = DesignSystemFamilyProperty.Instance.GetValue(SELDAZOGeneralSettings.Get(model));
            return Definitions.GetAllAvailableThemes().Any(ThemeToImport => ModelThemeProperties.GetThemeVersion(model, ThemeToImport.StyleName) > new Version("0.0") || (ThemeToImport.UX == dsFamily && StyleObject.GetKBObject(model, ThemeToImport.StyleName) != null));
        }

        /// <summary>
        /// Yields the shipped themes whose style object exists and whose recorded version lies
        /// strictly between 0.0 and the shipped version. For example, recorded 1.2 with shipped 1.5
        /// is included, while 0.0 (never versioned) and 1.5 are not. The query is lazy and is
        /// re-evaluated on each enumeration.
        /// </summary>
        public static IEnumerable<LanviRa.Utils.ThemesManagement.ThemeToImport> GetThemesToUpdate(KBModel model)
        {
            return Definitions.GetAllAvailableThemes().Where(themeToImport =>
                StyleObject.GetKBObject(model, themeToImport.StyleName) != null
                && (ModelThemeProperties.GetThemeVersion(model, themeToImport.StyleName) > new Version(0, 0)
                    && ModelThemeProperties.GetThemeVersion(model, themeToImport.StyleName) < themeToImport.Version));
        }

        /// <summary>
        /// Prefers the first shipped theme matching the model's design system family and falls back
        /// to the first shipped theme. First throws if no themes are defined at all.
        /// </summary>
        public static LanviRa.Utils.ThemesManagement.ThemeToImport GetDefaultStyle(KBModel model)
        {
            DesignSystemFamily dsFamily = DesignSystemFamilyProperty.Instance.GetValue(SELDAZOGeneralSettings.Get(model));
            return Definitions.GetAllAvailableThemes().FirstOrDefault(x => x.UX == dsFamily) ?? Definitions.GetAllAvailableThemes().First();
        }

        /// <summary>
        /// Uses the same gate as UpdateThemes: server knowledge bases and an already-cleared flag
        /// give false. Otherwise it returns true when some theme is outdated, or when the model has
        /// no usable theme yet. It does not change the flag.
        /// </summary>
        public static bool ShouldUpdateThemes(KBModel model)
        {
            if (!Context.GetIsServerKnowledgeBase(model) && _runUpdateThemes)
            {
                {
                    if (GetThemesToUpdate(model).Any())
                    {
                        return true;
                    }
                    else if(!HasAvailableThemeInKB(model))
                    {
                        return true;
                    }
                }
               
            }
            return false;
        }

        /// <summary>
        /// Returns the name of the design system family chosen when the model had no theme yet, and
        /// null in every other case. Each path that returns a family name returns early, so the
        /// flag is not cleared on that run.
        /// </summary>
        public static string UpdateThemes(KBModel model, StyleTypes styleType, string styleName)
        {
            if (!Context.GetIsServerKnowledgeBase(model) && _runUpdateThemes)
            {
                if (!HasAvailableThemeInKB(model))
                {
                    // Non-responsive models get the theme imported directly and wired up here,
                    // instead of going through the design system configuration service.
                    if (!WebFormDefaultsProperty.IsResponsive(model))
                    {
                        // saveModel is false because the model is saved once at the end of this
                        // branch, after the Theme and master page properties are also set.
                        // resetStyle is false, so the import happens only if the recorded version
                        // is below the shipped one.
                        UpdateTheme(model, Definitions.GetTheme(styleName), saveModel: false, resetStyle: false);

                        model.SetPropertyValue("Theme", new ThemeWebReference(StyleObject.GetKBObject(model, styleName)));

                        var themeDef = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.GetTheme(styleName);

                        string defaultMpName;
                        DesignSystemFamily uxBehavior;
                        // When the design system configuration knows no theme by this name, a
                        // fixed master page name and the modern family are used instead.
                        if (themeDef != null)
                        {
                            defaultMpName = themeDef.ActualDefaultMasterPageName;
                            uxBehavior = themeDef.DefaultUX;
                        }
                        else
                        {
                            defaultMpName = "K2BWWMasterPageModern";
                            uxBehavior = DesignSystemFamily.SELDAZOModern;
                        }

                        WebPanel defaultMasterPage = WebPanel.Get(model, new QualifiedName(defaultMpName));

                        // If no web panel with that name exists, the master page property is left
                        // as it was.
                        if (defaultMasterPage != null)
                        {
                            WebPanelReference defaultMasterPageReference = new WebPanelReference(new KBObjectReference(defaultMasterPage).EntityKey);
                            model.SetPropertyValue("idMASTER_PAGE", defaultMasterPageReference);
                        }

                        model.Save();

                        // Pattern layout rules are added after the model save; each pattern
                        // settings object saves itself only if a rule was added.
                        AddPatternLayoutRules(model);

                        return uxBehavior.ToString();
                    }

                    // Responsive models are delegated to the design system configuration service;
                    // transactionId tracks the feedback dialog so that the finally block can close
                    // it.
                    Guid? transactionId = null;
                    try
                    {

                        IDesignSystemConfigurationService service = CommonServices.DSCService;

                        if (service == null)
                        {
                            // Throwing here leaves through the finally block without clearing
                            // _runUpdateThemes, so the check is attempted again on the next call.
                            throw new Exception("DSCService not set");
                        }

                        if (Context.IsRunningWithUI)
                        {
                            transactionId = CommonServices.IDEUIService.StartFeedbackDialog(service.ApplyingMessageText);
                        }

                        // On success, the family is read back from the general settings that the
                        // service has just updated. On false, control falls through to clear the
                        // flag and return null.
                        if (service.SetDesignStyle(model, styleName))
                        {
                            return DesignSystemFamilyProperty.Instance.GetValue(SELDAZOGeneralSettings.Get(model)).ToString();
                        }
                    }
                    finally
                    {
                        // Closes the feedback dialog even when SetDesignStyle throws, but only if
                        // one was opened, which happens only with a UI.
                        if(transactionId != null)
                        {
                            CommonServices.IDEUIService.EndFeedbackDialog((Guid)transactionId);
                        }
                    }
                }
                else
                {
                    // The model already has a theme, so each outdated one is upgraded and the
                    // model is saved after each upgrade.
                    foreach (LanviRa.Utils.ThemesManagement.ThemeToImport themeToImport in GetThemesToUpdate(model))
                    {
                        UpdateTheme(model, themeToImport, saveModel: true, resetStyle: false);
                    }
                }

                _runUpdateThemes = false;
            }
            return null;
        }

        public static void ImportAuxilaryResources(KBModel model)
        {
            // The import type is replaced so that only basic theme objects from the auxiliary
            // package are taken, and no automatic backup is made.
            ImportOptions importOptions = ImportExport.DoNotUpdateToolsImportOptions;
            importOptions.ImportType = new BasicThemeObjectImportType();
            importOptions.AutomaticBackup = false;

            // The package path is the platform packages folder plus a fixed subfolder and the file
            // name supplied by Definitions.
            string xpzFileName = Artech.Common.Helpers.IO.PathHelper.PackagesPath + "\\LanviRa\\" + Definitions.GetAuxiliaryResourcesFileName();

            BLServices.KnowledgeManager.ImportFile(xpzFileName, model, importOptions);
        }

        /// <summary>
        /// Returns true when the theme was (re)imported. It returns false when the recorded version
        /// is already at least the shipped one and resetStyle is false; for example, recorded 2.0
        /// with shipped 2.0 returns false. The writer lock covers the whole import and conversion.
        /// </summary>
        public static bool UpdateTheme(KBModel model, LanviRa.Utils.ThemesManagement.ThemeToImport themeToImport, bool saveModel, bool resetStyle)
        {
            using (WriteLock.GetWriterLock(model, true))
            {
                Version currentVersion = ModelThemeProperties.GetThemeVersion(model, themeToImport.StyleName);

                // Upgrade theme if it is outdated or style should be recently created
                if (currentVersion < themeToImport.Version || resetStyle)
                {
                    // Import auxiliary resources previous to theme upgrade
                    ImportAuxilaryResources(model);

                    // The conversions need the recorded version, and are read before it is
                    // overwritten a few lines below.
                    ConvertAndImport(themeToImport, currentVersion, model, resetStyle);

                    // The StyleObject wrapper is built after the import, so it wraps the imported
                    // style object.
                    StyleObject styleObject = new StyleObject(themeToImport.StyleKBObject(model));
                    // The version is stored on the model before the optional save, so a saveModel
                    // of true persists it together with the model.
                    ModelThemeProperties.SetThemeVersion(model, themeToImport.StyleName, themeToImport.Version);
                    if (saveModel)
                    {
                        model.Save();
                    }


                    // When the style is being reset, neither the design system configuration nor
                    // the stored old-version colors are reapplied.
                    if (!resetStyle)
                    {
                        LanviRa.Utils.DesignSystemCfg.Utils.ApplyDesignSystemConfiguration(themeToImport, styleObject, model);

#pragma warning disable CS0612 // Type or member is obsolete
                        SetOldVersionColors(styleObject, ThemeColorsProperty.GetColors(model));
#pragma warning restore CS0612 // Type or member is obsolete
                    }

                    // The stored logo image is applied to the theme's default master page;
                    // UpdateApplicationLogo does nothing when no logo image is set.
                    UpdateApplicationLogo(model, ModelThemeProperties.GetApplicationLogo(model), themeToImport.DefaultMasterPageName);

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Works in two phases. First it walks the existing Theme object through the chain of
        /// conversion files, starting at its recorded version. Then it imports the theme package
        /// with filters that depend on whether the version reached by the conversions equals the
        /// shipped one.
        /// </summary>
        private static void ConvertAndImport(LanviRa.Utils.ThemesManagement.ThemeToImport themeToImport, Version currentVersion, KBModel model, bool resetStyle)
        {
            // Clear theme resize definition
            DscTheme dscTheme = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.GetTheme(DesignSystemCfgSettings.Instance.SelectedThemeName);
            // Reloads the sizable-item settings of the currently selected design system theme
            // before anything is converted or imported.
            if (dscTheme != null)
            {
                LanviRa.Utils.DesignSystemCfg.DesignSystemCfgSettings.LoadThemeSettings(dscTheme.AllSizableItems(), false);
            }

            // Update theme class object version if needed
            Theme theme = themeToImport.StyleKBObject(model) as Theme;
            // Conversions are skipped entirely when the style object is missing or is not a Theme,
            // and only the package import runs.
            if (theme != null)
            {
                bool convertionSucceed = true;
                bool updateVersion = false;
                Version version = currentVersion;
                bool missingTypesWereImported = false;
                LanviRa.Utils.ThemesManagement.ThemeToImport.Convertions.Convertion convertion;

                // Each step finds the conversion whose FromVersion equals the version reached so
                // far. The chain stops when none matches or a step fails. For example, with
                // conversions 1.0→1.1 and 1.1→(blank) and shipped version 1.3, a theme at 1.0
                // reaches 1.1, then 1.3, and stops because nothing starts at 1.3.
                while (convertionSucceed && (convertion = themeToImport.VersionConvertions?.Items?.Find(x => x.FromVersion == version)) != null)
                {
                    // Import needed objects to run convertions
                    if (!missingTypesWereImported)
                    {
                        // Import object that may be referenced by the theme, those that are not already in the user KB.
                        // For example images and Wikis.
                        ImportMissingObjectsThatMayBeReferencedInTheme(themeToImport.XpzFullPath, model);
                        // Missing images and wiki files are imported once, before the first
                        // conversion, and only if at least one conversion applies.
                        missingTypesWereImported = true;
                    }

                    // Convert to the next version in the sequence.
                    version = string.IsNullOrWhiteSpace(convertion.ToVersionString) ? themeToImport.Version : convertion.ToVersion;

                    SELDAZOOutput.StartSection(string.Format("Upgrading theme '{0}' from version {1} to version {2}. File:{3}.", theme.Name, convertion.FromVersionString, version.ToString(), Path.Combine(LanviRa.Utils.Constants.ToolsDirectory, convertion.FileName)));

                    try
                    {
                        ScanChangesOptions scanOptions = new ScanChangesOptions
                        {
                            WarnWhenChanged = true,
                            WarnNewValueEqualsOldValue = false,
                            InformationMessages = true
                        };

                        LanviRa.Utils.ThemeChanges.ThemeChanges tc = XmlUtils.Load<LanviRa.Utils.ThemeChanges.ThemeChanges>(Path.Combine(LanviRa.Utils.Constants.ToolsDirectory, convertion.FileName));
                        // Execute reports success through its return value and whether it modified
                        // the theme through changed. A failed step ends the chain, and the changes
                        // are not saved.
                        if (Apply.Execute(theme, tc, out bool changed, scanOptions))
                        {
                            // updateVersion accumulates over all steps, so the theme is saved if
                            // any single step changed it.
                            updateVersion |= changed;
                        }
                        else
                        {
                            convertionSucceed = false;
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception is logged and treated like a failed step; the output
                        // section is still closed below.
                        SELDAZOOutput.InternalError(e);
                        convertionSucceed = false;
                    }

                    SELDAZOOutput.EndSection();
                }

                // Save converted theme
                if (convertionSucceed && updateVersion)
                {
                    // The theme is saved only if every step succeeded and at least one changed it.
                    SELDAZOOutput.Message("Saving upgraded theme " + theme.Name + ".");
                    theme.Dirty = updateVersion;
                    SELDAZOOutput.Warning("The following save may take long (up to 5 minutes). Please DO NOT cancel it.");
                    theme.Save();
                    // The local version is advanced to the one reached. If that equals the shipped
                    // version, the branch below keeps the converted style instead of overwriting
                    // it. After a failure or no change, the old version remains and the style is
                    // force-imported.
                    currentVersion = version;
                }
            }

            // Do not import MasterPages (PreImport will do without overwritting, if needed)
            List<ImportItem> doNotImportObjects = new List<ImportItem>
            {
                new ImportItem(ObjClass.WebPanel, "K2BWWMasterPageDesigner"),
                new ImportItem(ObjClass.WebPanel, "K2BWWMasterPageFlat"),
                new ImportItem(ObjClass.WebPanel, "K2BWWMasterPageFlatCompact"),
                new ImportItem(ObjClass.WebPanel, "K2BWWMasterPageModern"),
                new ImportItem(ObjClass.WebPanel, "K2BWWMasterPageModernDesigner"),
                new ImportItem(ObjClass.WebPanel, "K2BWWMasterPageOrion")
            };

            // do not import modules with their own attribute
            ImportOptions options;
            // Imports everything except the listed items, with ForceImport deciding per object.
            // Warnings for skipped objects are turned off.
            ImportAllButTheseImportType importType = new ImportAllButTheseImportType
            {
                ImportObject = ForceImport,
                WarnNotImportedObject = false
            };
            importType.AddDoNotImportItemRange(doNotImportObjects);
            // Objects that the collaboration and user preferences modules implement themselves are
            // kept, as are the objects in ImportExport.NeverOverwriteObjects.
            importType.AddDoNotImportItemRange(CollaborationModuleHelper.ObjectsImplementedByModule);
            importType.AddDoNotImportItemRange(UserPreferencesModuleHelper.ObjectsImplementedByModule);
            importType.AddDoNotImportItemRange(ImportExport.NeverOverwriteObjects);

            // Forced import of images to overwrite those that were imported in the pre-conversion
            importType.AddForcedImportItemRange(new[] { ObjClass.Image });

            // Do not update theme and paletes if there is no version change and the style is not being created in this run
            if (currentVersion == themeToImport.Version && !resetStyle)
            {
                importType.AddDoNotImportItem(new ImportItem(themeToImport.StyleClass, themeToImport.StyleName));
                importType.AddDoNotImportItemRange(new[] { ObjClass.ColorPalette, themeToImport.StyleClass, ObjClass.ThemeColor, ObjClass.ThemeTransformation });

            }
            else
            {
                // Otherwise the style and its related design classes are forced to overwrite what
                // is in the model.
                importType.AddForcedImportItemRange(new[] { themeToImport.StyleClass, ObjClass.ColorPalette, ObjClass.ThemeClass, ObjClass.DesignSystem, ObjClass.ThemeColor, ObjClass.ThemeTransformation });
            }

            options = ImportExport.DoNotUpdateToolsImportOptions;
            options.ImportType = importType;
            Artech.Architecture.Common.Services.CommonServices.Output.AddLine(Messages.ImportingThemes);
            BLServices.KnowledgeManager.ImportFile(themeToImport.XpzFullPath, model, options);
        }

        /// <summary>
        /// Import callback that accepts objects whose layout property is set and rejects all
        /// others.
        /// </summary>
        private static bool ForceImport(KBObject kbObject)
        {
            if (IsLayoutProperty.Instance.GetValue(kbObject))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Object types for the pre-conversion import: images plus the wiki file type, identified
        /// by the GUID of its class.
        /// </summary>
        private static readonly Guid[] MissingTypesToImport = new[] { ObjClass.Image, typeof(Artech.Genexus.Common.Wiki.WikiFileKBObject).GUID };

        /// <summary>
        /// Takes from the theme package only objects of these types that the model does not have
        /// yet, so existing ones are not overwritten before the conversions run.
        /// </summary>
        private static void ImportMissingObjectsThatMayBeReferencedInTheme(string themeXPZPath, KBModel model)
        {
            ImportOptions importOptions = ImportExport.DoNotUpdateToolsImportOptions;
            importOptions.ImportType = new ImportOnlyMissingObjects(MissingTypesToImport);

            Artech.Architecture.Common.Services.CommonServices.Output.AddLine(Messages.ImportingThemes);
            BLServices.KnowledgeManager.ImportFile(themeXPZPath, model, importOptions);
        }

        /// <summary>
        /// Removes the listed styles from the theme, matching by name and only among styles without
        /// a base class. The theme is saved only if at least one style was removed.
        /// </summary>
        public static void RemoveThemeDeprecatedStyles(KBModel model, LanviRa.Utils.ThemesManagement.ThemeToImport themeToImport)
        {
            //If the.Xpz file has a style that is not used anymore, we remove it
            if (themeToImport.StylesToRemove?.Count() > 0)
            {
                Theme theme = Theme.Get(model, themeToImport.StyleName);
                bool saveTheme = false;
                foreach (string style in themeToImport.StylesToRemove)
                {
                    ThemeStyle styleToDelete = theme.ThemeStyles.Styles.Find(selectedStyle => selectedStyle.Name == style && selectedStyle.BaseClass == null);
                    if (styleToDelete != null)
                    {
                        theme.ThemeStyles.Styles.Remove(styleToDelete);
                        saveTheme = true;
                    }
                }
                if (saveTheme)
                {
                    theme.Save();
                }
            }
        }

        /// <summary>
        /// Enum.Parse throws when the name is not a DesignSystemFamily member. The settings are
        /// saved only when the value actually changes.
        /// </summary>
        public static void SetDesignSystemFamilyToGeneralSettings(KBModel model, string dsFamily)
        {
            DesignSystemFamily newDsFamilyValue = (DesignSystemFamily)Enum.Parse(typeof(DesignSystemFamily), dsFamily);
            SELDAZOGeneralSettings generalSettings = SELDAZOGeneralSettings.Get(model);

            if (DesignSystemFamilyProperty.Instance.GetValue(generalSettings) != newDsFamilyValue)
            {
                DesignSystemFamilyProperty.Instance.SetValue(generalSettings, newDsFamilyValue);
                generalSettings.Dirty = true;
                generalSettings.Save();
            }
        }

        /// <summary>
        /// The entity services settings are handled first, then the prompt settings. Each saves
        /// only if a rule was added to it.
        /// </summary>
        public static void AddPatternLayoutRules(KBModel model)
        {
            UpdateGarroTixLayoutRules(model);

            UpdateRaltaVioLayoutRules(model);
        }

        private static void UpdateRaltaVioLayoutRules(KBModel model)
        {
            // The XPath "//Layout" takes the first Layout element anywhere in the pattern part. If
            // there is none, the settings are left untouched.
            Artech.Packages.Patterns.Objects.PatternSettings pbSettings = K2BPattern.Prompt.Instance.Get(model);
            PatternInstanceElement layout = pbSettings.PatternPart.SelectSingleElement("//Layout");
            if (layout != null && AddLayoutRulesToUIHtmlThemeRaltaVio(model, layout))
            {
                pbSettings.Dirty = true;
                pbSettings.Save();
            }
        }

        private static void UpdateGarroTixLayoutRules(KBModel model)
        {
            Artech.Packages.Patterns.Objects.PatternSettings pbSettings = K2BPattern.EntityServices.Instance.Get(model);
            PatternInstanceElement layout = pbSettings.PatternPart.SelectSingleElement("//Layout");
            if (layout != null && AddLayoutRulesToUIHtmlTheme(model, layout))
            {
                pbSettings.Dirty = true;
                pbSettings.Save();
            }
        }

        /// <summary>
        /// Parses the prompt layout rules template and adds its single PromptLayout rule if it is
        /// missing.
        /// </summary>
        public static bool AddLayoutRulesToUIHtmlThemeRaltaVio(KBModel model, PatternInstanceElement layoutElement)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(DeprecatedLayoutRulesConstants.SELDAZOModernLayoutRulesPrompt);
            XmlNode rootNode = xmlDocument.SelectSingleNode("xml");

            bool anyRuleChanged = AddLayoutRules(model, layoutElement, rootNode, "PromptLayout");

            return anyRuleChanged;
        }

        /// <summary>
        /// Each rule type is handled in its own statement, so all six are added even when an
        /// earlier one already changed the layout. The result is true if any one was added.
        /// </summary>
        public static bool AddLayoutRulesToUIHtmlTheme(KBModel model, PatternInstanceElement layoutElement)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(DeprecatedLayoutRulesConstants.SELDAZOModernLayoutRules);
            XmlNode rootNode = xmlDocument.SelectSingleNode("xml");

            bool wwRuleChanged = AddLayoutRules(model, layoutElement, rootNode, "WorkWithRulesLayout");
            bool subWwRuleChanged = AddLayoutRules(model, layoutElement, rootNode, "SubWorkWithRulesLayout");
            bool generalRuleChanged = AddLayoutRules(model, layoutElement, rootNode, "GeneralRulesLayout");
            bool entityManagerRuleChanged = AddLayoutRules(model, layoutElement, rootNode, "EntityManagerRulesLayout");
            bool wwTwoPaneRuleChanged = AddLayoutRules(model, layoutElement, rootNode, "WorkWithTwoPaneRulesLayout");
            bool subWwTwoPaneRuleChanged = AddLayoutRules(model, layoutElement, rootNode, "SubWorkWithTwoPaneRulesLayout");

            return wwRuleChanged || subWwRuleChanged || generalRuleChanged || entityManagerRuleChanged
                || wwTwoPaneRuleChanged || subWwTwoPaneRuleChanged;
        }

        /// <summary>
        /// A rule counts as existing when any element with that name already has a LayoutObject
        /// whose Name equals the template's LayoutObject attribute. Otherwise a new element is
        /// added, bound to the web panel of that name, and filled with the template's children.
        /// Returns true only when an element was added.
        /// </summary>
        public static bool AddLayoutRules(KBModel model, PatternInstanceElement layoutElement, XmlNode rootNode, string ruleName)
        {
            XmlNode rule = rootNode.SelectSingleNode(ruleName);
            bool ruleAlreadyExists = false;
            foreach (PatternInstanceElement patternElement in layoutElement.SelectElements(ruleName))
            {
                //LayoutObject may not be set, so the cast may yield null
                if (((patternElement.Attributes["LayoutObject"] as KBObject)?.Name) == rule.Attributes["LayoutObject"].Value)
                {
                    ruleAlreadyExists = true;
                }
            }
            if (!ruleAlreadyExists)
            {
                PatternInstanceElement wwRuleElement = layoutElement.Children.AddNewElement(ruleName);
                wwRuleElement.Attributes["LayoutObject"] = KBObject.Get(model, ObjClass.WebPanel, new QualifiedName(rule.Attributes["LayoutObject"].Value));
                CopyAllXmlNodes(rule, wwRuleElement);
                return true;
            }
            return false;
        }

        private static void CopyAllXmlNodes(XmlNode layoutObjectRuleObject, PatternInstanceElement layoutObjectInstanceElement)
        {
            // Recursive depth-first copy: each child node becomes a child element with the same
            // name and attribute values; text content is not copied.
            foreach (XmlNode element in layoutObjectRuleObject.ChildNodes)
            {
                PatternInstanceElement elementInstanceElement = layoutObjectInstanceElement.Children.AddNewElement(element.Name);
                foreach (XmlAttribute attribute in element.Attributes)
                {
                    elementInstanceElement.Attributes[attribute.Name] = attribute.Value;
                }
                CopyAllXmlNodes(element, elementInstanceElement);
            }
        }

        /// <summary>
        /// Candidates are shipped themes with recorded version exactly 0.0 whose Theme object
        /// exists and is referenced only by images or categories. It only collects them, and
        /// RemoveNotUsedThemes performs the deletion.
        /// </summary>
        public static List<Theme> CheckNotUsedThemes(KBModel model)
        {
            List<Theme> themesToRemove = new List<Theme>();
            foreach (string styleName in Definitions.GetAllAvailableThemes().Select(t => t.StyleName))
            {
                if (ModelThemeProperties.GetThemeVersion(model, styleName) == new Version(0, 0))
                {
                    Theme theme = Theme.Get(model, styleName);
                    if (theme != null && ReferencesAreOnlyImages(model, theme))
                    {
                        themesToRemove.Add(theme);
                    }
                }
            }
            return themesToRemove;
        }

        /// <summary>
        /// A theme with no references at all also qualifies. Any referencing object that is neither
        /// an Image nor a KBCategory disqualifies it.
        /// </summary>
        private static Boolean ReferencesAreOnlyImages(KBModel model, Theme theme)
        {
            foreach (var item in theme.GetReferencesTo())
            {
                if (KBObject.Get(model, item.From) as Image == null && KBObject.Get(model, item.From) as KBCategory == null)
                {
                    return false;
                }
            }
            return true;
        }

        public static void RemoveNotUsedThemes(List<Theme> objectsToRemove)
        {
            foreach (Theme theme in objectsToRemove)
            {
                // Each theme is deleted and then reported by name in the output.
                theme.Delete();
                Artech.Architecture.Common.Services.CommonServices.Output.AddLine(string.Format(Messages.ThemeDeleted, theme.Name));
            }
        }

        public static void UpdateApplicationLogo(KBModel model, Image image, string masterPageName)
        {
            // Without a logo image, the master page is not loaded or saved.
            if (image != null)
            {
                WebPanel masterPage = WebPanel.Get(model, new QualifiedName(masterPageName));
                XmlDocument xmlDocument = new XmlDocument();
                // The editable web form content is edited as XML; the logo control is found by its
                // controlName attribute.
                xmlDocument.LoadXml(masterPage.WebForm.EditableContent);
                XmlNode node = xmlDocument.SelectSingleNode("//image[@controlName='K2BApplicationIcon']");
                if (node != null)
                {
                    // The image attribute receives the string form of a reference to the logo
                    // image object.
                    node.Attributes["image"].Value = new KBObjectReference(image).ToString();
                }
                else
                {
                    // When the control is missing, an error with a help link is reported, but the
                    // content is still written back and saved below.
                    Artech.Architecture.Common.Services.CommonServices.Output.Add(new OutputError(string.Format(Messages.LanviRaInteractionSELDAZOApplicationIconNotFound, masterPageName), MessageLevel.Error,
                        new UrlPosition("http://wiki.example/docs/servlet/hwikibypageid?21388", Messages.MoreInformation)));
                }
                masterPage.WebForm.EditableContent = xmlDocument.OuterXml;
                // Converts the edited form into its stored form before saving; the messages from
                // that conversion are discarded.
                masterPage.WebForm.EditableToStored(new OutputMessages());
                masterPage.Save();
            }
        }

        public static void SetOldVersionColors(StyleObject styleObject, Dictionary<string, string> colors)
        {
            Dictionary<string, HtmlColorMap> colorsMap = new Dictionary<string, HtmlColorMap>();
            foreach (KeyValuePair<string, string> color in colors)
            {
                // The null-conditional chain skips colors for which the style has no default color
                // scheme, or whose scheme lacks that color name.
                string defaultColorSchemeHtmlColor = Definitions.GetDefaultColorScheme(styleObject.QualifiedNameString)?.GetSchemeColor(color.Key)?.HtmlColorString();
                if (defaultColorSchemeHtmlColor != null)
                {
                    new HtmlColorMap(
                        new LanviRa.Utils.SchemeColor
                        {
                            Name = color.Key,
                            ColorVersions =
                            {
                                new LanviRa.Utils.SchemeColor.ColorVersion
                                {
                                    ColorVariant = ColorVariantDefinition.Light,
                                    HtmlColor = defaultColorSchemeHtmlColor
                                }
                            }
                        }).SetSelectedValue(ColorVariantDefinition.Light,
                        BaseColor.DefaultValue,
                        color.Value);
                }
            }

            if (colorsMap == null || colorsMap.Count < 1) return;

            // The style is saved only when UpdateColors reports a change; image recoloring below
            // runs either way, using the images listed in Definitions.
            if (styleObject.UpdateColors(colorsMap, true))
            {
                styleObject.Save();
            }
            styleObject.UpdateImagesColor(Definitions.Images?.Select(x => new ImageDescription
            {
                Name = x.Name, ColorName = x.Color
            }), colorsMap);
        }
    }
}
