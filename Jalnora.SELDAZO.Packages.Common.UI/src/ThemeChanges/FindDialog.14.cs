/*
 * Dialog for choosing a reference theme version, a current theme version and an output XML path,
 * returned through OldTheme, NewTheme and OutputFilePath. The name handlers load the chosen
 * theme's versions into the matching version combo and select its first entry. The version
 * handlers copy the selected entry's Theme into the matching property. Confirm closes with OK only
 * when the path text is not blank.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using Artech.Common.Helpers.Dates;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
	public class FindDialog : K2BForm
	{
		/// <summary>
		/// Wraps a theme version so the combo shows readable text while still holding the Theme
		/// object.
		/// </summary>
		private class ThemeVersionItem
		{
			public Theme Theme;

			/// <summary>
			/// Shows the version id, then the version names, or the local timestamp when there are
			/// no names, e.g. "3 - &lt;timestamp&gt;".
			/// </summary>
			public override string ToString()
			{
				return Theme.VersionId.ToString() + " - " + (KBObjectUtils.GetCurrenInVersionNames(Theme) ?? DateHelper.ToLocalString(Theme.Timestamp));
			}
		}

		private IContainer components = null;

		private Button ConfirmCtl;

		private Button CancelCtl;

		private Label label1;

		private Label label2;

		private ComboBox OldThemeVersionCtl;

		private ComboBox NewThemeVersionCtl;

		private ComboBox OldThemeNameCtl;

		private ComboBox NewThemeNameCtl;

		private Label label3;

		private TextBox OutputFilePathCtl;

		private SaveFileDialog SelectOutputFileCtl;

		private Button OpenSelectOutputFileCtl;

		public Theme NewTheme { get; set; }

		public Theme OldTheme { get; set; }

		public string OutputFilePath { get; set; }

		/// <summary>
		/// Preselects the names of the themes passed in. IndexOf gives -1 for an absent name, so
		/// selection falls back to the first item.
		/// </summary>
		private void FindDialog_Load(object sender, EventArgs e)
		{
			OutputFilePathCtl.Text = OutputFilePath;
			int index = 0;
			if (NewTheme != null)
			{
				index = NewThemeNameCtl.Items.IndexOf(NewTheme.QualifiedNameString);
			}
			NewThemeNameCtl.SelectedIndex = ((index >= 0) ? index : 0);
			index = 0;
			if (OldTheme != null)
			{
				index = OldThemeNameCtl.Items.IndexOf(OldTheme.QualifiedNameString);
			}
			OldThemeNameCtl.SelectedIndex = ((index >= 0) ? index : 0);
		}

		private void ToThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The range check skips the -1 index that the combo reports after its items are
			// cleared.
			if (OldThemeVersionCtl.SelectedIndex >= 0 && OldThemeVersionCtl.SelectedIndex < OldThemeVersionCtl.Items.Count)
			{
				OldTheme = ((ThemeVersionItem)OldThemeVersionCtl.Items[OldThemeVersionCtl.SelectedIndex]).Theme;
			}
		}

		private void FromThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (NewThemeVersionCtl.SelectedIndex >= 0 && NewThemeVersionCtl.SelectedIndex < NewThemeVersionCtl.Items.Count)
			{
				NewTheme = ((ThemeVersionItem)NewThemeVersionCtl.Items[NewThemeVersionCtl.SelectedIndex]).Theme;
			}
		}

		private void FromThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The list is cleared first, so an unknown name or a missing theme leaves it empty and
			// NewTheme unchanged.
			NewThemeVersionCtl.Items.Clear();
			if (NewThemeNameCtl.SelectedIndex >= 0 && NewThemeNameCtl.SelectedIndex < NewThemeNameCtl.Items.Count)
			{
				string themeName = NewThemeNameCtl.Items[NewThemeNameCtl.SelectedIndex] as string;
				if (themeName != null)
				{
					Theme theme = Theme.Get(Context.Model, themeName);
					if (!(theme == null))
					{
						// Adds every version returned by GetVersionsDescendent in the order they
						// come back; a version that is not a Theme is added with a null Theme.
						IEnumerator<KBObject> enumerator = theme.GetVersionsDescendent().GetEnumerator();
						try
						{
							while (enumerator.MoveNext())
							{
								KBObject current = enumerator.Current;
								NewThemeVersionCtl.Items.Add(new ThemeVersionItem
								{
									Theme = (current as Theme)
								});
							}
						}
						finally
						{
							if (enumerator != null)
							{
								enumerator.Dispose();
							}
						}
						// Selects the first listed version, which raises the version combo's
						// change event.
						NewThemeVersionCtl.SelectedIndex = 0;
					}
				}
			}
		}

		private void ToThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			OldThemeVersionCtl.Items.Clear();
			if (OldThemeNameCtl.SelectedIndex >= 0 && OldThemeNameCtl.SelectedIndex < OldThemeNameCtl.Items.Count)
			{
				string themeName = OldThemeNameCtl.Items[OldThemeNameCtl.SelectedIndex] as string;
				if (themeName != null)
				{
					Theme theme = Theme.Get(Context.Model, themeName);
					if (!(theme == null))
					{
						IEnumerator<KBObject> enumerator = theme.GetVersionsDescendent().GetEnumerator();
						try
						{
							while (enumerator.MoveNext())
							{
								KBObject current = enumerator.Current;
								OldThemeVersionCtl.Items.Add(new ThemeVersionItem
								{
									Theme = (current as Theme)
								});
							}
						}
						finally
						{
							if (enumerator != null)
							{
								enumerator.Dispose();
							}
						}
						OldThemeVersionCtl.SelectedIndex = 0;
						// Copies the chosen reference name into the current-name combo, which can
						// refill the current version list through its own handler.
						NewThemeNameCtl.SelectedItem = OldThemeNameCtl.SelectedItem;
					}
				}
			}
		}

		private void ConfirmCtl_Click(object sender, EventArgs e)
		{
			// Resets DialogResult so a blank path keeps the form open instead of closing it.
			DialogResult = DialogResult.None;
			OutputFilePath = OutputFilePathCtl.Text;
			if (string.IsNullOrWhiteSpace(OutputFilePath))
			{
				MessageBox.Show("Please type in a file name.");
			}
			else
			{
				DialogResult = DialogResult.OK;
			}
		}

		private void CancelCtl_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void OpenSelectOutputFileCtl_Click(object sender, EventArgs e)
		{
			// Starts the save dialog at the stored OutputFilePath, not at the current text box
			// value.
			SelectOutputFileCtl.FileName = OutputFilePath;
			if (SelectOutputFileCtl.ShowDialog() == DialogResult.OK)
			{
				OutputFilePathCtl.Text = SelectOutputFileCtl.FileName;
			}
			// The Select button is designed with DialogResult.Cancel, so without this reset
			// clicking it would close the whole form.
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
