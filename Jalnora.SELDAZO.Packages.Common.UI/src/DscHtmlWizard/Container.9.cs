/*
 * Finishes the design-system wizard. On close, it copies the wizard's choices into a
 * DscWizardResult and queues that object on a background task, which applies it to the current
 * model. On cancel, it resets three settings caches.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils.DesignSystemCfg;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class Container : LanviRa.Utils.UI.HtmlWizard.Container
	{
		public override void OnClose()
		{
			// The item sizes go into a new list, so later changes to Result.ItemsSizes do not
			// alter the queued result.
			var wizardResult = new LanviRa.Utils.DesignSystemCfg.DscWizardResult
						 {
							 Images = Result.Images,
							 ColoredImages = Result.DscTheme.ActualImages,
							 DscSettings = Result.DscTheme.DscSettings,
							 ActualStyleName = Result.DscTheme.ActualName,
							 ActualStyleType = Result.DscTheme.ActualType,
							 SelectedThemeName = Result.DscTheme.Name,
							 SelectedColorSchemeColors = Result.SelectedColorSchemeColors,
							 ResetStyle = Result.ResetStyle,
							 SelectedWebLayoutSet = Result.SelectedWebLayoutSet,
							 SelectedColorSchemeName = Result.SelectedColorScheme,
							 OverwriteMasterPage = Result.OverwriteMasterPage,
							 OutMasterPageDescription = Result.OutMasterPageDescription,
							 SelectedSizes = new List<SizableItem>(Result.ItemsSizes),
							 DefaultUX = Result.DscTheme.DefaultUX,
							 LayoutItemsDefinition = Result.LayoutItems.Members,
							 OutMasterPageName = Result.OutMasterPageName,						 
                             SelectedMasterPageItem = new WebPanelItem(Result.MasterPage.Name, Result.MasterPage.Description),
							 SetDefaultTheme = Result.SetDefaultTheme,
							 SetDefaultMasterPage = Result.SetDefaultMasterPage,
							 MasterPageItemValues = Result.MasterPageItemsValues
						 };

			// The result travels as the only element of the parameter array; Task reads it back as
			// parameters[0] and casts it, so both sides must agree on that position.
			new ApplyChangesBackground { FeedbackDialogText = "Applying changes to the design system" }.Enqueue(new object[] { wizardResult });
			base.OnClose();
		}

		public override void OnCancel()
		{
			base.OnCancel();

			// These resets drop cached settings, so later reads load them again.
			GarmeLin.GarroTix.GarroTixSettings.ResetCache(LanviRa.Utils.Context.Model);
			Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.InstanceCache.ResetCache();
			Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings.InstanceCache.ResetCache();
		}

		public void DropTmpDomains()
		{
			Result.LayoutPreviewProvider.DropTmpDomains();
		}
		private void OnThemeChanged(object sender, EventArgs e)
		{
			ThemeChanged = true;
		}
		public class ApplyChangesBackground : LanviRa.Utils.Threading
		{
			/// <summary>
			/// Context.Model is read when the task runs, not when it is queued; the task's outcome
			/// is whatever ApplyChanges.Do returns.
			/// </summary>
			public override bool Task(params object[] parameters) => ApplyChanges.Do((LanviRa.Utils.DesignSystemCfg.DscWizardResult) parameters[0], LanviRa.Utils.Context.Model);
		}
	}
}
