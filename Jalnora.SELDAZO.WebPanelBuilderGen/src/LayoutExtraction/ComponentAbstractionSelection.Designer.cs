namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutExtraction
{
    partial class ComponentAbstractionSelection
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
            this.picture_icon = new System.Windows.Forms.PictureBox();
            this.lbl_stepName = new System.Windows.Forms.Label();
            this.grid_components = new System.Windows.Forms.DataGridView();
            this.btn_Next = new System.Windows.Forms.Button();
            this.lbl_stepHelpText = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.col_ControlName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_Type = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_useInLayout = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.col_InternalName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.picture_icon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grid_components)).BeginInit();
            this.SuspendLayout();
            // 
            // picture_icon
            // 
            this.picture_icon.Location = new System.Drawing.Point(16, 14);
            this.picture_icon.Name = "picture_icon";
            this.picture_icon.Size = new System.Drawing.Size(16, 16);
            this.picture_icon.TabIndex = 0;
            this.picture_icon.TabStop = false;
            // 
            // lbl_stepName
            // 
            this.lbl_stepName.AutoSize = true;
            this.lbl_stepName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_stepName.Location = new System.Drawing.Point(38, 12);
            this.lbl_stepName.Name = "lbl_stepName";
            this.lbl_stepName.Size = new System.Drawing.Size(147, 20);
            this.lbl_stepName.TabIndex = 1;
            this.lbl_stepName.Text = "Step {0} - Select {1}";
            // 
            // grid_components
            // 
            this.grid_components.AllowUserToAddRows = false;
            this.grid_components.AllowUserToDeleteRows = false;
            this.grid_components.AllowUserToResizeRows = false;
            this.grid_components.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.grid_components.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grid_components.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.col_ControlName,
            this.col_Type,
            this.col_useInLayout,
            this.col_InternalName});
            this.grid_components.Location = new System.Drawing.Point(12, 47);
            this.grid_components.Name = "grid_components";
            this.grid_components.RowHeadersVisible = false;
            this.grid_components.Size = new System.Drawing.Size(556, 282);
            this.grid_components.TabIndex = 2;
            // 
            // btn_Next
            // 
            this.btn_Next.Location = new System.Drawing.Point(493, 405);
            this.btn_Next.Name = "btn_Next";
            this.btn_Next.Size = new System.Drawing.Size(75, 23);
            this.btn_Next.TabIndex = 3;
            this.btn_Next.Text = "Next";
            this.btn_Next.UseVisualStyleBackColor = true;
            this.btn_Next.Click += new System.EventHandler(this.btn_Next_Click);
            // 
            // lbl_stepHelpText
            // 
            this.lbl_stepHelpText.Location = new System.Drawing.Point(13, 336);
            this.lbl_stepHelpText.Name = "lbl_stepHelpText";
            this.lbl_stepHelpText.Size = new System.Drawing.Size(555, 66);
            this.lbl_stepHelpText.TabIndex = 4;
            // 
            // label11
            // 
            this.label11.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label11.Location = new System.Drawing.Point(16, 35);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(550, 2);
            this.label11.TabIndex = 20;
            // 
            // col_ControlName
            // 
            this.col_ControlName.HeaderText = "Control Name";
            this.col_ControlName.Name = "col_ControlName";
            this.col_ControlName.ReadOnly = true;
            this.col_ControlName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // col_Type
            // 
            this.col_Type.HeaderText = "Type";
            this.col_Type.Name = "col_Type";
            this.col_Type.ReadOnly = true;
            // 
            // col_useInLayout
            // 
            this.col_useInLayout.HeaderText = "Use";
            this.col_useInLayout.Name = "col_useInLayout";
            this.col_useInLayout.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.col_useInLayout.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // col_InternalName
            // 
            this.col_InternalName.HeaderText = "Name in layout";
            this.col_InternalName.Name = "col_InternalName";
            // 
            // ComponentAbstractionSelection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(580, 434);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.lbl_stepHelpText);
            this.Controls.Add(this.btn_Next);
            this.Controls.Add(this.grid_components);
            this.Controls.Add(this.lbl_stepName);
            this.Controls.Add(this.picture_icon);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ComponentAbstractionSelection";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ComponentAbstractionSelection";
            ((System.ComponentModel.ISupportInitialize)(this.picture_icon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grid_components)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox picture_icon;
        private System.Windows.Forms.Label lbl_stepName;
        private System.Windows.Forms.DataGridView grid_components;
        private System.Windows.Forms.Button btn_Next;
        private System.Windows.Forms.Label lbl_stepHelpText;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_ControlName;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_Type;
        private System.Windows.Forms.DataGridViewCheckBoxColumn col_useInLayout;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_InternalName;
    }
}
