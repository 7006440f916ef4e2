/*
 * Collects a theme and a changes-file path in a modal WinForms dialog. Choosing a name in the
 * combo box resolves it to a Theme in the current model. Confirm closes the dialog only when the
 * path text is not blank. The file picker fills the text box, and Cancel closes the dialog.
 */
namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
    using System;
    using System.Windows.Forms;

    using Artech.Architecture.Common.Objects;
    using Artech.Genexus.Common.Objects;
    using LanviRa.Utils;
    using LanviRa.Utils.UI;
    using System.Linq;

    public partial class ApplyDialog : K2BForm
    {
        /// <summary>
        /// Set only when a selected name resolves; otherwise keeps its previous value, which is
        /// null until the first success.
        /// </summary>
        public Theme Theme { get; private set; }
        public string ChangesFilePath { get; set; }

        private void ThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.ThemeNameCtl.SelectedIndex >= 0)
            {
                if (this.ThemeNameCtl.SelectedIndex < this.ThemeNameCtl.Items.Count)
                {
                    // Non-string items become null through `as` and are skipped.
                    string name = this.ThemeNameCtl.Items[this.ThemeNameCtl.SelectedIndex] as string;

                    if (name != null)
                    {
                        Theme theme = Theme.Get(Context.Model, name);
                        if (theme != null)
                        {
                            this.Theme = theme;
                        }
                    }
                }
            }
        }

        private void ConfirmCtl_Click(object sender, EventArgs e)
        {
            // Copied before validation, so blank text still overwrites the property.
            this.ChangesFilePath = this.ChangesFilePathCtl.Text;

            if (!String.IsNullOrWhiteSpace(this.ChangesFilePath))
            {
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                // None keeps the modal form open; Confirm is also the AcceptButton, so Enter runs
                // this same check.
                this.DialogResult = DialogResult.None;
                MessageBox.Show("Please type in a file name.");
            }
        }

        private void CancelCtl_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void OpenSelectChangesFileCtl_Click(object sender, EventArgs e)
        {
            // Seeds the picker from the property, which changes only on Confirm or by the caller,
            // not while typing.
            SelectChangesFileCtl.FileName = this.ChangesFilePath;
            if (SelectChangesFileCtl.ShowDialog() == DialogResult.OK)
            {
                this.ChangesFilePathCtl.Text = SelectChangesFileCtl.FileName;
            }
            // The designer gives this button DialogResult.Cancel, which would close the form;
            // resetting to None keeps it open.
            this.DialogResult = DialogResult.None;
        }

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
            this.ThemeNameCtl = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.ConfirmCtl = new System.Windows.Forms.Button();
            this.ChangesFilePathCtl = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.CancelCtl = new System.Windows.Forms.Button();
            this.OpenSelectChangesFileCtl = new System.Windows.Forms.Button();
            this.SelectChangesFileCtl = new System.Windows.Forms.OpenFileDialog();
            this.SuspendLayout();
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
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(4, 1);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(40, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Theme";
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
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(4, 38);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 13);
            this.label3.TabIndex = 10;
            this.label3.Text = "Changes file";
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
            this.Controls.Add(this.label3);
            this.Controls.Add(this.ChangesFilePathCtl);
            this.Controls.Add(this.ConfirmCtl);
            this.Controls.Add(this.label2);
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


        private System.Windows.Forms.ComboBox ThemeNameCtl;
        private System.Windows.Forms.TextBox ChangesFilePathCtl;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button ConfirmCtl;
        private System.Windows.Forms.Button CancelCtl;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button OpenSelectChangesFileCtl;
        private System.Windows.Forms.OpenFileDialog SelectChangesFileCtl;
    }
}
