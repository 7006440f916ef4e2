// The designer half of LayoutObjectNameSelection (see LayoutObjectNameSelection.cs), as in the SD panel generator (014).
namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutExtraction
{
    partial class LayoutObjectNameSelection
    {
        /// <summary>
        /// Required designer variable.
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
            this.label11 = new System.Windows.Forms.Label();
            this.lbl_stepName = new System.Windows.Forms.Label();
            this.picture_icon = new System.Windows.Forms.PictureBox();
            this.txt_Name = new System.Windows.Forms.TextBox();
            this.btn_Next = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.lbl_stepHelpText = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picture_icon)).BeginInit();
            this.SuspendLayout();
            // 
            // label11
            // 
            this.label11.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label11.Location = new System.Drawing.Point(16, 35);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(550, 2);
            this.label11.TabIndex = 23;
            // 
            // lbl_stepName
            // 
            this.lbl_stepName.AutoSize = true;
            this.lbl_stepName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_stepName.Location = new System.Drawing.Point(38, 12);
            this.lbl_stepName.Name = "lbl_stepName";
            this.lbl_stepName.Size = new System.Drawing.Size(205, 20);
            this.lbl_stepName.TabIndex = 22;
            this.lbl_stepName.Text = "Step 1 - Select object name";
            // 
            // picture_icon
            // 
            this.picture_icon.Location = new System.Drawing.Point(16, 14);
            this.picture_icon.Name = "picture_icon";
            this.picture_icon.Size = new System.Drawing.Size(16, 16);
            this.picture_icon.TabIndex = 21;
            this.picture_icon.TabStop = false;
            // 
            // txt_Name
            // 
            this.txt_Name.Location = new System.Drawing.Point(189, 184);
            this.txt_Name.Name = "txt_Name";
            this.txt_Name.Size = new System.Drawing.Size(213, 20);
            this.txt_Name.TabIndex = 24;
            // 
            // btn_Next
            // 
            this.btn_Next.Location = new System.Drawing.Point(493, 405);
            this.btn_Next.Name = "btn_Next";
            this.btn_Next.Size = new System.Drawing.Size(75, 23);
            this.btn_Next.TabIndex = 25;
            this.btn_Next.Text = "Next";
            this.btn_Next.UseVisualStyleBackColor = true;
            this.btn_Next.Click += new System.EventHandler(this.btn_Next_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(146, 187);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(38, 13);
            this.label1.TabIndex = 26;
            this.label1.Text = "Name:";
            // 
            // lbl_stepHelpText
            // 
            this.lbl_stepHelpText.Location = new System.Drawing.Point(13, 336);
            this.lbl_stepHelpText.Name = "lbl_stepHelpText";
            this.lbl_stepHelpText.Size = new System.Drawing.Size(555, 66);
            this.lbl_stepHelpText.TabIndex = 27;
            this.lbl_stepHelpText.Text = "This name will be used for the extracted layout.";
            // 
            // LayoutObjectNameSelection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(580, 434);
            this.Controls.Add(this.lbl_stepHelpText);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btn_Next);
            this.Controls.Add(this.txt_Name);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.lbl_stepName);
            this.Controls.Add(this.picture_icon);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LayoutObjectNameSelection";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Layout extraction wizard";
            ((System.ComponentModel.ISupportInitialize)(this.picture_icon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label lbl_stepName;
        private System.Windows.Forms.PictureBox picture_icon;
        private System.Windows.Forms.TextBox txt_Name;
        private System.Windows.Forms.Button btn_Next;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lbl_stepHelpText;
    }
}
