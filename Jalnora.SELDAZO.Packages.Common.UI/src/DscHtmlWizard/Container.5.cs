/*
 * Gathers the design-system choices made in the HTML wizard and applies them to the model in the
 * background once the wizard closes. OnClose copies the theme, master page, layout set, color
 * scheme, sizes, images and flags from the shared Result state into a DscWizardResult. It then
 * queues an ApplyChangesBackground task, which hands that object and Context.Model to
 * ApplyChanges.Do. OnCancel skips the apply step and clears several settings caches instead.
 */
using System;
using Jalnora.Architecture.Common.Objects;
using GarmeLin.SELDAZO.Common;
using System.Collections.Generic;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Services;
using Jalnora.Common.Helpers.FileOperations;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using GarmeLin.GarroTix;
using GarmeLin.RaltaVio;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common;
using LanviRa.KBUtilities;
using Jalnora.SELDAZO.Common.Dialogs;
using Jalnora.Common.Framework.UI.Dialogs;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils.UI.HtmlWizard;
using UI = LanviRa.Utils.UI;
using Jalnora.SELDAZO.Common.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class Container : LanviRa.Utils.UI.HtmlWizard.Container
    {
        /// <summary>
        /// Background task run with a feedback dialog; it expects exactly one parameter, the
        /// DscWizardResult queued by OnClose.
        /// </summary>
        public class ApplyChangesBackground : Threading
        {
            public override bool Task(params object[] parameters)
            {
                // The cast fails if the first parameter is not a DscWizardResult, and the task
                // reports whatever ApplyChanges.Do returns.
                return ApplyChanges.Do((DscWizardResult)parameters[0], Context.Model);
            }
        }

        override public void OnClose()
        {
            // The snapshot is built from Result before base.OnClose runs, so the background task
            // works on this object rather than on the live wizard state.
            var r = new DscWizardResult();
            r.DscSettings = Result.DscTheme.DscSettings;
            r.DefaultUX = Result.DscTheme.DefaultUX;
            r.ActualStyleType = Result.DscTheme.ActualType;
            r.ActualStyleName = Result.DscTheme.ActualName;
            r.SelectedThemeName = Result.DscTheme.Name;
            r.SelectedMasterPageItem = new WebPanelItem(Result.MasterPage.Name, Result.MasterPage.Description);
            r.SelectedWebLayoutSet = Result.SelectedWebLayoutSet;
            r.SelectedColorSchemeName = Result.SelectedColorScheme;
            r.ResetStyle = Result.ResetStyle;
            r.SelectedColorSchemeColors = Result.SelectedColorSchemeColors;
            // A new list is created from Result.ItemsSizes, so later adds or removes on the source
            // collection do not change this list.
            r.SelectedSizes = new List<SizableItem>(Result.ItemsSizes);
            r.LayoutItemsDefinition = Result.LayoutItems.Members;
            r.ColoredImages = Result.DscTheme.ActualImages;
            r.Images = Result.Images;
            r.OverwriteMasterPage = Result.OverwriteMasterPage;
            r.SetDefaultMasterPage = Result.SetDefaultMasterPage;
            r.SetDefaultTheme = Result.SetDefaultTheme;
            r.OutMasterPageDescription = Result.OutMasterPageDescription;
            r.OutMasterPageName = Result.OutMasterPageName;
            r.MasterPageItemValues = Result.MasterPageItemsValues;

            // The task is queued before base.OnClose, so closing the wizard does not wait for the
            // changes to be applied.
            new ApplyChangesBackground()
            {
                FeedbackDialogText = "Applying changes to the design system"
            }.Enqueue(new object[] { r });

            base.OnClose();
        }

        override public void OnCancel()
        {
            base.OnCancel();
            // After the base cancel logic runs, the three settings caches are reset so that later
            // reads load their values again.
            SELDAZOGeneralSettings.InstanceCache.ResetCache();
            WebPanelDesignerSettings.InstanceCache.ResetCache();
            GarroTixSettings.ResetCache(Context.Model);
        }

        public void DropTmpDomains()
        {
            // Passes the call to the layout preview provider held in the shared Result state.
            Result.LayoutPreviewProvider.DropTmpDomains();
        }


        private void OnThemeChanged(object sender, EventArgs e)
        {
            // Only records that the theme changed; it does nothing else with the sender or the
            // event data.
            ThemeChanged = true;
        }
    }
}
