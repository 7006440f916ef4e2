/*
 * Ends the design-system wizard in one of two ways. Closing copies the values gathered in Result
 * into a DscWizardResult and enqueues it on ApplyChangesBackground, whose Task passes it with the
 * context model to ApplyChanges.Do while a feedback dialog is shown. Cancelling skips that step
 * and clears three settings caches instead.
 */
using System;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.HtmlWizard;
using static LanviRa.KBUtilities.DesignSystemConfiguration.Helpers;
using Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard.Pages;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class Container : LanviRa.Utils.UI.HtmlWizard.Container
	{
		public override void OnClose()
		{
			// The snapshot is built and queued before base.OnClose runs, so it reads Result while
			// the wizard state is still intact. SelectedSizes gets its own List copy, so later
			// changes to Result.ItemsSizes do not alter the queued result.
			new ApplyChangesBackground {FeedbackDialogText = "Applying changes to the design system"}.Enqueue(new DscWizardResult
			{
				SelectedThemeName = Result.DscTheme.Name,
				ActualStyleType = Result.DscTheme.ActualType,
				ActualStyleName = Result.DscTheme.ActualName,
				CustomStyleName = Result.CustomStyleName,
				DefaultUX = Result.DscTheme.DefaultUX,
				ColoredImages = Result.DscTheme.ActualImages,
				SelectedMasterPageItem = new WebPanelItem(Result.MasterPage.Name, Result.MasterPage.Description),
				MasterPageItemValues = Result.MasterPageItemsValues,
				SelectedColorSchemeName = Result.SelectedColorScheme,
				SelectedColorSchemeColors = Result.SelectedColorSchemeColors,
				Images = Result.Images,
				OutMasterPageName = Result.OutMasterPageName,
				OutMasterPageDescription = Result.OutMasterPageDescription,
				OverwriteMasterPage = Result.OverwriteMasterPage,
				SetDefaultMasterPage = Result.SetDefaultMasterPage,
				SetDefaultTheme = Result.SetDefaultTheme,
				ResetStyle = Result.ResetStyle,
				DscSettings = Result.DscTheme.DscSettings,
				SelectedSizes = new System.Collections.Generic.List<SizableItem>(Result.ItemsSizes),
				SelectedWebLayoutSet = Result.SelectedWebLayoutSet,
				LayoutItemsDefinition = Result.LayoutItems.Members,
				EnableBaseColorSelection = Result.EnableBaseColorSelection,
				EnableDarkModeSelection = Result.EnableDarkModeSelection,
				EnableLanguageSelection = Result.EnableLanguageSelection,
				DefaultBaseColor = Result.DefaultBaseColor,
				DefaultColorVariant = Result.DefaultColorVariant
			});
			base.OnClose();
		}

		public override void OnCancel()
		{
			base.OnCancel();
			// The caches are cleared after base.OnCancel, so later reads do not reuse values
			// cached while the wizard ran.
			SELDAZOGeneralSettings.InstanceCache.ResetCache();
			WebPanelDesignerSettings.InstanceCache.ResetCache();
			GarmeLin.GarroTix.GarroTixSettings.ResetCache(Context.Model);
		}

		public class ApplyChangesBackground : Threading
		{
			public override bool Task(params object[] parameters)
			{
				// parameters[0] is the DscWizardResult given to Enqueue; any other object becomes
				// null through the as cast. The bool from ApplyChanges.Do is the task's result.
				return LanviRa.KBUtilities.DesignSystemConfiguration.ApplyChanges.Do(parameters[0] as DscWizardResult, Context.Model);
			}
		}

		/// <summary>
		/// Requires LayoutPreviewProvider to be that concrete type; otherwise the as cast gives
		/// null and the call throws.
		/// </summary>
		public void DropTmpDomains()
		{
			(Result.LayoutPreviewProvider as LayoutPreviewProvider).DropTmpDomains();
		}

		private void OnStateThemeChanged(object sender, EventArgs e)
		{
			ThemeChanged = true;
		}
	}
}
