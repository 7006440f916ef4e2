#pragma warning disable IDE0020  // Use pattern matching

namespace SELDAZO.Packages.Editors.UI
{
    partial class LanviRaPreviewWindow
    {
		/// <summary>
		/// Designer variable used to keep track of non-visual components.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LanviRaPreviewWindow));
            this.panel1 = new System.Windows.Forms.Panel();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this.sizeCombobox = new System.Windows.Forms.ComboBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.DeveloperToolsCtl = new System.Windows.Forms.PictureBox();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DeveloperToolsCtl)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.progressBar);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.sizeCombobox);
            this.panel1.Name = "panel1";
            // 
            // progressBar
            // 
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.MarqueeAnimationSpeed = 30;
            this.progressBar.Name = "progressBar";
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // sizeCombobox
            // 
            this.sizeCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.sizeCombobox.FormattingEnabled = true;
            this.sizeCombobox.Items.AddRange(new object[] {
            resources.GetString("sizeCombobox.Items"),
            resources.GetString("sizeCombobox.Items1"),
            resources.GetString("sizeCombobox.Items2"),
            resources.GetString("sizeCombobox.Items3")});
            resources.ApplyResources(this.sizeCombobox, "sizeCombobox");
            this.sizeCombobox.Name = "sizeCombobox";
            this.sizeCombobox.SelectedIndexChanged += new System.EventHandler(this.SizeCombobox_SelectedIndexChanged);
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.DeveloperToolsCtl);
            this.panel2.Name = "panel2";
            // 
            // DeveloperToolsCtl
            // 
            resources.ApplyResources(this.DeveloperToolsCtl, "DeveloperToolsCtl");
            this.DeveloperToolsCtl.Name = "DeveloperToolsCtl";
            this.DeveloperToolsCtl.TabStop = false;
            this.DeveloperToolsCtl.Click += new System.EventHandler(this.DeveloperToolsCtl_Click);
            // 
            // LanviRaPreviewWindow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "LanviRaPreviewWindow";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.DeveloperToolsCtl)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox sizeCombobox;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.PictureBox DeveloperToolsCtl;
    }
}

#pragma warning restore IDE0020 // Use pattern matching
