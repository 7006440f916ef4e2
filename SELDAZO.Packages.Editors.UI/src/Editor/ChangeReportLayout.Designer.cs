namespace SELDAZO.Packages.Editors.UI.Editor
{
    partial class ChangeReportLayout
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangeReportLayout));
            this.DeveloperToolsCtl = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.DeveloperToolsCtl)).BeginInit();
            this.SuspendLayout();
            // 
            // DeveloperToolsCtl
            // 
            this.DeveloperToolsCtl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DeveloperToolsCtl.Image = ((System.Drawing.Image)(resources.GetObject("DeveloperToolsCtl.Image")));
            this.DeveloperToolsCtl.Location = new System.Drawing.Point(262, 0);
            this.DeveloperToolsCtl.Name = "DeveloperToolsCtl";
            this.DeveloperToolsCtl.Size = new System.Drawing.Size(21, 22);
            this.DeveloperToolsCtl.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.DeveloperToolsCtl.TabIndex = 1;
            this.DeveloperToolsCtl.TabStop = false;
            this.DeveloperToolsCtl.Click += new System.EventHandler(this.DeveloperToolsCtl_Click);
            // 
            // ChangeReportLayout
            // 
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Controls.Add(this.DeveloperToolsCtl);
            this.Name = "ChangeReportLayout";
            ((System.ComponentModel.ISupportInitialize)(this.DeveloperToolsCtl)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox DeveloperToolsCtl;
    }
}
