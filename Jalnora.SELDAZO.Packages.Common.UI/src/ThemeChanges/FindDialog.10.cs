/*
 * Collects two theme versions and an output file path in a modal WinForms dialog. On load,
 * NewTheme and OldTheme preselect the name combos and OutputFilePath fills the path box. Choosing
 * a name fills the matching version combo from the model, and choosing a version writes that Theme
 * back to NewTheme or OldTheme. Confirm closes with OK only when the path is not blank.
 */
using System;
using System.Windows.Forms;
using LanviRa.Utils.UI;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
	public class FindDialog : K2BForm
	{
		/// <summary>
		/// Wraps one theme version so a combo can show it as text and hand the Theme back when it
		/// is selected.
		/// </summary>
		class ThemeVersionItem
		{
			public Jalnora.Architecture.Common.Objects.KBObject Theme;

			/// <summary>
			/// Shows the version id, " - ", then the version name, or the local timestamp when the
			/// name lookup returns null; e.g. version 3 with no name shows "3 - " plus its
			/// timestamp.
			/// </summary>
			public override string ToString()
			{
				return String.Concat(Theme.VersionId.ToString(), " - ", LanviRa.Utils.KBObjectUtils.GetCurrenInVersionNames(Theme) ?? Jalnora.Common.Helpers.Dates.DateHelper.ToLocalString(Theme.Timestamp));
			}
		}

		public Theme NewTheme { get; set; }
		public Theme OldTheme { get; set; }

		/// <summary>
		/// Shown in the path box on load and overwritten from it on Confirm.
		/// </summary>
		public string OutputFilePath { get; set; }

		private void FindDialog_Load(object sender, EventArgs e)
		{
			// No theme, or a name not found among the items, falls back to index 0.
			int index;

            if (NewTheme != null)
            {
                index = NewThemeNameCtl.Items.IndexOf(NewTheme.QualifiedNameString);
            }
            else {
                index = 0;
            }
			if (index < 0)
				index = 0;
			NewThemeNameCtl.SelectedIndex = index;

			if (OldTheme != null)
			{
				index = OldThemeNameCtl.Items.IndexOf(OldTheme.QualifiedNameString);
            }
            else {
                index = 0;
			}
			if (index < 0)
				index = 0;
			OldThemeNameCtl.SelectedIndex = index;

			OutputFilePathCtl.Text = OutputFilePath;
		}

		private void ToThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The range check skips the update when nothing is selected (index -1).
			if (OldThemeVersionCtl.SelectedIndex >= 0 && OldThemeVersionCtl.SelectedIndex < OldThemeVersionCtl.Items.Count)
			{
				OldTheme = (Theme)((ThemeVersionItem)OldThemeVersionCtl.Items[OldThemeVersionCtl.SelectedIndex]).Theme;
			}
		}

		private void FromThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (NewThemeVersionCtl.SelectedIndex >= 0 && NewThemeVersionCtl.SelectedIndex < NewThemeVersionCtl.Items.Count)
			{
				NewTheme = (Theme)((ThemeVersionItem)NewThemeVersionCtl.Items[NewThemeVersionCtl.SelectedIndex]).Theme;
			}
		}

		private void FromThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Clearing first leaves the version list empty whenever the name or its theme cannot
			// be resolved.
			NewThemeVersionCtl.Items.Clear();
			if (NewThemeNameCtl.SelectedIndex < 0 || NewThemeNameCtl.SelectedIndex >= NewThemeNameCtl.Items.Count)
				return;

			var themeName = NewThemeNameCtl.Items[NewThemeNameCtl.SelectedIndex] as string;
			Theme theme;
			if (themeName == null)
				return;

			theme = Theme.Get(LanviRa.Utils.Context.Model, themeName);
			if (theme == null)
				return;

			// Versions are listed in the order GetVersionsDescendent returns them, and the first
			// is preselected.
			foreach (var v in theme.GetVersionsDescendent())
				NewThemeVersionCtl.Items.Add(new ThemeVersionItem { Theme = v as Theme });

			NewThemeVersionCtl.SelectedIndex = 0;
		}

		private void ToThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			OldThemeVersionCtl.Items.Clear();
			if (OldThemeNameCtl.SelectedIndex < 0 || OldThemeNameCtl.SelectedIndex >= OldThemeNameCtl.Items.Count)
				return;

			string themeName = OldThemeNameCtl.Items[OldThemeNameCtl.SelectedIndex] as string;
			Theme theme;
			if (themeName == null)
				return;

			theme = Theme.Get(LanviRa.Utils.Context.Model, themeName);
			if (theme == null)
				return;

			foreach (var v in theme.GetVersionsDescendent())
				OldThemeVersionCtl.Items.Add(new ThemeVersionItem { Theme = v as Theme });

			OldThemeVersionCtl.SelectedIndex = 0;

			// Picking the reference name also moves the current-version name combo to the same
			// theme.
			NewThemeNameCtl.SelectedItem = OldThemeNameCtl.SelectedItem;
		}

		private void ConfirmCtl_Click(object sender, EventArgs e)
		{
			// Resetting to None first keeps the dialog open after the blank-path message.
			DialogResult = System.Windows.Forms.DialogResult.None;
			OutputFilePath = (string)OutputFilePathCtl.Text;
			if (string.IsNullOrWhiteSpace(OutputFilePath))
			{
				MessageBox.Show("Please type in a file name.");
			}
			else
			{
				DialogResult = System.Windows.Forms.DialogResult.OK;
			}

		}

		private void CancelCtl_Click(object sender, EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}

		private void OpenSelectOutputFileCtl_Click(object sender, EventArgs e)
		{
			// Seeds the picker from OutputFilePath, not from the text box.
			SelectOutputFileCtl.FileName = OutputFilePath;
			if (SelectOutputFileCtl.ShowDialog() == DialogResult.OK)
			{
				OutputFilePathCtl.Text = SelectOutputFileCtl.FileName;
			}
			// The Select button's designer DialogResult is Cancel, which would close this dialog;
			// resetting to None keeps it open after the picker.
			DialogResult = System.Windows.Forms.DialogResult.None;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// components stays null unless the designer adds components to it.
				if (components != null)
					components.Dispose();
			}


			base.Dispose(disposing);


		}

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.NewThemeVersionCtl = new System.Windows.Forms.ComboBox();
            this.NewThemeNameCtl = new System.Windows.Forms.ComboBox();
            this.OldThemeNameCtl = new System.Windows.Forms.ComboBox();
            this.OldThemeVersionCtl = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.OutputFilePathCtl = new System.Windows.Forms.TextBox();
            this.OpenSelectOutputFileCtl = new System.Windows.Forms.Button();
            this.ConfirmCtl = new System.Windows.Forms.Button();
            this.CancelCtl = new System.Windows.Forms.Button();
            this.SelectOutputFileCtl = new System.Windows.Forms.SaveFileDialog();
            this.SuspendLayout();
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
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(11, 51);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(78, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "Current version";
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
            // NewThemeNameCtl
            // 
            this.NewThemeNameCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.NewThemeNameCtl.FormattingEnabled = true;
            this.NewThemeNameCtl.Location = new System.Drawing.Point(11, 67);
            this.NewThemeNameCtl.Name = "NewThemeNameCtl";
            this.NewThemeNameCtl.Size = new System.Drawing.Size(298, 21);
            this.NewThemeNameCtl.TabIndex = 0;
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


		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// The New* combos form the "Current version" row and the Old* combos the "Reference
		/// version" row.
		/// </summary>
		private System.Windows.Forms.ComboBox NewThemeVersionCtl;
		private System.Windows.Forms.ComboBox NewThemeNameCtl;
		private System.Windows.Forms.ComboBox OldThemeNameCtl;
		private System.Windows.Forms.ComboBox OldThemeVersionCtl;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox OutputFilePathCtl;
		private System.Windows.Forms.Button OpenSelectOutputFileCtl;
		private System.Windows.Forms.Button ConfirmCtl;
		private System.Windows.Forms.Button CancelCtl;
		private System.Windows.Forms.SaveFileDialog SelectOutputFileCtl;
	}
}
