/*
 * Lets the user pick a theme and a changes file in a fixed-size modal form. Choosing a theme name
 * looks the Theme up in the current model and stores it. Confirm copies the typed path and closes
 * with OK only if the path is not blank. Callers read Theme and ChangesFilePath after an OK
 * result.
 */
using Artech.Genexus.Common.Objects;
using LanviRa.Utils.UI;
using System;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
    public partial class ApplyDialog : K2BForm
    {
        /// <summary>
        /// Keeps its previous value when the selection is out of range or no theme matches the
        /// name.
        /// </summary>
        public Theme Theme { get; private set; }
        public string ChangesFilePath { get; set; }

        #region Controls

        void ThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.ThemeNameCtl.SelectedIndex < 0)
                return;

            if (this.ThemeNameCtl.SelectedIndex >= this.ThemeNameCtl.Items.Count)
            {
                return;
            }

            string selectedKBObject = this.ThemeNameCtl.Items[this.ThemeNameCtl.SelectedIndex] as string;

            if (selectedKBObject == null)
            {
                return;
            }

            Theme theme = Theme.Get(LanviRa.Utils.Context.Model, selectedKBObject);

            if (theme == null)
            {
                return;
            }

            this.Theme = theme;
        }

        void ConfirmCtl_Click(object sender, EventArgs e)
        {
            // Reset to None first so a blank path keeps the form open; only a non-blank path
            // reaches the OK below.
            this.DialogResult = System.Windows.Forms.DialogResult.None;
            this.ChangesFilePath = (string)ChangesFilePathCtl.Text;
            if (String.IsNullOrWhiteSpace(this.ChangesFilePath))
            {
                MessageBox.Show("Please type in a file name.");
                return;
            }
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        void CancelCtl_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        void OpenSelectChangesFileCtl_Click(object sender, EventArgs e)
        {
            // Seeds the picker with the path from the last Confirm, which stays null until then
            // unless the caller sets it.
            SelectChangesFileCtl.FileName = this.ChangesFilePath;
            if (SelectChangesFileCtl.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                ChangesFilePathCtl.Text = SelectChangesFileCtl.FileName;
            // The Select button is set to DialogResult.Cancel in InitializeComponent, so without
            // this reset the click would close the form.
            this.DialogResult = System.Windows.Forms.DialogResult.None;
        }
        #endregion
        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion
        #region InitializeComponent

        private void InitializeComponent()
        {
            this.CancelCtl = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.ConfirmCtl = new System.Windows.Forms.Button();
            this.ThemeNameCtl = new System.Windows.Forms.ComboBox();
            this.ChangesFilePathCtl = new System.Windows.Forms.TextBox();
            this.OpenSelectChangesFileCtl = new System.Windows.Forms.Button();
            this.SelectChangesFileCtl = new System.Windows.Forms.OpenFileDialog();
            this.SuspendLayout();
            // 
            // CancelCtl
            // 
            this.CancelCtl.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelCtl.Location = new System.Drawing.Point(251, 88);
            this.CancelCtl.Name = "CancelCtl";
            this.CancelCtl.Size = new System.Drawing.Size(75, 23);
            this.CancelCtl.TabIndex = 4;
            this.CancelCtl.Text = "Cancel";
            this.CancelCtl.UseVisualStyleBackColor = true;
            this.CancelCtl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelCtl.Click += new System.EventHandler(this.CancelCtl_Click);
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
            this.ConfirmCtl.Location = new System.Drawing.Point(170, 88);
            this.ConfirmCtl.Name = "ConfirmCtl";
            this.ConfirmCtl.Size = new System.Drawing.Size(75, 23);
            this.ConfirmCtl.TabIndex = 3;
            this.ConfirmCtl.Text = "Confirm";
            this.ConfirmCtl.UseVisualStyleBackColor = true;
            this.ConfirmCtl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ConfirmCtl.Click += new System.EventHandler(this.ConfirmCtl_Click);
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
            // ChangesFilePathCtl
            // 
            this.ChangesFilePathCtl.Location = new System.Drawing.Point(6, 53);
            this.ChangesFilePathCtl.Name = "ChangesFilePathCtl";
            this.ChangesFilePathCtl.Size = new System.Drawing.Size(239, 20);
            this.ChangesFilePathCtl.TabIndex = 1;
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
        #endregion
    }
}
