/*
 * A Windows Forms dialog that lets the user pick a theme from a drop-down list and name a changes
 * file. Choosing a list entry looks the theme up in the current model and stores it in Theme. The
 * Select button fills the path box from a file picker. Confirm closes the dialog with OK only when
 * the path is not blank; Cancel closes it with Cancel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
	/// <summary>
	/// Dialog to select the <see cref="Theme"/> and theme changes file to apply.
	/// </summary>
	public partial class ApplyDialog : LanviRa.Utils.UI.K2BForm
	{
        /// <summary>
        /// Gets the <see cref="Theme"/> object.
        /// </summary>
		public Theme Theme { get; private set; }

        /// <summary>
        /// Gets or sets the theme changes file path.
        /// </summary>
		public string ChangesFilePath { get; set; }
#region Event Handlers

        private void ThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {

            // SelectedIndex is -1 when no entry is selected, so this guard skips the lookup in
            // that case.
            if (ThemeNameCtl.SelectedIndex >= 0 && ThemeNameCtl.SelectedIndex < ThemeNameCtl.Items.Count)
            {
                string themeName = ThemeNameCtl.Items[ThemeNameCtl.SelectedIndex] as string;
                if (themeName != null)
                {
                    Theme theme = Theme.Get(LanviRa.Utils.Context.Model, themeName);

                    // If the lookup finds nothing, Theme keeps the theme that was chosen before.
                    if (theme != null)
                    {
                        Theme = theme;
                    }
                }
            }
        }

        private void ConfirmCtl_Click(object sender, EventArgs e)
        {
            // Starting from None keeps the dialog open when the path turns out to be blank.
            DialogResult = DialogResult.None;
            // ChangesFilePath changes only here or when a caller sets it. Typing in the box alone
            // does not update it.
            ChangesFilePath = ChangesFilePathCtl.Text;

            if (!string.IsNullOrWhiteSpace(ChangesFilePath))
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                MessageBox.Show("Please type in a file name.");
            }
        }

        private void CancelCtl_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void OpenSelectChangesFileCtl_Click(object sender, EventArgs e)
        {
            // Opens the picker on the last confirmed path, not on unconfirmed text in the box.
            SelectChangesFileCtl.FileName = ChangesFilePath;

            if (SelectChangesFileCtl.ShowDialog() == DialogResult.OK)
            {
                ChangesFilePathCtl.Text = SelectChangesFileCtl.FileName;
            }

            // The button's DialogResult is Cancel, so clicking it would close the form. Resetting
            // to None keeps the dialog open after picking a file.
            DialogResult = DialogResult.None;
        }
#endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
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
            ThemeNameCtl = new ComboBox();
            label2 = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            ChangesFilePathCtl = new System.Windows.Forms.TextBox();
            OpenSelectChangesFileCtl = new System.Windows.Forms.Button();
            SelectChangesFileCtl = new System.Windows.Forms.OpenFileDialog();
            ConfirmCtl = new System.Windows.Forms.Button();
            CancelCtl = new System.Windows.Forms.Button();
            SuspendLayout();
            //
            // ThemeNameCtl
            //
            ThemeNameCtl.DropDownStyle = ComboBoxStyle.DropDownList;
            ThemeNameCtl.FormattingEnabled = true;
            ThemeNameCtl.Location = new System.Drawing.Point(6, 15);
            ThemeNameCtl.Name = "ThemeNameCtl";
            ThemeNameCtl.Size = new System.Drawing.Size(239, 21);
            ThemeNameCtl.TabIndex = 0;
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
            // ChangesFilePathCtl
            //
            ChangesFilePathCtl.Location = new System.Drawing.Point(6, 53);
            ChangesFilePathCtl.Name = "ChangesFilePathCtl";
            ChangesFilePathCtl.Size = new System.Drawing.Size(239, 20);
            ChangesFilePathCtl.TabIndex = 1;
            //
            // OpenSelectChangesFileCtl
            //
            OpenSelectChangesFileCtl.Location = new System.Drawing.Point(251, 53);
            OpenSelectChangesFileCtl.Name = "OpenSelectChangesFileCtl";
            OpenSelectChangesFileCtl.Size = new System.Drawing.Size(75, 23);
            OpenSelectChangesFileCtl.TabIndex = 2;
            OpenSelectChangesFileCtl.Text = "Select";
            OpenSelectChangesFileCtl.UseVisualStyleBackColor = true;
            OpenSelectChangesFileCtl.DialogResult = DialogResult.Cancel;
            OpenSelectChangesFileCtl.Click += new System.EventHandler(this.OpenSelectChangesFileCtl_Click);
            //
            // SelectChangesFileCtl
            //
            SelectChangesFileCtl.FileName = "openFileDialog1";
            SelectChangesFileCtl.Filter = "Xml|*.xml|All|*.*";
            SelectChangesFileCtl.Title = "Select Theme Changes File";
            //
            //Confirm Button
            //
            ConfirmCtl.Location = new System.Drawing.Point(170, 88);
            ConfirmCtl.Name = "ConfirmCtl";
            ConfirmCtl.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            ConfirmCtl.Size = new Size(75, 23);
            ConfirmCtl.TabIndex = 3;
            ConfirmCtl.Text = "Confirm";
            ConfirmCtl.UseVisualStyleBackColor = true;
            ConfirmCtl.Click += new System.EventHandler(this.ConfirmCtl_Click);
            //
            //Cancel Button
            //
            CancelCtl.Location = new System.Drawing.Point(251, 88);
            CancelCtl.Name = "CancelCtl";
            CancelCtl.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            CancelCtl.Size = new Size(75, 23);
            CancelCtl.TabIndex = 4;
            CancelCtl.Text = "Cancel";
            CancelCtl.UseVisualStyleBackColor = true;
            CancelCtl.DialogResult = DialogResult.Cancel;
            CancelCtl.Click += new System.EventHandler(this.CancelCtl_Click);
            //
            // ApplyDialog
            //
            AcceptButton = ConfirmCtl;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = CancelCtl;
            ClientSize = new System.Drawing.Size(331, 113);
            Controls.Add(CancelCtl);
            Controls.Add(ConfirmCtl);
            Controls.Add(OpenSelectChangesFileCtl);
            Controls.Add(ChangesFilePathCtl);
            Controls.Add(label3);
            Controls.Add(label2);
            Controls.Add(ThemeNameCtl);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ApplyDialog";
            ShowInTaskbar = false;
            Text = "Apply Theme Changes";
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
