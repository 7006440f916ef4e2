/*
 * Modal dialog that collects a reference theme version, a current theme version and an output file
 * path, and exposes them through OldTheme, NewTheme and OutputFilePath. Callers can preset those
 * properties before showing it. Load copies the path into the text box and preselects each theme
 * name, falling back to the first entry. Picking a name lists that theme's versions as
 * ThemeVersionItem entries, and picking a version stores its Theme in the matching property.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Helpers.Dates;

using LanviRa.Utils;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
	public class FindDialog : K2BForm
	{
		private System.ComponentModel.IContainer components = null;

		private void InitializeComponent()
		{
			this.SelectOutputFileCtl = new System.Windows.Forms.SaveFileDialog();
			this.NewThemeVersionCtl = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.NewThemeNameCtl = new System.Windows.Forms.ComboBox();
			this.OldThemeVersionCtl = new System.Windows.Forms.ComboBox();
			this.OldThemeNameCtl = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.OutputFilePathCtl = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.ConfirmCtl = new System.Windows.Forms.Button();
			this.CancelCtl = new System.Windows.Forms.Button();
			this.OpenSelectOutputFileCtl = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// SelectOutputFileCtl
			// 
			this.SelectOutputFileCtl.DefaultExt = "xml";
			this.SelectOutputFileCtl.Filter = "Xml files|*.xml|All files|*.*";
			this.SelectOutputFileCtl.Title = "Analyze Theme Changes output file";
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
			// OldThemeVersionCtl
			// 
			this.OldThemeVersionCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.OldThemeVersionCtl.FormattingEnabled = true;
			this.OldThemeVersionCtl.Location = new System.Drawing.Point(315, 23);
			this.OldThemeVersionCtl.Name = "OldThemeVersionCtl";
			this.OldThemeVersionCtl.Size = new System.Drawing.Size(254, 21);
			this.OldThemeVersionCtl.TabIndex = 3;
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
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(11, 7);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(94, 13);
			this.label2.TabIndex = 7;
			this.label2.Text = "Reference version";
			// 
			// OutputFilePathCtl
			// 
			this.OutputFilePathCtl.Location = new System.Drawing.Point(11, 111);
			this.OutputFilePathCtl.Name = "OutputFilePathCtl";
			this.OutputFilePathCtl.Size = new System.Drawing.Size(298, 20);
			this.OutputFilePathCtl.TabIndex = 9;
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

		private SaveFileDialog SelectOutputFileCtl;
		private ComboBox NewThemeVersionCtl;
		private Label label1;
		private ComboBox NewThemeNameCtl;
		private ComboBox OldThemeVersionCtl;
		private ComboBox OldThemeNameCtl;
		private Label label2;
		private TextBox OutputFilePathCtl;
		private Label label3;
		private Button ConfirmCtl;
		private Button CancelCtl;
		private Button OpenSelectOutputFileCtl;

		public Theme NewTheme { get; set; }
		public Theme OldTheme { get; set; }

		public string OutputFilePath { get; set; }

		private void FindDialog_Load(object sender, EventArgs e)
		{
			OutputFilePathCtl.Text = OutputFilePath;

			// -1 means no match. A preset theme is found only when its QualifiedNameString is
			// among the name combo items.
			int newThemeIndex = -1;
			if (NewTheme != null)
				newThemeIndex = NewThemeNameCtl.Items.IndexOf(NewTheme.QualifiedNameString);

			NewThemeNameCtl.SelectedIndex = (newThemeIndex >= 0) ? newThemeIndex : 0;


			int oldThemeIndex = -1;
			if (OldTheme != null)
				oldThemeIndex = OldThemeNameCtl.Items.IndexOf(OldTheme.QualifiedNameString);

			OldThemeNameCtl.SelectedIndex = (oldThemeIndex >= 0) ? oldThemeIndex : 0;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				components?.Dispose();
			}

			base.Dispose(disposing);
		}

		private void ConfirmCtl_Click(object sender, EventArgs e)
		{
			// Reset first so the dialog stays open when validation fails. Only the OK set below
			// closes it.
			this.DialogResult = DialogResult.None;

			OutputFilePath = OutputFilePathCtl.Text;

			if (string.IsNullOrWhiteSpace(OutputFilePath))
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
			// Seeds the picker from the OutputFilePath property, which holds the preset or last
			// confirmed value, not from text typed since then.
			SelectOutputFileCtl.FileName = OutputFilePath;

			if (SelectOutputFileCtl.ShowDialog() == DialogResult.OK)
				OutputFilePathCtl.Text = SelectOutputFileCtl.FileName;

			// The button's own DialogResult is Cancel, which WinForms applies to the form before
			// Click fires. Resetting it to None here keeps the dialog from closing.
			this.DialogResult = DialogResult.None;
		}

		private void FromThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			NewThemeVersionCtl.Items.Clear();

			// SelectedItem is cast with as, so a non-string item is treated as no selection.
			var selectedName = NewThemeNameCtl.SelectedIndex >= 0 ? NewThemeNameCtl.SelectedItem as string : null;
			if (selectedName == null)
				return;

			var theme = Theme.Get(Context.Model, selectedName);
			if (theme == null)
				return;


			// Versions are added in the order GetVersionsDescendent returns them, and the first
			// one is then selected.
			foreach (KBObject kbObject in theme.GetVersionsDescendent())
			{
				NewThemeVersionCtl.Items.Add(new ThemeVersionItem()
				{
					Theme = kbObject as Theme
				});
			}

			NewThemeVersionCtl.SelectedIndex = 0;
		}

		private void ToThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The range guard covers -1, which is the index after Items.Clear.
			if (OldThemeVersionCtl.SelectedIndex < 0
				|| OldThemeVersionCtl.SelectedIndex >= OldThemeVersionCtl.Items.Count)
				return;

			OldTheme = ((ThemeVersionItem)OldThemeVersionCtl.Items[OldThemeVersionCtl.SelectedIndex]).Theme as Theme;
		}

		private void FromThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (NewThemeVersionCtl.SelectedIndex < 0
				|| NewThemeVersionCtl.SelectedIndex >= NewThemeVersionCtl.Items.Count)
				return;

			NewTheme = ((ThemeVersionItem)NewThemeVersionCtl.Items[NewThemeVersionCtl.SelectedIndex]).Theme as Theme;
		}

		private void ToThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			OldThemeVersionCtl.Items.Clear();

			var selectedName = OldThemeNameCtl.SelectedIndex >= 0 ? OldThemeNameCtl.SelectedItem as string : null;
			if (selectedName == null)
				return;

			var theme = Theme.Get(Context.Model, selectedName);
			if (theme == null)
				return;


			foreach (KBObject kbObject in theme.GetVersionsDescendent())
			{
				OldThemeVersionCtl.Items.Add(new ThemeVersionItem()
				{
					Theme = kbObject as Theme
				});
			}

			OldThemeVersionCtl.SelectedIndex = 0;

			// Mirrors the reference name into the current-name combo, so both start on the same
			// theme.
			NewThemeNameCtl.SelectedItem = OldThemeNameCtl.SelectedItem;
		}

		private class ThemeVersionItem
		{
			public Theme Theme;

			/// <summary>
			/// The combo boxes display this text. For example, VersionId 3 gives "3 - " followed by
			/// the in-version name, or by the local timestamp when GetCurrenInVersionNames returns
			/// null.
			/// </summary>
			public override string ToString()
			{
				return Theme.VersionId.ToString() + " - " + (KBObjectUtils.GetCurrenInVersionNames(Theme) ?? DateHelper.ToLocalString(Theme.Timestamp));
			}
		}
	}

}
