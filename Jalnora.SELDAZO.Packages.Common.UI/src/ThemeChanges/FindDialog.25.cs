/*
 * Modal dialog that asks for two theme versions of the current model and an output file path, then
 * hands them back to the caller through the OldTheme, NewTheme and OutputFilePath properties. Each
 * name list is filled with every theme's qualified name. Choosing a name refills that row's
 * version list and selects its first entry. Selecting a version writes that Theme into the row's
 * property. Choosing an old name also copies it into the new name list. The caller may preset the
 * properties before showing the form and reads them after an OK result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Dates;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
	public class FindDialog : K2BForm
	{
		public FindDialog()
		{
			InitializeComponent();
			List<Theme> themeList = new List<Theme>(KBObject.QueryIsGeneric<Theme>(Context.Model));
			foreach (Theme theme in themeList.OrderBy(x => x.QualifiedNameString))
			{
				OldThemeNameCtl.Items.Add(theme.QualifiedNameString);
				NewThemeNameCtl.Items.Add(theme.QualifiedNameString);
			}
			OldThemeNameCtl.SelectedIndexChanged += new System.EventHandler(this.ToThemeNameCtl_SelectedIndexChanged);
			NewThemeNameCtl.SelectedIndexChanged += new System.EventHandler(this.FromThemeNameCtl_SelectedIndexChanged);
			NewThemeVersionCtl.SelectedIndexChanged += new System.EventHandler(this.FromThemeVersionCtl_SelectedIndexChanged);
			OldThemeVersionCtl.SelectedIndexChanged += new System.EventHandler(this.ToThemeVersionCtl_SelectedIndexChanged);
		}

		/// <summary>
		/// Selections cascade: each name selection fills its version list, and that selects entry 0
		/// and overwrites the property. So NewTheme is saved first, and both properties end up
		/// holding the first listed version of the chosen name, not the preset version itself.
		/// </summary>
		private void FindDialog_Load(object sender, EventArgs e)
		{
			OutputFilePathCtl.Text = OutputFilePath;
			Theme presetNewTheme = NewTheme;
			if (NewTheme != null)
			{
				int index = NewThemeNameCtl.Items.IndexOf(NewTheme.QualifiedNameString);
				NewThemeNameCtl.SelectedIndex = index >= 0 ? index : 0;
			}
			else
				NewThemeNameCtl.SelectedIndex = 0;
			if (OldTheme != null)
			{
				int index = OldThemeNameCtl.Items.IndexOf(OldTheme.QualifiedNameString);
				OldThemeNameCtl.SelectedIndex = index >= 0 ? index : 0;
			}
			else
				OldThemeNameCtl.SelectedIndex = 0;
			// Selecting the old name mirrors it into the new list, so the preset new theme is selected again.
			if (presetNewTheme != null && NewThemeNameCtl.Items.IndexOf(presetNewTheme.QualifiedNameString) >= 0)
				NewThemeNameCtl.SelectedItem = presetNewTheme.QualifiedNameString;
		}

		private void ToThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The range check skips an index of -1, as when the list has just been cleared, so the
			// last chosen theme is kept.
			if (OldThemeVersionCtl.SelectedIndex >= 0 && OldThemeVersionCtl.SelectedIndex < OldThemeVersionCtl.Items.Count)
			{
				ThemeVersionItem themeVersionItem = (ThemeVersionItem)OldThemeVersionCtl.Items[OldThemeVersionCtl.SelectedIndex];
				OldTheme = themeVersionItem.Theme;
			}
		}

		private void FromThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (NewThemeVersionCtl.SelectedIndex >= 0 && NewThemeVersionCtl.SelectedIndex < NewThemeVersionCtl.Items.Count)
			{
				ThemeVersionItem themeVersionItem = (ThemeVersionItem)NewThemeVersionCtl.Items[NewThemeVersionCtl.SelectedIndex];
				NewTheme = themeVersionItem.Theme;
			}
		}

		/// <summary>
		/// Versions come in the order GetVersionsDescendent returns them. Entry 0 is then selected,
		/// which runs FromThemeVersionCtl_SelectedIndexChanged and sets NewTheme.
		/// </summary>
		private void FromThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			NewThemeVersionCtl.Items.Clear();
			string themeName = NewThemeNameCtl.SelectedItem as string;
			if (themeName != null)
			{
				Theme theme = Theme.Get(Context.Model, themeName);
				if (theme != null)
				{
					foreach (KBObject item in theme.GetVersionsDescendent())
					{
						NewThemeVersionCtl.Items.Add(new ThemeVersionItem { Theme = item as Theme });
					}
					NewThemeVersionCtl.SelectedIndex = 0;
				}
			}
		}

		private void ToThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			OldThemeVersionCtl.Items.Clear();
			string themeName = OldThemeNameCtl.SelectedItem as string;
			if (themeName != null)
			{
				Theme theme = Theme.Get(Context.Model, themeName);
				if (theme != null)
				{
					foreach (KBObject item in theme.GetVersionsDescendent())
					{
						OldThemeVersionCtl.Items.Add(new ThemeVersionItem { Theme = item as Theme });
					}
					OldThemeVersionCtl.SelectedIndex = 0;
					// Mirrors the old name into the new row, which runs
					// FromThemeNameCtl_SelectedIndexChanged when the index changes and resets
					// NewTheme to that theme's first version.
					NewThemeNameCtl.SelectedItem = OldThemeNameCtl.SelectedItem;
				}
			}
		}

		private void ConfirmCtl_Click(object sender, EventArgs e)
		{
			// Resetting to None keeps the modal form open when the path is blank. OutputFilePath
			// is stored even then.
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
			// The save dialog starts from the stored OutputFilePath, not from any unconfirmed text
			// in the box.
			SelectOutputFileCtl.FileName = OutputFilePath;
			if (SelectOutputFileCtl.ShowDialog() == DialogResult.OK)
			{
				OutputFilePathCtl.Text = SelectOutputFileCtl.FileName;
			}
			// The Select button's designer DialogResult is Cancel, which would close the form.
			// Setting None keeps it open.
			DialogResult = DialogResult.None;
		}

		private class ThemeVersionItem
		{
			public Theme Theme
			{
				get;
				set;
			}

			/// <summary>
			/// Shows the version id, then the name from GetCurrenInVersionNames, or the local
			/// timestamp when that returns null, e.g. "3 - " followed by the date.
			/// </summary>
			public override string ToString()
			{
				return Theme.VersionId.ToString() + " - " + (KBObjectUtils.GetCurrenInVersionNames(Theme) ?? Jalnora.Common.Helpers.Dates.DateHelper.ToLocalString(Theme.Timestamp));
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// AcceptButton routes Enter through ConfirmCtl_Click's blank-path check. CancelButton maps
		/// Escape to Cancel.
		/// </summary>
		private void InitializeComponent()
		{
			this.OldThemeNameCtl = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.NewThemeNameCtl = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.NewThemeVersionCtl = new System.Windows.Forms.ComboBox();
			this.OldThemeVersionCtl = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.OutputFilePathCtl = new System.Windows.Forms.TextBox();
			this.OpenSelectOutputFileCtl = new System.Windows.Forms.Button();
			this.ConfirmCtl = new System.Windows.Forms.Button();
			this.CancelCtl = new System.Windows.Forms.Button();
			this.SelectOutputFileCtl = new System.Windows.Forms.SaveFileDialog();
			this.SuspendLayout();
			// 
			// OldThemeNameCtl
			// 
			this.OldThemeNameCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.OldThemeNameCtl.FormattingEnabled = true;
			this.OldThemeNameCtl.Location = new System.Drawing.Point(11, 23);
			this.OldThemeNameCtl.Name = "OldThemeNameCtl";
			this.OldThemeNameCtl.Size = new System.Drawing.Size(298, 21);
			this.OldThemeNameCtl.TabIndex = 2;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(11, 51);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(78, 13);
			this.label1.TabIndex = 6;
			this.label1.Text = "Current version";
			// 
			// NewThemeNameCtl
			// 
			this.NewThemeNameCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.NewThemeNameCtl.FormattingEnabled = true;
			this.NewThemeNameCtl.Location = new System.Drawing.Point(11, 67);
			this.NewThemeNameCtl.Name = "NewThemeNameCtl";
			this.NewThemeNameCtl.Size = new System.Drawing.Size(298, 21);
			this.NewThemeNameCtl.TabIndex = 0;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(11, 7);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(94, 13);
			this.label2.TabIndex = 7;
			this.label2.Text = "Reference version";
			// 
			// NewThemeVersionCtl
			// 
			this.NewThemeVersionCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.NewThemeVersionCtl.FormattingEnabled = true;
			this.NewThemeVersionCtl.Location = new System.Drawing.Point(315, 67);
			this.NewThemeVersionCtl.Name = "NewThemeVersionCtl";
			this.NewThemeVersionCtl.Size = new System.Drawing.Size(254, 21);
			this.NewThemeVersionCtl.TabIndex = 1;
			// 
			// OldThemeVersionCtl
			// 
			this.OldThemeVersionCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.OldThemeVersionCtl.FormattingEnabled = true;
			this.OldThemeVersionCtl.Location = new System.Drawing.Point(315, 23);
			this.OldThemeVersionCtl.Name = "OldThemeVersionCtl";
			this.OldThemeVersionCtl.Size = new System.Drawing.Size(254, 21);
			this.OldThemeVersionCtl.TabIndex = 3;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(11, 95);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(55, 13);
			this.label3.TabIndex = 10;
			this.label3.Text = "Output file";
			// 
			// OutputFilePathCtl
			// 
			this.OutputFilePathCtl.Location = new System.Drawing.Point(11, 111);
			this.OutputFilePathCtl.Name = "OutputFilePathCtl";
			this.OutputFilePathCtl.Size = new System.Drawing.Size(298, 20);
			this.OutputFilePathCtl.TabIndex = 9;
			// 
			// OpenSelectOutputFileCtl
			// 
			this.OpenSelectOutputFileCtl.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.OpenSelectOutputFileCtl.Location = new System.Drawing.Point(315, 111);
			this.OpenSelectOutputFileCtl.Name = "OpenSelectOutputFileCtl";
			this.OpenSelectOutputFileCtl.Size = new System.Drawing.Size(75, 23);
			this.OpenSelectOutputFileCtl.TabIndex = 12;
			this.OpenSelectOutputFileCtl.Text = "Select";
			this.OpenSelectOutputFileCtl.UseVisualStyleBackColor = true;
			this.OpenSelectOutputFileCtl.Click += new System.EventHandler(this.OpenSelectOutputFileCtl_Click);
			// 
			// ConfirmCtl
			// 
			this.ConfirmCtl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.ConfirmCtl.Location = new System.Drawing.Point(413, 143);
			this.ConfirmCtl.Name = "ConfirmCtl";
			this.ConfirmCtl.Size = new System.Drawing.Size(75, 23);
			this.ConfirmCtl.TabIndex = 8;
			this.ConfirmCtl.Text = "Confirm";
			this.ConfirmCtl.UseVisualStyleBackColor = true;
			this.ConfirmCtl.Click += new System.EventHandler(this.ConfirmCtl_Click);
			// 
			// CancelCtl
			// 
			this.CancelCtl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.CancelCtl.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelCtl.Location = new System.Drawing.Point(494, 143);
			this.CancelCtl.Name = "CancelCtl";
			this.CancelCtl.Size = new System.Drawing.Size(75, 23);
			this.CancelCtl.TabIndex = 11;
			this.CancelCtl.Text = "Cancel";
			this.CancelCtl.UseVisualStyleBackColor = true;
			this.CancelCtl.Click += new System.EventHandler(this.CancelCtl_Click);
			// 
			// SelectOutputFileCtl
			// 
			this.SelectOutputFileCtl.DefaultExt = "xml";
			this.SelectOutputFileCtl.Filter = "Xml files|*.xml|All files|*.*";
			this.SelectOutputFileCtl.Title = "Analyze Theme Changes output file";
			// 
			// FindDialog
			// 
			this.AcceptButton = this.ConfirmCtl;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CancelCtl;
			this.ClientSize = new System.Drawing.Size(580, 171);
			this.Controls.Add(this.OpenSelectOutputFileCtl);
			this.Controls.Add(this.CancelCtl);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.OutputFilePathCtl);
			this.Controls.Add(this.ConfirmCtl);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.OldThemeVersionCtl);
			this.Controls.Add(this.OldThemeNameCtl);
			this.Controls.Add(this.NewThemeVersionCtl);
			this.Controls.Add(this.NewThemeNameCtl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FindDialog";
			this.ShowInTaskbar = false;
			this.Text = "Analyze Theme Changes";
			this.Load += new System.EventHandler(this.FindDialog_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ComboBox OldThemeNameCtl;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox NewThemeNameCtl;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox NewThemeVersionCtl;
		private System.Windows.Forms.ComboBox OldThemeVersionCtl;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox OutputFilePathCtl;
		private System.Windows.Forms.Button OpenSelectOutputFileCtl;
		private System.Windows.Forms.Button ConfirmCtl;
		private System.Windows.Forms.Button CancelCtl;
		private SaveFileDialog SelectOutputFileCtl;
		/// <summary>
		/// The three properties are read as presets in FindDialog_Load and rewritten by the
		/// handlers. They are the dialog's result once it closes with OK.
		/// </summary>
		public Theme NewTheme
		{
			get;
			set;
		}
		public Theme OldTheme
		{
			get;
			set;
		}
		public string OutputFilePath
		{
			get;
			set;
		}

	}
}
