/*
 * Turns the wizard's choices into design system changes. On close, it copies the collected state
 * into a DscWizardResult and queues a background task that applies it to the model. On cancel, it
 * resets cached settings instead. The headers and footers page fills its preview from the selected
 * layout set and shows only header item groups.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using LanviRa.Utils;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.WebPanel;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.GarroTix;
using LanviRa.Utils.DesignSystemCfg;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using LanviRa.Utils.UX;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class Container : LanviRa.Utils.UI.HtmlWizard.Container
	{
		/// <summary>
		/// Copies the chosen values out of the shared Result state before the base close runs, so
		/// the queued work carries its own record of them.
		/// </summary>
		public override void OnClose()
		{
			DscWizardResult result = new DscWizardResult();
			result.SelectedThemeName = Result.DscTheme.Name;
			result.ActualStyleType = Result.DscTheme.ActualType;
			result.ActualStyleName = (string)Result.DscTheme.ActualName;
			result.DefaultUX = Result.DscTheme.DefaultUX;
			result.ColoredImages = Result.DscTheme.ActualImages;
			result.SelectedMasterPageItem = new WebPanelItem(Result.MasterPage.Name, Result.MasterPage.Description);
			result.MasterPageItemValues = Result.MasterPageItemsValues;
			result.SelectedColorSchemeName = (string)Result.SelectedColorScheme;
			result.SelectedColorSchemeColors = Result.SelectedColorSchemeColors;
			result.Images = Result.Images;
			result.OutMasterPageName = Result.OutMasterPageName;
			result.OutMasterPageDescription = Result.OutMasterPageDescription;
			result.OverwriteMasterPage = Result.OverwriteMasterPage;
			result.SetDefaultMasterPage = Result.SetDefaultMasterPage;
			result.SetDefaultTheme = Result.SetDefaultTheme;
			result.ResetStyle = Result.ResetStyle;
			result.DscSettings = Result.DscTheme.DscSettings;
			// The new list copies the sizes, so later changes to Result.ItemsSizes do not reach
			// the queued result.
			result.SelectedSizes = new List<SizableItem>(Result.ItemsSizes);
			result.SelectedWebLayoutSet = (WebLayoutSet)Result.SelectedWebLayoutSet;
			result.LayoutItemsDefinition = Result.LayoutItems.Members;
			// The result travels as the first element of the parameter array, which Task casts
			// back.
			new ApplyChangesBackground { FeedbackDialogText = "Applying changes to the design system" }.Enqueue(new object[] { result });
			base.OnClose();
		}

		/// <summary>
		/// After the base cancel, resets the general, web panel designer and GarroTix settings
		/// caches, the last for the current model.
		/// </summary>
		public override void OnCancel()
		{
			base.OnCancel();
			SELDAZOGeneralSettings.InstanceCache.ResetCache();
			WebPanelDesignerSettings.InstanceCache.ResetCache();
			GarroTixSettings.ResetCache(Context.Model);
		}

		public void DropTmpDomains()
		{
			(Result.LayoutPreviewProvider).DropTmpDomains();
		}

		public class ApplyChangesBackground : Threading
		{
			public override bool Task(params object[] parameters)
			{
				// Returns what ApplyChanges.Do reports for the result and the current model.
				return ApplyChanges.Do((DscWizardResult)parameters[0], Context.Model);
			}
		}
		private void StateThemeChanged(object sender, global::System.EventArgs e)
		{
			ThemeChanged = true;
		}
	}
	public class HeadersAndFootersPage : SpacingPage
	{
		public HeadersAndFootersPage(State result)
			: base(result)
		{ }

		public override string Description { get { return "Headers and footers"; } }

		/// <summary>
		/// The placeholder gets the non-grid sample layout's object, or null without one. The
		/// samples are then cleared and refilled with a General form sample and a SubWW grid
		/// sample, each null without a layout, before base activation.
		/// </summary>
		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout == null ? null : Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);
			Result.PreviewProvider.ClearSampleComponents();
			WebLayout sampleLayout = Result.SelectedWebLayoutSet.NonGridSampleLayout;
			Result.PreviewProvider.AddSampleComponent("General", sampleLayout == null ? null : sampleLayout.FormComponentSample(Context.Model));
			sampleLayout = Result.SelectedWebLayoutSet.NonGridSampleLayout;
			Result.PreviewProvider.AddSampleComponent("SubWW", sampleLayout == null ? null : sampleLayout.GridComponentSample(Context.Model));
			base.OnActivate();
		}

		/// <summary>
		/// Keeps only Headers groups; the filter reruns each time the sequence is enumerated.
		/// </summary>
		public override IEnumerable<ItemsGroup> ItemsGroups { get { return global::System.Linq.Enumerable.Where(Result.ItemsGroups, delegate (ItemsGroup x) { return x.Category == ItemCategory.Headers; }); } }
	}
}
