/*
 * A WinForms dialog for choosing a reference theme version, a current theme version and an output
 * file path. On load, each theme-name combo is preset from OldTheme or NewTheme. A name selection
 * handler fills the matching version combo newest first and selects the top entry. A version
 * selection handler writes the chosen Theme back to OldTheme or NewTheme. Confirm copies the text
 * box into OutputFilePath and returns OK only when that path is not blank.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LanviRa.Utils.UI;
using Artech.Genexus.Common.Objects;
using System.Linq;
using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Dates;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
    public partial class FindDialog : K2BForm
    {
        public Theme NewTheme { get; set; }

        public Theme OldTheme { get; set; }

        public string OutputFilePath { get; set; }

        private void FindDialog_Load(object sender, EventArgs e)
        {
            int index;

            if (NewTheme != null)
            {
                index = NewThemeNameCtl.Items.IndexOf(NewTheme.QualifiedNameString);
            }
            else
            {
                index = 0;
            }
            // IndexOf returns -1 when the theme's qualified name is not in the list, so the
            // selection falls back to the first entry.
            NewThemeNameCtl.SelectedIndex = index < 0 ? 0 : index;

            if (OldTheme != null)
            {
                index = OldThemeNameCtl.Items.IndexOf(OldTheme.QualifiedNameString);
            }
            else
            {
                index = 0;
            }
            OldThemeNameCtl.SelectedIndex = index < 0 ? 0 : index;

            OutputFilePathCtl.Text = this.OutputFilePath;
        }

        private void ToThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing the items resets SelectedIndex to -1, so this range check skips that
            // transient state instead of indexing out of range.
            if (OldThemeVersionCtl.SelectedIndex >= 0 && OldThemeVersionCtl.SelectedIndex < OldThemeVersionCtl.Items.Count)
            {
                OldTheme = ((ThemeVersionItem)OldThemeVersionCtl.Items[OldThemeVersionCtl.SelectedIndex]).Theme;
            }
        }

        private void FromThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (NewThemeVersionCtl.SelectedIndex < 0 || NewThemeVersionCtl.SelectedIndex >= NewThemeVersionCtl.Items.Count) return;

            NewTheme = ((ThemeVersionItem)NewThemeVersionCtl.Items[NewThemeVersionCtl.SelectedIndex]).Theme;
        }

        private void FromThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing first keeps versions of the previously chosen name from mixing with the new
            // ones.
            NewThemeVersionCtl.Items.Clear();
            //the most recent one first
            string selectedName = NewThemeNameCtl.SelectedItem as string;
            if (selectedName == null) return;
            Theme theme = Theme.Get(Context.Model, selectedName);
            if (theme != null)
            {
                foreach (var kbObj in theme.GetVersionsDescendent())
                {
                    NewThemeVersionCtl.Items.Add(new ThemeVersionItem() { Theme = kbObj as Theme });
                }
                // Index 0 is the newest version, and selecting it lets the version handler set
                // NewTheme.
                NewThemeVersionCtl.SelectedIndex = 0;
            }
        }

        private void ToThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            OldThemeVersionCtl.Items.Clear();
            string selectedName = OldThemeNameCtl.SelectedItem as string;
            if (selectedName == null) return;
            Theme theme = Theme.Get(Context.Model, selectedName);
            if (theme != null)
            {
                foreach (var kbObj in theme.GetVersionsDescendent())
                {
                    OldThemeVersionCtl.Items.Add(new ThemeVersionItem() { Theme = kbObj as Theme });
                }
                OldThemeVersionCtl.SelectedIndex = 0;

                // Choosing a reference name also moves the current-version name combo to the same
                // theme, so both sides start from one theme.
                NewThemeNameCtl.SelectedItem = OldThemeNameCtl.SelectedItem;
            }
        }

        private void ConfirmCtl_Click(object sender, EventArgs e)
        {
            // Resetting to None keeps the form open while the path is checked, and OK is set only
            // once the path passes.
            this.DialogResult = DialogResult.None;
            OutputFilePath = OutputFilePathCtl.Text;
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
            SelectOutputFileCtl.FileName = this.OutputFilePath;
            if (SelectOutputFileCtl.ShowDialog() == DialogResult.OK)
            {
                OutputFilePathCtl.Text = SelectOutputFileCtl.FileName;
            }
            // The designer gives this button DialogResult.Cancel, which would otherwise close the
            // whole dialog after the file picker returns.
            DialogResult = DialogResult.None;
        }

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
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.NewThemeNameCtl = new System.Windows.Forms.ComboBox();
            this.NewThemeVersionCtl = new System.Windows.Forms.ComboBox();
            this.OldThemeVersionCtl = new System.Windows.Forms.ComboBox();
            this.OldThemeNameCtl = new System.Windows.Forms.ComboBox();
            this.OpenSelectOutputFileCtl = new System.Windows.Forms.Button();
            this.ConfirmCtl = new System.Windows.Forms.Button();
            this.CancelCtl = new System.Windows.Forms.Button();
            this.OutputFilePathCtl = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.SelectOutputFileCtl = new System.Windows.Forms.SaveFileDialog();
            this.SuspendLayout();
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
            // OldThemeVersionCtl
            // 
            this.OldThemeVersionCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.OldThemeVersionCtl.FormattingEnabled = true;
            this.OldThemeVersionCtl.Location = new System.Drawing.Point(315, 23);
            this.OldThemeVersionCtl.Name = "OldThemeVersionCtl";
            this.OldThemeVersionCtl.Size = new System.Drawing.Size(254, 21);
            this.OldThemeVersionCtl.TabIndex = 3;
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
            // SelectOutputFileCtl
            // 
            this.SelectOutputFileCtl.DefaultExt = "xml";
            this.SelectOutputFileCtl.Filter = "Xml files|*.xml|All files|*.*";
            this.SelectOutputFileCtl.Title = "Analyze Theme Changes output file";
            // 
            // FindDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(580, 171);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.OutputFilePathCtl);
            this.Controls.Add(this.CancelCtl);
            this.Controls.Add(this.ConfirmCtl);
            this.Controls.Add(this.OpenSelectOutputFileCtl);
            this.Controls.Add(this.OldThemeNameCtl);
            this.Controls.Add(this.OldThemeVersionCtl);
            this.Controls.Add(this.NewThemeVersionCtl);
            this.Controls.Add(this.NewThemeNameCtl);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FindDialog";
            this.ShowInTaskbar = false;
            this.Text = "Analyze Theme Changes";
            this.Load += new System.EventHandler(this.FindDialog_Load);
            this.CancelButton = this.CancelCtl;
            this.AcceptButton = this.ConfirmCtl;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Wraps a Theme so the version combo can show text from ToString while SelectedIndex still
        /// leads back to the Theme object.
        /// </summary>
        private class ThemeVersionItem
        {
            public Theme Theme { get; set; }

            public override string ToString()
            {
                // This produces text such as "3 - " followed by the version names, and uses the
                // local timestamp instead when GetCurrenInVersionNames returns null.
                return this.Theme.VersionId.ToString() + " - " + (this.Theme.GetCurrenInVersionNames() ?? Theme.Timestamp.ToLocalString());
            }
        }
    }
}
