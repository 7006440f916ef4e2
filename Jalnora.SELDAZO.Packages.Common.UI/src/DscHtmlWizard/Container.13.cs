/*
 * Gathers the wizard's selections into a DscWizardResult when the wizard closes and hands it to a
 * queued ApplyChangesBackground task, which applies it to the design system through
 * ApplyChanges.Do against the current model. Cancelling runs the base cancel and then clears three
 * settings caches, so later reads are rebuilt rather than served from cached values.
 */
using System;
using System.Collections.Generic;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.HtmlWizard;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class Container : LanviRa.Utils.UI.HtmlWizard.Container
	{
		public class ApplyChangesBackground : Threading
		{
			public override bool Task(params object[] parameters)
			{
				// The first parameter must be the DscWizardResult passed to Enqueue in OnClose;
				// the cast throws if anything else arrives.
				return ApplyChanges.Do((DscWizardResult)parameters[0], Context.Model);
			}
		}

		public override void OnClose()
		{
			// SelectedSizes gets a new list built from ItemsSizes, so the result keeps its own
			// list of the same items rather than the wizard's collection.
			var res = new DscWizardResult
			{
				DefaultUX = Result.DscTheme.DefaultUX,
				SelectedColorSchemeColors = Result.SelectedColorSchemeColors,
				SelectedColorSchemeName = (string) Result.SelectedColorScheme,
				SelectedThemeName = Result.DscTheme.Name,
				ActualStyleName = (string) Result.DscTheme.ActualName,
				ActualStyleType = Result.DscTheme.ActualType,
				ColoredImages = Result.DscTheme.ActualImages,
				Images = Result.Images,
				LayoutItemsDefinition = Result.LayoutItems.Members,
				SelectedSizes = new List<SizableItem>(Result.ItemsSizes),
				SelectedWebLayoutSet = Result.SelectedWebLayoutSet,
				SetDefaultMasterPage = Result.SetDefaultMasterPage,
				SetDefaultTheme = Result.SetDefaultTheme,
				DscSettings = Result.DscTheme.DscSettings,
				SelectedMasterPageItem =
					new WebPanelItem(Result.MasterPage.Name, Result.MasterPage.Description),
				ResetStyle = Result.ResetStyle,
				OutMasterPageName = Result.OutMasterPageName,
				OutMasterPageDescription = Result.OutMasterPageDescription,
				OverwriteMasterPage = Result.OverwriteMasterPage,
				MasterPageItemValues = Result.MasterPageItemsValues
			};
			// The task's return value is the result of ApplyChanges.Do, and the dialog text is
			// shown as feedback for this work.
			new ApplyChangesBackground { FeedbackDialogText = "Applying changes to the design system" }.Enqueue(res);
			base.OnClose();
		}

		public override void OnCancel()
		{
			base.OnCancel();
			// These caches are reset only on cancel, not on close.
			Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.InstanceCache.ResetCache();
			Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings.InstanceCache.ResetCache();
			GarmeLin.GarroTix.GarroTixSettings.ResetCache(Context.Model);
		}

		public void DropTmpDomains()
		{
			Result.LayoutPreviewProvider.DropTmpDomains();
		}

		private void OnThemeChanged(object sender, EventArgs e)
		{
			// Only raises the flag, and nothing in this class resets it.
			ThemeChanged = true;
		}
	}
}
