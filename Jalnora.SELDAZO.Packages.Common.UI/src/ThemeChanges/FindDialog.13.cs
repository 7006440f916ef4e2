/*
 * A modal dialog for choosing a reference theme version, a current theme version and an output
 * file path. Callers set the three properties before showing it and read them back after an OK
 * result. On load, the output path and the two theme names are preselected. Picking a name refills
 * that side's version list. Picking a version writes the chosen Theme back to the matching
 * property. Confirm closes the dialog only when a path has been typed.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Utils;
using Jalnora.Udm.Framework;
using Jalnora.Common.Helpers.Dates;
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
    public partial class FindDialog : LanviRa.Utils.UI.SELDAZOForm
    {
        /// <summary>
        /// Read on load to preselect the current-version name. Replaced whenever a current-version
        /// entry is picked.
        /// </summary>
        public Theme NewTheme { get; set; }
        public Theme OldTheme { get; set; }
        /// <summary>
        /// Shown in the text box on load. Overwritten from the text box on each Confirm click, even
        /// when the path is blank.
        /// </summary>
        public string OutputFilePath { get; set; }

        private void FindDialog_Load(object sender, EventArgs e)
        {
            OutputFilePathCtl.Text = OutputFilePath;

            // IndexOf gives -1 for a name that is not listed. In that case the first entry is
            // selected instead, and the same happens when no theme was supplied.
            int i = 0;
            if (NewTheme != null)
                i = NewThemeNameCtl.Items.IndexOf(NewTheme.QualifiedNameString);
            NewThemeNameCtl.SelectedIndex = i >= 0 ? i : 0;

            i = 0;
            if (OldTheme != null)
                i = OldThemeNameCtl.Items.IndexOf(OldTheme.QualifiedNameString);
            OldThemeNameCtl.SelectedIndex = i >= 0 ? i : 0;
        }

        private void ToThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (OldThemeVersionCtl.SelectedIndex >= 0 && OldThemeVersionCtl.SelectedIndex < OldThemeVersionCtl.Items.Count)
                OldTheme = (Theme)((ThemeVersionItem)OldThemeVersionCtl.Items[OldThemeVersionCtl.SelectedIndex]).Theme;
        }

        private void FromThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (NewThemeVersionCtl.SelectedIndex >= 0 && NewThemeVersionCtl.SelectedIndex < NewThemeVersionCtl.Items.Count)
                NewTheme = (Theme)((ThemeVersionItem)NewThemeVersionCtl.Items[NewThemeVersionCtl.SelectedIndex]).Theme;
        }

        /// <summary>
        /// Wraps a Theme so the version combo box shows its text through ToString.
        /// </summary>
        class ThemeVersionItem
        {
            public Theme Theme { get; set; }

            public override string ToString()
            {
                // Gives, for example, "3 - " followed by the current-in-version names, or by the
                // local timestamp when that lookup returns null.
                return Theme.VersionId.ToString() + " - " + (LanviRa.Utils.KBObjectUtils.GetCurrenInVersionNames(Theme) ?? DateHelper.ToLocalString(Theme.Timestamp));
            }
        }

        private void FromThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Cleared first so that versions of the previously chosen name never stay listed after
            // a new name is picked.
            NewThemeVersionCtl.Items.Clear();

            if (NewThemeNameCtl.SelectedIndex >= 0 && NewThemeNameCtl.SelectedIndex < NewThemeNameCtl.Items.Count)
            {
                string name = NewThemeNameCtl.Items[NewThemeNameCtl.SelectedIndex] as string;
                if (name != null)
                {
                    Theme t = Theme.Get(LanviRa.Utils.Context.Model, name);
                    if (t != null)
                    {
                        foreach (KBObject o in t.GetVersionsDescendent())
                            NewThemeVersionCtl.Items.Add(new ThemeVersionItem() { Theme = o as Theme });
                        NewThemeVersionCtl.SelectedIndex = 0;
                    }
                }
            }
        }

        private void ToThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            OldThemeVersionCtl.Items.Clear();

            if (OldThemeNameCtl.SelectedIndex >= 0 && OldThemeNameCtl.SelectedIndex < OldThemeNameCtl.Items.Count)
            {
                string name = OldThemeNameCtl.Items[OldThemeNameCtl.SelectedIndex] as string;
                if (name != null)
                {
                    Theme t = Theme.Get(LanviRa.Utils.Context.Model, name);
                    if (t != null)
                    {
                        foreach (KBObject o in t.GetVersionsDescendent())
                            OldThemeVersionCtl.Items.Add(new ThemeVersionItem() { Theme = o as Theme });
                        OldThemeVersionCtl.SelectedIndex = 0;

                        // Picking a reference name also selects the same name on the
                        // current-version side.
                        NewThemeNameCtl.SelectedItem = OldThemeNameCtl.SelectedItem;
                    }
                }
            }
        }

        private void ConfirmCtl_Click(object sender, EventArgs e)
        {
            // Reset first so that a blank path leaves the dialog open after the message is shown.
            DialogResult = DialogResult.None;
            OutputFilePath = OutputFilePathCtl.Text;
            if (string.IsNullOrWhiteSpace(OutputFilePath))
                MessageBox.Show("Please type in a file name.");
            else DialogResult = DialogResult.OK;
        }

        private void CancelCtl_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void OpenSelectOutputFileCtl_Click(object sender, EventArgs e)
        {
            // Seeds the picker with the last confirmed path, not with the current text box
            // contents.
            SelectOutputFileCtl.FileName = OutputFilePath;
            if (SelectOutputFileCtl.ShowDialog() == DialogResult.OK)
                OutputFilePathCtl.Text = SelectOutputFileCtl.FileName;
            // The designer gives this button a Cancel result, which would close the dialog.
            // Resetting it here keeps the dialog open after the file picker returns.
            DialogResult = DialogResult.None;
        }
    }
}
