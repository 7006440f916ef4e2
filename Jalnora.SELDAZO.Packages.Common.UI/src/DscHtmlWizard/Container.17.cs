/*
 * When the wizard closes, the shared wizard state is copied into a new result object and queued on
 * a background task that applies it to the current model while a progress message shows.
 * Cancelling instead runs the base cancel and then resets three settings caches. The temporary
 * preview domains are dropped through the layout preview provider, and the theme-changed handler
 * only raises a flag.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils.UI.HtmlWizard;
using GarmeLin.GarroTix;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class Container : LanviRa.Utils.UI.HtmlWizard.Container
	{
		public override void OnClose()
		{
			// Only the fields assigned below reach the background task, because it receives this
			// object rather than the wizard state.
			var result = new DscWizardResult();

			result.OutMasterPageName = Result.OutMasterPageName;
			result.OutMasterPageDescription = Result.OutMasterPageDescription;
			result.OverwriteMasterPage = Result.OverwriteMasterPage;

			result.ActualStyleName = Result.DscTheme.ActualName;
			result.ActualStyleType = Result.DscTheme.ActualType;
			result.ResetStyle = Result.ResetStyle;
			result.DefaultUX = Result.DscTheme.DefaultUX;
			result.ColoredImages = Result.DscTheme.ActualImages;
			// The sizes are copied into a new list, so later edits to the wizard's list leave this
			// one unchanged.
			result.SelectedSizes = new List<SizableItem>(Result.ItemsSizes);
			result.LayoutItemsDefinition = Result.LayoutItems.Members;
			result.SelectedThemeName = Result.DscTheme.Name;
			result.Images = Result.Images;
			result.SelectedColorSchemeName = Result.SelectedColorScheme;
			result.SelectedColorSchemeColors = Result.SelectedColorSchemeColors;
			result.DscSettings = Result.DscTheme.DscSettings;
			// The master page is reduced to a new item holding only its name and description.
			result.SelectedMasterPageItem = new WebPanelItem(Result.MasterPage.Name, Result.MasterPage.Description);
			result.SetDefaultMasterPage = Result.SetDefaultMasterPage;
			result.SetDefaultTheme = Result.SetDefaultTheme;
			result.SelectedWebLayoutSet = Result.SelectedWebLayoutSet;
			result.MasterPageItemValues = Result.MasterPageItemsValues;
			
			// Task reads this result from its first parameter; the base close runs only after the
			// work is queued.
			new ApplyChangesBackground { FeedbackDialogText = "Applying changes to the design system" }.Enqueue(result);
			base.OnClose();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnCancel()
		{
			// The caches are reset after the base cancel; the GarroTix cache is reset for the
			// current model.
			base.OnCancel();
			WebPanelDesignerSettings.InstanceCache.ResetCache();
			SELDAZOGeneralSettings.InstanceCache.ResetCache();
			GarroTixSettings.ResetCache(Context.Model);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DropTmpDomains()
		{
			Result.LayoutPreviewProvider.DropTmpDomains();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void HtmlWizard_ThemeChanged(object sender, System.EventArgs e)
		{
			ThemeChanged = true;
		}

		public class ApplyChangesBackground : Threading
		{
			public override bool Task(params object[] parameters)
			{
				// The first parameter must be a DscWizardResult, or the cast throws; the method
				// returns whatever ApplyChanges.Do reports.
				return ApplyChanges.Do((DscWizardResult)parameters[0], Context.Model);
			}
		}
	}
}
