/*
 * Finishes an HTML design-system wizard and supplies one of its pages. On close, the wizard copies
 * the values gathered in the shared Result state into a DscWizardResult and queues a background
 * task that applies them to the current model. On cancel, it clears cached general,
 * web-panel-designer and model settings. The headers-and-footers page shows only header-category
 * item groups. When that page activates, it checks the master page and loads the selected layout
 * set's samples into the preview before the base activation runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.GarroTix;
using Artech.Udm.Framework.References.Association;
using LanviRa.KBUtilities;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.DownloadKGX;
using LanviRa.KBUtilities.ProgressFeedback;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Architecture.Common.ComponentPackaging.Compressor;
using Artech.Architecture.Common.Framework;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common;
using Artech.Common.Controls;
using Artech.Common.Framework;
using Artech.Common.Helpers;
using Artech.Common.Management;
using Artech.Common.Properties;
using Artech.Packages.GeneXusUI;
using Artech.Packages.Patterns;
using GarmeLin.RaltaVio.ProcedureNode;
using Artech.Packages.Patterns.Framework;
using Artech.Architecture.BL.Framework;
using GarmeLin.GarroTix.Contracts.Data;
using GarmeLin.K2B.Common.Objects;
using Artech.Genexus.Common.Objects;
using Newtonsoft.Json;
using Jalnora.SELDAZO.Common.Entities.DS;
using Artech.Common.Helpers.PasskeyManagement;
using LanviRa.FileUtilities;
using Jalnora.SELDAZO.ObjectDesigner.DynamicGenXusUI;
using Jalnora.SELDAZO.Packages.Common.UI.Properties;
using LanviRa.Utils.Preview;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class Container:LanviRa.Utils.UI.HtmlWizard.Container
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnClose()
		{
            // Snapshot of the wizard state. The background task works only from this object, never
            // from Result.
            DscWizardResult result = new DscWizardResult();
            result.SelectedMasterPageItem =  new WebPanelItem(Result.MasterPage.Name, Result.MasterPage.Description );
            result.DscSettings =Result.DscTheme.DscSettings;
            result.SelectedThemeName = Result.DscTheme.Name;
            result.SelectedColorSchemeColors = Result.SelectedColorSchemeColors;
            result.OutMasterPageDescription = Result.OutMasterPageDescription;
            result.MasterPageItemValues = Result.MasterPageItemsValues;
            result.SetDefaultTheme = Result.SetDefaultTheme;
            result.DefaultUX =  Result.DscTheme.DefaultUX;
            result.OutMasterPageName = Result.OutMasterPageName;
            result.OverwriteMasterPage = Result.OverwriteMasterPage;
            result.SetDefaultMasterPage = Result.SetDefaultMasterPage;
            result.ColoredImages = Result.DscTheme.ActualImages;
            // Copied into a new list, so later changes to the Result.ItemsSizes collection do not
            // alter the queued result.
            result.SelectedSizes = new List<SizableItem>(Result.ItemsSizes);
            // A direct cast, so a SelectedWebLayoutSet that is not a WebLayoutSet throws
            // InvalidCastException before anything is queued.
            result.SelectedWebLayoutSet = (WebLayoutSet)Result.SelectedWebLayoutSet;
            result.LayoutItemsDefinition = Result.LayoutItems.Members;
			result.ResetStyle = Result.ResetStyle;
            result.SelectedColorSchemeName = (string)Result.SelectedColorScheme;
            result.ActualStyleType = Result.DscTheme.ActualType;
            result.ActualStyleName = (string)Result.DscTheme.ActualName;
            result.Images = Result.Images;
            // The feedback text is the message shown while the changes are applied.
            Threading backgroundTask = new ApplyChangesBackground() { FeedbackDialogText = "Applying changes to the design system" };
            // The result is the only queued parameter, which ApplyChangesBackground.Task reads
            // back as parameters[0].
            backgroundTask.Enqueue(new object[] { result });
            // The base close runs only after the apply work has been queued.
            base.OnClose();
        }    

		[MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnCancel()
		{
			base.OnCancel();
			// The caches are reset after the base cancel, so later reads reload the settings.
			K2BGeneralSettings.InstanceCache.ResetCache();
            WebPanelDesignerSettings.InstanceCache.ResetCache();
            GarroTixSettings.ResetCache(Context.Model);
		}

        public class ApplyChangesBackground : Threading
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
            public override bool Task(params object[] parameters)
			{
                // Returns whatever ApplyChanges.Do reports for the queued result against the
                // current model.
                return ApplyChanges.Do(((DscWizardResult)parameters[0]), Context.Model);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        public void DropTmpDomains()
		{
			(Result.LayoutPreviewProvider).DropTmpDomains();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private void OnThemeChanged(object sender, EventArgs e)
		{
			// Only records that the theme changed.
			ThemeChanged = true;
		}
    }

    public class HeadersAndFootersPage : SpacingPage
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HeadersAndFootersPage(State result) : base(result)
        {
        }

        public override System.Collections.Generic.IEnumerable<ItemsGroup> ItemsGroups
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Result.ItemsGroups.Where(x => x.Category == ItemCategory.Header); }
        }

        public override string Description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "Headers and footers"; }
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnActivate()
        {
			Helpers.CheckMasterPage(Result);
            // With no NonGridSampleLayout, the null-conditional leaves the placeholder null, and
            // both sample components below are added as null.
            Result.PreviewProvider.ObjectInContentPlaceHolder = (Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(Context.Model));
            // Cleared first, so samples from an earlier activation do not pile up under the same
            // names.
            Result.PreviewProvider.ClearSampleComponents();
            Result.PreviewProvider.AddSampleComponent("General", (Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model)));
            Result.PreviewProvider.AddSampleComponent("SubWW", (Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model)));
            // The base activation runs after the preview is prepared.
            base.OnActivate();
        }
	}
}
