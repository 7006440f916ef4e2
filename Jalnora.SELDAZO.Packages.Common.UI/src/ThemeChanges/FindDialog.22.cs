/*
 * A modal WinForms dialog that collects a reference (old) theme version, a current (new) theme
 * version and an output file path. On load it preselects each name list from the theme properties.
 * Picking a name reloads that side's version list from the model, and picking a version writes the
 * chosen Theme into OldTheme or NewTheme. Confirm closes with OK only when a path is typed,
 * leaving OldTheme, NewTheme and OutputFilePath as the dialog's results.
 */
using Artech.Common.Helpers.Dates;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
	public partial class FindDialog : K2BForm
	{
		/// <summary>
		/// Preselects the current-side name on load, and is overwritten whenever a current version
		/// is picked.
		/// </summary>
		public Theme NewTheme { get; set; }
		public Theme OldTheme { get; set; }
		/// <summary>
		/// Seeds the path box on load. It is reassigned from the box only on Confirm, so a
		/// cancelled dialog keeps the earlier value.
		/// </summary>
		public string OutputFilePath { get; set; }
		
		private void FindDialog_Load(object sender, EventArgs e)
		{
			int newIndex;
			this.OutputFilePathCtl.Text = this.OutputFilePath;

			// Find the new theme position
			newIndex = 0;
			if (this.NewTheme != null)
				newIndex = this.NewThemeNameCtl.Items.IndexOf(this.NewTheme.QualifiedNameString);
			// IndexOf returns -1 when the name is absent, so the first entry is chosen instead;
			// this needs the list to hold at least one name.
			this.NewThemeNameCtl.SelectedIndex = newIndex >= 0 ? newIndex : 0;

			// Find the old theme position
			newIndex = 0;
			if (this.OldTheme != null)
				newIndex = this.OldThemeNameCtl.Items.IndexOf(this.OldTheme.QualifiedNameString);
			this.OldThemeNameCtl.SelectedIndex = newIndex >= 0 ? newIndex : 0;
		}

		private void ToThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The range check skips the cleared list, where SelectedIndex is -1.
			if (this.OldThemeVersionCtl.SelectedIndex >= 0 && this.OldThemeVersionCtl.SelectedIndex < this.OldThemeVersionCtl.Items.Count)
				this.OldTheme = ((ThemeVersionItem)this.OldThemeVersionCtl.Items[this.OldThemeVersionCtl.SelectedIndex]).Theme as Theme;
		}

		private void FromThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.NewThemeVersionCtl.SelectedIndex >= 0 && this.NewThemeVersionCtl.SelectedIndex < this.NewThemeVersionCtl.Items.Count)
				this.NewTheme = ((ThemeVersionItem)this.NewThemeVersionCtl.Items[this.NewThemeVersionCtl.SelectedIndex]).Theme as Theme;
		}

		private void FromThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.NewThemeVersionCtl.Items.Clear();

			if (this.NewThemeNameCtl.SelectedIndex >= 0 && this.NewThemeNameCtl.SelectedIndex < this.NewThemeNameCtl.Items.Count)
			{
				string themeName = this.NewThemeNameCtl.Items[this.NewThemeNameCtl.SelectedIndex] as string;
				if (themeName != null)
				{
					// Looks up the theme by name in the current model; an unknown name leaves the
					// version list empty.
					Theme theme = Theme.Get(Context.Model, themeName);
					if (theme != null)
					{
						// Add all theme versions.
						foreach (var itemTheme in theme.GetVersionsDescendent())
						{
							this.NewThemeVersionCtl.Items.Add(new ThemeVersionItem() { Theme = itemTheme as Theme });
						}
						this.NewThemeVersionCtl.SelectedIndex = 0;
					}
				}
			}
		}

		private void ToThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.OldThemeVersionCtl.Items.Clear();

			if (this.OldThemeNameCtl.SelectedIndex >= 0 && this.OldThemeNameCtl.SelectedIndex < this.OldThemeNameCtl.Items.Count)
			{
				string themeName = this.OldThemeNameCtl.Items[this.OldThemeNameCtl.SelectedIndex] as string;
				if (themeName != null)
				{
					Theme theme = Theme.Get(Context.Model, themeName);
					if (theme != null)
					{
						// Add all theme versions.
						foreach (var itemTheme in theme.GetVersionsDescendent())
						{
							this.OldThemeVersionCtl.Items.Add(new ThemeVersionItem() { Theme = itemTheme as Theme });
						}
						this.OldThemeVersionCtl.SelectedIndex = 0;

						// Copies the reference theme name into the current-side list, so both
						// sides start on the same theme.
						this.NewThemeNameCtl.SelectedItem = this.OldThemeNameCtl.SelectedItem;
					}
				}
			}
		}
		private void ConfirmCtl_Click(object sender, EventArgs e)
		{
			this.OutputFilePath = this.OutputFilePathCtl.Text as string;
			// Reset first because any other DialogResult closes the modal form, so an empty path
			// keeps it open.
			this.DialogResult = DialogResult.None;

			if (string.IsNullOrWhiteSpace(this.OutputFilePath))
			{
				MessageBox.Show("Please type in a file name.");
			}
			else
			{
				this.DialogResult = DialogResult.OK;
			}
		}

		private void CancelCtl_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		private void OpenSelectOutputFileCtl_Click(object sender, EventArgs e)
		{
			// Seeds the save dialog with the last confirmed path, not the text now in the box.
			this.SelectOutputFileCtl.FileName = this.OutputFilePath;
			if (this.SelectOutputFileCtl.ShowDialog() != DialogResult.OK)
			{
				// The Select button's DialogResult is Cancel, so clicking it would close the whole
				// dialog; resetting to None keeps it open whether or not a file was chosen.
				this.DialogResult = DialogResult.None;
				return;
			}
			this.OutputFilePathCtl.Text = this.SelectOutputFileCtl.FileName;
			this.DialogResult = DialogResult.None;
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.NewThemeNameCtl = new ComboBox();
			this.NewThemeVersionCtl = new ComboBox();
			this.OldThemeNameCtl = new ComboBox();
			this.OldThemeVersionCtl = new ComboBox();
			this.label1 = new Label();
			this.label2 = new Label();
			this.ConfirmCtl = new Button();
			this.SelectOutputFileCtl = new SaveFileDialog();
			this.OutputFilePathCtl = new TextBox();
			this.label3 = new Label();
			this.CancelCtl = new Button();
			this.OpenSelectOutputFileCtl = new Button();
			this.SuspendLayout();
			// 
			// NewThemeNameCtl
			// 
			this.NewThemeNameCtl.DropDownStyle = ComboBoxStyle.DropDownList;
			this.NewThemeNameCtl.FormattingEnabled = true;
			this.NewThemeNameCtl.Location = new Point(11, 67);
			this.NewThemeNameCtl.Name = "NewThemeNameCtl";
			this.NewThemeNameCtl.Size = new Size(298, 21);
			this.NewThemeNameCtl.TabIndex = 0;
			// 
			// NewThemeVersionCtl
			// 
			this.NewThemeVersionCtl.DropDownStyle = ComboBoxStyle.DropDownList;
			this.NewThemeVersionCtl.FormattingEnabled = true;
			this.NewThemeVersionCtl.Location = new Point(315, 67);
			this.NewThemeVersionCtl.Name = "NewThemeVersionCtl";
			this.NewThemeVersionCtl.Size = new Size(254, 21);
			this.NewThemeVersionCtl.TabIndex = 1;
			// 
			// OldThemeNameCtl
			// 
			this.OldThemeNameCtl.DropDownStyle = ComboBoxStyle.DropDownList;
			this.OldThemeNameCtl.FormattingEnabled = true;
			this.OldThemeNameCtl.Location = new Point(11, 23);
			this.OldThemeNameCtl.Name = "OldThemeNameCtl";
			this.OldThemeNameCtl.Size = new Size(298, 21);
			this.OldThemeNameCtl.TabIndex = 2;
			// 
			// OldThemeVersionCtl
			// 
			this.OldThemeVersionCtl.DropDownStyle = ComboBoxStyle.DropDownList;
			this.OldThemeVersionCtl.FormattingEnabled = true;
			this.OldThemeVersionCtl.Location = new Point(315, 23);
			this.OldThemeVersionCtl.Name = "OldThemeVersionCtl";
			this.OldThemeVersionCtl.Size = new Size(254, 21);
			this.OldThemeVersionCtl.TabIndex = 3;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new Point(11, 51);
			this.label1.Name = "label1";
			this.label1.Size = new Size(78, 13);
			this.label1.TabIndex = 6;
			this.label1.Text = "Current version";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new Point(11, 7);
			this.label2.Name = "label2";
			this.label2.Size = new Size(94, 13);
			this.label2.TabIndex = 7;
			this.label2.Text = "Reference version";
			// 
			// ConfirmCtl
			// 
			this.ConfirmCtl.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.ConfirmCtl.Location = new Point(413, 143);
			this.ConfirmCtl.Name = "ConfirmCtl";
			this.ConfirmCtl.Size = new Size(75, 23);
			this.ConfirmCtl.TabIndex = 8;
			this.ConfirmCtl.Text = "Confirm";
			this.ConfirmCtl.UseVisualStyleBackColor = true;
			this.ConfirmCtl.Click += new System.EventHandler(this.ConfirmCtl_Click);
			// 
			// SelectOutputFileCtl
			// 
			this.SelectOutputFileCtl.DefaultExt = "xml";
			this.SelectOutputFileCtl.Filter = "Xml files|*.xml|All files|*.*";
			this.SelectOutputFileCtl.Title = "Analyze Theme Changes output file";
			// 
			// OutputFilePathCtl
			// 
			this.OutputFilePathCtl.Location = new Point(11, 111);
			this.OutputFilePathCtl.Name = "OutputFilePathCtl";
			this.OutputFilePathCtl.Size = new Size(298, 20);
			this.OutputFilePathCtl.TabIndex = 9;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new Point(11, 95);
			this.label3.Name = "label3";
			this.label3.Size = new Size(55, 13);
			this.label3.TabIndex = 10;
			this.label3.Text = "Output file";
			// 
			// CancelCtl
			// 
			this.CancelCtl.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.CancelCtl.DialogResult = DialogResult.Cancel;
			this.CancelCtl.Location = new Point(494, 143);
			this.CancelCtl.Name = "CancelCtl";
			this.CancelCtl.Size = new Size(75, 23);
			this.CancelCtl.TabIndex = 11;
			this.CancelCtl.Text = "Cancel";
			this.CancelCtl.UseVisualStyleBackColor = true;
			this.CancelCtl.Click += new System.EventHandler(this.CancelCtl_Click);
			// 
			// OpenSelectOutputFileCtl
			// 
			this.OpenSelectOutputFileCtl.DialogResult = DialogResult.Cancel;
			this.OpenSelectOutputFileCtl.Location = new Point(315, 111);
			this.OpenSelectOutputFileCtl.Name = "OpenSelectOutputFileCtl";
			this.OpenSelectOutputFileCtl.Size = new Size(75, 23);
			this.OpenSelectOutputFileCtl.TabIndex = 12;
			this.OpenSelectOutputFileCtl.Text = "Select";
			this.OpenSelectOutputFileCtl.UseVisualStyleBackColor = true;
			this.OpenSelectOutputFileCtl.Click += new System.EventHandler(this.OpenSelectOutputFileCtl_Click);
			// 
			// FindDialog
			// 
			this.AcceptButton = this.ConfirmCtl;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.CancelCtl;
			this.ClientSize = new Size(580, 171);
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
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FindDialog";
			this.ShowInTaskbar = false;
			this.Text = "Analyze Theme Changes";
			this.Load += new System.EventHandler(this.FindDialog_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private class ThemeVersionItem
		{
			public Theme Theme { get; set; }

			public override string ToString()
			{
				// The combo boxes show this text. For example, version 3 with no version name
				// shows "3 - " followed by its local timestamp.
				return Theme.VersionId.ToString() + " - " + (KBObjectUtils.GetCurrenInVersionNames(Theme) ??
					DateHelper.ToLocalString(Theme.Timestamp));
			}
		}

		#endregion
	}
}
