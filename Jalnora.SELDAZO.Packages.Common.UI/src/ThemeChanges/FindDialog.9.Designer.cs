namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
    using LanviRa.Utils;
    using Artech.Common.Helpers;
    using Artech.Common.Helpers.Strings;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Entities;
    using Artech.Genexus.Common.Objects;
    using Artech.Udm.Framework;
    using Artech.Architecture.Common.Services;
    using Artech.Architecture.Common.Objects;
    using System;
    using LanviRa.Utils.UI;
    using System.Linq;
    using System.Windows.Forms;

	partial class FindDialog
	{
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox NewThemeVersionCtl;
		private System.Windows.Forms.ComboBox OldThemeNameCtl;
		private System.Windows.Forms.ComboBox NewThemeNameCtl;
		private System.Windows.Forms.ComboBox OldThemeVersionCtl;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox OutputFilePathCtl;
		private System.Windows.Forms.Button OpenSelectOutputFileCtl;
		private System.Windows.Forms.Button ConfirmCtl;
		private System.Windows.Forms.Button CancelCtl;
        private System.Windows.Forms.SaveFileDialog SelectOutputFileCtl;

        Theme _newTheme;
        public Theme NewTheme
        {
            get
            {
                return _newTheme;
            }
            set
            {
                _newTheme = value;
            }
        }

        Theme _oldTheme;
        public Theme OldTheme
        {
            get
            {
                return _oldTheme;
            }
            set
            {
                _oldTheme = value;
            }
        }

        string _outputFilePath;
        public string OutputFilePath
        {
            get
            {
                return _outputFilePath;
            }
            set
            {
                _outputFilePath = value;
            }
        }

		#region Event Handlers

        private void FindDialog_Load(object sender, System.EventArgs e)
        {
            int selectedIndex;

            OutputFilePathCtl.Text = OutputFilePath;

            selectedIndex = 0;
            if (NewTheme != null)
            {
                selectedIndex = NewThemeNameCtl.Items.IndexOf(NewTheme.QualifiedNameString);
            }
            NewThemeNameCtl.SelectedIndex = selectedIndex < 0 ? 0 : selectedIndex;

            selectedIndex = 0;
            if (OldTheme != null)
            {
                selectedIndex = OldThemeNameCtl.Items.IndexOf(OldTheme.QualifiedNameString);
            }
            OldThemeNameCtl.SelectedIndex = selectedIndex < 0 ? 0 : selectedIndex;
        }

        private void ToThemeVersionCtl_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (this.OldThemeVersionCtl.SelectedIndex < 0 || this.OldThemeVersionCtl.SelectedIndex >= this.OldThemeVersionCtl.Items.Count)
            {
                return;
            }

            OldTheme = ((ThemeVersionItem)this.OldThemeVersionCtl.Items[this.OldThemeVersionCtl.SelectedIndex]).Theme;
        }

        private void FromThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.NewThemeVersionCtl.SelectedIndex < 0)
            {
                return;
            }

            if (this.NewThemeVersionCtl.SelectedIndex < 0 || this.NewThemeVersionCtl.SelectedIndex >= this.NewThemeVersionCtl.Items.Count)
            {
                return;
            }

            NewTheme = ((ThemeVersionItem)this.NewThemeVersionCtl.Items[this.NewThemeVersionCtl.SelectedIndex]).Theme;
        }

		private void FromThemeNameCtl_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            this.NewThemeVersionCtl.Items.Clear();

            if (this.NewThemeNameCtl.SelectedIndex < 0 || this.NewThemeNameCtl.SelectedIndex >= this.NewThemeNameCtl.Items.Count)
            {
                return;
            }

            string name = this.NewThemeNameCtl.Items[this.NewThemeNameCtl.SelectedIndex] as string;
            if (name == null)
            {
                return;
            }

            Theme t = Theme.Get(Context.Model, name);
            if (t == null)
            {
                return;
            }

            var items = t.GetVersionsDescendent();
            foreach (var item in items)
            {
                this.NewThemeVersionCtl.Items.Add(new ThemeVersionItem { Theme = item as Theme });
            }

            this.NewThemeVersionCtl.SelectedIndex = 0;
        }

        private void ToThemeNameCtl_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            this.OldThemeVersionCtl.Items.Clear();

            if (this.OldThemeNameCtl.SelectedIndex < 0 || this.OldThemeNameCtl.SelectedIndex >= this.OldThemeNameCtl.Items.Count)
            {
                return;
            }

            string name = this.OldThemeNameCtl.Items[this.OldThemeNameCtl.SelectedIndex] as string;

            if (name == null)
            {
                return;
            }

            Theme t = Theme.Get(Context.Model, name);

            if (t == null)
            {
                return;
            }

            var items = t.GetVersionsDescendent();
            foreach (var item in items)
            {
                this.OldThemeVersionCtl.Items.Add(new ThemeVersionItem { Theme = item as Theme });
            }

            this.OldThemeVersionCtl.SelectedIndex = 0;

            this.NewThemeNameCtl.SelectedItem = this.OldThemeNameCtl.SelectedItem;
        }

		private void ConfirmCtl_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.None;
            OutputFilePath = this.OutputFilePathCtl.Text;
            if (string.IsNullOrWhiteSpace(OutputFilePath))
            {
                MessageBox.Show("Please type in a file name.");
                return;
            }
            else
            {
                this.DialogResult = DialogResult.OK;
            }
        }

		private void CancelCtl_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void OpenSelectOutputFileCtl_Click(object sender, EventArgs e)
        {
            this.SelectOutputFileCtl.FileName = OutputFilePath;
            if (this.SelectOutputFileCtl.ShowDialog() == DialogResult.OK)
            {
                this.OutputFilePathCtl.Text = this.SelectOutputFileCtl.FileName;
            }
            this.DialogResult = DialogResult.None;
        }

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

        private class ThemeVersionItem
        {
            public Theme Theme;

            public override string ToString()
            {
                return
                    this.Theme.VersionId.ToString() + " - " +
                    (KBObjectUtils.GetCurrenInVersionNames(this.Theme) ??
                    Jalnora.Common.Helpers.Dates.DateHelper.ToLocalString(this.Theme.Timestamp));
            }
        }
	}
}
