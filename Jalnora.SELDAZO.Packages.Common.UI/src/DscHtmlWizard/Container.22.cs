/*
 * Wizard container that, on close, copies the choices collected in the shared Result into a
 * DscWizardResult and queues an ApplyChanges job for them before closing. On cancel, it resets the
 * cached instances of three settings types after the base cancel runs. It also passes
 * temporary-domain cleanup to the layout preview provider and keeps a flag that records theme
 * changes.
 */
using System;
using Artech.Architecture.UI.Framework;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using GarmeLin.GarroTix;
using LanviRa.KBUtilities;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.HtmlWizard;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class Container : LanviRa.Utils.UI.HtmlWizard.Container
	{
		public override void OnClose()
		{
			// Result.Theme and Result.MasterPage are dereferenced without checks, so both must be
			// set by the time the wizard closes.
			DscWizardResult dscWizardResult = new DscWizardResult();
			dscWizardResult.DefaultUX = Result.Theme.DefaultUX;
			dscWizardResult.ActualThemeName = Result.Theme.ActualName;
			dscWizardResult.MasterPageItemValues = Result.MasterPageItemsValues;
			dscWizardResult.OutMasterPageDescription = Result.OutMasterPageDescription;
			dscWizardResult.OutMasterPageName = Result.OutMasterPageName;
			dscWizardResult.SetDefaultTheme = Result.SetDefaultTheme;
			dscWizardResult.SetDefaultMasterPage = Result.SetDefaultMasterPage;
			dscWizardResult.OverwriteMasterPage = Result.OverwriteMasterPage;
			dscWizardResult.SelectedThemeName = Result.Theme.Name;
			// Selections are wrapped in TrackValue objects with only Value set, for the master
			// page item, the color scheme name and the web layout set.
			dscWizardResult.SelectedMasterPageItem = new TrackValue<WebPanelItem>{ Value = new WebPanelItem(Result.MasterPage.Name, Result.MasterPage.Description) };
			dscWizardResult.SelectedColorSchemeName = new TrackValue<string>{ Value = Result.SelectedColorScheme };
			dscWizardResult.SelectedColorPaletteColor = null;
			// The sizes are copied into a new list, so later changes to Result.ItemsSizes do not
			// change the queued result. The other collections are passed by reference.
			dscWizardResult.SelectedSizes = new System.Collections.Generic.List<SizableItem>(Result.ItemsSizes);
			dscWizardResult.LayoutItemsDefinition = Result.LayoutItems;
			dscWizardResult.SelectedWebLayoutSet = new TrackValue<WebLayoutSet>{ Value = Result.SelectedWebLayoutSet };
			dscWizardResult.SelectedColorSchemeColors = Result.SelectedColorSchemeColors;
			dscWizardResult.ColoredImages = Result.Theme.Images;
			dscWizardResult.Images = Result.Images;
			// The job is queued with the preview provider before base.OnClose runs. The dialog
			// text is the feedback message shown while the changes are applied.
			new ApplyChanges()
					  {
						  FeedbackDialogText = "Applying changes to the design system"
					  }.Enqueue(dscWizardResult,
					  Result.PreviewProvider,
					  false);
			base.OnClose();
		}

		public override void OnCancel()
		{
			base.OnCancel();

			// The base cancel runs first. Then the general, web panel designer and GarroTix
			// settings caches are reset, one after another.
			var settings = Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.InstanceCache;
			settings.ResetCache();

			var designerSettings = WebPanelDesignerSettings.InstanceCache;
			designerSettings.ResetCache();

			var settings2 = GarroTixSettings.InstanceCache;
			settings2.ResetCache();
		}

		public void DropTmpDomains()
		{
			// Delegates directly to the layout preview provider on the shared Result.
			Result.LayoutPreviewProvider.DropTmpDomains();
		}

		void OnThemeChanged(object sender, EventArgs e)
		{
			// Only raises the ThemeChanged flag. Nothing in this class clears it.
			ThemeChanged = true;
		}
	}
}
