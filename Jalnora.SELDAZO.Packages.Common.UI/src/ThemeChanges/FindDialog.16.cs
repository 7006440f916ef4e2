/*
 * A modal dialog where the user picks a reference theme version and a current theme version, plus
 * an output file path, and returns them through the NewTheme, OldTheme and OutputFilePath
 * properties. On load, the name combo boxes are preselected from the incoming themes. A name
 * selection fills the matching version combo with that theme's versions. A version selection
 * writes the chosen Theme back to its property. Confirm only closes with OK once a non-blank path
 * has been entered.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LanviRa.Utils.UI;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Dates;
using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Jalnora.SELDAZO.Packages.Common.UI.CheckThemeChanges;
using LanviRa.KBUtilities;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
    public partial class FindDialog : K2BForm
    {
        /// <summary>
        /// Set by the version selection handler for NewThemeVersionCtl; read by the caller after
        /// the dialog closes.
        /// </summary>
        public Theme NewTheme { get; set; }
        public Theme OldTheme { get; set; }
        /// <summary>
        /// Seeds the text box on load and the save dialog, and is overwritten from the text box on
        /// Confirm.
        /// </summary>
        public string OutputFilePath { get; set; }

        private void FindDialog_Load(object sender, EventArgs e)
        {
            OutputFilePathCtl.Text = OutputFilePath;
            // IndexOf returns -1 when the theme's qualified name is not in the list, and a null
            // theme leaves 0, so each combo falls back to its first entry.
            int defaultIndex = 0;
            if (NewTheme != null)
            {
                defaultIndex = this.NewThemeNameCtl.Items.IndexOf(NewTheme.QualifiedNameString);
            }
            if (defaultIndex < 0)
            {
                defaultIndex = 0;
            }
            NewThemeNameCtl.SelectedIndex = defaultIndex;
            // Reset so a miss on the new theme does not carry over to the old one.
            defaultIndex = 0;
            if (OldTheme != null)
            {
                defaultIndex = this.OldThemeNameCtl.Items.IndexOf(OldTheme.QualifiedNameString);
            }
            if (defaultIndex < 0)
            {
                defaultIndex = 0;
            }
            OldThemeNameCtl.SelectedIndex = defaultIndex;
        }

        private void ToThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The bounds check skips the update when the selection is cleared (index -1), for
            // example after Items.Clear in the name handler.
            if (OldThemeVersionCtl.SelectedIndex >= 0 &&
                OldThemeVersionCtl.SelectedIndex < OldThemeVersionCtl.Items.Count)
            {
                OldTheme = ((ThemeVersionItem)(OldThemeVersionCtl.Items[this.OldThemeVersionCtl.SelectedIndex])).Theme;
            }
        }

        private void FromThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (NewThemeVersionCtl.SelectedIndex >= 0 &&
                this.NewThemeVersionCtl.SelectedIndex < NewThemeVersionCtl.Items.Count)
            {
                NewTheme = ((ThemeVersionItem)(NewThemeVersionCtl.Items[this.NewThemeVersionCtl.SelectedIndex])).Theme;
            }
        }

        private void FromThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Cleared first so a lookup that fails below leaves an empty version list rather than
            // stale versions from the previous theme.
            NewThemeVersionCtl.Items.Clear();
            if (NewThemeNameCtl.SelectedIndex >= 0 && this.NewThemeNameCtl.SelectedIndex < NewThemeNameCtl.Items.Count)
            {
                string selectedTheme = this.NewThemeNameCtl.Items[this.NewThemeNameCtl.SelectedIndex] as string;
                if (selectedTheme == null)
                {
                    return;
                }
                // The combo holds qualified name strings, which are resolved against the current
                // model here.
                Theme theme = Theme.Get(LanviRa.Utils.Context.Model, selectedTheme);
                if (theme == null)
                {
                    return;
                }
                foreach (var version in theme.GetVersionsDescendent())
                {
                    this.NewThemeVersionCtl.Items.Add(
                        new ThemeVersionItem
                        {
                            Theme = version as Theme
                        });
                }                
                // Selecting the first version makes NewTheme follow the name choice without a
                // separate click.
                this.NewThemeVersionCtl.SelectedIndex = 0;
            }
        }

        private void ToThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.OldThemeVersionCtl.Items.Clear();
            if (this.OldThemeNameCtl.SelectedIndex >= 0 && this.OldThemeNameCtl.SelectedIndex < OldThemeNameCtl.Items.Count)
            {
                string selectedTheme = this.OldThemeNameCtl.Items[this.OldThemeNameCtl.SelectedIndex] as string;
                if (selectedTheme == null)
                {
                    return;
                }
                Theme theme = Theme.Get(LanviRa.Utils.Context.Model, selectedTheme);
                if (theme == null)
                {
                    return;
                }
                foreach (var version in theme.GetVersionsDescendent())
                {
                    this.OldThemeVersionCtl.Items.Add(new ThemeVersionItem
                    {
                        Theme = version as Theme
                    });
                }
                this.OldThemeVersionCtl.SelectedIndex = 0;
                // Choosing a reference theme also moves the current-theme name combo to the same
                // theme, so both sides start from one theme and differ only by version.
                this.NewThemeNameCtl.SelectedItem = this.OldThemeNameCtl.SelectedItem;
            }
        }

        private void ConfirmCtl_Click(object sender, EventArgs e)
        {            
            // Reset first so that a blank path keeps the dialog open instead of closing it.
            this.DialogResult = DialogResult.None;
            OutputFilePath = (string)OutputFilePathCtl.Text;
            if (string.IsNullOrWhiteSpace(OutputFilePath))
            {
                MessageBox.Show("Please type in a file name.");
                return;
            }            
            this.DialogResult = DialogResult.OK;
        }

        private void CancelCtl_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void OpenSelectOutputFileCtl_Click(object sender, EventArgs e)
        {
            // Uses the last confirmed path, not any unconfirmed text in the box, as the starting
            // file name.
            SelectOutputFileCtl.FileName = OutputFilePath;
            if (SelectOutputFileCtl.ShowDialog() == DialogResult.OK)
            {
                OutputFilePathCtl.Text = SelectOutputFileCtl.FileName;
            }
            // The designer gives this button DialogResult.Cancel, which would otherwise close the
            // whole form after the file picker returns.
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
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
            // OldThemeNameCtl
            // 
            this.OldThemeNameCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.OldThemeNameCtl.FormattingEnabled = true;
            this.OldThemeNameCtl.Location = new System.Drawing.Point(11, 23);
            this.OldThemeNameCtl.Name = "OldThemeNameCtl";
            this.OldThemeNameCtl.Size = new System.Drawing.Size(298, 21);
            this.OldThemeNameCtl.TabIndex = 2;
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
            // OldThemeVersionCtl
            // 
            this.OldThemeVersionCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.OldThemeVersionCtl.FormattingEnabled = true;
            this.OldThemeVersionCtl.Location = new System.Drawing.Point(315, 23);
            this.OldThemeVersionCtl.Name = "OldThemeVersionCtl";
            this.OldThemeVersionCtl.Size = new System.Drawing.Size(254, 21);
            this.OldThemeVersionCtl.TabIndex = 3;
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
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(11, 95);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(55, 13);
            this.label3.TabIndex = 10;
            this.label3.Text = "Output file";
            // 
            // OutputFilePathCtl
            // 
            this.OutputFilePathCtl.Location = new System.Drawing.Point(11, 111);
            this.OutputFilePathCtl.Name = "OutputFilePathCtl";
            this.OutputFilePathCtl.Size = new System.Drawing.Size(298, 20);
            this.OutputFilePathCtl.TabIndex = 9;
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

        private partial class ThemeVersionItem
        {
            /// <summary>
            /// Builds the combo text from the version id and its name in that version, falling back
            /// to the local timestamp when no name is returned, for example "3 - " followed by that
            /// name.
            /// </summary>
            public override string ToString()
            {
                return Theme.VersionId.ToString() + " - " + (LanviRa.Utils.KBObjectUtils.GetCurrenInVersionNames(Theme) ??
                    Jalnora.Common.Helpers.Dates.DateHelper.ToLocalString(Theme.Timestamp));
            }
        }
    }
}
