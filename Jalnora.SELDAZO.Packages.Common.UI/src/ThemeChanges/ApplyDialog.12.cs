/*
 * Modal dialog that collects a theme and a changes-file path for the caller to read back through
 * Theme and ChangesFilePath. Picking a theme name looks it up in the current model. The Select
 * button fills the path box from a file picker. Confirm copies the box into ChangesFilePath and
 * closes only when it is non-blank.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
	public partial class ApplyDialog : K2BForm
	{
		public Theme Theme { get; private set; }
		public string ChangesFilePath { get; set; }
		

		private void ThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (ThemeNameCtl.SelectedIndex < 0)
				return;

			if (ThemeNameCtl.SelectedIndex >= ThemeNameCtl.Items.Count)
				return;

			string themeName = ThemeNameCtl.Items[ThemeNameCtl.SelectedIndex] as string;
			if (themeName == null)
				return;

			// A lookup that returns null leaves the previous Theme in place.
			Theme theme = Theme.Get(Context.Model, themeName);

			if (theme != null)
			{
				Theme = theme;
			}
		}

		private void ConfirmCtl_Click(object sender, EventArgs e)
		{
			// Resetting to None first keeps the dialog open when the path is blank.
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
			// Seeds the picker with the last confirmed path, not the text currently typed in the
			// box.
			SelectChangesFileCtl.FileName = ChangesFilePath;

			if (SelectChangesFileCtl.ShowDialog() == DialogResult.OK)
			{
				ChangesFilePathCtl.Text = SelectChangesFileCtl.FileName;
			}

			// The Select button carries DialogResult.Cancel, so resetting here stops the whole
			// dialog from closing after a file is picked.
			DialogResult = DialogResult.None;
		}
	}
}
