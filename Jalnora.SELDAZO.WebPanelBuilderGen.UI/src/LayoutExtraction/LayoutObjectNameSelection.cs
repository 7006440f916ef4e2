/*
 * Asks for the name of an extracted layout in a single-step wizard dialog. Next or Enter stores
 * the text as typed in ObjectName and closes with OK. Escape closes with Cancel and leaves
 * ObjectName unset, so callers should check DialogResult first.
 */
using LanviRa.Utils.UI.Icons;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.LayoutExtraction
{
	public class LayoutObjectNameSelection : Form
	{
		private string m_ObjectName;

		private IContainer components;

		private Label label11;

		private Label lbl_stepName;

		private PictureBox picture_icon;

		private TextBox txt_Name;

		private Button btn_Next;

		private Label label1;

		private Label lbl_stepHelpText;

		public string ObjectName
		{
			get
			{
				return this.m_ObjectName;
			}
		}

		public LayoutObjectNameSelection()
		{
			this.InitializeComponent();
			// The icon is set after InitializeComponent, which creates the picture box.
			this.picture_icon.Image = IconResolver.GetIconImage("SDDynamicLayout");
		}

		private void btn_Next_Click(object sender, EventArgs e)
		{
			this.ExcecuteNext();
		}

		private void ExcecuteNext()
		{
			this.m_ObjectName = this.txt_Name.Text;
			base.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Returning true marks Escape and Enter as handled, so the focused control never receives
		/// them; other keys follow normal processing.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			bool result;
			if (keyData == Keys.Escape)
			{
				base.DialogResult = DialogResult.Cancel;
				this.Close();
				result = true;
			}
			else
			{
				if (keyData == Keys.Return)
				{
					this.ExcecuteNext();
					result = true;
				}
				else
				{
					result = base.ProcessCmdKey(ref msg, keyData);
				}
			}
			return result;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label11 = new Label();
			this.lbl_stepName = new Label();
			this.picture_icon = new PictureBox();
			this.txt_Name = new TextBox();
			this.btn_Next = new Button();
			this.label1 = new Label();
			this.lbl_stepHelpText = new Label();
			((ISupportInitialize)this.picture_icon).BeginInit();
			base.SuspendLayout();
			this.label11.BorderStyle = BorderStyle.Fixed3D;
			this.label11.Location = new Point(16, 35);
			this.label11.Name = "label11";
			this.label11.Size = new Size(550, 2);
			this.label11.TabIndex = 23;
			this.lbl_stepName.AutoSize = true;
			this.lbl_stepName.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.lbl_stepName.Location = new Point(38, 12);
			this.lbl_stepName.Name = "lbl_stepName";
			this.lbl_stepName.Size = new Size(205, 20);
			this.lbl_stepName.TabIndex = 22;
			this.lbl_stepName.Text = "Step 1 - Select object name";
			this.picture_icon.Location = new Point(16, 14);
			this.picture_icon.Name = "picture_icon";
			this.picture_icon.Size = new Size(16, 16);
			this.picture_icon.TabIndex = 21;
			this.picture_icon.TabStop = false;
			this.txt_Name.Location = new Point(189, 184);
			this.txt_Name.Name = "txt_Name";
			this.txt_Name.Size = new Size(213, 20);
			this.txt_Name.TabIndex = 24;
			this.btn_Next.Location = new Point(493, 405);
			this.btn_Next.Name = "btn_Next";
			this.btn_Next.Size = new Size(75, 23);
			this.btn_Next.TabIndex = 25;
			this.btn_Next.Text = "Next";
			this.btn_Next.UseVisualStyleBackColor = true;
			this.btn_Next.Click += new EventHandler(this.btn_Next_Click);
			this.label1.AutoSize = true;
			this.label1.Location = new Point(146, 187);
			this.label1.Name = "label1";
			this.label1.Size = new Size(38, 13);
			this.label1.TabIndex = 26;
			this.label1.Text = "Name:";
			this.lbl_stepHelpText.Location = new Point(13, 336);
			this.lbl_stepHelpText.Name = "lbl_stepHelpText";
			this.lbl_stepHelpText.Size = new Size(555, 66);
			this.lbl_stepHelpText.TabIndex = 27;
			this.lbl_stepHelpText.Text = "This name will be used for the extracted layout.";
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(580, 434);
			base.Controls.Add(this.lbl_stepHelpText);
			base.Controls.Add(this.label1);
			base.Controls.Add(this.btn_Next);
			base.Controls.Add(this.txt_Name);
			base.Controls.Add(this.label11);
			base.Controls.Add(this.lbl_stepName);
			base.Controls.Add(this.picture_icon);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "LayoutObjectNameSelection";
			base.ShowIcon = false;
			base.SizeGripStyle = SizeGripStyle.Hide;
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Layout extraction wizard";
			((ISupportInitialize)this.picture_icon).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
