/*
 * Applies a design-system style to a knowledge base model. It first finds the theme named by
 * StyleName and checks the requested color scheme and master page, using the theme's defaults when
 * either is not given. It then saves the refreshed style object and reads the master page options
 * into the wizard state. From these it builds a DscWizardResult and passes it to ApplyChanges.Do.
 * Two optional steps follow: setting the default color variant to dark, and assigning the style to
 * every master web panel. Each lookup or format error is logged and returns false before the
 * output section is ended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.UI.Framework.Forms.PropertyGrid;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using LanviRa.Utils.DesignSystemCfg;
using Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard;
using LanviRa.Utils.Settings.DesignSystemConfigurationWizard;

namespace GarmeLin.SELDAZO.Common.Tasks
{
    public class SetDesignStyle : LanviRa.Utils.Task
    {
        /// <summary>
        /// Returns false on any validation failure; otherwise returns the ApplyChanges outcome
        /// combined with ending the output section.
        /// </summary>
        public override bool Execute(KBModel currentModel)
        {
            string[] items;
            Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard.State state;

            SELDAZOOutput.StartSection("SetDesignStyle");

            // The cast is direct, so a null theme reaches the check below, but a theme of any
            // other type throws InvalidCastException.
            DscTheme dscTheme = (DscTheme)DesignSystemCfg.GetTheme(StyleName);
            if (dscTheme == null)
            {
                SELDAZOOutput.Error("Style (Theme or Design System) '" + StyleName + "' not found in " + DesignSystemCfg.DesignSystemCfgXmlName);
                return false;
            }

            string colorSchemeToApply;

            // Only null selects the theme default; an empty string is still validated against the
            // theme and fails if no such scheme exists.
            if (ColorScheme != null)
            {
                if (dscTheme.GetColorScheme(ColorScheme) == null)
                {
                    SELDAZOOutput.Error("ColorScheme '" + ColorScheme + "' does not exist for style '" + StyleName + "'");
                    return false;
                }
                colorSchemeToApply = ColorScheme;
            }
            else
            {
                colorSchemeToApply = dscTheme.ActualDefaultColorSchemeName;
            }

            // The default is written back into the task property, so the log lines and error
            // message below show the resolved name.
            if (MasterPageName == null)
                MasterPageName = dscTheme.DefaultMasterPage.Name;

            ObjectHeader masterPage = dscTheme.GetMasterPage(MasterPageName);

            if (masterPage == null)
            {
                SELDAZOOutput.Error("Master page '" + MasterPageName + "' does not exist for style '" + StyleName + "'");
                return false;
            }

            SELDAZOOutput.Message("Style object        : " + StyleName);
            SELDAZOOutput.Message("ColorScheme         : " + colorSchemeToApply);
            SELDAZOOutput.Message("Master page         : " + MasterPageName);
            SELDAZOOutput.Message("Master page options : " + MasterPageOptions);
            SELDAZOOutput.Message(string.Format("Default to dark     : {0}", SetDefaultToDark));

            // The style object is refreshed from its xpz and saved before ApplyChanges runs, so
            // the applied result refers to the updated object.
            KBObject styleObject = dscTheme.StyleObject.KBObject;
            DscTheme.UpdateStyleObjectFromXpz(styleObject);
            styleObject.Save();

            state = new Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard.State();
            state.DscTheme = dscTheme;
            // This call must run before the option loop, because the loop looks items up in
            // state.MasterPageItemsValues.
            Helpers.InitializeMasterPage(state);

            if (MasterPageOptions != null)
            {
                // The expected format is "Name=value;Name=value". For example,
                // "Header=enabled;;Footer=off" skips the empty segment, enables Header and
                // disables Footer.
                items = MasterPageOptions.Split(new char[] { ';' });

                for (int i = 0; i < items.Length; i++)
                {
                    string currentItem = items[i];
                    if (string.IsNullOrWhiteSpace(currentItem))
                        continue;
                    // Text after a second '=' is ignored: "a=enabled=x" still gives v[1] =
                    // "enabled".
                    string[] v = currentItem.Split(new char[] { '=' });
                    if (v.Length < 2)
                    {
                        SELDAZOOutput.Error("MasterPageOption '" + currentItem + "' does not have an apropriate format.");
                        return false;
                    }
                    MasterPageItemValue item = Helpers.GetMasterPageItemValue(state.MasterPageItemsValues, v[0]);
                    if (item == null)
                    {
                        SELDAZOOutput.Error("MasterPageOption '" + v[0] + "' is not defined in " + DesignSystemCfg.DesignSystemCfgXmlName + ".");
                        return false;
                    }
                    // Any value other than "enabled", ignoring case, disables the item rather than
                    // being rejected.
                    item.Enabled = string.Equals(v[1], "enabled", StringComparison.InvariantCultureIgnoreCase);

                }
            }

            // The output master page name, its description and the three overwrite/default flags
            // are fixed values. The web layout set is always the theme's first one (index 0).
            DscWizardResult result = new DscWizardResult()
            {
                SelectedThemeName = dscTheme.Name,
                ActualStyleType = dscTheme.ActualType,
                ActualStyleName = dscTheme.ActualName,
                DefaultUX = dscTheme.DefaultUX,
                ColoredImages = dscTheme.ActualImages,
                SelectedMasterPageItem = new WebPanelItem(masterPage.Name, masterPage.Description),
                MasterPageItemValues = state.MasterPageItemsValues,
                SelectedColorSchemeName = colorSchemeToApply,
                SelectedColorSchemeColors = dscTheme.SelectedColorSchemeColors(dscTheme.ActualName, colorSchemeToApply),
                Images = new List<StaticImage>(),
                OutMasterPageName = "K2BT_MasterPage",
                OutMasterPageDescription = "LanviRa Master Page",
                OverwriteMasterPage = true,
                SetDefaultMasterPage = true,
                SetDefaultTheme = true,
                SelectedSizes = new List<SizableItem>(),
                SelectedWebLayoutSet = dscTheme.GetWebLayoutSet(0)
            };
            // The layout item definitions come from a freshly initialized LayoutItems instance
            // rather than from the theme.
            var li = new Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfiguration.LayoutItems();
            li.Initialize();

            result.LayoutItemsDefinition = li.Members;

            // The result is stored, not checked, so the dark-default and master-page steps below
            // still run when ApplyChanges fails.
            bool success = ApplyChanges.Do(result, currentModel);

            if (SetDefaultToDark)
                SetDefaultToDarkInAppCode(currentModel);
            
            if (SetStyleToAllMasterPages)
            {
                SetStyleToMasterPages(styleObject, currentModel);
            }
            // Because && short-circuits, EndSection is called only when ApplyChanges succeeded.
            return success && SELDAZOOutput.EndSection();
        }

        private void SetStyleToMasterPages(KBObject styleObject, KBModel currentModel)
        {
            SELDAZOOutput.Message("Setting style to master pages");
            // Only web panels whose WEB_COMP property equals "Master" are changed; each one gets a
            // theme reference to the style object and is saved one at a time.
            using (var webPanels = Jalnora.Genexus.Common.Objects.WebPanel.GetAll(currentModel).Where(w => w.GetPropertyValue<string>("WEB_COMP") == "Master").GetEnumerator())
            {
                while (webPanels.MoveNext())
                {
                    Jalnora.Genexus.Common.Objects.WebPanel w = webPanels.Current;
                    w.SetPropertyValue("Theme", new Jalnora.Genexus.Common.CustomTypes.ThemeWebReference(styleObject));
                    w.Save();
                    SELDAZOOutput.Message("Style set: Master Page: " + w.QualifiedNameString + " - Style: " + styleObject.QualifiedNameString);
                }
            }
        }
        /// <summary>
        /// Failures here are only logged; the method is void, so they never change the value
        /// Execute returns.
        /// </summary>
        private static void SetDefaultToDarkInAppCode(object model)
        {
            Procedure proc;
            string content;
            proc = CommonObjects.GetDesignSystemOptions.Get((KBModel)model) as Procedure;
            if (proc == null)
            {
                SELDAZOOutput.Error(string.Concat("Could not find object ", CommonObjects.GetDesignSystemOptions.QualifiedNameStr, "."));
                return;
            }
            content = proc.ProcedurePart.Source;

            // Every quoted occurrence of the Light variant text in the procedure source becomes
            // the Dark variant; unquoted occurrences are left alone.
            content = content.Replace("\"" + LanviRa.Utils.DesignSystemOptions.Definitions.ColorVariant.Light + "\"", "\"" + LanviRa.Utils.DesignSystemOptions.Definitions.ColorVariant.Dark + "\"");

            proc.ProcedurePart.Source = content;
            // The source part is marked dirty so that the following Save writes the edited source.
            proc.ProcedurePart.Dirty = true;
            proc.Save();
            SELDAZOOutput.Message("Default color variant set to dark.");
            return;


        }

        /// <summary>
        /// MSBuild's Required attribute marks StyleName as a mandatory task parameter.
        /// </summary>
        [Microsoft.Build.Framework.Required]
        public string StyleName { get; set; }
        /// <summary>
        /// When null, the theme's actual default color scheme is used.
        /// </summary>
        public string ColorScheme { get; set; }
        /// <summary>
        /// When null, this is replaced during Execute with the theme's default master page name.
        /// </summary>
        public string MasterPageName { get; set; }
        /// <summary>
        /// These are semicolon-separated Name=enabled pairs; null leaves the initialized option
        /// values unchanged.
        /// </summary>
        public string MasterPageOptions { get; set; }
        public bool SetDefaultToDark { get; set; }
        public bool SetStyleToAllMasterPages { get; set; }
    }
}
