/*
 * Collects a theme and a changes-file path. The path typed or browsed into the text box is copied
 * to ChangesFilePath only on Confirm, which closes the dialog with OK just when that path is
 * non-blank.
 */
using System;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
	public partial class  ApplyDialog : LanviRa.Utils.UI.K2BForm
	{
		public Jalnora.Genexus.Common.Objects.Theme Theme { get; private set; }

		public string ChangesFilePath { get; set; }

		private void ThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			string name;
			Jalnora.Genexus.Common.Objects.Theme newSelection;

			if (ThemeNameCtl.SelectedIndex >= 0 && ThemeNameCtl.SelectedIndex < ThemeNameCtl.Items.Count)
			{
				name = ThemeNameCtl.Items[ThemeNameCtl.SelectedIndex] as string;
				if (name != null)
				{
					newSelection = Jalnora.Genexus.Common.Objects.Theme.Get(LanviRa.Utils.Context.Model, name);
					// A failed lookup keeps the previously chosen Theme.
					if (newSelection != null)
						Theme = newSelection;
				}
			}
		}

		private void ConfirmCtl_Click(object sender, EventArgs e)
		{
			ChangesFilePath = ChangesFilePathCtl.Text;
			if (!String.IsNullOrWhiteSpace(ChangesFilePath))
			{
				this.DialogResult = System.Windows.Forms.DialogResult.OK;
				return;
			}

			// Setting None keeps the dialog open so the user can enter a path.
			this.DialogResult = System.Windows.Forms.DialogResult.None;
			MessageBox.Show("Please type in a file name.");
		}

		private void CancelCtl_Click(object sender, EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}

		private void OpenSelectChangesFileCtl_Click(object sender, EventArgs e)
		{
			// Seeds the file browser with the last confirmed path, not the current text box
			// contents.
			SelectChangesFileCtl.FileName = ChangesFilePath;

			if (SelectChangesFileCtl.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				ChangesFilePathCtl.Text = SelectChangesFileCtl.FileName;
			}

			// The Select button's DialogResult is set to Cancel in the designer, so resetting it
			// to None stops this click from closing the dialog.
			this.DialogResult = System.Windows.Forms.DialogResult.None;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
