/*
 * Handles the wizard's layout-action controls and its color-scheme step: position and enable
 * choices go into the shared settings and redraw the layout preview, while the color step lists
 * the selected theme's schemes and builds a per-color map. Layout handlers do nothing while
 * m_RefreshingDesignLayout is set. SelectThemeColorsPreviewUpdated marks whether the color preview
 * is current: reload and selector changes clear it, activation rebuilds only when it is clear, and
 * UpdateSelectThemeColorsPreview sets it. Each color map comes from the saved changed colors, the
 * scheme's own colors, or the palette, in that order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Properties;
using LanviRa.Utils.Preview;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using LanviRa.Utils.Settings.Controls;
using LanviRa.Utils.Settings;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Descriptors;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
    public partial class DSCwizard : WizardForm
    {

        #region Event Handlers

        private void DisplayActionEnabledCtl_CheckedChanged(object sender, EventArgs e)
        {
            if (m_RefreshingDesignLayout) return;
            // The value goes into the settings singleton first, so the preview redrawn next
            // reflects it.
            DesignSystemCfgSettings.Instance.Actions.Display.Enabled = DisplayActionEnabledCtl.Checked;
            RefreshSelectLayoutPreview();

        }

        private void InsertPositionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_RefreshingDesignLayout) return;
            DesignSystemCfgSettings.Instance.Actions.Insert.Position = (string)InsertPositionCtl.SelectedItem;
            // Insert position is kept in both the wizard settings and the global settings manager
            // so the two agree.
            LanviRa.Utils.Settings.LanviRaSettingsManager.Settings.Actions.Insert.Position = (string)InsertPositionCtl.SelectedItem;
            RefreshSelectLayoutPreview();
        }

        private void UpdateDeletePositionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_RefreshingDesignLayout) return;
            DesignSystemCfgSettings.Instance.Actions.Update.Position = (string)UpdateDeletePositionCtl.SelectedItem;
            // One control drives both update and delete; delete always copies the update position.
            DesignSystemCfgSettings.Instance.Actions.Delete.Position = DesignSystemCfgSettings.Instance.Actions.Update.Position;
            RefreshSelectLayoutPreview();
        }

        private void GridActionsPositionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_RefreshingDesignLayout) return;
            DesignSystemCfgSettings.Instance.Grid.Actions.Position = (string)GridActionsPositionCtl.SelectedItem;
            // Grid selection actions share the grid actions position, and the global settings get
            // the same value.
            DesignSystemCfgSettings.Instance.Grid.SelectionActions.Position = DesignSystemCfgSettings.Instance.Grid.Actions.Position;
            LanviRa.Utils.Settings.LanviRaSettingsManager.Settings.Grid.Actions.Position = DesignSystemCfgSettings.Instance.Grid.Actions.Position;
            RefreshSelectLayoutPreview();
        }

        #region STEP Your preferences / Color schemes

        private void SelectColorScheme_Initialize()
        {
            ColorsPreviewSelectorCtl.SelectedIndexChanged += new EventHandler(ColorsPreviewSelectorCtl_SelectedIndexChanged);
        }

        private void ColorsPreviewSelectorCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox selector = (ComboBox)sender;
            // A Tag of true means this change should only mark the color preview stale. A null or
            // false Tag syncs the other preview selectors to this one and redraws at once.
            bool changeSelector = selector.Tag != null && (bool)selector.Tag;
            if (changeSelector)
                SelectThemeColorsPreviewUpdated = false;
            else
            {
                SynchPreviewSelectorsSelection(ColorsPreviewSelectorCtl);
                RefreshThemeColorsPreview();
            }
        }

        private void SelectColorScheme_Reload()
        {
            ColorSchemeListCtl.Items.Clear();
            ColorSchemeListCtl.Items.AddRange(WizardResult.SelectedThemeItem.Value.ColorSchemes.Select(cs => cs.Name).ToArray());
            // When the chosen theme is the one saved in settings, the saved scheme name is
            // restored; otherwise the first listed scheme is chosen. An empty list leaves the name
            // unchanged.
            if (WizardResult.SelectedThemeItem.Value.Name == ((LanviRa.Utils.Settings.DesignSystemConfigurationWizard)m_settings).SelectedThemeName)
                WizardResult.SelectedColorSchemeName.Value = ((LanviRa.Utils.Settings.DesignSystemConfigurationWizard)m_settings).ColorScheme.Name;
            else if (ColorSchemeListCtl.Items.Count > 0)
                WizardResult.SelectedColorSchemeName.Value = (ColorSchemeListCtl.Items[0] as string);
            // The scheme list changed, so the next activation must rebuild the colors.
            SelectThemeColorsPreviewUpdated = false;
        }

        private void SelectColorScheme_SetDefault()
        {
            // Keeps the current name if it is selected or in the list; otherwise falls back to the
            // first item. For example, with items "A","B" and name "X", the name becomes "A".
            if ((string)ColorSchemeListCtl.SelectedItem == WizardResult.SelectedColorSchemeName.Value)
                return;
            if (ColorSchemeListCtl.Items.Contains(WizardResult.SelectedColorSchemeName.Value))
                return;
            if (ColorSchemeListCtl.Items.Count > 0)
                WizardResult.SelectedColorSchemeName.Value = ColorSchemeListCtl.Items[0] as string;
        }

        private void SelectThemeColors_OnActivate()
        {
            SelectColorScheme_SetDefault();
            // A current preview needs no rebuild.
            if (SelectThemeColorsPreviewUpdated)
                return;
            // Set only for the rebuild below and cleared after the preview is drawn.
            InitializingColors = true;
            UpdateSchemeColorsList();
            ColorSchemeColorsList_Reload();
            // Selected after the color map is rebuilt so the list shows the scheme those colors
            // came from.
            ColorSchemeListCtl.SelectedItem = WizardResult.SelectedColorSchemeName.Value;
            UpdateSelectThemeColorsPreview();
            InitializingColors = false;
        }

        private void SelectThemeColors_OnSkiped()
        {
            // Even when the step is skipped, the result still gets a color map for the current
            // scheme.
            UpdateSchemeColorsList();
        }

        private void ColorSchemeColorsList_SelectionChanged(object sender, EventArgs e)
        {
            if (LoadingColorsList)
                return;
            // With no selected row there is nothing to apply.
            if (ColorSchemeColorsListCtl.SelectedRows.Count < 1)
                return;
            DataGridViewRow selectedRow = ColorSchemeColorsListCtl.SelectedRows[0];
            // Paints the sample cell from the row's HTML color string.
            selectedRow.Cells[ColorSampleColumn.Name].Style.BackColor = ColorTranslator.FromHtml((string)selectedRow.Cells[ColorColumn.Name].Value);
            WizardResult.SelectedColorPaletteColor = selectedRow.Cells[ColorIdColumn.Name].Value as string;
            RefreshThemeColorsPreview();
        }

        #region Color palette colors selection

        private void RefreshThemeColorsPreview()
        {
            // Color changes affect every preview, so the master page, layout and sizes previews
            // are marked stale too and rebuild on their next activation.
            SelectMasterPageUpdated = false;
            SelectLayoutPreviewUpdated = false;
            SelectedSizesPreviewUpdated = false;
            SelectThemeColorsPreviewUpdated = false;
            UpdateSelectThemeColorsPreview();
        }

        private void UpdateSelectThemeColorsPreview()
        {
            // Looks for the first color whose selected HTML differs from its default; Restore
            // defaults stays disabled when that result's value equals HtmlColorMap.Empty.
            RestoreColorsDefaultsCtl.Enabled = !WizardResult.SelectedColorSchemeColors.FirstOrDefault(cm => cm.Value.SelectedHtmlColor != cm.Value.DefaultHtmlColor).Value.Equals(LanviRa.Utils.HtmlColorMap.Empty);
            this.ColorSchemePreviewCtl.DocumentText = GetPreviewHTML();
            SelectThemeColorsPreviewUpdated = true;
        }

        private void UpdateSchemeColorsList()
        {
            List<LanviRa.Utils.HtmlColorMap> changedColorsList = null;
            // Saved changes apply only when both the scheme name and the theme name match the
            // saved settings; picking another scheme of the same theme starts from an empty change
            // list.
            if ((WizardResult.SelectedColorSchemeName.Value) == ((LanviRa.Utils.Settings.DesignSystemConfigurationWizard)m_settings).ColorScheme.Name && WizardResult.SelectedThemeItem.Value.Name == ((LanviRa.Utils.Settings.DesignSystemConfigurationWizard)m_settings).SelectedThemeName)
                changedColorsList = ((LanviRa.Utils.Settings.DesignSystemConfigurationWizard)m_settings).ColorScheme.ChangedColors;
            if (changedColorsList == null)
                changedColorsList = new List<LanviRa.Utils.HtmlColorMap>();
            // A new dictionary replaces the previous one, so colors from the prior scheme do not
            // carry over.
            WizardResult.SelectedColorSchemeColors = new Dictionary<string, LanviRa.Utils.HtmlColorMap>();
            ColorSchemeDescription selectedCs = WizardResult.SelectedThemeItem.Value[WizardResult.SelectedColorSchemeName.Value];
            foreach (LanviRa.Utils.Preview.PreviewColor pc in PagePreviewProvider.AllDefinedColors)
            {
                LanviRa.Utils.HtmlColorMap map = GetColorMap(pc.Name, changedColorsList, selectedCs);
                // Colors for which GetColorMap finds no entry are left out of the result.
                if (!map.Equals(LanviRa.Utils.HtmlColorMap.Empty))
                    WizardResult.SelectedColorSchemeColors.Add(pc.Name, map);
            }
        }

        private LanviRa.Utils.HtmlColorMap GetColorMap(string colorName, List<LanviRa.Utils.HtmlColorMap> changedColors, ColorSchemeDescription currentCS)
        {
            // A matching entry in the given change list is returned as it is, with no scheme
            // lookup.
            LanviRa.Utils.HtmlColorMap map = changedColors.FirstOrDefault(cm => cm.Name == colorName);
            if (map.Equals(LanviRa.Utils.HtmlColorMap.Empty))
            {
                LanviRa.Utils.Preview.ColorPaletteColor pc = PagePreviewProvider.GetColorPaletteColor(colorName);
                // A name with no palette color gives HtmlColorMap.Empty, which the caller skips.
                if (pc == null)
                    return LanviRa.Utils.HtmlColorMap.Empty;

                if (DesignSystemCfgSettings.Instance.ColorScheme.ChangedColors != null)
                    map = DesignSystemCfgSettings.Instance.ColorScheme.ChangedColors.FirstOrDefault(cm => cm.Name == colorName);
                else
                    map = LanviRa.Utils.HtmlColorMap.Empty;
                // A null Name means no saved entry was found, so the name and stored color come
                // from the palette.
                if (map.Name == null)
                {
                    map.Name = colorName;
                    map.StoredHtmlColor = pc.HtmlColorString;
                }
                ColorDescription cd = currentCS.Colors.FirstOrDefault(c => c.Name == colorName);
                // The scheme's own color wins over the palette color when the scheme defines it.
                if (cd != null)
                    map.SelectedHtmlColor = cd.HtmlColorString;
                else
                    map.SelectedHtmlColor = pc.HtmlColorString;
                // A freshly built map counts as unchanged. For example, with palette "#FFFFFF" and
                // scheme "#000000", both selected and default become "#000000".
                map.DefaultHtmlColor = map.SelectedHtmlColor;
            }
            return map;
        }
        #endregion ColorSchemeColorsList

        #endregion

        #endregion
    }
}
