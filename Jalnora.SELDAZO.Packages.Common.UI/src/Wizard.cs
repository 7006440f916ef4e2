/*
 * A step-by-step dialog in which each tab page of PagesContainer is matched by position with a
 * WizardStepControl in StepsTableCtl, and every navigation method reads both collections at the
 * same index. Before moving, the handlers call EnableDisablePages, which marks each step enabled
 * or disabled from its page's Applies predicate. Next, Finish and step clicks fire OnSkiped for
 * the pages they jump over. Each change of the selected tab runs FixNavigationControls, which
 * recolours the header, sets the buttons and calls the new page's OnActivate. Closing goes through
 * FormClosing, where the Form callbacks can refuse the close.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using LanviRa.Utils.UI.Controls;

namespace Jalnora.SELDAZO.Packages.Common.UI
{
	public class Wizard : Form
	{
		private string _title;
		public readonly WizardForm Form;

		public string Title
		{
			get { return _title; }
			set
			{
				_title = value;
				// A null title becomes an empty caption, so Text is never set to null.
				if (_title == null)
					this.Text = "";
				else
					this.Text = _title;
			}
		}

		#region Colors

		/// <summary>
		/// Used by SetSelectedColors and SetUnselectedColors for both the step number background
		/// and the step text colour.
		/// </summary>
		static Color wscSelectedColor = ColorTranslator.FromHtml("#0266a0");
		static Color wscUnselectedColor = ColorTranslator.FromHtml("#8C8C8C");
		/// <summary>
		/// New step controls start at this size, and their minimum width keeps auto-sized columns
		/// at least 150 wide.
		/// </summary>
		static int wscMinWidth = 150;
		static int wscHeight = 22;

		static string wscFontFamily = "Arial";
		static float wscFontSize = 9.75f;
		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button Cancel;
		private System.Windows.Forms.Button Finish;
		private System.Windows.Forms.Button Next;
		private System.Windows.Forms.Button Back;
		public K2BT_TabControl PagesContainer;
		private HorizontalLine TitleSeparatorLine;
		private System.Windows.Forms.TableLayoutPanel StepsTableCtl;
		private LanviRa.Utils.UI.Controls.WizardStepControl wizardStepControl1;
		
		private Wizard()
		{
			InitializeComponent();
			// Starting at Abort means a close that sets no other result takes the OnCancel branch
			// in FormClosing.
			this.DialogResult = DialogResult.Abort;
			return;
		}

		private void Back_Click(object sender, EventArgs e)
		{
			EnableDisablePages();
			int position = PagesContainer.SelectedIndex;
			// Walks left to the nearest enabled step: from 3, with step 2 disabled and step 1
			// enabled, it lands on 1. If no earlier step is enabled, it stops at 0 even when that
			// step is disabled.
			while (position > 0)
			{
				position--;
				if (((WizardStepControl)StepsTableCtl.Controls[position]).Enabled)
					break;
			}
			PagesContainer.SelectedIndex = position;
		}

		private void Next_Click(object sender, EventArgs e)
		{
			// The index is read before EnableDisablePages, so the search starts from the page the
			// user is on.
			int currentPageIndex = PagesContainer.SelectedIndex;
			EnableDisablePages();
			if (PagesContainer.SelectedIndex >= PagesContainer.TabCount)
				return;

			// Find next page
			for (int i = currentPageIndex + 1; i < PagesContainer.Controls.Count; i++)
			{
				// The first enabled page after the current one is selected. Each disabled page
				// passed on the way gets OnSkiped: from 0, with page 1 disabled, page 1 is skipped
				// and page 2 is selected. If no later page is enabled, every remaining page is
				// skipped and the selection stays.
				if (((WizardStepControl)StepsTableCtl.Controls[i]).Enabled)
				{
					PagesContainer.SelectedIndex = i;
					return;
				}
				WizardPageEvent skipPage = ((WizardPage)PagesContainer.TabPages[i]).OnSkiped;
				if (skipPage != null)
				{
					skipPage();
				}
			}
		}

		private void Finish_Click(object sender, EventArgs e)
		{
			int pageIndex;
			int currentPageIndex = PagesContainer.SelectedIndex;
			EnableDisablePages();
			int lastPageIndex = PagesContainer.TabPages.Count - 1;
			// Every page after the current one gets OnSkiped, whether or not it is enabled.
			for (pageIndex = currentPageIndex + 1; pageIndex <= lastPageIndex; pageIndex++)
			{
				WizardPageEvent skipPage = ((WizardPage)PagesContainer.TabPages[pageIndex]).OnSkiped;
				if (skipPage != null)
				{
					skipPage();
				}
			}
			this.DialogResult = DialogResult.OK;
			Close();
		}

		private void Cancel_Click(object sender, EventArgs e)
		{
			// The designer also gives this button the Cancel result. Both Cancel and Abort lead to
			// OnCancel.
			this.DialogResult = DialogResult.Abort;
			Close();
		}

		private void FixNavigationControls()
		{
			int i = 0;
			WizardPage ctl;

			/**Update Page Header Controls*/
			foreach (LanviRa.Utils.UI.Controls.WizardStepControl sctl in StepsTableCtl.Controls)
			{
				// i counts header steps in order, so the step at the selected tab's position gets
				// the selected colours.
				if (i == PagesContainer.SelectedIndex)
					SetSelectedColors(sctl);
				else
					SetUnselectedColors(sctl);
				i++;
			}

			this.CancelButton = Cancel;

			if (PagesContainer.SelectedIndex > 0)
				Back.Enabled = true;
			else
				Back.Enabled = false;
			// Next stays enabled on any page before the last, even if all later steps are
			// disabled.
			if (PagesContainer.SelectedIndex < PagesContainer.TabCount - 1)
				Next.Enabled = true;
			else
				Next.Enabled = false;

			if ((ctl = PagesContainer.SelectedTab as WizardPage) != null)
			{
				if (ctl.OnActivate != null)
				{
					ctl.OnActivate();
				}
			}

			// Enter triggers Next until the last page, then Finish.
			if (Next.Enabled)
				this.AcceptButton = Next;
			else
				this.AcceptButton = Finish;
		}

		private void Wizard_Load(object sender, EventArgs e)
		{
			this.BackColor = ColorTranslator.FromHtml("#f7f7f7");
			// Runs the availability check and the header, button and OnActivate setup for the
			// first page without needing a selection change.
			EnableDisablePages();
			FixNavigationControls();
		}

		private void Wizard_FormClosing(object sender, FormClosingEventArgs e)
		{
			bool valid;
			switch (this.DialogResult)
			{
				case DialogResult.OK:
					// A false return from OnFinish or OnCancel keeps the dialog open. Other
					// results close without asking.
					valid = (Form.OnFinish != null) ? Form.OnFinish() : true;
					break;

				case DialogResult.Cancel:
				case DialogResult.Abort:
					valid = (Form.OnCancel != null) ? Form.OnCancel() : true;
					break;

				default:
					valid = true;
					break;
			}

			/**Cancel das chamadas ao evento FormClosed do dialog*/
			e.Cancel = !valid;
		}

		/*==============================wizard logic==============================*/
		private void EnableDisablePages()
		{
			int ix = 0;
			foreach (WizardPage ctl in PagesContainer.TabPages)
			{
				// A page with no Applies predicate always counts as applicable.
				if (ctl.Applies != null && !ctl.Applies())
					((WizardStepControl)(StepsTableCtl.Controls[ix])).Enabled = false;
				else
					((WizardStepControl)(StepsTableCtl.Controls[ix])).Enabled = true;

				ix++;
			}
		}

		private void AddToStepsTableCtl(WizardPage wizardPage)
		{
			// The new column's index is both the table column and the step number minus one, so
			// the third column added shows "3".
			int ix = (StepsTableCtl.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize)));
			WizardStepControl wsc = StepsTableItem();
			//Copying Wizard StepsNoAndText
			wsc.StepNo = (ix + 1).ToString();
			wsc.Text = wizardPage.Text;
			// The Tag links the step back to its page so Step_Click can find the page's tab index.
			wsc.Tag = wizardPage;
			wsc.Enabled = true;

			/**
			 * Adding to the table, the collums are aligned to the left. **/
			StepsTableCtl.Controls.Add(wsc, ix, 0);
		}

		private WizardStepControl StepsTableItem()
		{
			WizardStepControl wsc = new WizardStepControl();

			//Default settings
			wsc.ForeColor = Color.White;
			wsc.StepNoFont = new System.Drawing.Font(wscFontFamily, wscFontSize, FontStyle.Bold);
			wsc.StepTextPaddingLeft = 10;
			wsc.Size = new System.Drawing.Size(wscMinWidth, wscHeight);
			wsc.MinimumSize = new System.Drawing.Size(wscMinWidth, 0);

			//Events---
			wsc.Click += (sender, e) => Step_Click(wsc);
			wsc.StepTextFont = wsc.StepNoFont;
			SetUnselectedColors(wsc);
			return wsc;
		}

		private void SetSelectedColors(WizardStepControl ctl)
		{
			ctl.StepNoBackColor =
				ctl.StepTextForeColor =
				wscSelectedColor;
		}

		private void SetUnselectedColors(WizardStepControl ctl)
		{
			ctl.StepNoBackColor =
				ctl.StepTextForeColor =
				wscUnselectedColor;
		}

		#region Clicks
		private void Step_Click(WizardStepControl button)
		{
			WizardPage wp = button.Tag as WizardPage;
			int pos = PagesContainer.TabPages.IndexOf(wp);

			ChangeCurrentPage(pos);
			return;
		}

		private void PagesContainer_SelectedIndexChanged(object sender, EventArgs e)
		{
			FixNavigationControls();
			return;
		}

		private void ChangeCurrentPage(int position)
		{
			// Clicking the step that is already shown does nothing. A click on a disabled step is
			// ignored below.
			if (position == PagesContainer.SelectedIndex)
				return;

			EnableDisablePages();
			if (!((WizardStepControl)StepsTableCtl.Controls[position]).Enabled)
				return;

			// Only forward jumps skip pages: from 1 to 4, pages 2 and 3 get OnSkiped. For a
			// backward jump the start is past the end, so the loop does not run.
			int firstPageToSkip = PagesContainer.SelectedIndex + 1;
			int lastPageToSkip = PagesContainer.TabPages.IndexOf((PagesContainer.TabPages[position] as WizardPage));
			for (int j = firstPageToSkip; j < lastPageToSkip; j++)
			{
				WizardPageEvent skipPage = (PagesContainer.TabPages[j] as WizardPage).OnSkiped;
				if (skipPage != null)
				{
					skipPage();
				}
			}
			PagesContainer.SelectedIndex = position;
			return;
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

		#endregion Dispose

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(Wizard));
			this.Cancel = new System.Windows.Forms.Button();
			this.Finish = new System.Windows.Forms.Button();
			this.Next = new System.Windows.Forms.Button();
			this.Back = new System.Windows.Forms.Button();
			this.PagesContainer = new K2BT_TabControl();
			this.TitleSeparatorLine = new HorizontalLine();
			this.StepsTableCtl = new System.Windows.Forms.TableLayoutPanel();
			this.wizardStepControl1 = new LanviRa.Utils.UI.Controls.WizardStepControl();
			this.StepsTableCtl.SuspendLayout();
			this.SuspendLayout();
			// 
			// Cancel
			// 
			resources.ApplyResources(this.Cancel, "Cancel");
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Name = "Cancel";
			this.Cancel.UseVisualStyleBackColor = true;
			this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
			// 
			// Finish
			// 
			resources.ApplyResources(this.Finish, "Finish");
			this.Finish.Name = "Finish";
			this.Finish.UseVisualStyleBackColor = true;
			this.Finish.Click += new System.EventHandler(this.Finish_Click);
			// 
			// Next
			// 
			resources.ApplyResources(this.Next, "Next");
			this.Next.Name = "Next";
			this.Next.UseVisualStyleBackColor = true;
			this.Next.Click += new System.EventHandler(this.Next_Click);
			// 
			// Back
			// 
			resources.ApplyResources(this.Back, "Back");
			this.Back.Name = "Back";
			this.Back.UseVisualStyleBackColor = true;
			this.Back.Click += new System.EventHandler(this.Back_Click);
			// 
			// PagesContainer
			// 
			resources.ApplyResources(this.PagesContainer, "PagesContainer");
			this.PagesContainer.Name = "PagesContainer";
			this.PagesContainer.SelectedIndex = 0;
			this.PagesContainer.SelectedIndexChanged += new System.EventHandler(this.PagesContainer_SelectedIndexChanged);
			// 
			// TitleSeparatorLine
			// 
			resources.ApplyResources(this.TitleSeparatorLine, "TitleSeparatorLine");
			this.TitleSeparatorLine.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(194)))), ((int)(((byte)(194)))), ((int)(((byte)(194)))));
			this.TitleSeparatorLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.TitleSeparatorLine.LineColor = System.Drawing.Color.FromArgb(((int)(((byte)(194)))), ((int)(((byte)(194)))), ((int)(((byte)(194)))));
			this.TitleSeparatorLine.Name = "TitleSeparatorLine";
			// 
			// StepsTableCtl
			// 
			resources.ApplyResources(this.StepsTableCtl, "StepsTableCtl");
			this.StepsTableCtl.Controls.Add(this.wizardStepControl1, 0, 0);
			this.StepsTableCtl.Name = "StepsTableCtl";
			// 
			// wizardStepControl1
			// 
			resources.ApplyResources(this.wizardStepControl1, "wizardStepControl1");
			this.wizardStepControl1.Name = "wizardStepControl1";
			this.wizardStepControl1.StepNo = "1";
			this.wizardStepControl1.StepNoBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(140)))), ((int)(((byte)(140)))), ((int)(((byte)(140)))));
			this.wizardStepControl1.StepNoFont = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.wizardStepControl1.StepNoForeColor = System.Drawing.Color.White;
			this.wizardStepControl1.StepTextBackColor = System.Drawing.Color.White;
			this.wizardStepControl1.StepTextFont = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.wizardStepControl1.StepTextForeColor = System.Drawing.Color.DarkGray;
			this.wizardStepControl1.StepTextPaddingLeft = 10;
			// 
			// Wizard
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.CancelButton = this.Cancel;
			this.Controls.Add(this.StepsTableCtl);
			this.Controls.Add(this.TitleSeparatorLine);
			this.Controls.Add(this.Back);
			this.Controls.Add(this.Next);
			this.Controls.Add(this.Finish);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.PagesContainer);
			this.Name = "Wizard";
			this.ShowInTaskbar = false;
			this.FormClosing += new FormClosingEventHandler(this.Wizard_FormClosing);
			this.Load += new System.EventHandler(this.Wizard_Load);
			this.StepsTableCtl.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion 
		/// <summary>
		/// A tab control that swallows one window message outside design mode and ignores Ctrl+Tab,
		/// so page changes go through the wizard's own navigation.
		/// </summary>
		public class K2BT_TabControl : TabControl
		{
			protected override void WndProc(ref Message m)
			{
				if (m.Msg == 0x1328 && !this.DesignMode)
				{
					m.Result = (IntPtr)1;
					return;
				}
				base.WndProc(ref m);
			}
			protected override void OnKeyDown(KeyEventArgs e)
			{
				// Only the Control flag is checked, so Ctrl+Shift+Tab is dropped as well.
				if (e.Control && e.KeyCode == Keys.Tab)
					return;
				base.OnKeyDown(e);
			}
		}
	}
}
