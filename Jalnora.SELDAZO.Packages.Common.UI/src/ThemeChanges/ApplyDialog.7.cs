/*
 * Lets the user pick a theme and a changes file, then confirm or cancel. Picking an entry in the
 * theme list looks it up by the string it holds and stores the result in Theme. Confirm copies the
 * typed path into ChangesFilePath and closes the form with OK only when the path is not blank. The
 * Select button fills the path box from a file picker.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.IO;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
    public partial class ApplyDialog : LanviRa.Utils.UI.K2BForm
    {
        public Jalnora.Genexus.Common.Objects.Theme Theme { get; private set; }
        public String ChangesFilePath { get; set; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An index outside the list, such as -1 with nothing selected, or a non-string item
            // gives null.
            String themeGuid = ThemeNameCtl.SelectedIndex >= 0 && ThemeNameCtl.SelectedIndex < ThemeNameCtl.Items.Count ? ThemeNameCtl.Items[ThemeNameCtl.SelectedIndex] as string : null;
            if (themeGuid == null)
                return;
            var theme = Jalnora.Genexus.Common.Objects.Theme.Get(Context.Model, themeGuid);
            // A failed lookup leaves the previously chosen theme in place.
            if (theme != null)
                Theme = theme;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConfirmCtl_Click(object sender, EventArgs e)
        {
            // Reset first, so a blank path keeps the modal form open instead of closing it.
            this.DialogResult = DialogResult.None;
            ChangesFilePath = ChangesFilePathCtl.Text;
            if (String.IsNullOrWhiteSpace(ChangesFilePath))
            {
                MessageBox.Show("Please type in a file name.");
            }
            else
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CancelCtl_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenSelectChangesFileCtl_Click(object sender, EventArgs e)
        {
            // Seeds the picker with the last confirmed path, not the current text in the box.
            SelectChangesFileCtl.FileName = ChangesFilePath;
            if (SelectChangesFileCtl.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                ChangesFilePathCtl.Text = SelectChangesFileCtl.FileName;
            // The designer gives this button DialogResult.Cancel, so without this reset a click
            // would close the whole form.
            this.DialogResult = DialogResult.None;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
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
            this.ThemeNameCtl.DropDownStyle = ComboBoxStyle.DropDownList;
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
    }
}
