/*
 * Turns the wizard's in-memory selections into a standalone DscWizardResult when the wizard
 * closes, then hands that snapshot to a background job that applies it to the current model.
 * Closing builds the snapshot, queues the job and only then runs the base close. Cancelling runs
 * the base cancel first and then resets three settings caches.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.HtmlWizard;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class Container : LanviRa.Utils.UI.HtmlWizard.Container
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnClose()
        {
            // The local Result shadows the inherited one, so every right-hand side uses
            // this.Result to read the wizard's live state.
            DscWizardResult Result = new DscWizardResult();

            Result.ActualStyleType = this.Result.DscTheme.ActualType;
            Result.ActualStyleName = this.Result.DscTheme.ActualName;
            Result.ColoredImages = this.Result.DscTheme.ActualImages;
            Result.Images = this.Result.Images;
            Result.SelectedColorSchemeName = this.Result.SelectedColorScheme;
            Result.SelectedColorSchemeColors = this.Result.SelectedColorSchemeColors;
            Result.SelectedThemeName = this.Result.DscTheme.Name;
            Result.DefaultUX = this.Result.DscTheme.DefaultUX;
            Result.SetDefaultTheme = this.Result.SetDefaultTheme;
            Result.SelectedWebLayoutSet = this.Result.SelectedWebLayoutSet;
            // The master page is repackaged from just its name and description into a new
            // WebPanelItem.
            Result.SelectedMasterPageItem = new WebPanelItem(this.Result.MasterPage.Name, this.Result.MasterPage.Description);
            Result.MasterPageItemValues = this.Result.MasterPageItemsValues;
            Result.LayoutItemsDefinition = this.Result.LayoutItems.Members;
            Result.OutMasterPageDescription = this.Result.OutMasterPageDescription;
            Result.OutMasterPageName = this.Result.OutMasterPageName;
            // The List constructor copies the entries, so later edits to ItemsSizes do not change
            // the queued snapshot.
            Result.SelectedSizes = new List<SizableItem>(this.Result.ItemsSizes);
            Result.OverwriteMasterPage = this.Result.OverwriteMasterPage;
            Result.SetDefaultMasterPage = this.Result.SetDefaultMasterPage;

            ApplyChangesBackground ApplyChanges = new ApplyChangesBackground { FeedbackDialogText = "Applying changes to the design system" };
            // The result is wrapped as the only element of the parameter array, which is the
            // position Task reads back.
            ApplyChanges.Enqueue(new object[] { Result });

            base.OnClose();
        }

        public class ApplyChangesBackground : Threading
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override bool Task(params object[] parameters)
            {
                // The first parameter must be a DscWizardResult or the cast throws, and the model
                // is whatever Context.Model holds when the job runs.
                return ApplyChanges.Do((LanviRa.Utils.DesignSystemCfg.DscWizardResult)(parameters[0]), LanviRa.Utils.Context.Model);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnCancel()
        {
            base.OnCancel();
            // These caches are reset only after the base cancel has completed.
            Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.InstanceCache.ResetCache();
            Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings.InstanceCache.ResetCache();
            GarmeLin.GarroTix.GarroTixSettings.InstanceCache.ResetCache();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DropTmpDomains()
        {
            // Temporary domains are dropped through the layout preview provider, not through this
            // container.
            Result.LayoutPreviewProvider.DropTmpDomains();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnThemeChanged(object sender, EventArgs e)
        {
            // The handler only raises the ThemeChanged flag.
            this.ThemeChanged = true;
        }
    }

}
