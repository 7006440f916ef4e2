using System;
using System.Windows.Forms;
using LanviRa.Resources;
using Artech.Common.Properties;
using LanviRa.Utils.UI;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
	partial class FindDialog
	{
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.NewThemeNameCtl = new System.Windows.Forms.ComboBox();
			this.OldThemeNameCtl = new System.Windows.Forms.ComboBox();
			this.NewThemeVersionCtl = new System.Windows.Forms.ComboBox();
			this.OldThemeVersionCtl = new System.Windows.Forms.ComboBox();
			this.OutputFilePathCtl = new System.Windows.Forms.TextBox();
			this.SelectOutputFileCtl = new System.Windows.Forms.SaveFileDialog();
			this.ConfirmCtl = new System.Windows.Forms.Button();
			this.CancelCtl = new System.Windows.Forms.Button();
			this.OpenSelectOutputFileCtl = new System.Windows.Forms.Button();
			this.SuspendLayout();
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
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(11, 95);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(55, 13);
			this.label3.TabIndex = 10;
			this.label3.Text = "Output file";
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
			// OutputFilePathCtl
			// 
			this.OutputFilePathCtl.Location = new System.Drawing.Point(11, 111);
			this.OutputFilePathCtl.Name = "OutputFilePathCtl";
			this.OutputFilePathCtl.Size = new System.Drawing.Size(298, 20);
			this.OutputFilePathCtl.TabIndex = 9;
			// 
			// SelectOutputFileCtl
			// 
			this.SelectOutputFileCtl.DefaultExt = "xml";
			this.SelectOutputFileCtl.Filter = "Xml files|*.xml|All files|*.*";
			this.SelectOutputFileCtl.Title = "Analyze Theme Changes output file";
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
	}
}
