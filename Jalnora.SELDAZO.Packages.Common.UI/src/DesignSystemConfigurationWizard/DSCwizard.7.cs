/*
 * Event handlers for the layout step of a design-system wizard form, copying each control's value
 * into WizardResult's DesignLayout and, for some settings, into the selected web layout set's
 * properties as well. Each event handler returns at once while m_RefreshingDesignLayout is set, so
 * filling the controls from code neither writes back nor re-renders. After a change,
 * RefreshSelectLayoutPreview marks the colors and sizes previews stale and calls
 * UpdateSelectedLayoutPreview. That method syncs preview actions with the enabled action flags,
 * enables dependent controls, reloads the preview URL and marks the layout preview current.
 * SynchPreviewSelectorsSelection keeps three preview combo boxes on one item and points the page
 * preview at the matching layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using System.Runtime.CompilerServices;
using Jalnora.Common.Helpers.Error;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Web;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Language.Parser.Base;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Common.Helpers.Threading;
using Jalnora.Core.DBUtilities;
using Jalnora.Common.Helpers.Accessors;
using Jalnora.Common.Helpers.Patterns;
using Jalnora.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.BL.Framework.ProcessModel;
using Jalnora.Architecture.UI.Framework.Providers;
using Jalnora.Architecture.Language.Parser;
using Jalnora.Architecture.UI.Framework.Environment;
using Jalnora.Genexus.Common.Consolidations;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
    public partial class DSCwizard : WizardForm
    {
        /// <summary>
        /// Aligns the layout, sizes and colors preview selectors with previewSelector's item, then
        /// loads the layout of that name from the selected set into PagePreviewProvider.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SynchPreviewSelectorsSelection(ComboBox previewSelector)
        {
            foreach (ComboBox cmb in new List<ComboBox>() { LayoutPreviewSelectorCtl, SizesPreviewSelectorCtl, ColorsPreviewSelectorCtl })
            {
                // The source combo and any combo already showing the item are skipped, so no
                // redundant assignment or SelectedIndexChanged event is raised for them.
                if (cmb.SelectedItem == previewSelector.SelectedItem)
                    continue;

                // Tag is true only while SelectedItem is assigned, which raises this combo's
                // SelectedIndexChanged synchronously, and it is reset to null right after.
                cmb.Tag = true;
                cmb.SelectedItem = previewSelector.SelectedItem;
                cmb.Tag = null;
            }

            // First throws if no layout in the selected set has this name, so the selector items
            // must match the WebLayouts names of the current set.
            Jalnora.SELDAZO.Common.DesignSystemCfg.WebLayout LayoutToDisplay = WizardResult.SelectedWebLayoutSet.Value.WebLayouts.First(L => L.Name == (string)previewSelector.SelectedItem);
            // Both the tabs container and the relative name are resolved against the knowledge
            // base's current model.
            PagePreviewProvider.SetLayout(LayoutToDisplay.GetTabsContainer(UIServices.KB.CurrentModel));
            PagePreviewProvider.SetLayoutName(LayoutToDisplay.GetRelativeName(UIServices.KB.CurrentModel));
        }

        /// <summary>
        /// The `as` cast stores null if the selected item is not a WebLayoutSet. The preview is
        /// regenerated only when SelectedLayout_Changed returns true, and by then the preview
        /// selectors have already been rebuilt.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AvailableLayoutsCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_RefreshingDesignLayout)
                return;
            WizardResult.SelectedWebLayoutSet.Value = AvailableLayoutsCtl.SelectedItem as Jalnora.SELDAZO.Common.DesignSystemCfg.WebLayoutSet;
            if (SelectedLayout_Changed())
                RefreshSelectLayoutPreview();
        }


		/// <summary>
		/// Returns false without touching the selectors when the tracked layout set value is not
		/// flagged as modified.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool SelectedLayout_Changed()
		{
			if (!WizardResult.SelectedWebLayoutSet.IsModified)
				return false;

			// The preview selectors are rebuilt from the newly chosen set's layouts, so the
			// previous choice's previews do not carry over.
			InitializePreviewSelectors();
			return true;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowPageCountCtl_CheckedChanged(object sender, EventArgs e)
        {
            if (m_RefreshingDesignLayout)
                return;
			// The page count flag is kept in three places: the grid's PageCount, the page
			// navigation settings and the set's properties. UpdateSelectedLayoutPreview also uses
			// PageCount.Show to enable ShowRecordCountCtl.
			WizardResult.DesignLayout.Value.GridLayout.PageCount.Show = ShowPageCountCtl.Checked;
			WizardResult.DesignLayout.Value.GridLayout.PageNavigation.ShowPageCount = ShowPageCountCtl.Checked;
			WizardResult.SelectedWebLayoutSet.Value.Properties.ShowPageCount = ShowPageCountCtl.Checked;
			RefreshSelectLayoutPreview();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowRecordCountCtl_CheckedChanged(object sender, EventArgs e)
        {
            if (m_RefreshingDesignLayout)
                return;

			// Unlike the page count flag, this value is stored only on the design layout's grid
			// and not on the set's properties.
			WizardResult.DesignLayout.Value.GridLayout.ShowRecordCount = ShowRecordCountCtl.Checked;

			RefreshSelectLayoutPreview();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GeneratePanelTitlesCtl_CheckedChanged(object sender, EventArgs e)
        {
            if (m_RefreshingDesignLayout)
                return;
			WizardResult.DesignLayout.Value.GridLayout.GeneratePanelHeader = GeneratePanelTitlesCtl.Checked;
			RefreshSelectLayoutPreview();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GridActionsVisibilityCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_RefreshingDesignLayout)
                return;

            Jalnora.SELDAZO.Common.GridActionsVisibility GridActionVisibility;
            // If the selected text does not parse to a GridActionsVisibility value, nothing is
            // stored and the preview is not refreshed.
            if(Enum.TryParse<Jalnora.SELDAZO.Common.GridActionsVisibility>((string)GridActionsVisibilityCtl.SelectedItem, out GridActionVisibility))
            {
                WizardResult.DesignLayout.Value.GridLayout.GridActionsVisibility = GridActionVisibility;

                RefreshSelectLayoutPreview();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GenericFilterCtl_CheckedChanged(object sender, EventArgs e)
        {
            if (m_RefreshingDesignLayout)
                return;

            WizardResult.DesignLayout.Value.GridLayout.GenericFilter = GenericFilterCtl.Checked;
            // The set property is copied from the design layout value, so the two always match
            // after this handler runs.
            WizardResult.SelectedWebLayoutSet.Value.Properties.GenericFilter = WizardResult.DesignLayout.Value.GridLayout.GenericFilter;

            RefreshSelectLayoutPreview();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RowsPerPageEnabledCtl_CheckedChanged(object sender, EventArgs e)
        {
            if (m_RefreshingDesignLayout)
                return;

            //Refresh Page Rows values
            WizardResult.DesignLayout.Value.GridLayout.RowsPerPageOptions = RowsPerPageEnabledCtl.Checked ? "10,20,50,100,200" : string.Empty;

            //Refresh Page Rows settings
            WizardResult.SelectedWebLayoutSet.Value.Properties.RowsPerPageOptions = WizardResult.DesignLayout.Value.GridLayout.RowsPerPageOptions;
            // The same string also goes into the set's own GridLayout, so the design layout, the
            // set properties and the set grid stay identical.
            WizardResult.SelectedWebLayoutSet.Value.GridLayout.RowsPerPageOptions = WizardResult.DesignLayout.Value.GridLayout.RowsPerPageOptions;

            RefreshSelectLayoutPreview();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunTimeColumnSelectionEnabledCtl_CheckedChanged(object sender, EventArgs e)
        {
            if (m_RefreshingDesignLayout)
                return;

            WizardResult.DesignLayout.Value.GridLayout.RuntimeColumnSelection = RunTimeColumnSelectionEnabledCtl.Checked;
            WizardResult.SelectedWebLayoutSet.Value.Properties.RuntimeColumnSelection = RunTimeColumnSelectionEnabledCtl.Checked;
            RefreshSelectLayoutPreview();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TransactionLabelsPositionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_RefreshingDesignLayout)
                return;
            // Stored as an enum on the design layout; the set property receives its name through
            // ToString.
            WizardResult.DesignLayout.Value.GroupsLayout = LanviRa.Utils.EnumUtils.ParseEnum <Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue>((string)TransactionLabelsPositionCtl.SelectedItem);

            WizardResult.SelectedWebLayoutSet.Value.Properties.LabelsPosition = WizardResult.DesignLayout.Value.GroupsLayout.ToString();

            RefreshSelectLayoutPreview();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FiltersLabelsPositionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_RefreshingDesignLayout)
                return;

            // Same pattern as the transaction labels: parse to the enum on the grid, then store
            // its name as a string on the set.
            WizardResult.DesignLayout.Value.GridLayout.FiltersLabelPosition = LanviRa.Utils.EnumUtils.ParseEnum<Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue>((string)FiltersLabelPositionCtl.SelectedItem);
            WizardResult.SelectedWebLayoutSet.Value.Properties.FiltersLabelPosition = WizardResult.DesignLayout.Value.GridLayout.FiltersLabelPosition.ToString();

            RefreshSelectLayoutPreview();
        }

        /// <summary>
        /// Clearing the two flags marks the theme colors and sizes previews as outdated. Only the
        /// layout preview is rebuilt here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshSelectLayoutPreview()
        {
            if (m_RefreshingDesignLayout)
                return;

            SelectThemeColorsPreviewUpdated = false;
            SelectedSizesPreviewUpdated = false;

            UpdateSelectedLayoutPreview();
        }

        /// <summary>
        /// Has no refresh guard of its own, so a direct call re-renders even while the controls are
        /// being filled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateSelectedLayoutPreview()
        {
            // Each of the six actions is added to or removed from the layout preview by name,
            // according to its Enabled flag.
            AddRemoveAction(WizardResult.DesignLayout.Value.Actions.Insert.Enabled, "Insert");
            AddRemoveAction(WizardResult.DesignLayout.Value.Actions.Update.Enabled, "Update");
            AddRemoveAction(WizardResult.DesignLayout.Value.Actions.Delete.Enabled, "Delete");
            AddRemoveAction(WizardResult.DesignLayout.Value.Actions.Display.Enabled, "Display");
            AddRemoveAction(WizardResult.DesignLayout.Value.Actions.Report.Enabled, "Report");
            AddRemoveAction(WizardResult.DesignLayout.Value.Actions.Export.Enabled, "Export");

            // One combo sets the position for both export and report, so it stays usable while
            // either action is enabled.
            ExportReportPositionCtl.Enabled = WizardResult.DesignLayout.Value.Actions.Export.Enabled || WizardResult.DesignLayout.Value.Actions.Report.Enabled;
            // Both conditions are needed: with page navigation but PageCount.Show false, the
            // record count checkbox is disabled.
            ShowRecordCountCtl.Enabled = CurrentLayoutObject.HasPageNavigation && WizardResult.DesignLayout.Value.GridLayout.PageCount.Show;
            GenericFilterCtl.Enabled = CurrentLayoutObject.HasFilterAttributes;

            // Assigning a new URL makes the preview browser reload the regenerated HTML.
            LayoutPreviewCtl.Url = GetPreviewHtmlNoHighlight();

            SelectLayoutPreviewUpdated = true;
        }


        /// <summary>
        /// test selects AddAction when true and RemoveAction when false on LayoutPreviewProvider.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddRemoveAction(bool test, string actionName)
        {
            if (test)
                this.LayoutPreviewProvider.AddAction(actionName);
            else
                this.LayoutPreviewProvider.RemoveAction(actionName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReportEnabledCtl_CheckedChanged(object sender, EventArgs e)
        {
            if (m_RefreshingDesignLayout)
                return;
            // Also decides, together with Export, whether the shared position combo is enabled on
            // the next preview update.
            WizardResult.DesignLayout.Value.Actions.Report.Enabled = ReportEnabledCtl.Checked;

            RefreshSelectLayoutPreview();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExportEnabledCtl_CheckedChanged(object sender, EventArgs e)
        {
            if (m_RefreshingDesignLayout)
                return;
            WizardResult.DesignLayout.Value.Actions.Export.Enabled = ExportEnabledCtl.Checked;

            RefreshSelectLayoutPreview();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExportPositionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_RefreshingDesignLayout)
                return;

            // The cast throws if the item is not a string. The chosen position is then copied to
            // Report, so both actions always share one position.
            WizardResult.DesignLayout.Value.Actions.Export.Position = (string)ExportReportPositionCtl.SelectedItem;
            WizardResult.DesignLayout.Value.Actions.Report.Position = WizardResult.DesignLayout.Value.Actions.Export.Position;

            RefreshSelectLayoutPreview();
        }
    }
}
