/*
 * Lets the user pick a theme and a changes-file path, which callers read from Theme and
 * ChangesFilePath once the dialog returns OK.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
	public partial class ApplyDialog : LanviRa.Utils.UI.SELDAZOForm
	{
		public Theme Theme { get; private set; }
		public string ChangesFilePath { get; set; }

		private void ThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			int index = ThemeNameCtl.SelectedIndex;

			if (index < 0 || index >= ThemeNameCtl.Items.Count)
				return;

			string themeName = ThemeNameCtl.Items[index] as string;
			if (themeName == null)
				return;

			// Theme is replaced only when the lookup in the current model finds the name;
			// otherwise the earlier choice stays.
			Theme theme = Theme.Get(LanviRa.Utils.Context.Model, themeName);

			if (theme == null)
				return;

			Theme = theme;
		}

		private void ConfirmCtl_Click(object sender, EventArgs e)
		{
			// Setting None keeps the form open on a blank path, so only a non-blank path closes it
			// with OK.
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
			// Seeds the picker with the last confirmed path, not the text box contents.
			SelectChangesFileCtl.FileName = ChangesFilePath;
			if (SelectChangesFileCtl.ShowDialog() != DialogResult.OK)
			{
				this.DialogResult = DialogResult.None;
				return;
			}
			ChangesFilePathCtl.Text = SelectChangesFileCtl.FileName;
			// The designer gives this button a DialogResult of Cancel, which would close the form;
			// None keeps it open.
			this.DialogResult = DialogResult.None;
		}
	}
}
