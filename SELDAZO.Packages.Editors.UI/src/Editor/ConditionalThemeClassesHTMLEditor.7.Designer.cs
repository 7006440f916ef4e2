using System.ComponentModel;
using System.Windows.Forms;
using LanviRa.Resources;
using System;

namespace SELDAZO.Packages.Editors.UI.Editor
{
	partial class ConditionalThemeClassesHTMLEditor
	{
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConditionalThemeClassesHTMLEditor));
			this.DeveloperToolsCtl = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.DeveloperToolsCtl)).BeginInit();
			this.SuspendLayout();
			// 
			// DeveloperToolsCtl
			// 
			this.DeveloperToolsCtl.Image = ((System.Drawing.Image)(resources.GetObject("DeveloperToolsCtl.Image")));
			this.DeveloperToolsCtl.Location = new System.Drawing.Point(561, 1);
			this.DeveloperToolsCtl.Name = "DeveloperToolsCtl";
			this.DeveloperToolsCtl.Size = new System.Drawing.Size(21, 22);
			this.DeveloperToolsCtl.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.DeveloperToolsCtl.TabIndex = 0;
			this.DeveloperToolsCtl.TabStop = false;
			this.DeveloperToolsCtl.Anchor = System.Windows.Forms.AnchorStyles.Top | AnchorStyles.Right;
			this.DeveloperToolsCtl.Click += new EventHandler(DeveloperToolsCtl_Click);
			// 
			// ConditionalThemeClassesHTMLEditor
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(584, 361);
			this.Controls.Add(DeveloperToolsCtl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConditionalThemeClassesHTMLEditor";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "Conditional Theme Classes";
			((System.ComponentModel.ISupportInitialize)(this.DeveloperToolsCtl)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
		private System.Windows.Forms.PictureBox DeveloperToolsCtl;
	}
}
