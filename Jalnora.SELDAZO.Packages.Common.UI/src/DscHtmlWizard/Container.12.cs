/*
 * Wizard container that, on close, gathers the wizard's accumulated state from Result into a
 * DscWizardResult and queues it for a background task, which applies it to the current model
 * through ApplyChanges.Do. The base close logic runs only after that queueing. On cancel, the base
 * cancel runs first and then the general, web panel designer and GarroTix settings caches are
 * reset, the last one for the current model. The class also sets a ThemeChanged flag on a theme
 * event and can drop temporary domains through the layout preview provider.
 */
namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    using Artech.Architecture.Common.Objects;
    using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.Common.Entities;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using GarmeLin.GarroTix;
    using LanviRa.Utils;
    using LanviRa.Utils.DesignSystemCfg;
    using LanviRa.Utils.PropertiesDefinition;
    using LanviRa.Utils.UI.HtmlWizard;
    using System.Collections.Generic;

    public class Container : LanviRa.Utils.UI.HtmlWizard.Container
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void OnClose()
        {
            // The result is assembled from Result and enqueued before base.OnClose, so every value
            // is read before the base close logic runs.
            DscWizardResult dscWizResult = new DscWizardResult();
            // Only the sizes go into a new list, so later changes to the list held by
            // Result.ItemsSizes do not reach the result; the other members are plain assignments
            // from Result and its theme.
            dscWizResult.SelectedSizes = new List<SizableItem>(Result.ItemsSizes);
            dscWizResult.DscSettings = Result.DscTheme.DscSettings;
            dscWizResult.DefaultUX = Result.DscTheme.DefaultUX;
            dscWizResult.MasterPage = Result.MasterPage;
            dscWizResult.SelectedColorSchemeColors = Result.SelectedColorSchemeColors;
            dscWizResult.MasterPageItemValues = Result.MasterPageItemsValues;
            dscWizResult.SelectedThemeName = Result.DscTheme.Name;
            dscWizResult.SelectedColorSchemeName = Result.SelectedColorScheme;
            // Builds a new item from the master page's name and description, so Result.MasterPage
            // must be non-null here or this line throws.
            dscWizResult.SelectedMasterPageItem = new WebPanelItem(Result.MasterPage.Name, Result.MasterPage.Description);
            dscWizResult.ColoredImages = Result.DscTheme.ActualImages;
            dscWizResult.Images = Result.Images;
            dscWizResult.LayoutItemsDefinition = Result.LayoutItems.Members;
            dscWizResult.ResetStyle = Result.ResetStyle;
            dscWizResult.ActualStyleName = Result.DscTheme.ActualName;
            dscWizResult.ActualStyleType = Result.DscTheme.ActualType;
            dscWizResult.OverwriteMasterPage = Result.OverwriteMasterPage;
            dscWizResult.OutMasterPageName = Result.OutMasterPageName;
            dscWizResult.OutMasterPageDescription = Result.OutMasterPageDescription;
            dscWizResult.SetDefaultMasterPage = Result.SetDefaultMasterPage;
            dscWizResult.SetDefaultTheme = Result.SetDefaultTheme;
            dscWizResult.SelectedWebLayoutSet = Result.SelectedWebLayoutSet;
            // The array holds exactly one element because ApplyChangesBackground.Task reads
            // parameters[0] and casts it to DscWizardResult; a different first element would make
            // that cast fail.
            new ApplyChangesBackground { FeedbackDialogText = "Applying changes to the design system" }.Enqueue(new object[] { dscWizResult });
            base.OnClose();
        }

        /// <summary>
        /// Background work item whose Task result is whatever ApplyChanges.Do reports for the
        /// queued result and the model from Context.
        /// </summary>
        public class ApplyChangesBackground : Threading
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override bool Task(params object[] parameters)
            {
                return ApplyChanges.Do((DscWizardResult)parameters[0], Context.Model);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void OnCancel()
        {
            base.OnCancel();
            // The cache resets come after base.OnCancel.
            K2BGeneralSettings.InstanceCache.ResetCache();
            WebPanelDesignerSettings.InstanceCache.ResetCache();
            GarroTixSettings.ResetCache(Context.Model);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnStateThemeChanged(object sender, System.EventArgs e)
        {
            // Sets only the ThemeChanged flag and touches no other state.
            ThemeChanged = true;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DropTmpDomains()
        {
            // Delegates to the layout preview provider held in Result.
            Result.LayoutPreviewProvider.DropTmpDomains();
        }
    }
}
