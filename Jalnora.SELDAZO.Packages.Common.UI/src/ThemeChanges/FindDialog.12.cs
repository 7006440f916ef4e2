/*
 * A Windows Forms dialog where the user picks a reference theme and a current theme, each by name
 * and version, plus an output file path. Callers set NewTheme, OldTheme and OutputFilePath before
 * showing it, and Load preselects the matching names. The name handlers refill the version lists
 * from the model, and the version handlers write the chosen Theme back to the properties. Confirm
 * closes with OK only when a path was typed.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.UserInterface;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using Artech.Common.Controls;
using Artech.Common.Helpers.Dates;
using Artech.Genexus.Common.Objects;
using System;
using System.Windows.Forms;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
	public partial class FindDialog : K2BForm
	{
		/// <summary>
		/// Wraps one theme version so the version combo boxes show a readable label while keeping
		/// the Theme object.
		/// </summary>
		private class ThemeVersionItem
		{
			public Theme Theme;

			public override string ToString()
			{
				// The label is the version id, a dash, then the version names when that helper
				// returns any, otherwise the local timestamp; for example, version 3 with no names
				// shows "3 - " followed by the date.
				return Theme.VersionId.ToString() + " - " + (KBObjectUtils.GetCurrenInVersionNames(Theme) ?? DateHelper.ToLocalString(Theme.Timestamp));
			}
		}

		public Theme NewTheme { get; set; }
		
		public Theme OldTheme { get; set; }

		public string OutputFilePath { get; set; }

		private void FindDialog_Load(object sender, EventArgs e)
		{
			OutputFilePathCtl.Text = OutputFilePath;
			int selectedIndex = 0;
			if (NewTheme != null)
				selectedIndex = NewThemeNameCtl.Items.IndexOf(NewTheme.QualifiedNameString);
			// IndexOf gives -1 when the name isn't in the list, so the first entry is chosen
			// instead.
			NewThemeNameCtl.SelectedIndex = selectedIndex < 0 ? 0 : selectedIndex;
			selectedIndex = 0;
			if (OldTheme != null)
				selectedIndex = OldThemeNameCtl.Items.IndexOf(OldTheme.QualifiedNameString);
			OldThemeNameCtl.SelectedIndex = selectedIndex < 0 ? 0 : selectedIndex;
		}

		/// <summary>
		/// Ignores indexes outside the list, such as -1 after the list is cleared.
		/// </summary>
		private void ToThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (OldThemeVersionCtl.SelectedIndex >= 0
				&& OldThemeVersionCtl.SelectedIndex < OldThemeVersionCtl.Items.Count)
				OldTheme = ((ThemeVersionItem)OldThemeVersionCtl.Items[OldThemeVersionCtl.SelectedIndex]).Theme;
		}

		private void FromThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (NewThemeVersionCtl.SelectedIndex < 0)
				return;
			if (NewThemeVersionCtl.SelectedIndex >= NewThemeVersionCtl.Items.Count)
				return;
			NewTheme = ((ThemeVersionItem)NewThemeVersionCtl.Items[NewThemeVersionCtl.SelectedIndex]).Theme;
		}

		private void FromThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			Theme theme;
			NewThemeVersionCtl.Items.Clear();
			if (NewThemeNameCtl.SelectedIndex < 0)
				return;
			if (NewThemeNameCtl.SelectedIndex >= NewThemeNameCtl.Items.Count)
				return;
			// Versions are added in the order GetVersionsDescendent returns them, and the first
			// one is selected.
			if (NewThemeNameCtl.SelectedItem is string themeName && (theme = Theme.Get(Context.Model, themeName)) != null)
			{
				foreach (KBObject version in theme.GetVersionsDescendent())
					NewThemeVersionCtl.Items.Add(new ThemeVersionItem() { Theme = version as Theme });
				NewThemeVersionCtl.SelectedIndex = 0;
			}
		}
		
		private void ToThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			Theme theme;
			OldThemeVersionCtl.Items.Clear();
			if (OldThemeNameCtl.SelectedIndex < 0)
				return;
			if (OldThemeNameCtl.SelectedIndex >= OldThemeNameCtl.Items.Count)
				return;
			if (OldThemeNameCtl.SelectedItem is string themeName && (theme = Theme.Get(Context.Model, themeName)) != null)
			{
				foreach (KBObject version in theme.GetVersionsDescendent())
					OldThemeVersionCtl.Items.Add(new ThemeVersionItem() { Theme = version as Theme });
				OldThemeVersionCtl.SelectedIndex = 0;
				// Choosing a reference theme also moves the current theme name to the same theme.
				NewThemeNameCtl.SelectedItem = OldThemeNameCtl.SelectedItem;
			}
		}

		private void ConfirmCtl_Click(object sender, EventArgs e)
		{
			// Starting from None keeps the dialog open while the path is blank.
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
			SelectOutputFileCtl.FileName = OutputFilePath;
			if (SelectOutputFileCtl.ShowDialog() == DialogResult.OK)
				OutputFilePathCtl.Text = SelectOutputFileCtl.FileName;
			// Resets the result so that picking a file does not close this dialog.
			DialogResult = DialogResult.None;
		}
	}
}
