/*
 * Shows a dialog for choosing a reference theme version, a current theme version and an output XML
 * file path. The caller can preset NewTheme, OldTheme and OutputFilePath, and on load the name
 * lists are positioned on those themes' qualified names. Selecting a theme name refills the
 * matching version list with that theme's versions, and selecting a version writes the chosen
 * Theme back to OldTheme or NewTheme. Confirm closes with OK only when a non-blank path was typed,
 * and the chosen values stay in the properties for the caller to read.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Helpers.Dates;
using LanviRa.Utils;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
    public partial class FindDialog : SELDAZOForm
    {
        /// <summary>
        /// The caller sets this to preselect a theme name; afterwards
        /// FromThemeVersionCtl_SelectedIndexChanged overwrites it with whichever version is
        /// selected.
        /// </summary>
        public Theme NewTheme { get; set; }
        public Theme OldTheme { get; set; }
        public string OutputFilePath { get; set; }

        private void FindDialog_Load(object sender, EventArgs e)
        {
            int itemIndex = 0;

            #region Initialize var

            OutputFilePathCtl.Text = OutputFilePath;

            #region New theme

            itemIndex = 0;

            if (NewTheme != null)
                itemIndex = NewThemeNameCtl.Items.IndexOf(NewTheme.QualifiedNameString);

            // IndexOf returns -1 when the preset theme's name is not in the list, so the first
            // entry is selected instead; an unset NewTheme also lands on index 0.
            NewThemeNameCtl.SelectedIndex = itemIndex >= 0 ? itemIndex : 0;

            #endregion

            #region Old theme

            itemIndex = 0;

            if (OldTheme != null)
                itemIndex = OldThemeNameCtl.Items.IndexOf(OldTheme.QualifiedNameString);

            OldThemeNameCtl.SelectedIndex = itemIndex >= 0 ? itemIndex : 0;

            #endregion

            #endregion
        }

        private void ToThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The bounds check skips index -1, which an empty or unselected version list reports.
            if (OldThemeVersionCtl.SelectedIndex >= 0 && OldThemeVersionCtl.SelectedIndex < OldThemeVersionCtl.Items.Count)
            {
                OldTheme = (Theme)(((ThemeVersionItem)(OldThemeVersionCtl.Items[OldThemeVersionCtl.SelectedIndex])).Theme);
            }
        }

        private void FromThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (NewThemeVersionCtl.SelectedIndex < 0 || NewThemeVersionCtl.SelectedIndex >= NewThemeVersionCtl.Items.Count)
                return;

            NewTheme = (Theme)(((ThemeVersionItem)(NewThemeVersionCtl.Items[NewThemeVersionCtl.SelectedIndex])).Theme);
        }

        private void FromThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            string themeName = null;
            Theme theme = null;

            // The list is cleared before any check, so it never keeps versions of the previously
            // selected theme, even when the early return below is taken.
            NewThemeVersionCtl.Items.Clear();

            if (NewThemeNameCtl.SelectedIndex < 0 || NewThemeNameCtl.SelectedIndex >= NewThemeNameCtl.Items.Count)
                return;

            themeName = NewThemeNameCtl.Items[NewThemeNameCtl.SelectedIndex] as string;

            if (themeName != null)
            {
                theme = (Theme)Theme.Get(Context.Model, themeName);

                if (theme != null)
                {
                    foreach (KBObject objVersion in theme.GetVersionsDescendent())
                    {
                        NewThemeVersionCtl.Items.Add(new ThemeVersionItem { Theme = objVersion as Theme });
                    }

                    // Selecting index 0 makes the first version that GetVersionsDescendent
                    // returned the selection; through the version handler this sets NewTheme.
                    NewThemeVersionCtl.SelectedIndex = 0;
                }
            }
        }

        private void ToThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            string themeName = null;
            Theme theme = null;

            OldThemeVersionCtl.Items.Clear();

            if (OldThemeNameCtl.SelectedIndex < 0 || OldThemeNameCtl.SelectedIndex >= OldThemeNameCtl.Items.Count)
                return;

            themeName = OldThemeNameCtl.Items[OldThemeNameCtl.SelectedIndex] as string;

            if (themeName != null)
            {
                theme = (Theme)Theme.Get(Context.Model, themeName);

                if (theme != null)
                {
                    foreach (KBObject objVersion in theme.GetVersionsDescendent())
                    {
                        OldThemeVersionCtl.Items.Add(new ThemeVersionItem { Theme = objVersion as Theme });
                    }

                    OldThemeVersionCtl.SelectedIndex = 0;

                    // This copies the reference theme name into the current theme list. Picking a
                    // reference theme therefore also makes it the current theme, and
                    // FromThemeNameCtl_SelectedIndexChanged then reloads the current versions.
                    NewThemeNameCtl.SelectedItem = OldThemeNameCtl.SelectedItem;
                }
            }
        }

        private void ConfirmCtl_Click(object sender, EventArgs e)
        {
            // The result is reset first so that a blank path leaves the form open; only the OK
            // branch closes it.
            DialogResult = DialogResult.None;
            OutputFilePath = (string)OutputFilePathCtl.Text;

            if (string.IsNullOrWhiteSpace(OutputFilePath))
            {
                MessageBox.Show("Please type in a file name.");
            }
            else
                DialogResult = DialogResult.OK;
        }

        private void CancelCtl_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void OpenSelectOutputFileCtl_Click(object sender, EventArgs e)
        {
            // The picker starts from the OutputFilePath property, which holds the preset or last
            // confirmed value, not from text typed into the box since then.
            SelectOutputFileCtl.FileName = OutputFilePath;

            if (SelectOutputFileCtl.ShowDialog() == DialogResult.OK)
                OutputFilePathCtl.Text = SelectOutputFileCtl.FileName;

            // OpenSelectOutputFileCtl has DialogResult Cancel in the designer, and WinForms
            // assigns that to the form before Click runs. Resetting it to None keeps the dialog
            // open after a file is picked.
            DialogResult = DialogResult.None;
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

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
            this.NewThemeNameCtl = new System.Windows.Forms.ComboBox();
            this.NewThemeVersionCtl = new System.Windows.Forms.ComboBox();
            this.OldThemeNameCtl = new System.Windows.Forms.ComboBox();
            this.OldThemeVersionCtl = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.ConfirmCtl = new System.Windows.Forms.Button();
            this.SelectOutputFileCtl = new System.Windows.Forms.SaveFileDialog();
            this.OutputFilePathCtl = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.CancelCtl = new System.Windows.Forms.Button();
            this.OpenSelectOutputFileCtl = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // NewThemeNameCtl
            // 
            this.NewThemeNameCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.NewThemeNameCtl.FormattingEnabled = true;
            this.NewThemeNameCtl.Location = new System.Drawing.Point(11, 67);
            this.NewThemeNameCtl.Name = "NewThemeNameCtl";
            this.NewThemeNameCtl.Size = new System.Drawing.Size(298, 21);
            this.NewThemeNameCtl.TabIndex = 0;
            // 
            // NewThemeVersionCtl
            // 
            this.NewThemeVersionCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.NewThemeVersionCtl.FormattingEnabled = true;
            this.NewThemeVersionCtl.Location = new System.Drawing.Point(315, 67);
            this.NewThemeVersionCtl.Name = "NewThemeVersionCtl";
            this.NewThemeVersionCtl.Size = new System.Drawing.Size(254, 21);
            this.NewThemeVersionCtl.TabIndex = 1;
            // 
            // OldThemeNameCtl
            // 
            this.OldThemeNameCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.OldThemeNameCtl.FormattingEnabled = true;
            this.OldThemeNameCtl.Location = new System.Drawing.Point(11, 23);
            this.OldThemeNameCtl.Name = "OldThemeNameCtl";
            this.OldThemeNameCtl.Size = new System.Drawing.Size(298, 21);
            this.OldThemeNameCtl.TabIndex = 2;
            // 
            // OldThemeVersionCtl
            // 
            this.OldThemeVersionCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.OldThemeVersionCtl.FormattingEnabled = true;
            this.OldThemeVersionCtl.Location = new System.Drawing.Point(315, 23);
            this.OldThemeVersionCtl.Name = "OldThemeVersionCtl";
            this.OldThemeVersionCtl.Size = new System.Drawing.Size(254, 21);
            this.OldThemeVersionCtl.TabIndex = 3;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(11, 51);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(78, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "Current version";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(11, 7);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(94, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Reference version";
            // 
            // ConfirmCtl
            // 
            this.ConfirmCtl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ConfirmCtl.Location = new System.Drawing.Point(413, 143);
            this.ConfirmCtl.Name = "ConfirmCtl";
            this.ConfirmCtl.Size = new System.Drawing.Size(75, 23);
            this.ConfirmCtl.TabIndex = 8;
            this.ConfirmCtl.Text = "Confirm";
            this.ConfirmCtl.UseVisualStyleBackColor = true;
            this.ConfirmCtl.Click += new System.EventHandler(this.ConfirmCtl_Click);
            // 
            // SelectOutputFileCtl
            // 
            this.SelectOutputFileCtl.DefaultExt = "xml";
            this.SelectOutputFileCtl.Filter = "Xml files|*.xml|All files|*.*";
            this.SelectOutputFileCtl.Title = "Analyze Theme Changes output file";
            // 
            // OutputFilePathCtl
            // 
            this.OutputFilePathCtl.Location = new System.Drawing.Point(11, 111);
            this.OutputFilePathCtl.Name = "OutputFilePathCtl";
            this.OutputFilePathCtl.Size = new System.Drawing.Size(298, 20);
            this.OutputFilePathCtl.TabIndex = 9;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(11, 95);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(55, 13);
            this.label3.TabIndex = 10;
            this.label3.Text = "Output file";
            // 
            // CancelCtl
            // 
            this.CancelCtl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelCtl.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelCtl.Location = new System.Drawing.Point(494, 143);
            this.CancelCtl.Name = "CancelCtl";
            this.CancelCtl.Size = new System.Drawing.Size(75, 23);
            this.CancelCtl.TabIndex = 11;
            this.CancelCtl.Text = "Cancel";
            this.CancelCtl.UseVisualStyleBackColor = true;
            this.CancelCtl.Click += new System.EventHandler(this.CancelCtl_Click);
            // 
            // OpenSelectOutputFileCtl
            // 
            this.OpenSelectOutputFileCtl.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.OpenSelectOutputFileCtl.Location = new System.Drawing.Point(315, 111);
            this.OpenSelectOutputFileCtl.Name = "OpenSelectOutputFileCtl";
            this.OpenSelectOutputFileCtl.Size = new System.Drawing.Size(75, 23);
            this.OpenSelectOutputFileCtl.TabIndex = 12;
            this.OpenSelectOutputFileCtl.Text = "Select";
            this.OpenSelectOutputFileCtl.UseVisualStyleBackColor = true;
            this.OpenSelectOutputFileCtl.Click += new System.EventHandler(this.OpenSelectOutputFileCtl_Click);
            // 
            // FindDialog
            // 
            this.AcceptButton = this.ConfirmCtl;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelCtl;
            this.ClientSize = new System.Drawing.Size(580, 171);
            this.Controls.Add(this.OpenSelectOutputFileCtl);
            this.Controls.Add(this.CancelCtl);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.OutputFilePathCtl);
            this.Controls.Add(this.ConfirmCtl);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.OldThemeVersionCtl);
            this.Controls.Add(this.OldThemeNameCtl);
            this.Controls.Add(this.NewThemeVersionCtl);
            this.Controls.Add(this.NewThemeNameCtl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FindDialog";
            this.ShowInTaskbar = false;
            this.Text = "Analyze Theme Changes";
            this.Load += new System.EventHandler(this.FindDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
     
        private Label label1;
        private ComboBox OldThemeNameCtl;
        private ComboBox OldThemeVersionCtl;
        private Label label2;
        private ComboBox NewThemeNameCtl;
        private ComboBox NewThemeVersionCtl;
        private Label label3;
        private TextBox OutputFilePathCtl;
        private Button OpenSelectOutputFileCtl;
        private Button ConfirmCtl;
        private Button CancelCtl;
        private SaveFileDialog SelectOutputFileCtl;

        /// <summary>
        /// This is a version list entry whose ToString gives the shown text. For version 3 it reads
        /// "3 - " plus the name from GetCurrenInVersionNames, or the local timestamp when that
        /// returns null.
        /// </summary>
        private class ThemeVersionItem
        {
            public Theme Theme;

            public override string ToString()
            {
                return Theme.VersionId.ToString() + " - " + (KBObjectUtils.GetCurrenInVersionNames(Theme) ?? DateHelper.ToLocalString(Theme.Timestamp));
            }
        }
    }
}
