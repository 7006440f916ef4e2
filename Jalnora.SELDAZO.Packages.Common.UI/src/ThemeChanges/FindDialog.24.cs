/*
 * Lets the user pick two themes, each by name and then by version, plus an output file path, in a
 * modal form whose caller reads NewTheme, OldTheme and OutputFilePath afterwards. On load the name
 * combos are preselected from the incoming themes. The name-change handlers fill the matching
 * version combo with that theme's versions from Context.Model, and the version-change handlers
 * store the chosen version back into the theme properties. The Old combos sit under the "Reference
 * version" label and the New ones under "Current version". Confirm accepts only a non-blank path,
 * and Select fills the path box through a save-file dialog without closing the form.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Packages.Common.UI;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Dates;
using LanviRa.Utils;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
    public class FindDialog : K2BForm
    {
        private System.ComponentModel.IContainer components = null;
        private ComboBox NewThemeNameCtl;
        private ComboBox NewThemeVersionCtl;
        private ComboBox OldThemeNameCtl;
        private ComboBox OldThemeVersionCtl;
        private Label label1;
        private Label label2;
        private Label label3;
        private Button ConfirmCtl;
        private SaveFileDialog SelectOutputFileCtl;
        private TextBox OutputFilePathCtl;
        private Button CancelCtl;
        private Button OpenSelectOutputFileCtl;

        /// <summary>
        /// Set before showing to preselect a name, and replaced by the version picked in the
        /// matching version combo.
        /// </summary>
        public Theme NewTheme { get; set; }
        public Theme OldTheme { get; set; }
        public string OutputFilePath { get; set; }

        /// <summary>
        /// Preselects each name combo by the incoming theme's qualified name, falling back to the
        /// first entry when the theme is null or its name is not listed (IndexOf returns -1).
        /// </summary>
        private void FindDialog_Load(object sender, EventArgs e)
        {
            this.OutputFilePathCtl.Text = OutputFilePath;
            int index = 0;
            if (this.NewTheme != null)
            {
                index = this.NewThemeNameCtl.Items.IndexOf(NewTheme.QualifiedNameString);
            }
            if (index < 0)
            {
                index = 0;
            }
            this.NewThemeNameCtl.SelectedIndex = index;
            index = 0;
            if (this.OldTheme != null)
            {
                index = this.OldThemeNameCtl.Items.IndexOf(OldTheme.QualifiedNameString);
            }
            if (index < 0)
            {
                index = 0;
            }
            this.OldThemeNameCtl.SelectedIndex = index;
        }

        /// <summary>
        /// Stores the Theme wrapped by the selected version item in OldTheme, ignoring an index of
        /// -1 (no selection) or one past the item list.
        /// </summary>
        private void ToThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.OldThemeVersionCtl.SelectedIndex < 0)
            {
                return;
            }
            if (this.OldThemeVersionCtl.SelectedIndex >= this.OldThemeVersionCtl.Items.Count)
            {
                return;
            }
            this.OldTheme = ((ThemeVersionItem)this.OldThemeVersionCtl.Items[this.OldThemeVersionCtl.SelectedIndex]).Theme;
        }

        private void FromThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.NewThemeVersionCtl.SelectedIndex < 0)
            {
                return;
            }
            if (this.NewThemeVersionCtl.SelectedIndex >= this.NewThemeVersionCtl.Items.Count)
            {
                return;
            }
            this.NewTheme = ((ThemeVersionItem)this.NewThemeVersionCtl.Items[this.NewThemeVersionCtl.SelectedIndex]).Theme;
        }

        /// <summary>
        /// Wraps a Theme so the version combo shows text built by ToString while keeping the object
        /// itself for the handlers.
        /// </summary>
        private class ThemeVersionItem
        {
            public Theme Theme { get; set; }

            public override string ToString()
            {
                // Shows the version id, then the names returned by GetCurrenInVersionNames, or the
                // local-format timestamp when that call returns null.
                return this.Theme.VersionId.ToString() + " - " + (KBObjectUtils.GetCurrenInVersionNames(this.Theme) ?? DateHelper.ToLocalString(this.Theme.Timestamp));
            }
        }

        /// <summary>
        /// Rebuilds the New version list for the selected name; the list is cleared first, so it
        /// stays empty when no name is selected or the theme is not found.
        /// </summary>
        private void FromThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.NewThemeVersionCtl.Items.Clear();
            string themeName;
            do
            {
                if (this.NewThemeNameCtl.SelectedIndex < 0)
                {
                    return;
                }
                if (this.NewThemeNameCtl.SelectedIndex >= this.NewThemeNameCtl.Items.Count)
                {
                    return;
                }
                // A non-string item yields null here and ends the handler below.
                themeName = this.NewThemeNameCtl.Items[this.NewThemeNameCtl.SelectedIndex] as string;
            } while (false);
            if (themeName == null) return;
            Theme theme;
            do
            {
                theme = Theme.Get(Context.Model, themeName);
            } while (false);

            if (theme == null) return;
            foreach (KBObject ver in theme.GetVersionsDescendent())
            {
                this.NewThemeVersionCtl.Items.Add(new ThemeVersionItem { Theme = ver as Theme });
            }
            // Selects the first version in the order GetVersionsDescendent returns them.
            this.NewThemeVersionCtl.SelectedIndex = 0;
        }
        
        private void ToThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.OldThemeVersionCtl.Items.Clear();
            string themeName;
            do
            {
                if (this.OldThemeNameCtl.SelectedIndex < 0)
                {
                    return;
                }
                if (this.OldThemeNameCtl.SelectedIndex >= this.OldThemeNameCtl.Items.Count)
                {
                    return;
                }
                themeName = this.OldThemeNameCtl.Items[this.OldThemeNameCtl.SelectedIndex] as string;
            } while (false);
            if (themeName == null) return;
            Theme theme;
            do
            {
                theme = Theme.Get(Context.Model, themeName);
            } while (false);

            if (theme == null) return;
            foreach (KBObject ver in theme.GetVersionsDescendent())
            {
                this.OldThemeVersionCtl.Items.Add(new ThemeVersionItem { Theme = ver as Theme });
            }
            this.OldThemeVersionCtl.SelectedIndex = 0;
            // Picking a reference name also makes the same name current, which rebuilds the
            // current version list if that handler is attached.
            this.NewThemeNameCtl.SelectedItem = this.OldThemeNameCtl.SelectedItem;
        }

        /// <summary>
        /// Copies the typed path into OutputFilePath; a blank path sets DialogResult to None, so
        /// the form stays open after the message.
        /// </summary>
        private void ConfirmCtl_Click(object sender, EventArgs e)
        {
            this.OutputFilePath = this.OutputFilePathCtl.Text;

            if (string.IsNullOrWhiteSpace(this.OutputFilePath))
            {
                this.DialogResult = DialogResult.None;
                MessageBox.Show("Please type in a file name.");
            }
            else
                this.DialogResult = DialogResult.OK;
                
        }

        private void CancelCtl_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// The designer gives this button DialogResult.Cancel, so clicking it would close the form;
        /// both paths reset the result to None to keep it open.
        /// </summary>
        private void OpenSelectOutputFileCtl_Click(object sender, EventArgs e)
        {
            // Seeds the file dialog from the property, not from the text box, so an unconfirmed
            // edit in the box is not used here.
            this.SelectOutputFileCtl.FileName = this.OutputFilePath;
            if (this.SelectOutputFileCtl.ShowDialog() != DialogResult.OK)
            {
                this.DialogResult = DialogResult.None;
                return;
            }
            this.OutputFilePathCtl.Text = this.SelectOutputFileCtl.FileName;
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

        /// <summary>
        /// Enter triggers Confirm through AcceptButton and Esc triggers Cancel through
        /// CancelButton; only the Load and the three button Click handlers are attached here.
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
