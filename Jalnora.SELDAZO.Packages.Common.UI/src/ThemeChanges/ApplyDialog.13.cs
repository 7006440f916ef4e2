/*
 * Lets the user pick a theme from the model and a changes file, and closes with OK only when a
 * non-blank path was entered. Theme follows the combo selection, while ChangesFilePath is read
 * from the text box on Confirm, so callers should read both after an OK result.
 */
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using LanviRa.KBUtilities;
using System;
using System.Linq;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
    public partial class ApplyDialog : K2BForm
    {
        public Theme Theme { get; private set; }
        public string ChangesFilePath { get; set; }

        public ApplyDialog()
        {
            InitializeComponent();

            var themes = from theme in Context.Model.GetThemes() orderby theme.QualifiedNameString select theme;
            foreach (var theme in themes)
            {
                ThemeNameCtl.Items.Add(theme.QualifiedNameString);
            }

            ThemeNameCtl.SelectedIndexChanged += ThemeNameCtl_SelectedIndexChanged;
        }

        private void ThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Guards the index so that a cleared selection (-1) yields null and leaves Theme
            // unchanged.
            string s = ThemeNameCtl.SelectedIndex >= 0 && ThemeNameCtl.SelectedIndex < ThemeNameCtl.Items.Count ? ThemeNameCtl.Items[ThemeNameCtl.SelectedIndex] as string : null;
            if (s != null)
            {
                Theme theme = Theme.Get(Context.Model, s);
                if (theme != null)
                {
                    Theme = theme;
                }
            }
        }

        private void ConfirmCtl_Click(object sender, EventArgs e)
        {
            // Starting at None keeps the form open when the validation below fails.
            DialogResult = DialogResult.None;

            ChangesFilePath = ChangesFilePathCtl.Text;
            if (string.IsNullOrWhiteSpace(ChangesFilePath))
            {
                MessageBox.Show("Please type in a file name.");
                return;
            }

            DialogResult = DialogResult.OK;
        }

        private void CancelCtl_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void OpenSelectChangesFileCtl_Click(object sender, EventArgs e)
        {
            // ChangesFilePath only updates on Confirm, so the picker starts from the last
            // confirmed path, not the typed text.
            SelectChangesFileCtl.FileName = ChangesFilePath;
            if (SelectChangesFileCtl.ShowDialog() == DialogResult.OK)
            {
                ChangesFilePathCtl.Text = SelectChangesFileCtl.FileName;
            }

            // The Select button's designer DialogResult is Cancel; resetting it here stops that
            // click from closing the form.
            DialogResult = DialogResult.None;
        }
    }
}
