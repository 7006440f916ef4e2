/*
 * A modal WinForms dialog for choosing two theme versions and an output file. Its public
 * properties seed the controls when the form loads. The name combos are under "Reference version"
 * (Old) and "Current version" (New). The handlers fill each version combo from the chosen theme
 * name and store the chosen version back into OldTheme or NewTheme. Confirm returns OK only when
 * an output path has been typed.
 */
using System;
using System.Windows.Forms;
using LanviRa.Utils.UI;
using LanviRa.Utils;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Dates;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
    public partial class FindDialog : K2BForm
    {
        public Theme NewTheme { get; set; }
        public Theme OldTheme { get; set; }
        public String OutputFilePath { get; set; }

        private void FindDialog_Load(object sender, EventArgs e){
            // Old starts at 0 and new at -1, so a missing OldTheme falls back to the first name.
            // Only a NewTheme that was passed in and found triggers the restore below.
            int oldThemeSelectedItem = 0;
            int newThemeSelectedItem = -1;

            OutputFilePathCtl.Text = OutputFilePath;

            if (NewTheme != null)
            {
                // IndexOf gives -1 when the qualified name is not among the items, so the ternary
                // below falls back to index 0.
                newThemeSelectedItem = NewThemeNameCtl.Items.IndexOf(NewTheme.QualifiedNameString);
            }

            // Index 0 presumes the name list holds at least one item; setting SelectedIndex to 0
            // on an empty ComboBox throws.
            NewThemeNameCtl.SelectedIndex = newThemeSelectedItem >= 0 ? newThemeSelectedItem : 0;

            if (OldTheme != null)
            {
                oldThemeSelectedItem = OldThemeNameCtl.Items.IndexOf(OldTheme.QualifiedNameString);
            }

            OldThemeNameCtl.SelectedIndex = oldThemeSelectedItem >= 0 ? oldThemeSelectedItem : 0;

            // Restore the current theme passed in, which the reference theme selection replaced.
            if (newThemeSelectedItem >= 0)
            {
                NewThemeNameCtl.SelectedIndex = newThemeSelectedItem;
            }
        }

        private void ToThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The bounds check skips -1 (no selection), so OldTheme keeps its previous value
            // rather than being cleared.
            if (OldThemeVersionCtl.SelectedIndex >= 0 && OldThemeVersionCtl.SelectedIndex < OldThemeVersionCtl.Items.Count)
            {
                 OldTheme = (Theme)((ThemeVersionItem)(OldThemeVersionCtl.Items[OldThemeVersionCtl.SelectedIndex])).Theme;
            }
        }

        private void FromThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (NewThemeVersionCtl.SelectedIndex >= 0 && NewThemeVersionCtl.SelectedIndex < NewThemeVersionCtl.Items.Count)
            {
                NewTheme = (Theme)((ThemeVersionItem)(NewThemeVersionCtl.Items[NewThemeVersionCtl.SelectedIndex])).Theme;
            }
        }

        private void FromThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The list is cleared before validation, so an unknown or unselected name leaves no
            // stale versions from the previous theme.
            NewThemeVersionCtl.Items.Clear();
            if (NewThemeNameCtl.SelectedIndex >= 0 && NewThemeNameCtl.SelectedIndex < NewThemeNameCtl.Items.Count)
            {
                var NewToThemeName = NewThemeNameCtl.Items[NewThemeNameCtl.SelectedIndex] as String;
                if (NewToThemeName != null)
                {
                    Theme TheTheme = Theme.Get(Context.Model, NewToThemeName);
                    if (TheTheme != null)
                    {
                        // Items are added in the order GetVersionsDescendent returns them, and
                        // index 0 is selected after the loop.
                        foreach (KBObject tVersion in TheTheme.GetVersionsDescendent())
                        {
                            NewThemeVersionCtl.Items.Add(new ThemeVersionItem() { Theme = tVersion as Theme });
                        }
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
                var NewToThemeName = OldThemeNameCtl.Items[OldThemeNameCtl.SelectedIndex] as String;
                if (NewToThemeName != null)
                {
                    Theme TheTheme = Theme.Get(Context.Model, NewToThemeName);
                    if (TheTheme != null)
                    {
                        foreach (KBObject tVersion in TheTheme.GetVersionsDescendent())
                        {
                            OldThemeVersionCtl.Items.Add(new ThemeVersionItem() { Theme = tVersion as Theme });
                        }
                        OldThemeVersionCtl.SelectedIndex = 0;
                        // Copies the reference theme name into the current-theme combo, so both
                        // sides start on the same theme.
                        NewThemeNameCtl.SelectedItem = OldThemeNameCtl.SelectedItem;
                    }
                }
            }
        }

        private void ConfirmCtl_Click(object sender, EventArgs e)
        {
            // None keeps the form open; only the non-blank path below sets OK, which closes a
            // modal form. Because this is the AcceptButton, Enter takes the same route.
            DialogResult = DialogResult.None;
            OutputFilePath = OutputFilePathCtl.Text;
            if (!string.IsNullOrWhiteSpace(OutputFilePath))
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                MessageBox.Show("Please type in a file name.");
            }
        }
        private void CancelCtl_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void OpenSelectOutputFileCtl_Click(object sender, EventArgs e)
        {
            // Seeds the save dialog with the last committed OutputFilePath, not the unconfirmed
            // text box contents.
            SelectOutputFileCtl.FileName = OutputFilePath;
            if (SelectOutputFileCtl.ShowDialog() == DialogResult.OK)
            {
                // Only the text box changes here; OutputFilePath is updated on Confirm.
                OutputFilePathCtl.Text = SelectOutputFileCtl.FileName;
            }
            // Resetting to None keeps this dialog open after the file picker closes.
            DialogResult = DialogResult.None;
        }

        private partial class ThemeVersionItem
        {
            public override string ToString()
            {
                // Builds the combo text as the version id and a label. For example, version 3 with
                // no name from GetCurrenInVersionNames shows "3 - " followed by the local
                // timestamp.
                return Theme.VersionId.ToString() + " - "  + (KBObjectUtils.GetCurrenInVersionNames(Theme) ?? DateHelper.ToLocalString(Theme.Timestamp));
            }
        }
    }
}
