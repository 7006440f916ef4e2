/*
 * Lets the user pick a reference theme version, a current theme version and an output file, and
 * exposes the choices as OldTheme, NewTheme and OutputFilePath. Choosing a name in a name combo
 * loads that theme's versions into the matching version combo. Choosing a version stores the Theme
 * object in the matching property. Picking a reference name also copies it into the current-name
 * combo. Confirm only returns OK when a path has been typed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils.UI;
using Artech.Common.Helpers.Dates;


namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
	public partial class FindDialog : K2BForm
	{
		/// <summary>
		/// Version combo entry whose text reads, for example, "3 - " followed by the version name,
		/// or the local timestamp when no version name is returned.
		/// </summary>
		private class ThemeVersionItem
		{
			public Theme Theme { get; set; }

			public override string ToString ()
			{
				return Theme.VersionId + " - " + (LanviRa.Utils.KBObjectUtils.GetCurrenInVersionNames (Theme) ?? DateHelper.ToLocalString (Theme.Timestamp));
			}
		}
		public Theme NewTheme { get; set; }
		public Theme OldTheme { get; set; }
		public string OutputFilePath { get; set; }
		
		/// <summary>
		/// Preselects each name combo by the incoming theme's qualified name. IndexOf gives -1 when
		/// the name is absent or the theme is null, and then the first entry is used.
		/// </summary>
		private void FindDialog_Load(object sender, EventArgs e)
		{
			OutputFilePathCtl.Text = OutputFilePath;
			int nt_SelectedIndex = 0;
			if (NewTheme != null)
			{
				nt_SelectedIndex = NewThemeNameCtl.Items.IndexOf (NewTheme.QualifiedNameString);
			}
			NewThemeNameCtl.SelectedIndex = nt_SelectedIndex >= 0 ? nt_SelectedIndex : 0;
			nt_SelectedIndex = 0;
			if (OldTheme != null)
			{
				nt_SelectedIndex = OldThemeNameCtl.Items.IndexOf (OldTheme.QualifiedNameString);
			}
			OldThemeNameCtl.SelectedIndex = nt_SelectedIndex >= 0 ? nt_SelectedIndex : 0;
		}

		/// <summary>
		/// Updates OldTheme only while a real entry is selected, so a cleared list (index -1)
		/// leaves the previous value in place.
		/// </summary>
		private void ToThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (OldThemeVersionCtl.SelectedIndex >= 0
				&& OldThemeVersionCtl.SelectedIndex < OldThemeVersionCtl.Items.Count)
			{
				OldTheme = ((ThemeVersionItem)OldThemeVersionCtl.Items[OldThemeVersionCtl.SelectedIndex]).Theme;
			}
		}

		private void FromThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (NewThemeVersionCtl.SelectedIndex >= 0 && NewThemeVersionCtl.SelectedIndex < NewThemeVersionCtl.Items.Count)
			{
				NewTheme = ((ThemeVersionItem)NewThemeVersionCtl.Items[NewThemeVersionCtl.SelectedIndex]).Theme;
			}
		}

		/// <summary>
		/// Rebuilds the current-version list for the chosen name. Versions are added in the order
		/// GetVersionsDescendent yields them, and the first one is preselected.
		/// </summary>
		private void FromThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			NewThemeVersionCtl.Items.Clear ();
			if (NewThemeNameCtl.SelectedIndex >= 0 && NewThemeNameCtl.SelectedIndex < NewThemeNameCtl.Items.Count)
			{
				string newThemeName;
				if ((newThemeName = NewThemeNameCtl.Items [NewThemeNameCtl.SelectedIndex] as string) == null)
				{
					return;
				}
				// A null result leaves the version list empty.
				Theme theme = (Theme)Jalnora.Genexus.Common.Objects.Theme.Get(
						LanviRa.Utils.Context.Model, newThemeName);
				if (theme != null)
				{
					using (IEnumerator<KBObject> enumerator = theme.GetVersionsDescendent ().GetEnumerator())
					{
						while (enumerator.MoveNext ())
						{
							KBObject current = enumerator.Current;
							NewThemeVersionCtl.Items.Add (new ThemeVersionItem
								{
									Theme = current as Theme
								});
						}
					}
					NewThemeVersionCtl.SelectedIndex = 0;
				}
			}
		}

		private void ToThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			OldThemeVersionCtl.Items.Clear ();
			if (OldThemeNameCtl.SelectedIndex < 0 || OldThemeNameCtl.SelectedIndex >= OldThemeNameCtl.Items.Count)
			{
				return;
			}
			string oldThemeName;
			if ((oldThemeName = OldThemeNameCtl.Items[OldThemeNameCtl.SelectedIndex] as string) == null)
			{
				return;
			}
			Theme theme = (Theme)Jalnora.Genexus.Common.Objects.Theme.Get(
					LanviRa.Utils.Context.Model, oldThemeName);
			if (theme != null)
			{
				using (IEnumerator<KBObject> enumerator = theme.GetVersionsDescendent ().GetEnumerator())
				{
					while (enumerator.MoveNext ())
					{
						KBObject current = enumerator.Current;
						OldThemeVersionCtl.Items.Add (new ThemeVersionItem
							{
								Theme = current as Theme
							});
					}
				}
				OldThemeVersionCtl.SelectedIndex = 0;
				// Mirrors the reference name into the current-name combo.
				NewThemeNameCtl.SelectedItem = OldThemeNameCtl.SelectedItem;
			}
		}

		private void ConfirmCtl_Click (object sender, EventArgs e)
		{
			// Resetting to None first keeps the form open when the path check fails.
			DialogResult = DialogResult.None;
			OutputFilePath = OutputFilePathCtl.Text;
			if (string.IsNullOrWhiteSpace( OutputFilePath ))
			{
				MessageBox.Show("Please type in a file name.");
				return;
			}
			DialogResult = DialogResult.OK;
		}

		private void CancelCtl_Click (object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// The Select button carries DialogResult.Cancel, so the form's result is reset afterwards
		/// to stop the dialog closing. The file dialog starts from OutputFilePath, which holds the
		/// incoming or last confirmed path, not the current text.
		/// </summary>
		private void OpenSelectOutputFileCtl_Click (object sender, EventArgs e)
		{
			SelectOutputFileCtl.FileName = OutputFilePath;
			if (SelectOutputFileCtl.ShowDialog() == DialogResult.OK)
			{
				OutputFilePathCtl.Text = SelectOutputFileCtl.FileName;
			}
			DialogResult = DialogResult.None;
		}
	}
}
