/*
 * Shows a form holding a Container built around a WebBrowser bound to this form, plus a small
 * image button that opens developer tools for whichever browser it finds in its own control tree.
 * The button is created hidden. The browser is found by searching the control tree on first use,
 * and the result is cached. DropTmpDomains is passed straight to the container.
 */
using LanviRa.Utils.UI.Controls;
using System.Windows.Forms;
using WebBrowser = LanviRa.Utils.UI.Controls.WebBrowser;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class WizardForm : Form
	{
		#region Class Members

		private System.ComponentModel.IContainer components;
		private Container wizardContainer = null;
		private PictureBox DeveloperToolsCtl;
		private WebBrowser m_browser;
		/// <summary>
		/// Set before the search runs, so the tree walk happens at most once; if nothing was found,
		/// m_browser stays null from then on.
		/// </summary>
		private bool m_browserLoaded = false;
		#endregion

		#region Constructor
		public WizardForm()
		{
			InitializeComponent();
            wizardContainer = new Container(new WebBrowser(this));
			DeveloperToolsCtl.Visible = false;
		}
		#endregion

		#region Browser
		private WebBrowser Browser
		{
			get
			{
				if (!m_browserLoaded)
				{
					m_browserLoaded = true;
					// Depth-first walk starting at the form (FindForm returns the form itself
					// here). It stops at the first control whose Tag holds a WebBrowser.
					System.Collections.Generic.Stack<System.Windows.Forms.Control> controlStack = new System.Collections.Generic.Stack<Control>();
					controlStack.Push(FindForm());

					while (controlStack.Count > 0)
					{
						System.Windows.Forms.Control curControl = controlStack.Pop();

						if (curControl.Tag is WebBrowser)
						{
							m_browser = (WebBrowser)curControl.Tag;
							break;
						}

						foreach (System.Windows.Forms.Control c in curControl.Controls)
						{
							controlStack.Push(c);
						}
					}
				}
				return m_browser;
			}
		}
		#endregion

		#region Public Methods

		public void DropTmpDomains()
		{
			wizardContainer.DropTmpDomains();
		}

		#endregion

		#region Events For Controls
		private void DeveloperToolsCtl_Click(object sender, System.EventArgs e)
		{
			// Does nothing when the search found no tagged control.
			Browser?.OpenDeveloperTools();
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

		#region Component Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardForm));
			this.DeveloperToolsCtl = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)this.DeveloperToolsCtl).BeginInit();
			this.SuspendLayout();
			// 
			// DeveloperToolsCtl
			// 
			this.DeveloperToolsCtl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.DeveloperToolsCtl.Image = ((System.Drawing.Image)(resources.GetObject("DeveloperToolsCtl.Image")));
			this.DeveloperToolsCtl.Location = new System.Drawing.Point(1105, 1);
			this.DeveloperToolsCtl.Name = "DeveloperToolsCtl";
			this.DeveloperToolsCtl.Size = new System.Drawing.Size(21, 22);
			this.DeveloperToolsCtl.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.DeveloperToolsCtl.TabIndex = 0;
			this.DeveloperToolsCtl.TabStop = false;
			this.DeveloperToolsCtl.Click += new System.EventHandler(this.DeveloperToolsCtl_Click);
			// 
			// WizardForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1128, 552);
			this.Controls.Add(this.DeveloperToolsCtl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WizardForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.DeveloperToolsCtl)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}

}
