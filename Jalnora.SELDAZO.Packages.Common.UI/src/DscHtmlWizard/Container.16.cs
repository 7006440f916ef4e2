/*
 * Turns the design-system wizard's collected State into a DscWizardResult when the wizard closes
 * and queues it on a background job that applies it to the current model. On cancel, it lets the
 * base class cancel and then clears three settings caches. The nested ApplyChangesBackground reads
 * the result as its first parameter and passes it to ApplyChanges.Do.
 */
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.HtmlWizard;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils.Dialogs;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.GarroTix;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class Container : LanviRa.Utils.UI.HtmlWizard.Container
    {
        public override void OnClose()
        {
            // Most fields come from Result.DscTheme, so Result.DscTheme and Result.MasterPage must
            // be non-null here or a NullReferenceException is thrown.
            LanviRa.Utils.DesignSystemCfg.DscWizardResult DscWizardResult = new LanviRa.Utils.DesignSystemCfg.DscWizardResult();
            DscWizardResult.ActualStyleName = Result.DscTheme.ActualName;
            DscWizardResult.ActualStyleType = Result.DscTheme.ActualType;
            DscWizardResult.OverwriteMasterPage = Result.OverwriteMasterPage;
            DscWizardResult.SelectedColorSchemeColors = Result.SelectedColorSchemeColors;
            DscWizardResult.SelectedThemeName = Result.DscTheme.Name;
            // A new list is built so the result owns its own list of size items; later changes to
            // Result.ItemsSizes' collection do not reach it, though the items themselves are
            // shared.
            DscWizardResult.SelectedSizes = new List<LanviRa.Utils.DesignSystemCfg.SizableItem>(Result.ItemsSizes);
            DscWizardResult.MasterPageItemValues = Result.MasterPageItemsValues;
            DscWizardResult.DefaultUX = Result.DscTheme.DefaultUX;
            DscWizardResult.OutMasterPageDescription = Result.OutMasterPageDescription;
            DscWizardResult.OutMasterPageName = Result.OutMasterPageName;
            DscWizardResult.SelectedMasterPageItem = new LanviRa.Utils.DesignSystemCfg.WebPanelItem(Result.MasterPage.Name, Result.MasterPage.Description);
            DscWizardResult.LayoutItemsDefinition = Result.LayoutItems.Members;
            DscWizardResult.ColoredImages = Result.DscTheme.ActualImages;
            DscWizardResult.DscSettings = Result.DscTheme.DscSettings;
            DscWizardResult.Images = Result.Images;
            // An explicit cast, so a SelectedColorScheme that is neither null nor a string throws
            // InvalidCastException.
            DscWizardResult.SelectedColorSchemeName = (string)Result.SelectedColorScheme;
            // The as-cast yields null instead of throwing when the selected set is not this
            // WebLayoutSet type.
            DscWizardResult.SelectedWebLayoutSet = Result.SelectedWebLayoutSet as LanviRa.Utils.DesignSystemCfg.WebLayoutSet;
            DscWizardResult.SetDefaultMasterPage = Result.SetDefaultMasterPage;
            DscWizardResult.SetDefaultTheme = Result.SetDefaultTheme;
            DscWizardResult.ResetStyle = Result.ResetStyle;
            // The result is queued as the single argument that ApplyChangesBackground.Task reads
            // back at index 0.
            Boolean ok = new ApplyChangesBackground() { FeedbackDialogText = "Applying changes to the design system" }.Enqueue(DscWizardResult);

            base.OnClose();
        }

        public override void OnCancel()
        {
            base.OnCancel();
            // Clears the cached settings once the cancel has gone through; the GarroTix cache is
            // reset for the current model only.
            K2BGeneralSettings.InstanceCache.ResetCache();
            WebPanelDesignerSettings.InstanceCache.ResetCache();
            GarroTixSettings.ResetCache(LanviRa.Utils.Context.Model);
        }

        public void DropTmpDomains()
        {
            Result.LayoutPreviewProvider.DropTmpDomains();
        }

        void OnThemeChanged(object sender, EventArgs e)
        {
            ThemeChanged = true;
        }

        public class ApplyChangesBackground : LanviRa.Utils.Threading
        {
            public ApplyChangesBackground()
            {
            }

            /// <summary>
            /// Receives the arguments given to Enqueue; parameters[0] must be a DscWizardResult or
            /// the cast throws, and the bool from ApplyChanges.Do becomes the task's outcome.
            /// </summary>
            public override bool Task(params object[] parameters)
            {
                return ApplyChanges.Do((LanviRa.Utils.DesignSystemCfg.DscWizardResult)parameters[0], LanviRa.Utils.Context.Model);
            }
        }

    }
}
