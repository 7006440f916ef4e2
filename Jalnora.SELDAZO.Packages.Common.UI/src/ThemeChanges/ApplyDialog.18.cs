/*
 * Lets the user pick a theme from the current model and a changes-file path. Confirm stores the
 * path and closes with OK only when it is not blank; Select fills the path box from a file picker.
 */
using System;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework;
using Artech.Genexus.Common;
using Artech.Packages.GeneXusUI;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils.UI;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
	public partial class ApplyDialog : K2BForm
    {

        public Theme Theme { get; private set; }
        public string ChangesFilePath { get; set; }

        private void ThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is chosen; Theme then stays unchanged.
            if (ThemeNameCtl.SelectedIndex >= 0 && ThemeNameCtl.SelectedIndex < ThemeNameCtl.Items.Count)
            {
                string themeName = ThemeNameCtl.Items[ThemeNameCtl.SelectedIndex] as string;

                if (themeName != null)
                {
                    Theme theme = Theme.Get(Context.Model, themeName);
                    // A name missing from the model keeps the previous theme.
                    if (theme != null)
                        Theme = theme;
                }
            }
        }

        private void ConfirmCtl_Click(object sender, EventArgs e)
        {
            // Resetting to None keeps the form open when the path is blank.
            this.DialogResult = System.Windows.Forms.DialogResult.None;
            ChangesFilePath = ChangesFilePathCtl.Text;
            if (!string.IsNullOrWhiteSpace(ChangesFilePath))            
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
            else
                MessageBox.Show("Please type in a file name.");
            return;
        }

        private void CancelCtl_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void OpenSelectChangesFileCtl_Click(object sender, EventArgs e)
        {
            // Starts the picker at the caller-set or last confirmed path.
            SelectChangesFileCtl.FileName = ChangesFilePath;
            if (SelectChangesFileCtl.ShowDialog() == DialogResult.OK)
            {
                ChangesFilePathCtl.Text = SelectChangesFileCtl.FileName;
            }
            // The designer gives the Select button DialogResult Cancel, so this reset stops it
            // closing the form.
            DialogResult = DialogResult.None;
        }
	}
}
