/*
 * A wizard container that, when closed, copies the wizard's accumulated state into a
 * DscWizardResult and queues it for a background task, which applies it to the current model. When
 * cancelled, it runs the base cancel and then resets three cached settings stores, including the
 * GarroTix settings for the current model. The nested ApplyChangesBackground class is that
 * background task.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.GarroTix;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.HtmlWizard;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class Container : LanviRa.Utils.UI.HtmlWizard.Container
	{
		public override void OnClose()
		{
			// Most fields share references with Result. SelectedSizes is the exception: it is
			// copied into a new list, so later changes to Result.ItemsSizes do not affect the
			// queued result.
			DscWizardResult result = new DscWizardResult
			{
				SelectedThemeName = Result.DscTheme.Name,
				ColoredImages = Result.DscTheme.ActualImages,
				SelectedSizes = new List<SizableItem>(Result.ItemsSizes),
				ActualStyleType = Result.DscTheme.ActualType,
				ActualStyleName = Result.DscTheme.ActualName,
				DefaultUX = Result.DscTheme.DefaultUX,
				SelectedWebLayoutSet = Result.SelectedWebLayoutSet,
				LayoutItemsDefinition = Result.LayoutItems.Members,
				SelectedMasterPageItem = new WebPanelItem(Result.MasterPage.Name, Result.MasterPage.Description),
				MasterPageItemValues = Result.MasterPageItemsValues,
				SelectedColorSchemeName = Result.SelectedColorScheme,
				SelectedColorSchemeColors = Result.SelectedColorSchemeColors,
				SetDefaultTheme = Result.SetDefaultTheme,
				SetDefaultMasterPage = Result.SetDefaultMasterPage,
				OverwriteMasterPage = Result.OverwriteMasterPage,
				ResetStyle = Result.ResetStyle,
				OutMasterPageName = Result.OutMasterPageName,
				OutMasterPageDescription = Result.OutMasterPageDescription,
				DscSettings = Result.DscTheme.DscSettings,
				Images = Result.Images
			};
			// The result is passed as the sole parameter and reaches ApplyChangesBackground.Task
			// as parameters[0].
			new ApplyChangesBackground() { FeedbackDialogText = "Applying changes to the design system" }.Enqueue(result);
			base.OnClose();
		}

		public override void OnCancel()
		{
			base.OnCancel();
			// The caches are reset after base.OnCancel, in this order.
			Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.InstanceCache.ResetCache();
			Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings.InstanceCache.ResetCache();
			GarroTixSettings.ResetCache(LanviRa.Utils.Context.Model);
		}

		public void DropTmpDomains()
		{
			// Forwards to the layout preview provider.
			Result.LayoutPreviewProvider.DropTmpDomains();
		}

		/// <summary>
		/// Marks the theme as changed.
		/// </summary>
		private void OnThemeChanged(object sender, EventArgs e)
		{
			// Only sets the flag.
			ThemeChanged = true;
		}

		public class ApplyChangesBackground : LanviRa.Utils.Threading
		{
			public override bool Task(params object[] parameters)
			{
				// Casts the first parameter back to DscWizardResult, so anything else throws
				// InvalidCastException, and returns the bool from ApplyChanges.Do.
				return ApplyChanges.Do((DscWizardResult)parameters[0], LanviRa.Utils.Context.Model);
			}
		}
	}
}
