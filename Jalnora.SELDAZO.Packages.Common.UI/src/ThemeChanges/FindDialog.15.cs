/*
 * Modal dialog for picking two theme versions, a reference one (Old) and a current one (New), plus
 * an output file path. Each side pairs a name combo with a version combo. Choosing a name looks
 * the theme up in Context.Model and lists its versions as ThemeVersionItem entries. Choosing a
 * version stores that Theme in OldTheme or NewTheme, which callers read after the dialog closes
 * with OK.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Dates;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;

using LanviRa.Utils;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
    public partial class FindDialog : K2BForm
	{
        private partial class ThemeVersionItem
        {
            public override string ToString()
            {
                // Version combo text: for VersionId 4 with no current-in-version names this gives
                // 4, a dash and the local timestamp; names, when present, replace the timestamp.
                return this.Theme.VersionId + " - " + (this.Theme.GetCurrenInVersionNames() ?? this.Theme.Timestamp.ToLocalString());
            }
        }

        public Theme NewTheme { get; set; }

        public Theme OldTheme { get; set; }

        /// <summary>
        /// Prefills the text box on Load and is overwritten from it on Confirm, even when the text
        /// is blank.
        /// </summary>
        public string OutputFilePath { get; set; }

        private void FindDialog_Load(object sender, EventArgs e)
        {
            OutputFilePathCtl.Text = OutputFilePath;

            // IndexOf returns -1 for a name not in the list, which is clamped to 0, so a null or
            // unknown theme falls back to the first name.
            int index = 0;
            if (this.NewTheme != null)
                index = this.NewThemeNameCtl.Items.IndexOf(this.NewTheme.QualifiedNameString);
            index = index < 0 ? 0 : index;
            this.NewThemeNameCtl.SelectedIndex = index;

            index = 0;
            if (this.OldTheme != null)
                index = this.OldThemeNameCtl.Items.IndexOf(this.OldTheme.QualifiedNameString);
            this.OldThemeNameCtl.SelectedIndex = index < 0 ? 0 : index;
        }

		private void ToThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
            // Skips out-of-range indexes such as the -1 a combo reports when nothing is selected.
            if (OldThemeVersionCtl.SelectedIndex < 0 || this.OldThemeVersionCtl.SelectedIndex >= this.OldThemeVersionCtl.Items.Count)
				return;
            this.OldTheme = ((ThemeVersionItem)this.OldThemeVersionCtl.Items[this.OldThemeVersionCtl.SelectedIndex]).Theme;
        }
        private void FromThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
            if (NewThemeVersionCtl.SelectedIndex < 0 || this.NewThemeVersionCtl.SelectedIndex >= this.NewThemeVersionCtl.Items.Count)
				return;
            this.NewTheme = ((ThemeVersionItem)this.NewThemeVersionCtl.Items[this.NewThemeVersionCtl.SelectedIndex]).Theme;
        }

        private void FromThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Cleared before any early return, so a missing name or theme leaves an empty version
            // list instead of the previous theme's versions.
            this.NewThemeVersionCtl.Items.Clear();
            if (NewThemeNameCtl.SelectedIndex < 0 || NewThemeNameCtl.SelectedIndex >= NewThemeNameCtl.Items.Count)
                return;

            string name = this.NewThemeNameCtl.Items[this.NewThemeNameCtl.SelectedIndex] as string;
            if (name == null)
                return;

            Theme theme = Theme.Get(Context.Model, name);
            if (theme == null)
                return;
            foreach (KBObject version in theme.GetVersionsDescendent())
            {
                this.NewThemeVersionCtl.Items.Add(new ThemeVersionItem{Theme = version as Theme});
            }
            // Setting index 0 raises the version combo's SelectedIndexChanged.
            NewThemeVersionCtl.SelectedIndex = 0;
        }

        private void ToThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.OldThemeVersionCtl.Items.Clear();
            if (OldThemeNameCtl.SelectedIndex < 0 || OldThemeNameCtl.SelectedIndex >= OldThemeNameCtl.Items.Count)
                return;

            string name = this.OldThemeNameCtl.Items[this.OldThemeNameCtl.SelectedIndex] as string;
            if (name == null)
                return;

            Theme theme = Theme.Get(Context.Model, name);
            if (theme == null)
                return;
            foreach (KBObject version in theme.GetVersionsDescendent())
            {
                this.OldThemeVersionCtl.Items.Add(new ThemeVersionItem{Theme = version as Theme});
            }
            OldThemeVersionCtl.SelectedIndex = 0;
            // Copies the reference name onto the current-name combo; if its index changes, that
            // combo raises SelectedIndexChanged.
            NewThemeNameCtl.SelectedItem = OldThemeNameCtl.SelectedItem;
        }

        private void ConfirmCtl_Click(object sender, EventArgs e)
        {
            // Reset first so the dialog stays open when validation fails; only the OK set at the
            // end closes it.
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
            // Escape also triggers this, as the button is the form's CancelButton.
            this.DialogResult = DialogResult.Cancel;
        }

        private void OpenSelectOutputFileCtl_Click(object sender, EventArgs e)
        {
            SelectOutputFileCtl.FileName = OutputFilePath;
            if (this.SelectOutputFileCtl.ShowDialog() == DialogResult.OK)
                OutputFilePathCtl.Text = SelectOutputFileCtl.FileName;
            // The Select button's own DialogResult is Cancel, which is applied to the form on
            // click; resetting to None keeps the dialog open.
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
    }
}
