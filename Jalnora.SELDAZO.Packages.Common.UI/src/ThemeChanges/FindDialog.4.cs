/*
 * Dialog that collects two versions of a theme, a reference one and a current one, plus an output
 * file path, for a theme change analysis. On load it preselects theme names from the NewTheme and
 * OldTheme properties. The name handlers fill each version list with ThemeVersionItem entries, and
 * the version handlers copy the chosen Theme back into those properties. Confirm only closes the
 * dialog with OK once a non-blank path is given, so the caller reads NewTheme, OldTheme and
 * OutputFilePath afterwards.
 */
using System;
using System.Windows.Forms;

using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;

using LanviRa.Utils;
using Artech.Udm.Framework;
using Artech.Common.Helpers.Dates;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
	public class FindDialog : LanviRa.Utils.UI.K2BForm
	{
		public Theme NewTheme {get;set;}
		public Theme OldTheme {get;set;}
		public string OutputFilePath {get;set;}

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ComboBox OldThemeNameCtl;
		private System.Windows.Forms.ComboBox NewThemeNameCtl;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox OldThemeVersionCtl;
		private System.Windows.Forms.ComboBox NewThemeVersionCtl;
		private System.Windows.Forms.TextBox OutputFilePathCtl;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button ConfirmCtl;
		private System.Windows.Forms.Button CancelCtl;
		private System.Windows.Forms.Button OpenSelectOutputFileCtl;
		private System.Windows.Forms.SaveFileDialog SelectOutputFileCtl;

		/// <summary>
		/// List entry wrapping one Theme version; ToString gives the text the version combo shows,
		/// e.g. "3 - " followed by the version names, or by the local timestamp when
		/// GetCurrenInVersionNames returns null.
		/// </summary>
		class ThemeVersionItem
		{
			public Theme Theme;

			public override string ToString()
			{
				return Theme.VersionId + " - " + (KBObjectUtils.GetCurrenInVersionNames(Theme) ?? DateHelper.ToLocalString(Theme.Timestamp));
			}
		}

		void FindDialog_Load(object sender, EventArgs e)
		{
			OutputFilePathCtl.Text = OutputFilePath;

			// A theme that is missing or not found gives index -1, which falls back to the first
			// name.
			int index = 0;
			if (NewTheme != null)
				index = NewThemeNameCtl.Items.IndexOf(NewTheme.QualifiedNameString);
			NewThemeNameCtl.SelectedIndex = index < 0 ? 0 : index;

			index = 0;
			if (OldTheme != null)
				index = OldThemeNameCtl.Items.IndexOf(OldTheme.QualifiedNameString);
			OldThemeNameCtl.SelectedIndex = index < 0 ? 0 : index;
		}

		void ToThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (OldThemeVersionCtl.SelectedIndex >= 0 &&
			    OldThemeVersionCtl.SelectedIndex < OldThemeVersionCtl.Items.Count)
				OldTheme = (Theme)((ThemeVersionItem)OldThemeVersionCtl.Items[OldThemeVersionCtl.SelectedIndex]).Theme;
		}

		void FromThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (NewThemeVersionCtl.SelectedIndex >= 0 &&
			    NewThemeVersionCtl.SelectedIndex < NewThemeVersionCtl.Items.Count)
				NewTheme = (Theme)((ThemeVersionItem)NewThemeVersionCtl.Items[NewThemeVersionCtl.SelectedIndex]).Theme;
		}

		void FromThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			NewThemeVersionCtl.Items.Clear();

			// The version list is cleared first, so every early return leaves it empty rather than
			// showing another theme's versions.
			if (NewThemeNameCtl.SelectedIndex < 0 ||
			    NewThemeNameCtl.SelectedIndex >= NewThemeNameCtl.Items.Count)
				return;

			var themeName = NewThemeNameCtl.Items[NewThemeNameCtl.SelectedIndex] as string;
			if (themeName == null)
				return;

			var fromTheme = Theme.Get(Context.Model, themeName);

			if (fromTheme == null)
				return;

			foreach (var kbObject in fromTheme.GetVersionsDescendent())
				NewThemeVersionCtl.Items.Add(new ThemeVersionItem { Theme = kbObject as Theme });
			// Selects the first entry in the order GetVersionsDescendent returns.
			NewThemeVersionCtl.SelectedIndex = 0;
		}

		void ToThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			OldThemeVersionCtl.Items.Clear();

			if (OldThemeNameCtl.SelectedIndex < 0 ||
			    OldThemeNameCtl.SelectedIndex >= OldThemeNameCtl.Items.Count)
				return;

			var themeName = OldThemeNameCtl.Items[OldThemeNameCtl.SelectedIndex] as string;
			if (themeName == null)
				return;

			var fromTheme = Theme.Get(Context.Model, themeName);
			if (fromTheme == null)
				return;

			foreach (var kbObject in fromTheme.GetVersionsDescendent())
				OldThemeVersionCtl.Items.Add(new ThemeVersionItem { Theme = kbObject as Theme });

			OldThemeVersionCtl.SelectedIndex = 0;

			// Mirrors the reference theme name into the current theme combo, so both sides start
			// on the same theme.
			NewThemeNameCtl.SelectedItem = OldThemeNameCtl.SelectedItem;
		}

		void ConfirmCtl_Click(object sender, EventArgs e)
		{
			// Reset first so that an invalid path keeps the modal dialog open.
			DialogResult = DialogResult.None;

			OutputFilePath = (string)OutputFilePathCtl.Text;
			// Whitespace-only text counts as empty.
			if (String.IsNullOrWhiteSpace(OutputFilePath))
			{
				MessageBox.Show("Please type in a file name.");
				return;
			}

			DialogResult = DialogResult.OK;
		}

		void CancelCtl_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		void OpenSelectOutputFileCtl_Click(object sender, EventArgs e)
		{
			// Prefills with the last confirmed path, not with the current textbox text.
			SelectOutputFileCtl.FileName = OutputFilePath;
			if (SelectOutputFileCtl.ShowDialog() == DialogResult.OK)
				OutputFilePathCtl.Text = SelectOutputFileCtl.FileName;

			// The Select button's DialogResult is Cancel, which WinForms assigns to the form on
			// click; resetting it here stops the dialog from closing after a file is picked.
			DialogResult = DialogResult.None;
		}

	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Builds the controls. Confirm is the AcceptButton and Cancel the CancelButton, so Enter and
	/// Esc route through their handlers.
	/// </summary>
	private void InitializeComponent()
	{
		this.OldThemeNameCtl = new System.Windows.Forms.ComboBox();
		this.NewThemeNameCtl = new System.Windows.Forms.ComboBox();
		this.label1 = new System.Windows.Forms.Label();
		this.label2 = new System.Windows.Forms.Label();
		this.OldThemeVersionCtl = new System.Windows.Forms.ComboBox();
		this.NewThemeVersionCtl = new System.Windows.Forms.ComboBox();
		this.OutputFilePathCtl = new System.Windows.Forms.TextBox();
		this.label3 = new System.Windows.Forms.Label();
		this.ConfirmCtl = new System.Windows.Forms.Button();
		this.CancelCtl = new System.Windows.Forms.Button();
		this.OpenSelectOutputFileCtl = new System.Windows.Forms.Button();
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
		// NewThemeNameCtl
		// 
		this.NewThemeNameCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.NewThemeNameCtl.FormattingEnabled = true;
		this.NewThemeNameCtl.Location = new System.Drawing.Point(11, 67);
		this.NewThemeNameCtl.Name = "NewThemeNameCtl";
		this.NewThemeNameCtl.Size = new System.Drawing.Size(298, 21);
		this.NewThemeNameCtl.TabIndex = 0;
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
		// OldThemeVersionCtl
		// 
		this.OldThemeVersionCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.OldThemeVersionCtl.FormattingEnabled = true;
		this.OldThemeVersionCtl.Location = new System.Drawing.Point(315, 23);
		this.OldThemeVersionCtl.Name = "OldThemeVersionCtl";
		this.OldThemeVersionCtl.Size = new System.Drawing.Size(254, 21);
		this.OldThemeVersionCtl.TabIndex = 3;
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
	};
}
