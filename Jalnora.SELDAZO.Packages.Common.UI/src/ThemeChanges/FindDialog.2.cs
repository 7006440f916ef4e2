/*
 * Runs a dialog for choosing a reference theme version, a current theme version and an output file
 * path. Picking a theme name fills the matching version list with that theme's versions and
 * selects the first one. Picking a version stores its theme in OldTheme or NewTheme. On load, each
 * name list is preselected from the theme already set, and the output path is copied into its text
 * box. Confirm closes the dialog with OK only when the path is not blank.
 */
using System;
using System.Windows.Forms;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Helpers.Dates;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
	public partial class FindDialog : SELDAZOForm
	{
		public Theme NewTheme { get; set; }
		public Theme OldTheme { get; set; }

		public string OutputFilePath { get; set; }

		private void FindDialog_Load(object sender, EventArgs e)
		{
			this.OutputFilePathCtl.Text = this.OutputFilePath;

			int index = 0;
			if (this.NewTheme != null)
			{
				index = this.NewThemeNameCtl.Items.IndexOf(this.NewTheme.QualifiedNameString);
			}
			// IndexOf returns -1 when the theme's name is not in the list, so the first entry is
			// selected instead.
			this.NewThemeNameCtl.SelectedIndex = index >= 0 ? index : 0;

			index = 0;
			if (this.OldTheme != null)
			{
				index = this.OldThemeNameCtl.Items.IndexOf(this.OldTheme.QualifiedNameString);
			}
			this.OldThemeNameCtl.SelectedIndex = index >= 0 ? index : 0;
		}

		private void ToThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Clearing the item list can leave SelectedIndex at -1, so out-of-range indexes are
			// ignored.
			if (this.OldThemeVersionCtl.SelectedIndex < 0 || this.OldThemeVersionCtl.SelectedIndex >= this.OldThemeVersionCtl.Items.Count)
			{
				return;
			}

			this.OldTheme = (Theme)((ThemeVersionItem)this.OldThemeVersionCtl.Items[this.OldThemeVersionCtl.SelectedIndex]).Theme;
		}

		private void FromThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.NewThemeVersionCtl.SelectedIndex < 0 || this.NewThemeVersionCtl.SelectedIndex >= this.NewThemeVersionCtl.Items.Count)
			{
				return;
			}

			this.NewTheme = (Theme)((ThemeVersionItem)this.NewThemeVersionCtl.Items[this.NewThemeVersionCtl.SelectedIndex]).Theme;
		}

		private void FromThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The list is cleared before the checks, so an invalid or unknown name leaves no stale
			// versions from the previous theme.
			this.NewThemeVersionCtl.Items.Clear();

			if (this.NewThemeNameCtl.SelectedIndex < 0 || this.NewThemeNameCtl.SelectedIndex >= this.NewThemeNameCtl.Items.Count)
			{
				return;
			}

			string selected = this.NewThemeNameCtl.Items[this.NewThemeNameCtl.SelectedIndex] as string;
			if (selected == null)
			{				
				return;
			}

			Theme theme = Theme.Get(LanviRa.Utils.Context.Model, selected);
			if (theme == null)
			{ 
				return;
			}

			foreach (KBObject version in theme.GetVersionsDescendent())
			{
				this.NewThemeVersionCtl.Items.Add(new ThemeVersionItem { Theme = version as Theme });
			}

			// The first version is selected automatically, so the version list always shows a
			// choice once it is filled.
			this.NewThemeVersionCtl.SelectedIndex = 0;
		}

		private void ToThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.OldThemeVersionCtl.Items.Clear();

			if (this.OldThemeNameCtl.SelectedIndex < 0 || this.OldThemeNameCtl.SelectedIndex >= this.OldThemeNameCtl.Items.Count)
			{				
				return;
			}

			string selected = this.OldThemeNameCtl.Items[this.OldThemeNameCtl.SelectedIndex] as string;
			if (selected == null)
			{ 
				return;
			}

			Theme theme = Theme.Get(LanviRa.Utils.Context.Model, selected);
			if (theme == null)
			{ 
				return;
			}

			foreach (KBObject version in theme.GetVersionsDescendent())
			{
				this.OldThemeVersionCtl.Items.Add(new ThemeVersionItem { Theme = version as Theme });
			}

			this.OldThemeVersionCtl.SelectedIndex = 0;

			// The current-name list is set to the same name as the reference-name list, so the
			// current side follows the reference theme.
			this.NewThemeNameCtl.SelectedItem = this.OldThemeNameCtl.SelectedItem;
		}

		private void ConfirmCtl_Click(object sender, EventArgs e)
		{
			// Setting None keeps the modal form open when the path check fails; setting OK on
			// success closes it.
			this.DialogResult = DialogResult.None;
			this.OutputFilePath = (string)this.OutputFilePathCtl.Text;

			if (string.IsNullOrWhiteSpace(this.OutputFilePath))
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
		
		private void OpenSelectOutputFileCtl_Click(object sender, EventArgs e)
		{
			this.SelectOutputFileCtl.FileName = this.OutputFilePath;
			if (this.SelectOutputFileCtl.ShowDialog() == DialogResult.OK)
			{
				this.OutputFilePathCtl.Text = (string)this.SelectOutputFileCtl.FileName;
			}

			// The Select button's DialogResult is Cancel, and a button applies it to the form
			// before Click runs. Resetting it here keeps the dialog open after the file picker.
			this.DialogResult = DialogResult.None;
		}

		private partial class ThemeVersionItem
		{
			public override string ToString()
			{
				// The combo box shows each item's ToString, which is the VersionId and " - ", then
				// the version name, or the local timestamp when there is no name.
				return Theme.VersionId + " - " + (KBObjectUtils.GetCurrenInVersionNames(Theme) ?? DateHelper.ToLocalString(Theme.Timestamp));
			}
		}
	}
}
