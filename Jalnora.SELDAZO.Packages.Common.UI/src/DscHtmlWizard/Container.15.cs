/*
 * Builds a DscWizardResult from the wizard's shared Result state when the wizard closes, and
 * passes it to a queued background task that applies it to the current model through
 * ApplyChanges.Do. Cancelling runs the base cancel handling and then resets three settings caches.
 * The class also passes temporary-domain cleanup on to the layout preview provider.
 */
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.Preview;
using lanvira = LanviRa.Utils;
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Types;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDPanel;
using Jalnora.SELDAZO.Common.SD;
using GarmeLin.GarroTix;
using GarmeLin.RaltaVio;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Types;
using Artech.Genexus.Common.Objects.PatternInstances;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class Container : LanviRa.Utils.UI.HtmlWizard.Container
	{
		/// <summary>
		/// Background task whose single parameter must be the DscWizardResult queued by OnClose; it
		/// returns whatever ApplyChanges.Do returns for the current model.
		/// </summary>
		public class ApplyChangesBackground : LanviRa.Utils.Threading
		{
			public override bool Task(params object[] parameters)
			{
				return ApplyChanges.Do((DscWizardResult)parameters[0], lanvira.Context.Model);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void OnClose()
		{
			// Collects the master page, theme and layout choices from Result into one object,
			// which is the only parameter given to the background task.
			var cwr = new DscWizardResult();

			//Master page
			cwr.OverwriteMasterPage = Result.OverwriteMasterPage;
			cwr.OutMasterPageName = Result.OutMasterPageName;
			cwr.OutMasterPageDescription = Result.OutMasterPageDescription;
			// Only the master page's name and description are carried over, wrapped in a new
			// WebPanelItem.
			cwr.SelectedMasterPageItem = new WebPanelItem(Result.MasterPage.Name, Result.MasterPage.Description);
			cwr.SetDefaultMasterPage = Result.SetDefaultMasterPage;

			//Theme
			cwr.SetDefaultTheme = Result.SetDefaultTheme;
			cwr.ResetStyle = Result.ResetStyle;
			cwr.SelectedThemeName = Result.DscTheme.Name;
			cwr.ActualStyleType = Result.DscTheme.ActualType;
			cwr.ActualStyleName = Result.DscTheme.ActualName;
			cwr.DefaultUX = Result.DscTheme.DefaultUX;
			cwr.SelectedColorSchemeName = (string)Result.SelectedColorScheme;
			cwr.SelectedColorSchemeColors = Result.SelectedColorSchemeColors;
			cwr.ColoredImages = Result.DscTheme.ActualImages;
			// A new list is built from ItemsSizes, so adding or removing items in Result
			// afterwards does not change the queued sizes.
			cwr.SelectedSizes = new List<SizableItem>(Result.ItemsSizes);

			//Layout
			cwr.SelectedWebLayoutSet = (WebLayoutSet)Result.SelectedWebLayoutSet;
			cwr.LayoutItemsDefinition = Result.LayoutItems.Members;
			cwr.Images = Result.Images;
			cwr.MasterPageItemValues = Result.MasterPageItemsValues;
			cwr.DscSettings = Result.DscTheme.DscSettings;

			// The result is wrapped in an object array because Task reads it as parameters[0]; the
			// task is enqueued before the base close handling runs.
			new ApplyChangesBackground{FeedbackDialogText = "Applying changes to the design system"}.Enqueue(new object[] { cwr });

			base.OnClose();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void OnCancel()
		{
			base.OnCancel();
			// Runs after the base cancel handling and resets the cached general settings, web
			// panel designer settings and GarroTix settings for the current model.
			Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.InstanceCache.ResetCache();
			Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings.InstanceCache.ResetCache();
			GarroTixSettings.ResetCache(lanvira.Context.Model);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void DropTmpDomains()
		{
			Result.LayoutPreviewProvider.DropTmpDomains();
		}

		/// <summary>
		/// Sets the inherited ThemeChanged flag and ignores the sender and event data.
		/// </summary>
		private void OnThemeChanged(object sender, EventArgs e)
		{
			ThemeChanged = true;
		}
	}
}
