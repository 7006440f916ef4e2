/*
 * Lets the user pick a reference theme version, a current theme version and an output file path,
 * and hands them back through the NewTheme, OldTheme and OutputFilePath properties. On load, the
 * name combos are preselected from any themes the caller set. Picking a theme name fills the
 * matching version combo with ThemeVersionItem wrappers and selects the first one. Picking a
 * version stores its Theme in the matching property. Confirm closes with OK only when a path is
 * typed; otherwise DialogResult stays None and the form remains open.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using Artech.Common.Helpers.Dates;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using LanviRa.KBUtilities;
using LanviRa.Resources;
using LanviRa.Utils.UI;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
    public partial class FindDialog : SELDAZOForm
    {
        #region Members

        #endregion

        #region Form events

        private void FindDialog_Load(object sender, EventArgs e)
        {
            //Select output file path
            OutputFilePathCtl.Text = OutputFilePath;

            //Select new theme
            if (this.NewTheme != null)
            {
                // IndexOf returns -1 when the name is not listed, so Math.Max falls back to the
                // first entry; the combo must already hold at least one name.
                NewThemeNameCtl.SelectedIndex = Math.Max(0, NewThemeNameCtl.Items.IndexOf(this.NewTheme.QualifiedNameString));
            }
            else
            {
                NewThemeNameCtl.SelectedIndex = 0;
            }

            //Select old theme
            if (this.OldTheme != null)
            {
                OldThemeNameCtl.SelectedIndex = Math.Max(0, OldThemeNameCtl.Items.IndexOf(this.OldTheme.QualifiedNameString));
            }
            else
            {
                OldThemeNameCtl.SelectedIndex = 0;
            }
        }

        #endregion

        #region Data displayers

        public Theme NewTheme { get; set; }
        public Theme OldTheme { get; set; }
        public string OutputFilePath { get; set; }

        /// <summary>
        /// Wraps a theme version so the version combo shows readable text while keeping the Theme
        /// object for selection.
        /// </summary>
        class ThemeVersionItem
        {
            public Theme Theme;

            public override string ToString()
            {
                // Example: version 3 with no version name shows "3 - " followed by the local
                // timestamp, because ?? only uses the date when the name lookup returns null.
                return this.Theme.VersionId.ToString() + " - " + (LanviRa.Utils.KBObjectUtils.GetCurrenInVersionNames(this.Theme) ?? Jalnora.Common.Helpers.Dates.DateHelper.ToLocalString(this.Theme.Timestamp));
            }
        }

        private void ToThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Guards against no selection (-1) after Items.Clear() in the name handler.
            if ((OldThemeVersionCtl.SelectedIndex < 0) || (OldThemeVersionCtl.SelectedIndex >= OldThemeVersionCtl.Items.Count))
                return;
            OldTheme = ((ThemeVersionItem)OldThemeVersionCtl.Items[OldThemeVersionCtl.SelectedIndex]).Theme;
        }

        private void FromThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ((NewThemeVersionCtl.SelectedIndex < 0) || (NewThemeVersionCtl.SelectedIndex >= NewThemeVersionCtl.Items.Count))
                return;
            NewTheme = ((ThemeVersionItem)NewThemeVersionCtl.Items[NewThemeVersionCtl.SelectedIndex]).Theme;
        }

        private void FromThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Cleared before any checks so a failed lookup leaves no stale versions from the
            // previous theme.
            NewThemeVersionCtl.Items.Clear();
            if ((NewThemeNameCtl.SelectedIndex < 0) || (NewThemeNameCtl.SelectedIndex >= NewThemeNameCtl.Items.Count))
                return;
            string themeShortName = NewThemeNameCtl.Items[NewThemeNameCtl.SelectedIndex] as string;
            if (themeShortName == null)
                return;
            // Resolves the combo's name string to a Theme in the current model; a null result
            // leaves the version list empty.
            Theme theme = Theme.Get(LanviRa.Utils.Context.Model, themeShortName);

            if (theme != null)
            {
                foreach (KBObject aTheme in theme.GetVersionsDescendent())
                    NewThemeVersionCtl.Items.Add(new ThemeVersionItem { Theme = aTheme as Theme });

                // Selects the first version returned by GetVersionsDescendent, so NewTheme is set
                // without the user touching the version combo.
                NewThemeVersionCtl.SelectedIndex = 0;
            }
            else
            {
                return;
            }
        }

        private void ToThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            OldThemeVersionCtl.Items.Clear();
            if ((OldThemeNameCtl.SelectedIndex < 0) || (OldThemeNameCtl.SelectedIndex >= OldThemeNameCtl.Items.Count))
                return;
            string themeShortName = OldThemeNameCtl.Items[OldThemeNameCtl.SelectedIndex] as string;
            if (themeShortName == null)
                return;
            Theme theme = Theme.Get(LanviRa.Utils.Context.Model, themeShortName);
            if (theme != null)
            {
                foreach (KBObject aTheme in theme.GetVersionsDescendent())
                    OldThemeVersionCtl.Items.Add(new ThemeVersionItem { Theme = aTheme as Theme });
                OldThemeVersionCtl.SelectedIndex = 0;
            }
            else
            {
                return;
            }

            // Copies the reference theme name into the current-theme combo so both sides start on
            // the same theme; this runs only when the lookup found a theme.
            NewThemeNameCtl.SelectedItem = OldThemeNameCtl.SelectedItem;
        }

        private void ConfirmCtl_Click(object sender, EventArgs e)
        {
            // Resetting to None keeps the dialog open if validation fails below.
            DialogResult = System.Windows.Forms.DialogResult.None;
            OutputFilePath = (string)OutputFilePathCtl.Text;
            if (String.IsNullOrWhiteSpace(OutputFilePath))
            {
                MessageBox.Show("Please type in a file name.");
                return;
            }

            DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        private void CancelCtl_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        private void OpenSelectOutputFileCtl_Click(object sender, EventArgs e)
        {
            SelectOutputFileCtl.FileName = OutputFilePath;
            if (SelectOutputFileCtl.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                OutputFilePathCtl.Text = SelectOutputFileCtl.FileName;

            // The designer gives this button DialogResult.Cancel, which would close the form on
            // click; resetting to None keeps the dialog open after the file picker returns.
            DialogResult = System.Windows.Forms.DialogResult.None;
        }

        #endregion

        #region Form disposing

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

    }
}
