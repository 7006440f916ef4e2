/*
 * Collects the wizard's final choices into a DscWizardResult snapshot when the wizard closes, and
 * hands that snapshot to a background job that applies it to the current model. Every value is
 * read from the shared Result state that the pages fill in, mostly from Result.DscTheme.
 * Cancelling skips the apply step and clears three settings caches. DropTmpDomains and the
 * ThemeChanged flag also act on that shared state.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.HtmlWizard;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    /// <summary>
    /// Wizard container for the design-system wizard, whose behaviour differs from the base
    /// container only when it closes or is cancelled.
    /// </summary>
    public class Container : LanviRa.Utils.UI.HtmlWizard.Container
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void OnClose()
        {
            // Builds the snapshot first, so the background job only needs this object and the
            // model, not the wizard's State.
            DscWizardResult dscWizardResult = new DscWizardResult();
            dscWizardResult.DefaultUX = Result.DscTheme.DefaultUX;
            dscWizardResult.ActualStyleType = Result.DscTheme.ActualType;
            dscWizardResult.ActualStyleName = Result.DscTheme.ActualName;
            dscWizardResult.SelectedThemeName = Result.DscTheme.Name;
            dscWizardResult.OverwriteMasterPage = Result.OverwriteMasterPage;
            dscWizardResult.ResetStyle = Result.ResetStyle;
            dscWizardResult.SetDefaultTheme = Result.SetDefaultTheme;
            dscWizardResult.SetDefaultMasterPage = Result.SetDefaultMasterPage;
            dscWizardResult.OutMasterPageName = Result.OutMasterPageName;
            dscWizardResult.OutMasterPageDescription = Result.OutMasterPageDescription;
            // The master page is passed on as a new WebPanelItem built from its name and
            // description, not as the object held by Result.
            dscWizardResult.SelectedMasterPageItem = new WebPanelItem(Result.MasterPage.Name, Result.MasterPage.Description);
            dscWizardResult.MasterPageItemValues = Result.MasterPageItemsValues;
            dscWizardResult.SelectedColorSchemeName = Result.SelectedColorScheme;
            dscWizardResult.SelectedColorSchemeColors = Result.SelectedColorSchemeColors;
            dscWizardResult.SelectedWebLayoutSet = Result.SelectedWebLayoutSet;
            // Copies the sizes into a new list, so adding or removing entries in Result.ItemsSizes
            // afterwards does not change the snapshot's list.
            dscWizardResult.SelectedSizes = new List<SizableItem>(Result.ItemsSizes);
            dscWizardResult.Images = Result.Images;
            dscWizardResult.ColoredImages = Result.DscTheme.ActualImages;
            dscWizardResult.DscSettings = Result.DscTheme.DscSettings;
            dscWizardResult.LayoutItemsDefinition = Result.LayoutItems.Members;

            ApplyChangesBackground applyChangesBackground = new ApplyChangesBackground
            {
                FeedbackDialogText = "Applying changes to the design system"
            };

            // The snapshot is the job's only parameter, and Task below reads it back as
            // parameters[0].
            applyChangesBackground.Enqueue(dscWizardResult);
            base.OnClose();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void OnCancel()
        {
            base.OnCancel();
            // After the base cancel, the three settings caches are cleared; the last one is
            // cleared for the current model only.
            SELDAZOGeneralSettings.InstanceCache.ResetCache();   
            WebPanelDesignerSettings.InstanceCache.ResetCache();
            GarmeLin.GarroTix.GarroTixSettings.ResetCache(Context.Model);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DropTmpDomains()
        {
            // Hands the drop of temporary domains to the layout preview provider held in Result.
            Result.LayoutPreviewProvider.DropTmpDomains();
        }

        /// <summary>
        /// Background job that runs the apply step with the user-facing feedback text set when it
        /// is created.
        /// </summary>
        public class ApplyChangesBackground : Threading
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override bool Task(params object[] parameters)
            {
                // Casts the first parameter without checking it, so anything other than a
                // DscWizardResult in that slot throws; the bool from ApplyChanges.Do is returned
                // as the job's outcome.
                return ApplyChanges.Do((DscWizardResult)parameters[0], Context.Model);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ThemeChanged_Chooser(object sender, EventArgs e)
        {
                // Sets the ThemeChanged flag whenever the chooser raises its event, whatever the
                // sender or event args are.
                ThemeChanged = true;
        }
    }
}
