/*
 * Collects a theme and a changes file path in a modal dialog. Confirm copies the text box into
 * ChangesFilePath and closes with OK only when it is not blank, Select fills the text box from a
 * file picker, and Theme follows the selected list entry.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Artech.Genexus.Common.Objects;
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
			string themeName = null;
			
			Theme newTheme = null;
			
			if (ThemeNameCtl.SelectedIndex >= 0 && ThemeNameCtl.SelectedIndex < ThemeNameCtl.Items.Count)
			{
				themeName = ThemeNameCtl.Items[ThemeNameCtl.SelectedIndex] as string;
			}

			if (themeName != null)
			{
				newTheme = Theme.Get(Context.Model, themeName);
			}

			// Theme keeps its previous value when nothing is selected or the lookup returns null.
			if (newTheme != null)
				Theme = newTheme;

		}

		private void ConfirmCtl_Click(object sender, EventArgs e)
		{
			// Cleared first so a blank path leaves the dialog open.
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
			SelectChangesFileCtl.FileName = ChangesFilePath;

			if (SelectChangesFileCtl.ShowDialog() != DialogResult.OK)
			{
				// The designer gives this button a DialogResult of Cancel, so resetting it to None
				// keeps the form open whichever way the picker closes.
				DialogResult = DialogResult.None;
				return;
			}

			ChangesFilePathCtl.Text = SelectChangesFileCtl.FileName;

			DialogResult = DialogResult.None;
		}
	}
}
