/*
 * Finishes or abandons the design-system wizard. On close, the wizard's Result is collected into a
 * DscWizardResult and handed to a queued background job, which passes it with the current model to
 * ApplyChanges.Do. On cancel, three settings caches are reset once the base cancel handling has
 * run.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using GarmeLin.GarroTix;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.HtmlWizard;
using Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class Container : LanviRa.Utils.UI.HtmlWizard.Container
    {
        public override void OnClose()
        {
            // Every property here is read from Result or from its DscTheme, MasterPage and
            // LayoutItems members, so all of these must be non-null when the wizard closes.
            var arguments = new DscWizardResult();
            arguments.OverwriteMasterPage = Result.OverwriteMasterPage;
            arguments.SetDefaultMasterPage = Result.SetDefaultMasterPage;
            arguments.ActualStyleType = Result.DscTheme.ActualType;
            arguments.ActualStyleName = Result.DscTheme.ActualName;
            arguments.SelectedThemeName = Result.DscTheme.Name;
            arguments.LayoutItemsDefinition = Result.LayoutItems.Members;
            arguments.OutMasterPageName = Result.OutMasterPageName;
            // A new list is built from ItemsSizes, so adding or removing items in
            // Result.ItemsSizes afterwards does not change the list the job receives.
            arguments.SelectedSizes = new List<SizableItem>(Result.ItemsSizes);
            // Only the chosen master page's name and description are carried over, wrapped in a
            // new WebPanelItem.
            arguments.SelectedMasterPageItem = new WebPanelItem(Result.MasterPage.Name, Result.MasterPage.Description);
            arguments.DefaultUX = Result.DscTheme.DefaultUX;
            arguments.OutMasterPageDescription = Result.OutMasterPageDescription;
            arguments.SelectedColorSchemeColors = Result.SelectedColorSchemeColors;
            arguments.MasterPageItemValues = Result.MasterPageItemsValues;
            arguments.ColoredImages = Result.DscTheme.ActualImages;
            arguments.SelectedColorSchemeName = Result.SelectedColorScheme;
            arguments.Images = Result.Images;
            arguments.SelectedWebLayoutSet = Result.SelectedWebLayoutSet;
            arguments.SetDefaultTheme = Result.SetDefaultTheme;
            // The result object is queued as the only element of the parameters array, where Task
            // reads it back at index 0; queuing happens before base.OnClose runs.
            new ApplyChangesBackground() { FeedbackDialogText = "Applying changes to the design system" }.Enqueue(new object[] { arguments });
            base.OnClose();
        }

        public override void OnCancel()
        {
            base.OnCancel();
            // The three caches are reset only after the base cancel handling, and only on this
            // path; the close path leaves them alone.
            SELDAZOGeneralSettings.InstanceCache.ResetCache();
            WebPanelDesignerSettings.InstanceCache.ResetCache();
            GarroTixSettings.InstanceCache.ResetCache();
        }

        public void DropTmpDomains()
        {
            // Delegates to the layout preview provider held by Result.
            Result.LayoutPreviewProvider.DropTmpDomains();
        }

        private void OnResultThemeChanged(object sender, EventArgs e)
        {
            // Only raises the flag; nothing in this class sets ThemeChanged back to false.
            this.ThemeChanged = true;
        }

        public class ApplyChangesBackground : LanviRa.Utils.Threading
        {
            public override bool Task(params object[] parameters)
            {
                // The first parameter is cast to DscWizardResult, so the job must be queued with
                // that object at index 0, as OnClose does; the returned bool is whatever
                // ApplyChanges.Do returns.
                return ApplyChanges.Do((DscWizardResult)parameters[0], LanviRa.Utils.Context.Model);
            }
        }
    }
}
