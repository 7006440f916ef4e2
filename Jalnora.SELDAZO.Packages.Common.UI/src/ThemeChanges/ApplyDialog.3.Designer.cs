namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
	partial class ApplyDialog
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ThemeNameCtl = new System.Windows.Forms.ComboBox();
			label2 = new System.Windows.Forms.Label();
			ConfirmCtl = new System.Windows.Forms.Button();
			ChangesFilePathCtl = new System.Windows.Forms.TextBox();
			label3 = new System.Windows.Forms.Label();
			CancelCtl = new System.Windows.Forms.Button();
			OpenSelectChangesFileCtl = new System.Windows.Forms.Button();
			SelectChangesFileCtl = new System.Windows.Forms.OpenFileDialog();
			SuspendLayout();

			ThemeNameCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			ThemeNameCtl.FormattingEnabled = true;
			ThemeNameCtl.Location = new System.Drawing.Point(6, 15);
			ThemeNameCtl.Name = "ThemeNameCtl";
			ThemeNameCtl.Size = new System.Drawing.Size(239, 21);
			ThemeNameCtl.TabIndex = 0;

			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(4, 1);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(40, 13);
			label2.TabIndex = 0;
			label2.Text = "Theme";

			ConfirmCtl.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			ConfirmCtl.Location = new System.Drawing.Point(170, 88);
			ConfirmCtl.Name = "ConfirmCtl";
			ConfirmCtl.Size = new System.Drawing.Size(75, 23);
			ConfirmCtl.TabIndex = 3;
			ConfirmCtl.Text = "Confirm";
			ConfirmCtl.UseVisualStyleBackColor = true;
			ConfirmCtl.Click += new System.EventHandler(ConfirmCtl_Click);

			ChangesFilePathCtl.Location = new System.Drawing.Point(6, 53);
			ChangesFilePathCtl.Name = "ChangesFilePathCtl";
			ChangesFilePathCtl.Size = new System.Drawing.Size(239, 20);
			ChangesFilePathCtl.TabIndex = 1;

			label3.AutoSize = true;
			label3.Location = new System.Drawing.Point(4, 38);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(65, 13);
			label3.TabIndex = 10;
			label3.Text = "Changes file";

			CancelCtl.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			CancelCtl.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			CancelCtl.Location = new System.Drawing.Point(251, 88);
			CancelCtl.Name = "CancelCtl";
			CancelCtl.Size = new System.Drawing.Size(75, 23);
			CancelCtl.TabIndex = 4;
			CancelCtl.Text = "Cancel";
			CancelCtl.UseVisualStyleBackColor = true;
			CancelCtl.Click += new System.EventHandler(CancelCtl_Click);

			OpenSelectChangesFileCtl.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			OpenSelectChangesFileCtl.Location = new System.Drawing.Point(251, 53);
			OpenSelectChangesFileCtl.Name = "OpenSelectChangesFileCtl";
			OpenSelectChangesFileCtl.Size = new System.Drawing.Size(75, 23);
			OpenSelectChangesFileCtl.TabIndex = 2;
			OpenSelectChangesFileCtl.Text = "Select";
			OpenSelectChangesFileCtl.UseVisualStyleBackColor = true;
			OpenSelectChangesFileCtl.Click += new System.EventHandler(OpenSelectChangesFileCtl_Click);

			SelectChangesFileCtl.FileName = "openFileDialog1";
			SelectChangesFileCtl.Filter = "Xml|*.xml|All|*.*";
			SelectChangesFileCtl.Title = "Select Theme Changes File";

			AcceptButton = ConfirmCtl;
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			CancelButton = CancelCtl;
			ClientSize = new System.Drawing.Size(331, 113);
			Controls.Add(OpenSelectChangesFileCtl);
			Controls.Add(CancelCtl);
			Controls.Add(label3);
			Controls.Add(ChangesFilePathCtl);
			Controls.Add(ConfirmCtl);
			Controls.Add(label2);
			Controls.Add(ThemeNameCtl);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ApplyDialog";
			ShowInTaskbar = false;
			Text = "Apply Theme Changes";
			ResumeLayout(false);
			PerformLayout();
		}

		private System.Windows.Forms.ComboBox ThemeNameCtl;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button ConfirmCtl;
		private System.Windows.Forms.TextBox ChangesFilePathCtl;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button CancelCtl;
		private System.Windows.Forms.Button OpenSelectChangesFileCtl;
		private System.Windows.Forms.OpenFileDialog SelectChangesFileCtl;
	}
}
