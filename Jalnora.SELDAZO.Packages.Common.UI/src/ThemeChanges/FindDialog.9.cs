/*
 * Lets the user pick a reference theme version, a current theme version and an output file.
 * Choosing a name in either name list refills that side's version list from
 * LanviRa.Utils.Context.Model and selects its first entry. Choosing a version stores its Theme in
 * OldTheme or NewTheme. Picking the reference name also selects the same name on the current side.
 * Confirm closes the form with OK only when the output path is not blank.
 */
using System;
using System.Windows.Forms;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
    public partial class FindDialog : LanviRa.Utils.UI.K2BForm
    {
        public Theme NewTheme { get; set; }
        public Theme OldTheme { get; set; }
        public string OutputFilePath { get; set; }

        /// <summary>
        /// Preselects the entry matching each preset theme's qualified name. With no preset theme,
        /// or a name not in the list (IndexOf returns -1), the first entry is selected.
        /// </summary>
        private void FindDialog_Load(object sender, EventArgs e)
        {
            OutputFilePathCtl.Text = OutputFilePath;
            int index = 0;
            if (NewTheme != null)
                index = NewThemeNameCtl.Items.IndexOf(NewTheme.QualifiedNameString);
            if (index >= 0)
                NewThemeNameCtl.SelectedIndex = index;
            else
                NewThemeNameCtl.SelectedIndex = 0;
            index = 0;
            if (OldTheme != null)
                index = OldThemeNameCtl.Items.IndexOf(OldTheme.QualifiedNameString);
            if (index >= 0)
                OldThemeNameCtl.SelectedIndex = index;
            else
                OldThemeNameCtl.SelectedIndex = 0;
        }

        /// <summary>
        /// Stores the Theme of the item chosen in OldThemeVersionCtl. The range check skips
        /// SelectedIndex -1, which the list reports after being cleared.
        /// </summary>
        private void ToThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.OldThemeVersionCtl.SelectedIndex >= 0 && this.OldThemeVersionCtl.SelectedIndex < this.OldThemeVersionCtl.Items.Count)
                OldTheme = ((ThemeVersionItem)this.OldThemeVersionCtl.Items[this.OldThemeVersionCtl.SelectedIndex]).Theme;
        }

        private void FromThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.NewThemeVersionCtl.SelectedIndex >= 0 && this.NewThemeVersionCtl.SelectedIndex < this.NewThemeVersionCtl.Items.Count)
                NewTheme = ((ThemeVersionItem)this.NewThemeVersionCtl.Items[this.NewThemeVersionCtl.SelectedIndex]).Theme;
        }

        private void FromThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Cleared first so that a missing name or an unknown theme leaves an empty list, not
            // the previous theme's versions.
            NewThemeVersionCtl.Items.Clear();
            string themeName = this.NewThemeNameCtl.SelectedItem as string;
            if (themeName == null)
                return;

            Theme theme = Theme.Get(LanviRa.Utils.Context.Model, themeName);
            if (theme != null)
            {
                foreach (KBObject th in theme.GetVersionsDescendent())
                    this.NewThemeVersionCtl.Items.Add(new ThemeVersionItem() { Theme = th as Theme });
                // Picks the first version that GetVersionsDescendent yielded.
                this.NewThemeVersionCtl.SelectedIndex = 0;
            }
        }

        private void ToThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.OldThemeVersionCtl.Items.Clear();
            string themeName = this.OldThemeNameCtl.SelectedItem as string;
            if (themeName == null)
                return;

            Theme theme = Theme.Get(LanviRa.Utils.Context.Model, themeName);
            if (theme != null)
            {
                foreach (KBObject th in theme.GetVersionsDescendent())
                    this.OldThemeVersionCtl.Items.Add(new ThemeVersionItem() { Theme = th as Theme });
                this.OldThemeVersionCtl.SelectedIndex = 0;
                // Mirrors the reference name into the current-side list, so both sides start on
                // the same theme.
                NewThemeNameCtl.SelectedItem = this.OldThemeNameCtl.SelectedItem;
            }
        }

        private class ThemeVersionItem
        {
            public Theme Theme { get; set; }

            public override string ToString()
            {
                // Falls back to the local timestamp when GetCurrenInVersionNames returns null. For
                // example, version 3 with no name shows "3 - " followed by the timestamp.
                return this.Theme.VersionId.ToString() + " - " + (LanviRa.Utils.KBObjectUtils.GetCurrenInVersionNames(this.Theme) ?? Jalnora.Common.Helpers.Dates.DateHelper.ToLocalString(this.Theme.Timestamp));
            }
        }

        private void ConfirmCtl_Click(object sender, EventArgs e)
        {
            // Reset to None first so that a blank path keeps the modal form open. Only a non-blank
            // path sets OK and closes it.
            this.DialogResult = DialogResult.None;
            OutputFilePath = OutputFilePathCtl.Text;
            if (string.IsNullOrWhiteSpace(OutputFilePath))
                MessageBox.Show("Please type in a file name.");
            else
                this.DialogResult = DialogResult.OK;
        }

        private void CancelCtl_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void OpenSelectOutputFileCtl_Click(object sender, EventArgs e)
        {
            // Starts from the OutputFilePath property, not from the text typed in the box.
            SelectOutputFileCtl.FileName = OutputFilePath;
            if (SelectOutputFileCtl.ShowDialog() == DialogResult.OK)
                OutputFilePathCtl.Text = SelectOutputFileCtl.FileName;
            // This button's DialogResult is Cancel, which the form receives on click. Resetting it
            // to None keeps the dialog open.
            this.DialogResult = DialogResult.None;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the Old controls under "Reference version" and the New controls under "Current
        /// version". Tab order starts at the New name list.
        /// </summary>
        private void InitializeComponent()
        {
            this.OldThemeNameCtl = new System.Windows.Forms.ComboBox();
            this.OldThemeVersionCtl = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.NewThemeVersionCtl = new System.Windows.Forms.ComboBox();
            this.NewThemeNameCtl = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.ConfirmCtl = new System.Windows.Forms.Button();
            this.SelectOutputFileCtl = new System.Windows.Forms.SaveFileDialog();
            this.CancelCtl = new System.Windows.Forms.Button();
            this.OutputFilePathCtl = new System.Windows.Forms.TextBox();
            this.OpenSelectOutputFileCtl = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // OldThemeNameCtl
            // 
            this.OldThemeNameCtl.FormattingEnabled = true;
            this.OldThemeNameCtl.Location = new System.Drawing.Point(11, 23);
            this.OldThemeNameCtl.Name = "OldThemeNameCtl";
            this.OldThemeNameCtl.Size = new System.Drawing.Size(298, 21);
            this.OldThemeNameCtl.TabIndex = 2;
            this.OldThemeNameCtl.DropDownStyle = ComboBoxStyle.DropDownList;
            // 
            // OldThemeVersionCtl
            // 
            this.OldThemeVersionCtl.FormattingEnabled = true;
            this.OldThemeVersionCtl.Size = new System.Drawing.Size(254, 21);
            this.OldThemeVersionCtl.Location = new System.Drawing.Point(315, 23);
            this.OldThemeVersionCtl.Name = "OldThemeVersionCtl";
            this.OldThemeVersionCtl.TabIndex = 3;
            this.OldThemeVersionCtl.DropDownStyle = ComboBoxStyle.DropDownList;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Size = new System.Drawing.Size(78, 13);
            this.label1.Location = new System.Drawing.Point(11, 51);
            this.label1.Name = "label1";
            this.label1.TabIndex = 6;
            this.label1.Text = "Current version";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Size = new System.Drawing.Size(94, 13);
            this.label2.Location = new System.Drawing.Point(11, 7);
            this.label2.Name = "label2";
            this.label2.TabIndex = 7;
            this.label2.Text = "Reference version";
            // 
            // NewThemeVersionCtl
            // 
            this.NewThemeVersionCtl.FormattingEnabled = true;
            this.NewThemeVersionCtl.Size = new System.Drawing.Size(254, 21);
            this.NewThemeVersionCtl.Location = new System.Drawing.Point(315, 67);
            this.NewThemeVersionCtl.Name = "NewThemeVersionCtl";
            this.NewThemeVersionCtl.TabIndex = 1;
            this.NewThemeVersionCtl.DropDownStyle = ComboBoxStyle.DropDownList;
            // 
            // NewThemeNameCtl
            // 
            this.NewThemeNameCtl.FormattingEnabled = true;
            this.NewThemeNameCtl.Size = new System.Drawing.Size(298, 21);
            this.NewThemeNameCtl.Location = new System.Drawing.Point(11, 67);
            this.NewThemeNameCtl.Name = "NewThemeNameCtl";
            this.NewThemeNameCtl.TabIndex = 0;
            this.NewThemeNameCtl.DropDownStyle = ComboBoxStyle.DropDownList;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Size = new System.Drawing.Size(55, 13);
            this.label3.Location = new System.Drawing.Point(11, 95);
            this.label3.Name = "label3";
            this.label3.TabIndex = 10;
            this.label3.Text = "Output file";
            // 
            // ConfirmCtl
            // 
            this.ConfirmCtl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ConfirmCtl.Size = new System.Drawing.Size(75, 23);
            this.ConfirmCtl.Location = new System.Drawing.Point(413, 143);
            this.ConfirmCtl.Name = "ConfirmCtl";
            this.ConfirmCtl.TabIndex = 8;
            this.ConfirmCtl.Text = "Confirm";
            this.ConfirmCtl.UseVisualStyleBackColor = true;
            this.ConfirmCtl.Click += new System.EventHandler(ConfirmCtl_Click);
            // 
            // SelectOutputFileCtl
            // 
            this.SelectOutputFileCtl.DefaultExt = "xml";
            this.SelectOutputFileCtl.Filter = "Xml files|*.xml|All files|*.*";
            this.SelectOutputFileCtl.Title = "Analyze Theme Changes output file";
            // 
            // CancelCtl
            // 
            this.CancelCtl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelCtl.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelCtl.Size = new System.Drawing.Size(75, 23);
            this.CancelCtl.Location = new System.Drawing.Point(494, 143);
            this.CancelCtl.Name = "CancelCtl";
            this.CancelCtl.TabIndex = 11;
            this.CancelCtl.Text = "Cancel";
            this.CancelCtl.UseVisualStyleBackColor = true;
            this.CancelCtl.Click += new System.EventHandler(CancelCtl_Click);
            // 
            // OutputFilePathCtl
            // 
            this.OutputFilePathCtl.Size = new System.Drawing.Size(298, 20);
            this.OutputFilePathCtl.Location = new System.Drawing.Point(11, 111);
            this.OutputFilePathCtl.Name = "OutputFilePathCtl";
            this.OutputFilePathCtl.TabIndex = 9;
            // 
            // OpenSelectOutputFileCtl
            // 
            this.OpenSelectOutputFileCtl.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.OpenSelectOutputFileCtl.Size = new System.Drawing.Size(75, 23);
            this.OpenSelectOutputFileCtl.Location = new System.Drawing.Point(315, 111);
            this.OpenSelectOutputFileCtl.Name = "OpenSelectOutputFileCtl";
            this.OpenSelectOutputFileCtl.TabIndex = 12;
            this.OpenSelectOutputFileCtl.Text = "Select";
            this.OpenSelectOutputFileCtl.UseVisualStyleBackColor = true;
            this.OpenSelectOutputFileCtl.Click += new System.EventHandler(OpenSelectOutputFileCtl_Click);
            // 
            // FindDialog
            // 
            this.AcceptButton = ConfirmCtl;
            this.CancelButton = CancelCtl;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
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
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "FindDialog";
            this.Text = "Analyze Theme Changes";
            this.Load += new System.EventHandler(this.FindDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
