/*
 * Finishes or abandons the design-system HTML wizard. On close, the wizard's Result is copied into
 * a DscWizardResult and enqueued on a nested Threading subclass, whose Task passes it with the
 * context model to ApplyChanges.Do. On cancel, cached settings are reset instead. The other
 * members forward temporary-domain cleanup to the layout preview provider and record theme
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using GarmeLin.GarroTix;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class Container : LanviRa.Utils.UI.HtmlWizard.Container
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnClose()
		{
			// All values are read from Result here, before base.OnClose runs. SelectedSizes gets a
			// new list built from ItemsSizes. FeedbackDialogText is set to a fixed message before
			// the job is enqueued.
			new ApplyChangesBackground { FeedbackDialogText = "Applying changes to the design system" }.Enqueue(new DscWizardResult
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
				SelectedSizes = new List<SizableItem>(Result.ItemsSizes),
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
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnCancel()
		{
			base.OnCancel();
			// After the base cancel handling, the general, web panel designer and GarroTix
			// settings caches are reset, and the GarroTix reset is scoped to the current
			// Context.Model.
			SELDAZOGeneralSettings.InstanceCache.ResetCache();
			WebPanelDesignerSettings.InstanceCache.ResetCache();
			GarroTixSettings.ResetCache(Context.Model);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DropTmpDomains()
		{
			// Delegates to the layout preview provider held by Result.
			Result.LayoutPreviewProvider.DropTmpDomains();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnThemeChanged(object sender, EventArgs e)
		{
			// Records the change by setting ThemeChanged to true.
			ThemeChanged = true;
		}
		
		public class ApplyChangesBackground : Threading
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override bool Task(params object[] parameters)
			{
				// Expects parameters[0] to be a DscWizardResult, which is what OnClose enqueues.
				// Any other type throws InvalidCastException, and an empty array throws
				// IndexOutOfRangeException. The returned bool is the result of ApplyChanges.Do.
				return LanviRa.KBUtilities.DesignSystemConfiguration.ApplyChanges.Do((DscWizardResult)parameters[0], Context.Model);
			}
			
			[MethodImpl(MethodImplOptions.NoInlining)]
			public ApplyChangesBackground()
			{
			}
		}
	}
}
