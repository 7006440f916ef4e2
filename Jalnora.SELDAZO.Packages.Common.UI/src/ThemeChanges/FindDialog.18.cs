/*
 * Lets the user pick two themes, a reference one and a current one, each first by name and then by
 * version, plus an output file path. Picking a name fills the matching version list with that
 * theme's versions. Picking a version stores that Theme in OldTheme or NewTheme. On load, the name
 * lists are preselected from the incoming themes. Confirm closes the dialog with OK only when the
 * path is not blank.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;

using LanviRa.Utils.UI;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Common.Helpers.Dates;
using Artech.Architecture.BL.Framework;
using LanviRa.KBUtilities;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
    public partial class FindDialog : K2BForm
    {
        /// <summary>
        /// Wraps a Theme so a version combo shows readable text while its item still holds the
        /// object.
        /// </summary>
        class ThemeVersionItem
        {
            public Theme Theme { get; set; }

            public override string ToString()
            {
                // Falls back to the local timestamp when GetCurrenInVersionNames returns null,
                // giving text like "3 - " followed by the date.
                return Theme.VersionId + " - " + (KBObjectUtils.GetCurrenInVersionNames(Theme) ?? DateHelper.ToLocalString(Theme.Timestamp));
            }
        }

        public Theme NewTheme { get; set; }
        public Theme OldTheme { get; set; }
        public string OutputFilePath { get; set; }

        void FindDialog_Load(object sender, EventArgs e)
        {
            OutputFilePathCtl.Text = OutputFilePath;
            int newIndex = 0;
            if (NewTheme != null)
            {
                newIndex = NewThemeNameCtl.Items.IndexOf(NewTheme.QualifiedNameString);
            }
            // IndexOf returns -1 when the qualified name is not listed, so the selection falls
            // back to the first entry.
            if (newIndex < 0) newIndex = 0;
            NewThemeNameCtl.SelectedIndex = newIndex;

            int oldIndex = 0;
            if (OldTheme != null)
            {
                oldIndex = OldThemeNameCtl.Items.IndexOf(OldTheme.QualifiedNameString);
            }
            if (oldIndex < 0) oldIndex = 0;
            OldThemeNameCtl.SelectedIndex = oldIndex;
        }


        /// <summary>
        /// Despite its name, this handler updates OldTheme from the Old version list. The range
        /// check skips the -1 index seen after the list is cleared.
        /// </summary>
        private void ToThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (OldThemeVersionCtl.SelectedIndex >= 0 && OldThemeVersionCtl.SelectedIndex < OldThemeVersionCtl.Items.Count)
            {
                OldTheme = ((ThemeVersionItem)OldThemeVersionCtl.Items[OldThemeVersionCtl.SelectedIndex]).Theme;
            }
        }

        /// <summary>
        /// Same as the handler above, but it sets NewTheme from the New version list.
        /// </summary>
        private void FromThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (NewThemeVersionCtl.SelectedIndex >= 0 && NewThemeVersionCtl.SelectedIndex < NewThemeVersionCtl.Items.Count)
            {
                NewTheme = ((ThemeVersionItem)NewThemeVersionCtl.Items[NewThemeVersionCtl.SelectedIndex]).Theme;
            }
        }

        private void FromThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing first means a failed name lookup leaves the list empty rather than showing
            // another theme's versions.
            if (NewThemeVersionCtl.Items.Count > 0) NewThemeVersionCtl.Items.Clear();
            if (NewThemeNameCtl.SelectedIndex < 0) return;
            if (NewThemeNameCtl.SelectedIndex >= NewThemeNameCtl.Items.Count) return;
            string name = NewThemeNameCtl.Items[NewThemeNameCtl.SelectedIndex] as string;
            if (name == null) return;

            // Resolves the selected display name back to a Theme in the current model, then lists
            // its versions in the order GetVersionsDescendent returns.
            Theme selected = Theme.Get(Context.Model, name);
            if (selected != null)
            {
                foreach (KBObject version in selected.GetVersionsDescendent())
                {
                    NewThemeVersionCtl.Items.Add(new ThemeVersionItem { Theme = version as Theme });
                }
                NewThemeVersionCtl.SelectedIndex = 0;
            }
        }

        private void ToThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (OldThemeVersionCtl.Items.Count > 0) OldThemeVersionCtl.Items.Clear();
            if (OldThemeNameCtl.SelectedIndex < 0) return;
            if (OldThemeNameCtl.SelectedIndex >= OldThemeNameCtl.Items.Count) return;
            string name = OldThemeNameCtl.Items[OldThemeNameCtl.SelectedIndex] as string;
            if (name == null) return;

            Theme selected = Theme.Get(Context.Model, name);
            if (selected != null)
            {
                foreach (KBObject version in selected.GetVersionsDescendent())
                {
                    OldThemeVersionCtl.Items.Add(new ThemeVersionItem { Theme = version as Theme });
                }
                OldThemeVersionCtl.SelectedIndex = 0;
                // After the reference versions load, the current name list is moved to the same
                // theme, so both sides start on one theme.
                NewThemeNameCtl.SelectedItem = OldThemeNameCtl.SelectedItem;
            }
        }

        void ConfirmCtl_Click(object sender, EventArgs e)
        {
            // Reset first so the dialog stays open when the path check fails, since ConfirmCtl is
            // also the AcceptButton.
            this.DialogResult = DialogResult.None;
            OutputFilePath = (string)OutputFilePathCtl.Text;
            if (string.IsNullOrWhiteSpace(OutputFilePath))
            {
                MessageBox.Show("Please type in a file name.");
                return;
            }
            this.DialogResult = DialogResult.OK;
        }

        void CancelCtl_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        void OpenSelectOutputFileCtl_Click(object sender, EventArgs e)
        {
            SelectOutputFileCtl.FileName = OutputFilePath;
            // The break makes this loop run at most once, so it copies the chosen path only when
            // the file dialog returns OK.
            while (SelectOutputFileCtl.ShowDialog() == DialogResult.OK)
            {
                OutputFilePathCtl.Text = SelectOutputFileCtl.FileName;
                break;
            }
            // The designer gives this button DialogResult.Cancel, so without this reset the Select
            // click would close the dialog.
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
