/*
 * Applies a named design style to a knowledge base model: it looks up the theme, checks the
 * requested color scheme and master page against it, and fills a DscWizardResult that
 * ApplyChanges.Do applies. A State built from the model supplies defaults for any input left null.
 * That State also holds the master page option list that the option toggles change. The result
 * then carries that same list into ApplyChanges.Do, so the toggles must run before the result is
 * built. Each failed check logs an error and returns false; the checks after the theme lookup run
 * after the installation status is already set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using GarmeLin.GarroTix;
using GarmeLin.RaltaVio;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using static LanviRa.Utils.DesignSystemOptions.Definitions;
using LanviRa.Utils.Preview;
using static LanviRa.Utils.Settings.DesignSystemConfigurationWizard;
using Microsoft.Build.Framework;
namespace LanviRa.KBUtilities.DesignSystemConfiguration
{
    /// <summary>
    /// Inputs are set as properties before Execute runs; only StyleName is required, and the other
    /// string inputs fall back to values from the model's current State when null.
    /// </summary>
    public class SetDesignStyle : Task
    {
        [Required]
        public string StyleName { get; set; }
        public string ColorScheme { get; set; }
        public string MasterPageName { get; set; }
        public string MasterPageOptions { get; set; }
        public bool SetDefaultToDark { get; set; }
        /// <summary>
        /// Defaults to true, so the style object is refreshed and saved unless the caller turns
        /// this off.
        /// </summary>
        public bool SaveStylePriorToApplication { get; set; } = true;
        public bool SetStyleToAllMasterPages { get; set; }
        public override bool Execute(KBModel model)
        {
            SELDAZOOutput.StartSection("SetDesignStyle");
            DscTheme theme = DesignSystemCfg.GetTheme(StyleName);
            if (theme == null)
            {
                SELDAZOOutput.Error("Style (Theme or Design System) '" + StyleName + "' not found in " + DesignSystemCfg.DesignSystemCfgXmlName);
                return false;
            }
            // Runs before the color scheme and master page checks, so a later failure still leaves
            // the status set to Active.
            LanviRaInstallationStatusProperty.Instance.SetValue(model, LanviRaStatus.Active);
            State currentState = new State(model)
            {
                DscTheme = theme,
            };
            string colorScheme;
            if (ColorScheme != null)
            {
                if (theme.GetColorScheme(ColorScheme) == null)
                {
                    SELDAZOOutput.Error("ColorScheme '" + ColorScheme + "' does not exist for style '" + StyleName + "'");
                    return false;
                }
                colorScheme = ColorScheme;
            }
            else
            {
                // A null ColorScheme takes the state's selected scheme, which is not checked
                // against the chosen theme.
                colorScheme = currentState.SelectedColorScheme;
            }
            if (MasterPageName == null)
            {
                // Overwrites the input property, so after Execute it holds the resolved name, and
                // the log lines below print that name.
                MasterPageName = currentState.MasterPage.Name;
            }
            ObjectHeader masterPage = theme.GetMasterPage(MasterPageName);
            if (masterPage == null)
            {
                SELDAZOOutput.Error("Master page '" + MasterPageName + "' does not exist for style '" + StyleName + "'");
                return false;
            }
            // Only ever switches the variant to Dark; false leaves the state's default untouched
            // rather than forcing Light.
            if (SetDefaultToDark)
            {
                currentState.DefaultColorVariant = ColorVariantDefinition.Dark;
            }
            SELDAZOOutput.Message("Style object        : " + StyleName);
            SELDAZOOutput.Message("ColorScheme         : " + colorScheme);
            SELDAZOOutput.Message("Master page         : " + MasterPageName);
            SELDAZOOutput.Message("Master page options : " + MasterPageOptions);
            SELDAZOOutput.Message("Color variant       : " + currentState.DefaultColorVariant);
            SELDAZOOutput.Message("Base color          : " + currentState.DefaultBaseColor);
            if (this.SaveStylePriorToApplication)
            {
                // The style object is updated from its definitions and saved before
                // ApplyChanges.Do runs.
                KBObject styleObject = theme.StyleObject.KBObject;
                // Update the theme definitions in the style object
                DscTheme.UpdateStyleObjectFromXpz(styleObject);
                styleObject.Save();
            }
            if (MasterPageOptions != null)
            {
                // Expects "Name=value" pairs separated by ';'. For example,
                // "Header=enabled;Footer=off" enables Header and disables Footer, because any
                // value other than "enabled" (case-insensitive) disables. Empty segments, such as
                // one left by a trailing ';', are skipped.
                foreach (string masterPageOptionValue in MasterPageOptions.Split(';'))
                {
                    if (!string.IsNullOrWhiteSpace(masterPageOptionValue))
                    {
                        string[] parts = masterPageOptionValue.Split('=');
                        // In "a=b=c" only "b" is read as the value; extra parts are ignored.
                        if (parts.Length < 2)
                        {
                            SELDAZOOutput.Error("MasterPageOption '" + masterPageOptionValue + "' does not have an apropriate format.");
                            // Returning here leaves earlier entries already toggled in the
                            // in-memory state.
                            return false;
                        }
                        // The name is passed untrimmed, so " Header=enabled" looks up " Header"
                        // with its leading space.
                        MasterPageItemValue item = Helpers.GetMasterPageItemValue(currentState.MasterPageItemsValues, parts[0]);
                        if (item == null)
                        {
                            SELDAZOOutput.Error("MasterPageOption '" + parts[0] + "' is not defined in " + DesignSystemCfg.DesignSystemCfgXmlName + ".");
                            return false;
                        }
                        item.Enabled = string.Equals(parts[1], "enabled", StringComparison.InvariantCultureIgnoreCase);
                    }
                }
            }
            SELDAZOOutput.Message("Active master page options");
            SELDAZOOutput.Message("==========================");
            // Prints the option list after the toggles above, so it shows the values that are
            // about to be applied.
            foreach (var item in currentState.MasterPageItemsValues)
            {
                SELDAZOOutput.Message(string.Format("\t{0} : {1}", item.Name, item.Enabled));
                foreach (var prop in item.Properties)
                {
                    SELDAZOOutput.Message("\t\t" + prop.ControlName + ":" + prop.PropertyName + ":" + prop.Value);
                }
            }
            SELDAZOOutput.Message("==========================");
            // Several fields are fixed rather than taken from inputs: the output master page name
            // and description, overwrite and set-as-default flags all true, empty image and size
            // lists, and the web layout set at index 0.
            DscWizardResult result = new DscWizardResult()
            {
                SelectedThemeName = theme.Name,
                ActualStyleType = theme.ActualType,
                ActualStyleName = theme.ActualName,
                CustomStyleName = currentState.CustomStyleName,
                DefaultUX = theme.DefaultUX,
                ColoredImages = theme.ActualImages,
                SelectedMasterPageItem = new WebPanelItem(masterPage.Name, masterPage.Description),
                MasterPageItemValues = currentState.MasterPageItemsValues,
                SelectedColorSchemeName = colorScheme,
                SelectedColorSchemeColors = theme.SelectedColorSchemeColors(theme.ActualName, colorScheme),
                Images = new List<StaticImage>(),
                OutMasterPageName = "K2BT_MasterPage",
                OutMasterPageDescription = "LanviRa Master Page",
                OverwriteMasterPage = true,
                SetDefaultMasterPage = true,
                SetDefaultTheme = true,
                SelectedSizes = new List<SizableItem>(),
                SelectedWebLayoutSet = theme.GetWebLayoutSet(0),
                DefaultColorVariant = currentState.DefaultColorVariant,
                DefaultBaseColor = currentState.DefaultBaseColor,
                EnableBaseColorSelection = currentState.EnableBaseColorSelection,
                EnableDarkModeSelection = currentState.EnableDarkModeSelection,
                EnableLanguageSelection = currentState.EnableLanguageSelection
            };
            // Built from four settings read from the model; its Members become the layout
            // definition passed to ApplyChanges.Do.
            LayoutItems layoutItems = new LayoutItems(
                SELDAZOGeneralSettings.Get(model),
                WebPanelDesignerSettings.Get(model),
                GarroTixSettings.Get(model),
                RaltaVioSettings.Get(model)
            );
            result.LayoutItemsDefinition = layoutItems.Members;
            bool ret = ApplyChanges.Do(result, model);
            // Runs whatever ApplyChanges.Do returned, so the style is assigned to master pages
            // even when applying the changes failed.
            if (SetStyleToAllMasterPages)
            {
                KBObject styleObject = theme.StyleObject.KBObject;
                SetStyleToMasterPages(styleObject, model);
            }
            return ret
               && SELDAZOOutput.EndSection();
        }
        /// Sets the given style as the theme of every master page in the model
        private void SetStyleToMasterPages(KBObject styleObject, KBModel currentModel)
        {
            SELDAZOOutput.Message("Setting style to master pages");
            // Master pages are the web panels whose "WEB_COMP" property string equals "Master";
            // the comparison is exact and case-sensitive.
            IEnumerable<WebPanel> objects = WebPanel.GetAll(currentModel).Where(w => w.GetPropertyValue<string>("WEB_COMP") == "Master");
            foreach (WebPanel webpanel in objects)
            {
                // Each panel's Theme property is set to a reference to the style object.
                webpanel.SetPropertyValue("Theme", new ThemeWebReference(styleObject));
                // Only a successful save logs a message; a failed save is passed over silently and
                // the loop goes on to the next panel.
                if (KBObjectUtils.Save(webpanel))
                {
                    SELDAZOOutput.Message("Style set: Master Page: " + webpanel.QualifiedNameString + " - Style: " + styleObject.QualifiedNameString);
                }
            }
        }
        private static void SetDefaultToDarkInAppCode(KBModel model)
        {
            Procedure designSystemOptions = CommonObjects.GetDesignSystemOptions.Get(model) as Procedure;
            if (designSystemOptions == null)
            {
                SELDAZOOutput.Error("Could not find object " + CommonObjects.GetDesignSystemOptions.QualifiedNameStr + ".");
                return;
            }
            string source = designSystemOptions.ProcedurePart.Source;
            source = source.Replace("\"" + ColorVariantDefinition.Light + "\"", "\"" + ColorVariantDefinition.Dark + "\"");
            designSystemOptions.ProcedurePart.Source = source;
            designSystemOptions.ProcedurePart.Dirty = true;
            designSystemOptions.Save();
            SELDAZOOutput.Message("Default color variant set to dark.");
        }
    }
}
