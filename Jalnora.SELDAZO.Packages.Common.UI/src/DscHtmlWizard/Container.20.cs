/*
 * Runs the design-system wizard: on load it builds a shared Result, subscribes to its theme-change
 * event and registers the pages and separators in display order. On close it copies the chosen
 * settings from Result into a DscWizardResult and queues ApplyChangesBackground, which hands them
 * to ApplyChanges.Do with the current model. On cancel it resets three settings caches, and the
 * static constructor clears the design-system configuration cache before the type is first used.
 */
using System;
using System.Collections.Generic;
using static Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard.Container;

using LanviRa.Utils.UI.HtmlWizard;

using LanviRa.Utils;
using System.Windows.Forms;

using Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard;
using LanviRa.Utils.DesignSystemCfg;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils.Preview;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    /// <summary>
    /// Wizard host whose Result object is created in Container_Load and passed to every page, so
    /// all pages read and write the same state.
    /// </summary>
    public class Container : LanviRa.Utils.UI.HtmlWizard.Container
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnClose()
        {
            // Snapshot of Result handed to the background task, so the work does not read the
            // wizard after it closes.
            DscWizardResult wizRes;

            wizRes = new DscWizardResult();
            // A new list is built, so later changes to the list held by ItemsSizes do not reach
            // the queued result.
            wizRes.SelectedSizes = new List<SizableItem>(this.Result.ItemsSizes);
            wizRes.OutMasterPageName = this.Result.OutMasterPageName;
            wizRes.OutMasterPageDescription = this.Result.OutMasterPageDescription;
            wizRes.Images = this.Result.Images;
            wizRes.SetDefaultMasterPage = this.Result.SetDefaultMasterPage;
            wizRes.SetDefaultTheme = this.Result.SetDefaultTheme;
            wizRes.SelectedMasterPageItem = new WebPanelItem(Result.MasterPage.Name, Result.MasterPage.Description);
            wizRes.MasterPageItemValues = this.Result.MasterPageItemsValues;
            wizRes.SelectedColorSchemeName = Result.SelectedColorScheme;
            wizRes.ActualStyleType = Result.DscTheme.ActualType;
            wizRes.ActualStyleName = Result.DscTheme.ActualName;
            
            wizRes.SelectedColorSchemeColors = this.Result.SelectedColorSchemeColors;
            // These casts throw InvalidCastException if DscTheme is not a DscTheme instance.
            wizRes.DefaultUX = ((DscTheme)Result.DscTheme).DefaultUX;
            wizRes.ColoredImages = ((DscTheme)Result.DscTheme).ActualImages;
            wizRes.SelectedThemeName = ((DscTheme)Result.DscTheme).Name;

            wizRes.SelectedWebLayoutSet = (WebLayoutSet)Result.SelectedWebLayoutSet;
            wizRes.LayoutItemsDefinition = this.Result.LayoutItems.Members;
            wizRes.OverwriteMasterPage = this.Result.OverwriteMasterPage;
            
            // The changes are enqueued before base.OnClose runs.
            ApplyChangesBackground applyChangesBackground = new ApplyChangesBackground();
            applyChangesBackground.FeedbackDialogText = "Applying changes to the design system";
            applyChangesBackground.Enqueue(wizRes);

            base.OnClose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnCancel()
        {
            base.OnCancel();
            // Cleared after the base cancel so the next read reloads these settings.
            WebPanelDesignerSettings.InstanceCache.ResetCache();
            GarroTixSettings.InstanceCache.ResetCache();
            Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.InstanceCache.ResetCache();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DropTmpDomains()
        {
            Result.LayoutPreviewProvider.DropTmpDomains();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnThemeChanged(object sender, EventArgs e)
        {
            // Records that the theme changed; raised by Result.ThemeChanged once Container_Load
            // has subscribed.
            this.ThemeChanged = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Container()
        {
            // Runs once per application domain, before the first instance or static member of
            // Container is used.
            DesignSystemCfgSettings.ClearCache();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Container_Load(object sender, EventArgs e)
        {
            // Each page below receives this same Result instance.
            Result = new Result(this);

            this.Result.ThemeChanged += OnThemeChanged;
            // Pages and separators are added in this order: Spacing, logo and favicon, headers and
            // footers, Styling, color scheme, theme.
            this.AddSeparator(new Spacing(Result));
            this.AddPage(new LogoAndFaviconPage(Result));
            this.AddPage(new HeadersAndFootersPage(Result));
            this.AddSeparator(new Styling(Result));
            this.AddPage(new ColorSchemePage(Result));
            this.AddPage(new ThemePage(Result));
        }

        public class ApplyChangesBackground : Threading
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override bool Task(params object[] parameters)
            {
                // parameters[0] must be the DscWizardResult passed to Enqueue; the returned value
                // is whatever ApplyChanges.Do reports.
                return (ApplyChanges.Do((DscWizardResult)parameters[0], Context.Model));
            }
        }
    }
}
