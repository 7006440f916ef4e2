/*
 * Lets the user pick a reference theme and a current theme, each as a name and then a version,
 * plus an output XML path, and hands the choices back through the OldTheme, NewTheme and
 * OutputFilePath properties. On load, each name list is preselected from any theme the caller set.
 * Choosing a name refills that side's version list with ThemeVersionItem wrappers and selects the
 * first one. Choosing a version copies the wrapper's Theme into the matching property, and the
 * form closes with OK only after Confirm finds a non-blank path.
 */
using System;
using System.Windows.Forms;
using LanviRa.Utils.UI;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Dates;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Udm.Framework;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
    public partial class FindDialog : SELDAZOForm
    {
        public Theme NewTheme { get; set; }

        public Theme OldTheme { get; set; }

        /// <summary>
        /// Fills the path text box on load and gives the save dialog its starting file name;
        /// Confirm overwrites it from the text box.
        /// </summary>
        public string OutputFilePath { get; set; }

        private void FindDialog_Load(object sender, EventArgs e)
        {
            ComboBox.ObjectCollection themes = NewThemeNameCtl.Items;
            int index = 0;

            OutputFilePathCtl.Text = OutputFilePath;

            if (null != NewTheme)
            {
                index = themes.IndexOf(NewTheme.QualifiedNameString);
            }

            // IndexOf gives -1 when the qualified name is not in the list, and the initial 0 stays
            // when no theme was set, so either case selects the first name.
            index = 0 <= index ? index : 0;

            NewThemeNameCtl.SelectedIndex = index;

            themes = OldThemeNameCtl.Items;
            index = 0;

            if (null != OldTheme)
            {
                index = themes.IndexOf(OldTheme.QualifiedNameString);
            }

            index = 0 <= index ? index : 0;

            OldThemeNameCtl.SelectedIndex = index;
        }

        /// <summary>
        /// Makes the version combo boxes show the VersionId, " - ", then the version names from
        /// KBObjectUtils, or the local timestamp when those names are null.
        /// </summary>
        private class ThemeVersionItem
        {
            public Theme Theme { get; set; }

            public override string ToString()
            {
                return Theme.VersionId + " - " + (KBObjectUtils.GetCurrenInVersionNames(Theme) ?? DateHelper.ToLocalString(Theme.Timestamp));
            }
        }

        private void ToThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The range check skips the update when nothing is selected (index -1), for example
            // right after the list is cleared.
            if (0 <= OldThemeVersionCtl.SelectedIndex && OldThemeVersionCtl.SelectedIndex < OldThemeVersionCtl.Items.Count)
            {
                OldTheme = ((ThemeVersionItem) OldThemeVersionCtl.Items[OldThemeVersionCtl.SelectedIndex]).Theme;
            }
        }

        private void FromThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (0 <= NewThemeVersionCtl.SelectedIndex && NewThemeVersionCtl.SelectedIndex < NewThemeVersionCtl.Items.Count)
            {
                NewTheme = ((ThemeVersionItem) NewThemeVersionCtl.Items[NewThemeVersionCtl.SelectedIndex]).Theme;
            }
        }

        private void FromThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            string newThemeName = NewThemeNameCtl.SelectedItem as string;

            // Clearing first keeps versions of two different names from mixing; if no name is
            // selected or Theme.Get finds nothing, the list stays empty.
            NewThemeVersionCtl.Items.Clear();

            if (null != newThemeName)
            {
                Theme newTheme = Theme.Get(Context.Model, newThemeName);

                if (null != newTheme)
                {
                    foreach (KBObject kbObject in newTheme.GetVersionsDescendent())
                    {
                        NewThemeVersionCtl.Items.Add(new ThemeVersionItem
                        {
                            // ReSharper disable once AssignNullToNotNullAttribute
                            Theme = kbObject as Theme
                        });
                    }

                    // Selecting index 0 makes the first listed version the default as soon as a
                    // name is chosen.
                    NewThemeVersionCtl.SelectedIndex = 0;
                }
            }
        }

        private void ToThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            string oldThemeName = OldThemeNameCtl.SelectedItem as string;

            OldThemeVersionCtl.Items.Clear();

            if (null != oldThemeName)
            {
                Theme oldTheme = Theme.Get(Context.Model, oldThemeName);

                if (null != oldTheme)
                {
                    foreach (KBObject kbObject in oldTheme.GetVersionsDescendent())
                    {
                        OldThemeVersionCtl.Items.Add(new ThemeVersionItem
                        {
                            // ReSharper disable once AssignNullToNotNullAttribute
                            Theme = kbObject as Theme
                        });
                    }

                    OldThemeVersionCtl.SelectedIndex = 0;

                    // Choosing a reference theme name also moves the current theme name to the
                    // same entry.
                    NewThemeNameCtl.SelectedItem = OldThemeNameCtl.SelectedItem;
                }
            }
        }

        private void ConfirmCtl_Click(object sender, EventArgs e)
        {
            // Resetting to None first keeps the form open if the check below fails; as the
            // AcceptButton, Enter goes through this same path.
            DialogResult = DialogResult.None;

            OutputFilePath = (string) OutputFilePathCtl.Text;

            if (string.IsNullOrWhiteSpace(OutputFilePath))
            {
                MessageBox.Show("Please type in a file name.");
                return;
            }

            // Setting OK on the modal form closes it and returns OK to the caller.
            DialogResult = DialogResult.OK;
        }

        private void CancelCtl_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void OpenSelectOutputFileCtl_Click(object sender, EventArgs e)
        {
            // Starts from the stored property, not the text box, so an unconfirmed edit is not
            // shown in the save dialog.
            SelectOutputFileCtl.FileName = OutputFilePath;

            if (SelectOutputFileCtl.ShowDialog() == DialogResult.OK)
            {
                OutputFilePathCtl.Text = SelectOutputFileCtl.FileName;
            }

            // Resetting the result means picking a file never closes the dialog.
            DialogResult = DialogResult.None;
        }
    }
}
