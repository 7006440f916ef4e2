/*
 * Lets the user pick a reference theme version (the Old pair of comboboxes), a current theme
 * version (the New pair) and an output file, exposed through OldTheme, NewTheme and
 * OutputFilePath. Choosing a name fills that side's version combobox with the theme's versions and
 * selects the first, whose handler then sets the matching property. Choosing a reference name also
 * forces the current name to the same theme. Callers may preset the properties before showing the
 * dialog; Load applies them, and Confirm refuses a blank output path.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using static LanviRa.Utils.KBObjectUtils;
using MessageBox = System.Windows.Forms.MessageBox;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
	/// <summary>
	/// Dialog for selecting two themes to compare.
	/// </summary>
	public class FindDialog : SELDAZOForm
	{
		/// <summary>
		/// Wraps one theme version as a combobox item; ToString gives its display text, e.g.
		/// version 3 becomes "3 - " followed by the GetCurrenInVersionNames result, or by the local
		/// timestamp when that is null.
		/// </summary>
		private class ThemeVersionItem
		{
			public Theme Theme;
			public override string ToString()
			{
				return Theme.VersionId.ToString() + " - " + (GetCurrenInVersionNames(Theme) ?? DateHelper.ToLocalString(Theme.Timestamp));
			}
		}

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ComboBox NewThemeNameCtl;
		private System.Windows.Forms.ComboBox NewThemeVersionCtl;
		private System.Windows.Forms.ComboBox OldThemeNameCtl;
		private System.Windows.Forms.ComboBox OldThemeVersionCtl;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button ConfirmCtl;
		private System.Windows.Forms.SaveFileDialog SelectOutputFileCtl;
		private System.Windows.Forms.TextBox OutputFilePathCtl;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button CancelCtl;
		private System.Windows.Forms.Button OpenSelectOutputFileCtl;

		/// <summary>
		/// The newest theme from which to find changes.
		/// </summary>
		public Theme NewTheme { get; set; }

		/// <summary>
		/// The oldest theme to which to find changes.
		/// </summary>
		public Theme OldTheme { get; set; }

		/// <summary>
		/// Where to save the result.
		/// </summary>
		public string OutputFilePath { get; set; }


		public FindDialog():
			base("FindDialog")
		{
			InitializeComponent();

			// Prepare theme name comboboxes.
			foreach (Theme Theme in from x in Theme.GetAll(LanviRa.Utils.Context.Model) orderby x.QualifiedNameString select x)
			{
				NewThemeNameCtl.Items.Add(Theme.QualifiedNameString);
				OldThemeNameCtl.Items.Add(Theme.QualifiedNameString);
			}

			// Ensure that version comboboxes are populated when selecting.
			NewThemeNameCtl.SelectedIndexChanged += FromThemeNameCtl_SelectedIndexChanged;
			NewThemeVersionCtl.SelectedIndexChanged += FromThemeVersionCtl_SelectedIndexChanged;
			OldThemeNameCtl.SelectedIndexChanged += ToThemeNameCtl_SelectedIndexChanged;
			OldThemeVersionCtl.SelectedIndexChanged += ToThemeVersionCtl_SelectedIndexChanged;
		}


		/// <summary>
		/// Runs after the caller's presets. Only a preset's theme name is restored, because
		/// selecting a name picks that theme's first listed version and overwrites NewTheme or
		/// OldTheme.
		/// </summary>
		private void FindDialog_Load(object sender, EventArgs e)
		{
			OutputFilePathCtl.Text = OutputFilePath;
			
			// -1 means no preset, or a preset whose name is not listed; the first name is then
			// used.
			int newThemeIndex = -1;
			if (NewTheme != null)
				newThemeIndex = NewThemeNameCtl.Items.IndexOf(NewTheme.QualifiedNameString);
			NewThemeNameCtl.SelectedIndex = newThemeIndex < 0 ? 0 : newThemeIndex;
			
			// Its name handler forces the current theme name to the same theme, so a preset current
			// theme is selected again below.
			int selectedIndex = 0;
			if (OldTheme != null)
				selectedIndex = OldThemeNameCtl.Items.IndexOf(OldTheme.QualifiedNameString);
			selectedIndex = selectedIndex < 0 ? 0 : selectedIndex;
			OldThemeNameCtl.SelectedIndex = selectedIndex;
			if (newThemeIndex >= 0)
				NewThemeNameCtl.SelectedIndex = newThemeIndex;
		}
		

		private void ToThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (OldThemeVersionCtl.SelectedIndex < 0 ||
				OldThemeVersionCtl.SelectedIndex >= OldThemeVersionCtl.Items.Count)
				return;

			// Items are only ever ThemeVersionItem, added by the name handlers, so the cast holds.
			OldTheme = ((ThemeVersionItem)OldThemeVersionCtl.Items[OldThemeVersionCtl.SelectedIndex]).Theme;
		}


		private void FromThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (NewThemeVersionCtl.SelectedIndex < 0 ||
				NewThemeVersionCtl.SelectedIndex >= NewThemeVersionCtl.Items.Count)
				return;

			NewTheme = ((ThemeVersionItem)NewThemeVersionCtl.Items[NewThemeVersionCtl.SelectedIndex]).Theme;
		}


		private void FromThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Cleared first so a name that fails to resolve leaves an empty version list instead
			// of the previous theme's versions; NewTheme keeps its last value then.
			NewThemeVersionCtl.Items.Clear();

			if (NewThemeNameCtl.SelectedIndex < 0 ||
				NewThemeNameCtl.SelectedIndex >= NewThemeNameCtl.Items.Count)
				return;

			var selected = NewThemeNameCtl.Items[NewThemeNameCtl.SelectedIndex] as string;
			if (selected == null)
				return;

			var theme = Theme.Get(LanviRa.Utils.Context.Model, selected);
			if (theme == null)
				return;

			foreach (var item in theme.GetVersionsDescendent())
			{
				NewThemeVersionCtl.Items.Add(new ThemeVersionItem() { Theme = (item as Theme) });
			}
			// Fires the version handler, so NewTheme becomes the first listed version.
			NewThemeVersionCtl.SelectedIndex = 0;
		}


		private void ToThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			OldThemeVersionCtl.Items.Clear();

			if (OldThemeNameCtl.SelectedIndex < 0 ||
				OldThemeNameCtl.SelectedIndex >= OldThemeNameCtl.Items.Count)
				return;

			var selected = OldThemeNameCtl.Items[OldThemeNameCtl.SelectedIndex] as string;
			if (selected == null)
				return;

			var theme = Theme.Get(LanviRa.Utils.Context.Model, selected);
			if (theme == null)
				return;

			foreach (var item in theme.GetVersionsDescendent())
			{
				OldThemeVersionCtl.Items.Add(new ThemeVersionItem() { Theme = (item as Theme) });
			}
			// Fires the version handler, setting OldTheme to the first listed version before the
			// current name is forced to match below.
			OldThemeVersionCtl.SelectedIndex = 0;

			// Keeps the current side on the same theme; if this changes the selection, the current
			// name handler rebuilds its versions and resets NewTheme to the first one.
			NewThemeNameCtl.SelectedItem = OldThemeNameCtl.SelectedItem;
		}


		private void ConfirmCtl_Click(object sender, EventArgs e)
		{
			// None keeps the dialog open on the early return; AcceptButton lets Enter reach this
			// handler too.
			DialogResult = DialogResult.None;
			OutputFilePath = OutputFilePathCtl.Text;
			if (string.IsNullOrWhiteSpace(OutputFilePath))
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


		private void OpenSelectOutputFileCtl_Click(object sender, EventArgs e)
		{
			// Seeds the save dialog with the last confirmed path rather than the text in the box.
			SelectOutputFileCtl.FileName = OutputFilePath;
			if (SelectOutputFileCtl.ShowDialog() == DialogResult.OK)
			{
				OutputFilePathCtl.Text = SelectOutputFileCtl.FileName;
			}
			// None keeps the dialog open.
			DialogResult = DialogResult.None;
		}


		/// <summary>
		///  Clean up any resources.
		/// </summary>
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
			this.NewThemeNameCtl = new System.Windows.Forms.ComboBox();
			this.NewThemeVersionCtl = new System.Windows.Forms.ComboBox();
			this.OldThemeNameCtl = new System.Windows.Forms.ComboBox();
			this.OldThemeVersionCtl = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.ConfirmCtl = new System.Windows.Forms.Button();
			this.SelectOutputFileCtl = new System.Windows.Forms.SaveFileDialog();
			this.OutputFilePathCtl = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.CancelCtl = new System.Windows.Forms.Button();
			this.OpenSelectOutputFileCtl = new System.Windows.Forms.Button();
			this.SuspendLayout();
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
			// NewThemeVersionCtl
			// 
			this.NewThemeVersionCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.NewThemeVersionCtl.FormattingEnabled = true;
			this.NewThemeVersionCtl.Location = new System.Drawing.Point(315, 67);
			this.NewThemeVersionCtl.Name = "NewThemeVersionCtl";
			this.NewThemeVersionCtl.Size = new System.Drawing.Size(254, 21);
			this.NewThemeVersionCtl.TabIndex = 1;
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
			// OldThemeVersionCtl
			// 
			this.OldThemeVersionCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.OldThemeVersionCtl.FormattingEnabled = true;
			this.OldThemeVersionCtl.Location = new System.Drawing.Point(315, 23);
			this.OldThemeVersionCtl.Name = "OldThemeVersionCtl";
			this.OldThemeVersionCtl.Size = new System.Drawing.Size(254, 21);
			this.OldThemeVersionCtl.TabIndex = 3;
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
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(11, 7);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(94, 13);
			this.label2.TabIndex = 7;
			this.label2.Text = "Reference version";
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
			// SelectOutputFileCtl
			// 
			this.SelectOutputFileCtl.DefaultExt = "xml";
			this.SelectOutputFileCtl.Filter = "Xml files|*.xml|All files|*.*";
			this.SelectOutputFileCtl.Title = "Analyze Theme Changes output file";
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
			this.OpenSelectOutputFileCtl.DialogResult = System.Windows.Forms.DialogResult.None;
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

		#endregion
	}
}
