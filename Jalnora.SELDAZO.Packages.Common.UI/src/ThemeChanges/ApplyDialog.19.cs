/*
 * Lets the user pick a model theme and a changes file, exposing both through Theme and
 * ChangesFilePath once the dialog closes with OK. Each combo selection looks the name back up to
 * set Theme, and Confirm closes the dialog only when a path is typed.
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
        public ApplyDialog()
        {
            InitializeComponent();

            foreach (Theme theme in Context.Model.GetThemes().OrderBy(t => t.QualifiedNameString))
            {
                ThemeNameCtl.Items.Add(theme.QualifiedNameString);
            }

            // The handler is attached before index 0 is selected so this first selection also
            // fires it and Theme starts as the first theme by name.
            ThemeNameCtl.SelectedIndexChanged += ThemeNameCtl_SelectedIndexChanged;
            ThemeNameCtl.SelectedIndex = 0;
        }

        public Theme Theme { get; private set; }

        public string ChangesFilePath { get; set; }

        private void ThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ThemeNameCtl.SelectedIndex >= 0 && ThemeNameCtl.SelectedIndex < ThemeNameCtl.Items.Count)
            {
                string themeSelectedName = ThemeNameCtl.Items[ThemeNameCtl.SelectedIndex] as string;
                if (themeSelectedName != null)
                {
                    Theme selectedTheme = Theme.Get(Context.Model, themeSelectedName);
                    if (selectedTheme != null)
                    {
                        // A name that no longer resolves leaves Theme at its previous value.
                        Theme = selectedTheme;
                    }
                }
            }
        }

        private void ConfirmCtl_Click(object sender, EventArgs e)
        {
            ChangesFilePath = (string)ChangesFilePathCtl.Text;

            if (string.IsNullOrWhiteSpace(ChangesFilePath))
            {
                MessageBox.Show("Please type in a file name.");
                // None keeps the dialog open so the user can enter a path.
                DialogResult = DialogResult.None;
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
            SelectChangesFileCtl.FileName = ChangesFilePath;
            if (SelectChangesFileCtl.ShowDialog() == DialogResult.OK)
            {
                ChangesFilePathCtl.Text = SelectChangesFileCtl.FileName;
            }

            // The designer gives this button a Cancel result, so resetting to None stops the file
            // picker from closing the dialog.
            DialogResult = DialogResult.None;
        }
    }
}
