/*
 * Shows a dialog for choosing two theme versions, a reference one and a current one, plus an
 * output file path. Callers can set NewTheme, OldTheme and OutputFilePath before showing it, and
 * read them back after it closes. On load, each name combo is matched to its theme's qualified
 * name. The name handlers fill a version combo from the model and select its first entry. The
 * version handlers write the chosen Theme back to OldTheme or NewTheme.
 */
using System;
using System.Windows.Forms;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Dates;
using LanviRa.Utils;


namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
	public	class FindDialog: LanviRa.Utils.UI.K2BForm
	{
        /// <summary>
        /// Set on load from the current version combo, and replaced by
        /// FromThemeVersionCtl_SelectedIndexChanged.
        /// </summary>
        public Theme NewTheme { get; set; }
        /// <summary>
        /// Set on load from the reference version combo, and replaced by
        /// ToThemeVersionCtl_SelectedIndexChanged.
        /// </summary>
        public Theme OldTheme { get; set; }
        public string OutputFilePath { get; set; }

		#region Designer code

		// class ThemeVersionItem
		private class ThemeVersionItem
		{
			/// <summary>
			/// The version list items keep the Theme object itself, so a selected item can be
			/// mapped back to a Theme without another lookup.
			/// </summary>
			public Theme Theme { get; set; }

			public override string ToString()
			{
				// The label is the version id followed by the name that KBObjectUtils returns for
				// that version. When that name is null, the local-time timestamp is used instead,
				// for example "3 - " plus the date.
				return Theme.VersionId.ToString() + " - " + (KBObjectUtils.GetCurrenInVersionNames(Theme) ?? DateHelper.ToLocalString(Theme.Timestamp));
			}
		}
		#region FindDialog_Load

		// FindDialog_Load method (Object, EventArgs) : Void
		private void FindDialog_Load(object sender, EventArgs e)
		{
			int selIndex;
			// The text box starts from the caller's path, so Confirm keeps that path unless the
			// user edits it.
			OutputFilePathCtl.Text = OutputFilePath;

		    if (NewTheme != null)
		    {
		        selIndex = NewThemeNameCtl.Items.IndexOf(NewTheme.QualifiedNameString);
		        // If the theme's qualified name is not among the items, IndexOf returns -1, so the
		        // first entry is selected instead.
		        if (selIndex < 0)
		            selIndex = 0;
		    }
		    else
		    {
		        selIndex = 0;
		    }
			
			NewThemeNameCtl.SelectedIndex = selIndex;

			if (OldTheme != null)
			{
				selIndex = OldThemeNameCtl.Items.IndexOf(OldTheme.QualifiedNameString);
			    if (selIndex < 0)
			        selIndex = 0;
			}
			else
			{
				selIndex = 0;
			}
				
			OldThemeNameCtl.SelectedIndex = selIndex;
		}

		#endregion
		
		#region ToThemeVersionCtl_SelectedIndexChanged

		// ToThemeVersionCtl_SelectedIndexChanged method (Object, EventArgs) : Void
		private void ToThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The bounds check skips the update when nothing is selected (index -1), so OldTheme
			// keeps its previous value.
			if (OldThemeVersionCtl.SelectedIndex >= 0 &&
			    OldThemeVersionCtl.SelectedIndex < OldThemeVersionCtl.Items.Count)
			{
			    OldTheme = ((ThemeVersionItem)OldThemeVersionCtl.Items[OldThemeVersionCtl.SelectedIndex]).Theme;
			}
		}
		
		#endregion
		
		#region FromThemeVersionCtl_SelectedIndexChanged

		// FromThemeVersionCtl_SelectedIndexChanged method (Object, EventArgs) : Void
		private void FromThemeVersionCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (NewThemeVersionCtl.SelectedIndex >= 0 &&
			    NewThemeVersionCtl.SelectedIndex < NewThemeVersionCtl.Items.Count)
			{
				NewTheme = ((ThemeVersionItem)NewThemeVersionCtl.Items[NewThemeVersionCtl.SelectedIndex]).Theme;
			}
		}

		#endregion

		#region FromThemeNameCtl_SelectedIndexChanged

		// FromThemeNameCtl_SelectedIndexChanged method (Object, EventArgs) : Void
		private void FromThemeNameCtl_SelectedIndexChanged (object sender, EventArgs e)
		{
			// Stale versions from the previous name are cleared first, so the list stays empty
			// when any of the early returns below is taken.
			NewThemeVersionCtl.Items.Clear();

			if (NewThemeNameCtl.SelectedIndex < 0 || NewThemeNameCtl.SelectedIndex >= NewThemeNameCtl.Items.Count)
				return;

			var objName = NewThemeNameCtl.Items[NewThemeNameCtl.SelectedIndex] as string;
			if (objName == null)
				return ;

			// The selected string is resolved against the current model, and a null result leaves
			// the version list empty.
			var theme = Theme.Get(Context.Model, objName);
			if (theme == null)
				return ;

			// The enumerator is walked by hand inside try/finally, so it is disposed even if
			// adding an item throws.
			var enumerator = theme.GetVersionsDescendent().GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					var themeVersion = enumerator.Current;
			       	NewThemeVersionCtl.Items.Add(new ThemeVersionItem { Theme = themeVersion as Theme });
				}
			}
			finally
			{
				enumerator.Dispose();
			}
			
			// Selecting the first entry defaults the choice to whichever version
			// GetVersionsDescendent yields first.
			NewThemeVersionCtl.SelectedIndex = 0;
		}

		#endregion

		#region ToThemeNameCtl_SelectedIndexChanged

		// ToThemeNameCtl_SelectedIndexChanged method (Object, EventArgs) : Void
		private void ToThemeNameCtl_SelectedIndexChanged (object sender, EventArgs e)
		{
			OldThemeVersionCtl.Items.Clear();

		    if (OldThemeNameCtl.SelectedIndex >= 0 &&
		        OldThemeNameCtl.SelectedIndex < OldThemeNameCtl.Items.Count)
		    {
				var objName = OldThemeNameCtl.Items[OldThemeNameCtl.SelectedIndex] as string;
				if (objName == null)
					return ;

				var theme = Theme.Get(Context.Model, objName);
				if (theme == null)
					return ;

				var enumerator = theme.GetVersionsDescendent().GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						var themeVersion = enumerator.Current;
				       	OldThemeVersionCtl.Items.Add(new ThemeVersionItem { Theme = themeVersion as Theme });
					}
				}
				finally
				{
					enumerator.Dispose();
				}
				
				OldThemeVersionCtl.SelectedIndex = 0;
				// The current-name combo is copied from the reference selection, so both sides
				// start on the same theme.
				NewThemeNameCtl.SelectedItem = OldThemeNameCtl.SelectedItem;
		    }
		}

		#endregion
		#region ConfirmCtl_Click

		// ConfirmCtl_Click method (Object, EventArgs) : Void
		private void ConfirmCtl_Click (object sender, EventArgs e)
		{
			// DialogResult is reset to None first, so a blank path leaves the form open instead of
			// closing it.
			DialogResult = DialogResult.None;
			OutputFilePath = OutputFilePathCtl.Text;
			if (string.IsNullOrWhiteSpace(OutputFilePath))
			{
				MessageBox.Show("Please type in a file name.");
				return ;
			}
			else
			{
				DialogResult = DialogResult.OK;
			}
		}

		#endregion

		#region CancelCtl_Click

		// CancelCtl_Click method (Object, EventArgs) : Void
		private void CancelCtl_Click (object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		#endregion

		#region OpenSelectOutputFileCtl_Click

		// OpenSelectOutputFileCtl_Click method (Object, EventArgs) : Void
		private void OpenSelectOutputFileCtl_Click(object sender, EventArgs e)
		{
			// The save dialog is seeded from the OutputFilePath property, not from the text box,
			// so unconfirmed edits are not shown there.
			SelectOutputFileCtl.FileName = OutputFilePath;
			if (SelectOutputFileCtl.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				OutputFilePathCtl.Text = SelectOutputFileCtl.FileName;
			}
			// The designer gives this button a DialogResult of Cancel, which would close the form.
			// Resetting it to None keeps the dialog open after the file is chosen.
			DialogResult = DialogResult.None;
		}
		#endregion
		
		#region Dispose
		protected override void Dispose(bool disposing)
		{
			// Only the components container is disposed here; the controls in Controls are
			// released by base.Dispose.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
		
		#region InitializeComponent

		/// <summary>
		/// AcceptButton and CancelButton below bind Enter to Confirm and Esc to Cancel. The save
		/// dialog adds .xml when the typed name has no extension.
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
			this.ConfirmCtl.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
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
			this.CancelCtl.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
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
		
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox NewThemeNameCtl;
		private System.Windows.Forms.ComboBox NewThemeVersionCtl;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox OldThemeNameCtl;
		private System.Windows.Forms.ComboBox OldThemeVersionCtl;
		private System.Windows.Forms.TextBox OutputFilePathCtl;
		private System.Windows.Forms.SaveFileDialog SelectOutputFileCtl;
		private System.Windows.Forms.Button ConfirmCtl;
		private System.Windows.Forms.Button OpenSelectOutputFileCtl;
		private System.Windows.Forms.Button CancelCtl;
		#endregion
		#endregion
	}
}
