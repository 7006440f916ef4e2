/*
 * Shows a form where the user picks one of the model's themes and a changes file path, which the
 * caller reads from Theme and ChangesFilePath after the form closes with OK. The combo box holds
 * qualified names, and the selection handler turns the chosen name back into a Theme. Confirm
 * closes the form only when a path has been typed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
	/// <summary>
	/// Dialog that lets the user choose a theme changes file and the theme where the changes will be applied.
	/// </summary>
	public class ApplyDialog : SELDAZOForm
	{
		#region Public Properties

		/// <summary>
		/// The theme that will be updated.
		/// </summary>
		public Theme Theme { get; private set; }

		/// <summary>
		/// The theme changes file selected by the user.
		/// </summary>
		public string ChangesFilePath { get; set; }

		#endregion

		#region Constructor

		public ApplyDialog()
		{
			this.InitializeComponent();

			// Each theme is listed by its qualified name so that the selection handler can look it
			// up again with Theme.Get.
			foreach (Theme theme in Theme.GetAll(Context.Model))
			{
				this.ThemeNameCtl.Items.Add(theme.QualifiedNameString);
			}

			// The handler is subscribed after the list is filled, and no item is preselected, so
			// Theme stays null until the user picks one.
			this.ThemeNameCtl.SelectedIndexChanged += new System.EventHandler(this.ThemeNameCtl_SelectedIndexChanged);
		}

		#endregion

		#region UI Event Handlers

		private void ThemeNameCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// A combo box reports -1 when nothing is selected, so this check stops the lookup in
			// that case.
			if (this.ThemeNameCtl.SelectedIndex < 0 || this.ThemeNameCtl.SelectedIndex >= this.ThemeNameCtl.Items.Count)
				return;

			string itemName = this.ThemeNameCtl.Items[this.ThemeNameCtl.SelectedIndex] as string;
			if (itemName != null)
			{
				Theme theme = Theme.Get(Context.Model, itemName);
				if (theme != null)
				{
					this.Theme = theme;
				}
			}
		}

		private void ConfirmCtl_Click(object sender, EventArgs e)
		{
			// Setting None keeps the form open when the check fails, while setting OK at the end
			// closes it.
			this.DialogResult = DialogResult.None;
			this.ChangesFilePath = this.ChangesFilePathCtl.Text;

			if (string.IsNullOrWhiteSpace(this.ChangesFilePath))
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

		private void OpenSelectChangesFileCtl_Click(object sender, EventArgs e)
		{
			// Starts the picker at the path saved by the last Confirm click, not at the current
			// text box contents.
			this.SelectChangesFileCtl.FileName = this.ChangesFilePath;

			if (this.SelectChangesFileCtl.ShowDialog() == DialogResult.OK)
			{
				this.ChangesFilePathCtl.Text = this.SelectChangesFileCtl.FileName;
			}

			// The designer gives this button DialogResult.Cancel, so without this reset, choosing
			// a file would also close the form.
			this.DialogResult = DialogResult.None;
		}

		#endregion

		#region Dispose

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#endregion

		#region Designer Code

		private void InitializeComponent()
		{
			ThemeNameCtl = new ComboBox();
			label2 = new Label();
			ConfirmCtl = new Button();
			ChangesFilePathCtl = new TextBox();
			label3 = new Label();
			CancelCtl = new Button();
			OpenSelectChangesFileCtl = new Button();
			SelectChangesFileCtl = new OpenFileDialog();

			SuspendLayout();
			//
			// ThemeNameCtl
			//
			ThemeNameCtl.DropDownStyle = ComboBoxStyle.DropDownList;
			ThemeNameCtl.FormattingEnabled = true;
			ThemeNameCtl.Location = new System.Drawing.Point(6, 15);
			ThemeNameCtl.Name = "ThemeNameCtl";
			ThemeNameCtl.Size = new System.Drawing.Size(239, 21);
			ThemeNameCtl.TabIndex = 0;
			//
			// label2
			//
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(4, 1);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(40, 13);
			label2.TabIndex = 0;
			label2.Text = "Theme";
			//
			// ConfirmCtl
			//
			ConfirmCtl.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			ConfirmCtl.Location = new System.Drawing.Point(170, 88);
			ConfirmCtl.Name = "ConfirmCtl";
			ConfirmCtl.Size = new System.Drawing.Size(75, 23);
			ConfirmCtl.TabIndex = 3;
			ConfirmCtl.Text = "Confirm";
			ConfirmCtl.UseVisualStyleBackColor = true;
			ConfirmCtl.Click += new System.EventHandler(this.ConfirmCtl_Click);
			//
			// ChangesFilePathCtl
			//
			ChangesFilePathCtl.Location = new System.Drawing.Point(6, 53);
			ChangesFilePathCtl.Name = "ChangesFilePathCtl";
			ChangesFilePathCtl.Size = new System.Drawing.Size(239, 20);
			ChangesFilePathCtl.TabIndex = 1;
			//
			// label3
			//
			label3.AutoSize = true;
			label3.Location = new System.Drawing.Point(4, 38);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(65, 13);
			label3.TabIndex = 10;
			label3.Text = "Changes file";
			//
			// CancelCtl
			//
			CancelCtl.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			CancelCtl.DialogResult = DialogResult.Cancel;
			CancelCtl.Location = new System.Drawing.Point(251, 88);
			CancelCtl.Name = "CancelCtl";
			CancelCtl.Size = new System.Drawing.Size(75, 23);
			CancelCtl.TabIndex = 4;
			CancelCtl.Text = "Cancel";
			CancelCtl.UseVisualStyleBackColor = true;
			CancelCtl.Click += new System.EventHandler(this.CancelCtl_Click);
			//
			// OpenSelectChangesFileCtl
			//
			OpenSelectChangesFileCtl.DialogResult = DialogResult.Cancel;
			OpenSelectChangesFileCtl.Location = new System.Drawing.Point(251, 53);
			OpenSelectChangesFileCtl.Name = "OpenSelectChangesFileCtl";
			OpenSelectChangesFileCtl.Size = new System.Drawing.Size(75, 23);
			OpenSelectChangesFileCtl.TabIndex = 2;
			OpenSelectChangesFileCtl.Text = "Select";
			OpenSelectChangesFileCtl.UseVisualStyleBackColor = true;
			OpenSelectChangesFileCtl.Click += new System.EventHandler(this.OpenSelectChangesFileCtl_Click);
			//
			// SelectChangesFileCtl
			//
			SelectChangesFileCtl.FileName = "openFileDialog1";
			SelectChangesFileCtl.Filter = "Xml|*.xml|All|*.*";
			SelectChangesFileCtl.Title = "Select Theme Changes File";
			//
			// ApplyDialog
			//
			AcceptButton = ConfirmCtl;
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = CancelCtl;
			ClientSize = new System.Drawing.Size(331, 113);
			Controls.Add(OpenSelectChangesFileCtl);
			Controls.Add(CancelCtl);
			Controls.Add(label3);
			Controls.Add(ChangesFilePathCtl);
			Controls.Add(ConfirmCtl);
			Controls.Add(label2);
			Controls.Add(ThemeNameCtl);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ApplyDialog";
			ShowInTaskbar = false;
			Text = "Apply Theme Changes";
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion

		private ComboBox ThemeNameCtl;
		private Label label2;
		private Button ConfirmCtl;
		private TextBox ChangesFilePathCtl;
		private Label label3;
		private Button CancelCtl;
		private Button OpenSelectChangesFileCtl;
		private OpenFileDialog SelectChangesFileCtl;
		private IContainer components = null;
	}
}
