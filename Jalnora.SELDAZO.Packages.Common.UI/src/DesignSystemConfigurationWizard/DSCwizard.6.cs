/*
 * Runs the layout-selection step of a design system configuration wizard. SelectLayout_Initialize
 * fills the option combo boxes from enum and string-class values and hooks their change handlers.
 * SelectLayout_Reload rebuilds the layout sets for the current theme, picks one as
 * WizardResult.SelectedWebLayoutSet, then has InitializePreviewSelectors give the layout, sizes
 * and colors preview selectors the same sample-object items. SelectLayout_OnActivate shows the
 * chosen set and rebuilds the preview only while SelectLayoutPreviewUpdated is false. Reload has
 * to run before activation or preview setup, since both read the selected layout set.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using Artech.Common.Framework.Resources;
using Artech.Package;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common;
using Artech.Common.Helpers;
using Artech.Common.Brushes;
using Artech.Common.Brushes.Controls;
using Artech.Common.Controls;
using Artech.Common.Services;
using Artech.Common.Services.Runtime;
using Artech.Common.Util;
using Artech.Architecture.Common.Mappings.Resources;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language.Services;
using Artech.Architecture.UI.Framework.Animations;
using Artech.Architecture.UI.Framework.Images;
using Artech.Common.Errors.UI;
using Artech.Common.MRU;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework.References.UI;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.CommandManagement;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.DesignSystemCfg;
using Artech.Architecture.BL.Framework.DefaultDescriptors;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.UIHandlers;
using Jalnora.SELDAZO.Menus.Services;
using DefinitionClassGeneratorSelector = Jalnora.SELDAZO.Common.DefinitionClassGeneratorSelector;
using LanviRa;
using LanviRa.KBUtilities;
using GarmeLin.K2B.Common;
using Jalnora.SELDAZO.Common.Services.Runtime;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebApplication;



using SelectDesignSystemConfig = LanviRa.Utils.Settings.DesignSystemConfigurationWizard;
namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
    public partial class DSCwizard : WizardForm
{
		#region 'Select layout' step

		void SelectLayout_Initialize()
		{
			// Starting with the flag false makes the first activation of the step build the
			// preview.
			SelectLayoutPreviewUpdated = false;

			// Clearing first keeps the options from doubling if the step is initialized again.
			TransactionLabelsPositionCtl.Items.Clear();
			foreach (string label in EnumUtils.InEnum(typeof(DescriptionLayoutValue)))
			{
				TransactionLabelsPositionCtl.Items.Add(label);
			}
			TransactionLabelsPositionCtl.SelectedIndexChanged += TransactionLabelsPositionCtl_SelectedIndexChanged;

			FiltersLabelPositionCtl.Items.Clear();
			foreach (string layout in EnumUtils.InEnum(typeof(DescriptionLayoutValue)))
			{
				FiltersLabelPositionCtl.Items.Add(layout);
			}
			FiltersLabelPositionCtl.SelectedIndexChanged += FiltersLabelsPositionCtl_SelectedIndexChanged;


			GridActionsVisibilityCtl.Items.Clear();
			// The names of GridActionsVisibility's values are read as strings from
			// Enum.GetNames.
			string[] visibilities = Enum.GetNames(typeof(GridActionsVisibility));
			for (int i = 0; i < visibilities.Length; i++)
			{
				string s = visibilities[i];
				GridActionsVisibilityCtl.Items.Add(s);
			}
			GridActionsVisibilityCtl.SelectedIndexChanged += GridActionsVisibilityCtl_SelectedIndexChanged;



			GridActionsPositionCtl.Items.Clear();
			foreach (string label in EnumUtils.InStringClass(typeof(SettingsWWGridElement.ActionsLayoutValue)))
			{
				GridActionsPositionCtl.Items.Add(label);
			}
			GridActionsPositionCtl.SelectedIndexChanged += GridActionsPositionCtl_SelectedIndexChanged;


			InsertPositionCtl.Items.Clear();
			// Insert, update/delete and export/report positions all offer the same
			// SettingsActionElement.LayoutValue options.
			foreach (string label in EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue)))
			{
				InsertPositionCtl.Items.Add(label);
			}
			InsertPositionCtl.SelectedIndexChanged += InsertPositionCtl_SelectedIndexChanged;


			UpdateDeletePositionCtl.Items.Clear();
			foreach (string label in EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue)))
			{
				UpdateDeletePositionCtl.Items.Add(label);
			}
			UpdateDeletePositionCtl.SelectedIndexChanged += UpdateDeletePositionCtl_SelectedIndexChanged;


			ExportReportPositionCtl.Items.Clear();
			foreach (string label in EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue)))
			{
				ExportReportPositionCtl.Items.Add(label);
			}
			ExportReportPositionCtl.SelectedIndexChanged += ExportPositionCtl_SelectedIndexChanged;


			LayoutPreviewSelectorCtl.SelectedIndexChanged += LayoutPreviewSelectorCtl_SelectedIndexChanged;

			RunTimeColumnSelectionEnabledCtl.CheckedChanged += RunTimeColumnSelectionEnabledCtl_CheckedChanged;
			ShowPageCountCtl.CheckedChanged += ShowPageCountCtl_CheckedChanged;
			ShowRecordCountCtl.CheckedChanged += ShowRecordCountCtl_CheckedChanged;
			RowsPerPageEnabledCtl.CheckedChanged += RowsPerPageEnabledCtl_CheckedChanged;
			GenericFilterCtl.CheckedChanged += GenericFilterCtl_CheckedChanged;

			DisplayActionEnabledCtl.CheckedChanged += DisplayActionEnabledCtl_CheckedChanged;
			ExportEnabledCtl.CheckedChanged += ExportEnabledCtl_CheckedChanged;
			ReportEnabledCtl.CheckedChanged += ReportEnabledCtl_CheckedChanged;

			GeneratePanelTitlesCtl.CheckedChanged += GeneratePanelTitlesCtl_CheckedChanged;
		}

		private void LayoutPreviewSelectorCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// A Tag of true marks a selection change made by synchronization rather than by the
			// user; a null Tag counts as false.
			bool synchronizing = ((ComboBox)sender).Tag != null && (bool)((ComboBox)sender).Tag;

			if (synchronizing)
			{
				// A synchronized change only marks the preview as stale, so the next activation of
				// the step rebuilds it instead of redrawing now.
				SelectLayoutPreviewUpdated = false;
				return;
			}

			// For a user change, the other preview selectors are brought in line first, and only
			// then is the layout change handled and the preview redrawn.
			SynchPreviewSelectorsSelection(LayoutPreviewSelectorCtl);
			CurrentLayoutChanged();
			RefreshSelectLayoutPreview();
		}

		private void SelectLayout_OnActivate()
		{
			AvailableLayoutsCtl.SelectedItem = WizardResult.SelectedWebLayoutSet.Value;
			// An up-to-date preview is kept, so returning to the step does not rebuild it.
			if (!SelectLayoutPreviewUpdated)
			{
				UpdateSelectedLayoutPreview();
			}
		}

		private void SelectLayout_OnSkiped()
		{
			// Even when the step is skipped, the consequences of the selected layout are still
			// applied.
			SelectedLayout_Changed();
		}

		private void SelectLayout_Reload()
		{
			AvailableLayoutsCtl.Items.Clear();
			// The list always reflects the layout sets of the theme selected now.
			foreach (WebLayoutSet layout in WizardResult.SelectedThemeItem.Value.WebLayoutSets)
				AvailableLayoutsCtl.Items.Add(layout);

			if (WizardResult.SelectedWebLayoutSet.Value != null)
			{
				// The new theme's sets are different objects, so the previous choice is found
				// again by Description; with a previous "Compact" set and a theme that also has
				// "Compact", that set is kept, otherwise the result is null and the later
				// fallbacks apply.
				WizardResult.SelectedWebLayoutSet.Value = WizardResult.SelectedThemeItem.Value.WebLayoutSets.FirstOrDefault(x => x.Description == WizardResult.SelectedWebLayoutSet.Value.Description);
			}

			// Only when the theme is the one named in the saved settings is the saved layout set
			// restored.
			if (WizardResult.SelectedWebLayoutSet.Value == null && WizardResult.SelectedThemeItem.Value.Name == ((SelectDesignSystemConfig)Settings.CurrentValue).SelectedThemeName)
			{
				WizardResult.SelectedWebLayoutSet.Value = WizardResult.SelectedThemeItem.Value.WebLayoutSets.FirstOrDefault(IsSavedWebLayoutSet);
			}

			if (WizardResult.SelectedWebLayoutSet.Value == null)
			{
				// Last fallback is the theme's first layout set; with no sets the value stays
				// null.
				WizardResult.SelectedWebLayoutSet.Value = WizardResult.SelectedThemeItem.Value.WebLayoutSets.FirstOrDefault();
			}

			InitializePreviewSelectors();
		}

		private void InitializePreviewSelectors()
		{
			LayoutPreviewSelectorCtl.Items.Clear();

			// Each item pairs a caption with the sample object to preview; a set may offer a grid
			// sample, a non-grid sample, or both.
			if (WizardResult.SelectedWebLayoutSet.Value.GridSampleObjectName != null)
			{
				LayoutPreviewSelectorCtl.Items.Add(new PreviewSelectorItem { Description = "Work with preview", ObjectName = WizardResult.SelectedWebLayoutSet.Value.GridSampleObjectName });
			}

			if (WizardResult.SelectedWebLayoutSet.Value.NonGridSampleObjectName != null)
			{
				LayoutPreviewSelectorCtl.Items.Add(new PreviewSelectorItem { Description = "Detail preview", ObjectName = WizardResult.SelectedWebLayoutSet.Value.NonGridSampleObjectName });
			}

			// With neither sample name set, the name of the set's first web layout is used, so the
			// list always holds at least one item.
			if (LayoutPreviewSelectorCtl.Items.Count == 0)
			{
				LayoutPreviewSelectorCtl.Items.Add(new PreviewSelectorItem { Description = "Work with preview", ObjectName = WizardResult.SelectedWebLayoutSet.Value.WebLayouts.First().Name });
			}

			SizesPreviewSelectorCtl.Items.Clear();
			ColorsPreviewSelectorCtl.Items.Clear();

			// The three selectors hold the same item objects, so one selector's item can be
			// selected in another.
			foreach (object layout in LayoutPreviewSelectorCtl.Items)
			{
				SizesPreviewSelectorCtl.Items.Add(layout);
				ColorsPreviewSelectorCtl.Items.Add(layout);
			}

			// Items were just cleared, so selecting the first item changes the index and raises
			// SelectedIndexChanged, which syncs the selectors and refreshes the preview unless Tag
			// marks synchronization.
			LayoutPreviewSelectorCtl.SelectedItem = LayoutPreviewSelectorCtl.Items[0];
		}
		#endregion
	}
}
