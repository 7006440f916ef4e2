/*
 * Applies or discards the design-system wizard's choices. OnClose copies the values held in Result
 * into a DscWizardResult, queues it on ApplyChangesBackground, and then calls the base handler.
 * That class's Task passes the result and the current model to ApplyChanges.Do. OnCancel calls the
 * base handler first and then resets three settings caches.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using GarmeLin.GarroTix;
using LanviRa.Utils.DesignSystemCfg;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class Container : LanviRa.Utils.UI.HtmlWizard.Container
    {
        public override void OnClose()
        {
            // The result is built from Result one property at a time: theme values come from
            // Result.DscTheme, and the master page is wrapped in a new WebPanelItem from its name
            // and description.
            DscWizardResult result = new DscWizardResult();

            result.SelectedThemeName = Result.DscTheme.Name;
            result.LayoutItemsDefinition = Result.LayoutItems.Members;
            result.ActualStyleType = Result.DscTheme.ActualType;
            result.ActualStyleName = Result.DscTheme.ActualName;
            result.SelectedMasterPageItem = new WebPanelItem(Result.MasterPage.Name, Result.MasterPage.Description);
            result.Images = Result.Images;
            result.SelectedWebLayoutSet = Result.SelectedWebLayoutSet;
            result.SelectedColorSchemeName = (string)Result.SelectedColorScheme;
            result.SelectedColorSchemeColors = Result.SelectedColorSchemeColors;
            result.SetDefaultMasterPage = Result.SetDefaultMasterPage;
            result.OutMasterPageName = Result.OutMasterPageName;
            result.OutMasterPageDescription = Result.OutMasterPageDescription;
            result.SetDefaultTheme = Result.SetDefaultTheme;
            result.ColoredImages = Result.DscTheme.ActualImages;
            result.OverwriteMasterPage = Result.OverwriteMasterPage;
            // A new list is built from ItemsSizes, so the queued result holds its own list rather
            // than the one in Result.
            result.SelectedSizes = new List<SizableItem>(Result.ItemsSizes);
            result.MasterPageItemValues = Result.MasterPageItemsValues;
            result.DefaultUX = Result.DscTheme.DefaultUX;

            // The result is queued before base.OnClose runs.
            new ApplyChangesBackground()
            {
                FeedbackDialogText = "Applying changes to the design system"
            }.Enqueue(result);

            base.OnClose();
        }

        public override void OnCancel()
        {
            base.OnCancel();

            // Runs after the base cancel and resets the K2B, web panel designer and GarroTix
            // settings caches.
            K2BGeneralSettings.InstanceCache.ResetCache();
            WebPanelDesignerSettings.InstanceCache.ResetCache();
            GarroTixSettings.InstanceCache.ResetCache();
        }

        public void DropTmpDomains()
        {
            Result.LayoutPreviewProvider.DropTmpDomains();
        }

        private void OnResultThemeChanged(object sender, EventArgs e)
        {
            ThemeChanged = true;
        }

        public class ApplyChangesBackground : LanviRa.Utils.Threading
        {
            public override bool Task(params object[] parameters)
            {
                // parameters[0] must be the DscWizardResult given to Enqueue, or the cast throws
                // InvalidCastException.
                return ApplyChanges.Do((DscWizardResult)parameters[0], LanviRa.Utils.Context.Model);
            }
        }
    }
}
