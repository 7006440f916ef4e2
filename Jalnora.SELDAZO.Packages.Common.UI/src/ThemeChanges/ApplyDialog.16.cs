/*
 * Lets the user pick a theme and a changes file. A selected theme name is looked up in the current
 * model and stored in Theme. Confirm copies the typed path into ChangesFilePath and closes with OK
 * only when that path is not blank.
 */
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using System;
using System.Linq;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
    public partial class ApplyDialog : K2BForm
    {
        public Theme Theme { get; private set; }
        public string ChangesFilePath { get; set; }

        private void ThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // These guards skip the no-selection index of -1 and any out-of-range index, leaving
            // the previous Theme unchanged.
            if (ThemeNameCtl.SelectedIndex < 0) return;
            if (ThemeNameCtl.SelectedIndex >= ThemeNameCtl.Items.Count) return;
            string selectedName = ThemeNameCtl.Items[ThemeNameCtl.SelectedIndex] as string;

            if (selectedName == null) return;
            Theme theme = Jalnora.Genexus.Common.Objects.Theme.Get(Context.Model, selectedName);
            if (theme == null) return;
            Theme = theme;
        }

        private void ConfirmCtl_Click(object sender, EventArgs e)
        {
            // Setting None first keeps the form open when the path check fails.
            this.DialogResult = DialogResult.None;
            ChangesFilePath = ChangesFilePathCtl.Text;
            if (string.IsNullOrWhiteSpace(ChangesFilePath))
            {
                MessageBox.Show("Please type in a file name.");
                return;
            }

            this.DialogResult = DialogResult.OK;
        }

        private void CancelCtl_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void OpenSelectChangesFileCtl_Click(object sender, EventArgs e)
        {
            // Seeds the browser with ChangesFilePath, which is the last confirmed or caller-set
            // path, not the text box contents.
            SelectChangesFileCtl.FileName = ChangesFilePath;
            if (SelectChangesFileCtl.ShowDialog() == DialogResult.OK)
            {
                ChangesFilePathCtl.Text = SelectChangesFileCtl.FileName;
            }
            // The designer gives this button DialogResult Cancel, so without this reset a click
            // would close the whole dialog.
            this.DialogResult = DialogResult.None;
        }
    }
}
