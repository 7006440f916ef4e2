/*
 * Keeps the wizard's color scheme choices and option fields in step with WizardResult, which is
 * the state shared by these handlers. A grid edit writes the chosen HTML color into
 * SelectedColorSchemeColors, redraws the theme preview and, for the code column, recolors the
 * sample cell or reverts a code that DscEngine.ProcessColor rejects. The options page shows flags
 * and names taken from WizardResult.
 */
using Jalnora.Common.Controls;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Packages.Common.UI.ThemeBuilder.Engine;
using LanviRa.Utils;
using System;
using System.Linq;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
    public partial class DSCwizard : WizardForm
    {
        #region "Color Scheme Colors Event Handlers"
        private void ColorSchemeColorsList_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewRow Row;
            DataGridViewCell RowColorSchemeColorCtl, RowHtmlColorCodeCtl, RowHtmlSampleColorCtl;
            string ThemeColorCssName;
            HtmlColorMap Color;
            // A negative row index means no data row, so there is no color to update.
            if (e.RowIndex < 0)
                return;

            Row = ColorSchemeColorsListCtl.Rows[e.RowIndex];
            RowColorSchemeColorCtl = Row.Cells[ColorIdColumn.Index];
            RowHtmlColorCodeCtl = Row.Cells[ColorColumn.Index];
            RowHtmlSampleColorCtl = Row.Cells[ColorSampleColumn.Index];

            ThemeColorCssName = (string)RowColorSchemeColorCtl.Value;
            Color = WizardResult.SelectedColorSchemeColors[ThemeColorCssName];
            Color.SelectedHtmlColor = (string)RowHtmlColorCodeCtl.Value;
            // The entry is stored back after editing, which the change needs if HtmlColorMap is a
            // value type.
            WizardResult.SelectedColorSchemeColors[ThemeColorCssName] = Color;

            // While ChangingColor is set, only the map is updated, and the preview and sample cell
            // are left alone.
            if (this.ChangingColor)
                return;

            RefreshThemeColorsPreview();

            // Only an edit in column 1 re-derives the sample color; the hard-coded index is
            // assumed to match the code column.
            if (e.ColumnIndex == 1)
            {
                try
                {
                    RowHtmlSampleColorCtl.Style.BackColor = DscEngine.ProcessColor(Color.SelectedHtmlColor);
                }
                catch (Exception)
                {
                    // If the code can't be processed, the cell is reset to the sample's current
                    // color. Setting Value raises this handler again with that restored code.
                    RowHtmlColorCodeCtl.Value = RowHtmlSampleColorCtl.Style.BackColor.ToHTMLCode();
                }
            }
        }

        #endregion

        #region "Color Scheme Colors Button Event Handlers"
        private void RestoreColorsDefaultsCtl_Click(object sender, EventArgs e)
        {
            // Rebuilds the map with each color's selection set back to the default it was built
            // with (GetColorMap); the grid is then reloaded and the preview redrawn.
            WizardResult.SelectedColorSchemeColors = WizardResult.SelectedColorSchemeColors.ToDictionary(Color => Color.Key, Color => new HtmlColorMap(Color.Value.Name, Color.Value.DefaultHtmlColor, Color.Value.StoredHtmlColor, Color.Value.DefaultHtmlColor));
            this.ColorSchemeColorsList_Reload();
            this.RefreshThemeColorsPreview();
        }
        #endregion

        #region "Options"
        private void Options_Initialize()
        {
            OverwriteMasterPageCtl.Checked = this.WizardResult.OverwriteMasterPage;
            SetDefaultMasterPageCtl.Checked = this.WizardResult.SetDefaultMasterPage;
            SetDefaultThemeCtl.Checked = this.WizardResult.SetDefaultTheme;
        }
        /// <summary>
        /// Both activating and skipping the options page fill the name fields, so they hold
        /// WizardResult values either way.
        /// </summary>
        private void Options_OnActivate()
        {
            this.OptionsDefaults();
        }
        private void Options_OnSkipped()
        {
            this.OptionsDefaults();
        }
        private void OptionsDefaults()
        {
            MasterPageNameCtl.Text = WizardResult.OutMasterPageName;
            MasterPageDescriptionCtl.Text = WizardResult.OutMasterPageDescription;
            // This needs a theme item to have been selected earlier in the wizard.
            ThemeNameCtl.Text = WizardResult.SelectedThemeItem.Value.Name;
        }
        #endregion

        #region "Constructors"
        #region "Dispose"
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #endregion

    }
}
