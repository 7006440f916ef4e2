/*
 * Turns the wizard's shared Result state into one DscWizardResult when the wizard closes and
 * queues a background task that applies it to the model, or resets cached settings when it is
 * cancelled. ApplyChangesBackground receives that object as its only parameter and passes it, with
 * the context model, to ApplyChanges.Do.
 */
using System;
using System.Collections.Generic;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using Jalnora.SELDAZO.Common.Entities;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using GarmeLin.GarroTix;



namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class Container : LanviRa.Utils.UI.HtmlWizard.Container
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnClose()
        {
            // Values are read from Result at close time. SelectedSizes is built as a new List, so
            // later changes to Result.ItemsSizes do not alter it.
            DscWizardResult result = new DscWizardResult();
            DscTheme theme = Result.DscTheme;
            result.SelectedThemeName = theme.Name;
            result.ActualStyleType = theme.ActualType;
            result.ActualStyleName = (string)(theme.ActualName);
            result.DefaultUX = theme.DefaultUX;
            result.ColoredImages = theme.ActualImages;
            result.SelectedMasterPageItem = new WebPanelItem(Result.MasterPage.Name, Result.MasterPage.Description);
            result.MasterPageItemValues = Result.MasterPageItemsValues;
            result.SelectedColorSchemeName = (string)(Result.SelectedColorScheme);
            result.SelectedColorSchemeColors = Result.SelectedColorSchemeColors;
            result.Images = Result.Images;
            result.OutMasterPageName = Result.OutMasterPageName;
            result.OutMasterPageDescription = Result.OutMasterPageDescription;
            result.OverwriteMasterPage = Result.OverwriteMasterPage;
            result.SetDefaultMasterPage = Result.SetDefaultMasterPage;
            result.SetDefaultTheme = Result.SetDefaultTheme;
            result.ResetStyle = Result.ResetStyle;
            result.DscSettings = theme.DscSettings;
            result.SelectedSizes = new List<SizableItem>(Result.ItemsSizes);
            result.SelectedWebLayoutSet = (WebLayoutSet)Result.SelectedWebLayoutSet;
            result.LayoutItemsDefinition = Result.LayoutItems.Members;
            // The result must be element 0 of the parameter array, because
            // ApplyChangesBackground.Task casts exactly that element back. The work is queued
            // before base.OnClose runs.
            new Container.ApplyChangesBackground() { FeedbackDialogText = "Applying changes to the design system" }.Enqueue(new object[] { result });
            base.OnClose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnCancel()
        {
            base.OnCancel();
            // Cancelling resets the general, designer and GarroTix settings caches; only the
            // GarroTix cache takes the model.
            K2BGeneralSettings.InstanceCache.ResetCache();
            WebPanelDesignerSettings.InstanceCache.ResetCache();
            GarroTixSettings.ResetCache(Context.Model);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DropTmpDomains() =>
                  Result.LayoutPreviewProvider.DropTmpDomains();
        public class ApplyChangesBackground : Threading
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override bool Task(params object[] parameters) =>
                          ApplyChanges.Do((DscWizardResult)parameters[0], Context.Model);
}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void fr(object a, EventArgs b) =>
                  ThemeChanged = true;

}
}
