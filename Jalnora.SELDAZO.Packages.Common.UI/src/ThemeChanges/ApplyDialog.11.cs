/*
 * Collects a theme and a changes-file path from the user in a modal dialog. Picking a theme name
 * looks it up in the current model and stores it in Theme. Confirm copies the text box into
 * ChangesFilePath and closes with OK only when the path is not blank. The Select button opens a
 * file picker seeded with the last confirmed path and writes the chosen file back into the text
 * box.
 */
using System;
using System.Windows.Forms;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
    public class ApplyDialog : LanviRa.Utils.UI.K2BForm
    {
        public Theme Theme { get; private set; }
        public string ChangesFilePath { get; set; }

        private void ThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ThemeNameCtl.SelectedIndex < 0 || ThemeNameCtl.SelectedIndex >= ThemeNameCtl.Items.Count)
                return;

            string themeName = ThemeNameCtl.Items[ThemeNameCtl.SelectedIndex] as string;

            if (themeName == null)
                return;

            Theme theme = (Theme)Theme.Get(Context.Model, themeName);

            // If the name does not resolve, Theme keeps its previous value.
            if (theme == null)
                return;

            Theme = theme;
        }

        private void ConfirmCtl_Click(object sender, EventArgs e)
        {
            // Resetting to None keeps the modal form open when validation fails, since any other
            // value closes it.
            DialogResult = DialogResult.None;

            ChangesFilePath = ChangesFilePathCtl.Text;

            if (String.IsNullOrWhiteSpace(ChangesFilePath))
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

        private void OpenSelectChangesFileCtl_Click(object sender, EventArgs e)
        {
            // ChangesFilePath changes only on Confirm, so the picker starts from the last
            // confirmed path, not from unconfirmed text in the box.
            SelectChangesFileCtl.FileName = this.ChangesFilePath;

            if(SelectChangesFileCtl.ShowDialog() == DialogResult.OK)
            {
                ChangesFilePathCtl.Text = SelectChangesFileCtl.FileName;
            }

            // The designer gives this button a DialogResult of Cancel, which would close the whole
            // dialog after the picker returns, so resetting it to None keeps the dialog open.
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.ThemeNameCtl = new System.Windows.Forms.ComboBox();
            this.ConfirmCtl = new System.Windows.Forms.Button();
            this.ChangesFilePathCtl = new System.Windows.Forms.TextBox();
            this.CancelCtl = new System.Windows.Forms.Button();
            this.OpenSelectChangesFileCtl = new System.Windows.Forms.Button();
            this.SelectChangesFileCtl = new System.Windows.Forms.OpenFileDialog();
            label2 = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(4, 1);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(40, 13);
            label2.TabIndex = 0;
            label2.Text = "Theme";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(4, 38);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(65, 13);
            label3.TabIndex = 10;
            label3.Text = "Changes file";
            // 
            // ThemeNameCtl
            // 
            this.ThemeNameCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ThemeNameCtl.FormattingEnabled = true;
            this.ThemeNameCtl.Location = new System.Drawing.Point(6, 15);
            this.ThemeNameCtl.Name = "ThemeNameCtl";
            this.ThemeNameCtl.Size = new System.Drawing.Size(239, 21);
            this.ThemeNameCtl.TabIndex = 0;
            // 
            // ConfirmCtl
            // 
            this.ConfirmCtl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ConfirmCtl.Location = new System.Drawing.Point(170, 88);
            this.ConfirmCtl.Name = "ConfirmCtl";
            this.ConfirmCtl.Size = new System.Drawing.Size(75, 23);
            this.ConfirmCtl.TabIndex = 3;
            this.ConfirmCtl.Text = "Confirm";
            this.ConfirmCtl.UseVisualStyleBackColor = true;
            this.ConfirmCtl.Click += new System.EventHandler(this.ConfirmCtl_Click);
            // 
            // ChangesFilePathCtl
            // 
            this.ChangesFilePathCtl.Location = new System.Drawing.Point(6, 53);
            this.ChangesFilePathCtl.Name = "ChangesFilePathCtl";
            this.ChangesFilePathCtl.Size = new System.Drawing.Size(239, 20);
            this.ChangesFilePathCtl.TabIndex = 1;
            // 
            // CancelCtl
            // 
            this.CancelCtl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelCtl.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelCtl.Location = new System.Drawing.Point(251, 88);
            this.CancelCtl.Name = "CancelCtl";
            this.CancelCtl.Size = new System.Drawing.Size(75, 23);
            this.CancelCtl.TabIndex = 4;
            this.CancelCtl.Text = "Cancel";
            this.CancelCtl.UseVisualStyleBackColor = true;
            this.CancelCtl.Click += new System.EventHandler(this.CancelCtl_Click);
            // 
            // OpenSelectChangesFileCtl
            // 
            this.OpenSelectChangesFileCtl.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.OpenSelectChangesFileCtl.Location = new System.Drawing.Point(251, 53);
            this.OpenSelectChangesFileCtl.Name = "OpenSelectChangesFileCtl";
            this.OpenSelectChangesFileCtl.Size = new System.Drawing.Size(75, 23);
            this.OpenSelectChangesFileCtl.TabIndex = 2;
            this.OpenSelectChangesFileCtl.Text = "Select";
            this.OpenSelectChangesFileCtl.UseVisualStyleBackColor = true;
            this.OpenSelectChangesFileCtl.Click += new System.EventHandler(this.OpenSelectChangesFileCtl_Click);
            // 
            // SelectChangesFileCtl
            // 
            this.SelectChangesFileCtl.FileName = "openFileDialog1";
            this.SelectChangesFileCtl.Filter = "Xml|*.xml|All|*.*";
            this.SelectChangesFileCtl.Title = "Select Theme Changes File";
            // 
            // ApplyDialog
            // 
            this.AcceptButton = this.ConfirmCtl;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelCtl;
            this.ClientSize = new System.Drawing.Size(331, 113);
            this.Controls.Add(this.OpenSelectChangesFileCtl);
            this.Controls.Add(this.CancelCtl);
            this.Controls.Add(label3);
            this.Controls.Add(this.ChangesFilePathCtl);
            this.Controls.Add(this.ConfirmCtl);
            this.Controls.Add(label2);
            this.Controls.Add(this.ThemeNameCtl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ApplyDialog";
            this.ShowInTaskbar = false;
            this.Text = "Apply Theme Changes";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private ComboBox ThemeNameCtl;
        private Label label2;
        private Button ConfirmCtl;
        private TextBox ChangesFilePathCtl;
        private Label label3;
        private Button CancelCtl;
        private Button OpenSelectChangesFileCtl;
        private OpenFileDialog SelectChangesFileCtl;
    }
}
