/*
 * Dialog logic for choosing a reference theme version, a current theme version and an output file
 * path, which the caller reads back through OldTheme, NewTheme and OutputFilePath. On load, each
 * name list is set to the incoming theme's qualified name. When a name handler runs, it rebuilds
 * the matching version list and selects its first entry; the version handlers then copy the chosen
 * version into the public property. Confirm leaves the form open until a non-blank path is typed.
 */
using System;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Helpers.Dates;
using LanviRa.Resources;
using Artech.Common.Properties;
using LanviRa.Utils.UI;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
	public partial class FindDialog : K2BForm
	{
		public Theme NewTheme { get; set; }
		public Theme OldTheme { get; set; }
		public string OutputFilePath { get; set; }

		private void FindDialog_Load(object sender, EventArgs e)
		{
			OutputFilePathCtl.Text = OutputFilePath;

			// A null theme keeps index 0, and a name not in the list gives -1, which is also
			// mapped to the first entry.
			int index = 0;
			if (NewTheme != null)
				index = NewThemeNameCtl.Items.IndexOf(NewTheme.QualifiedNameString);
			NewThemeNameCtl.SelectedIndex = index < 0 ? 0 : index;

			index = 0;
			if (OldTheme != null)
				index = OldThemeNameCtl.Items.IndexOf(OldTheme.QualifiedNameString);
			OldThemeNameCtl.SelectedIndex = index < 0 ? 0 : index;
		}

		private void ToThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// SelectedIndex is -1 after Items.Clear, so this bounds check leaves OldTheme
			// unchanged then.
			if (OldThemeVersionCtl.SelectedIndex >= 0 && OldThemeVersionCtl.SelectedIndex < OldThemeVersionCtl.Items.Count)
				OldTheme = ((ThemeVersionItem)OldThemeVersionCtl.Items[OldThemeVersionCtl.SelectedIndex]).Theme;
		}

		private void FromThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (NewThemeVersionCtl.SelectedIndex >= 0 && NewThemeVersionCtl.SelectedIndex < NewThemeVersionCtl.Items.Count)
				NewTheme = ((ThemeVersionItem)NewThemeVersionCtl.Items[NewThemeVersionCtl.SelectedIndex]).Theme;
		}

		private void FromThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Clearing first means that an unreadable name or an unknown theme leaves the version
			// list empty rather than stale.
			NewThemeVersionCtl.Items.Clear();
			if (NewThemeNameCtl.SelectedIndex < 0 || NewThemeNameCtl.SelectedIndex >= NewThemeNameCtl.Items.Count)
				return;

			Theme fromTheme;
			string themeName = NewThemeNameCtl.Items[NewThemeNameCtl.SelectedIndex] as string;
			if (themeName != null)
			{
				fromTheme = Theme.Get(LanviRa.Utils.Context.Model, themeName);
				if (fromTheme != null)
				{
					// Entries keep the order GetVersionsDescendent returns them in, and index 0 is
					// selected.
					foreach (KBObject version in fromTheme.GetVersionsDescendent())
					{
						NewThemeVersionCtl.Items.Add(new ThemeVersionItem { Theme = version as Theme });
					}
					NewThemeVersionCtl.SelectedIndex = 0;
				}
			}
		}

		private void ToThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			OldThemeVersionCtl.Items.Clear();
			if (OldThemeNameCtl.SelectedIndex < 0 || OldThemeNameCtl.SelectedIndex >= OldThemeNameCtl.Items.Count)
				return;

			Theme selectedTheme;
			string themeName = OldThemeNameCtl.Items[OldThemeNameCtl.SelectedIndex] as string;
			if (themeName != null)
			{
				selectedTheme = Theme.Get(LanviRa.Utils.Context.Model, themeName);
				if (selectedTheme != null)
				{
					foreach (KBObject version in selectedTheme.GetVersionsDescendent())
					{
						OldThemeVersionCtl.Items.Add(new ThemeVersionItem { Theme = version as Theme });
					}
					OldThemeVersionCtl.SelectedIndex = 0;

					// Choosing a reference name also sets the current name list to the same theme.
					NewThemeNameCtl.SelectedItem = OldThemeNameCtl.SelectedItem;
				}
			}
		}

		private void ConfirmCtl_Click(object sender, EventArgs e)
		{
			// Resetting to None keeps the form open on a blank path. Only a non-blank path sets
			// OK.
			DialogResult = DialogResult.None;
			OutputFilePath = OutputFilePathCtl.Text;
			if (string.IsNullOrWhiteSpace(OutputFilePath))
				MessageBox.Show("Please type in a file name.");
			else
				DialogResult = DialogResult.OK;
		}

		private void CancelCtl_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void OpenSelectOutputFileCtl_Click(object sender, EventArgs e)
		{
			// Seeds the picker with the last confirmed path, not with the current text box
			// contents.
			SelectOutputFileCtl.FileName = OutputFilePath;
			if (SelectOutputFileCtl.ShowDialog() == DialogResult.OK)
			{
				OutputFilePathCtl.Text = SelectOutputFileCtl.FileName;
			}
			// None stops this button's click from closing the form.
			DialogResult = DialogResult.None;
		}

		private partial class ThemeVersionItem
		{
			public override string ToString()
			{
				// Shows "VersionId - " followed by the version name, or by the local-formatted
				// timestamp when that call returns null.
				return Theme.VersionId.ToString() + " - " + (KBObjectUtils.GetCurrenInVersionNames(Theme) ?? Jalnora.Common.Helpers.Dates.DateHelper.ToLocalString(Theme.Timestamp));
			}
		}
	}
}
