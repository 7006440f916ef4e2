/*
 * Shows a pattern-instance generator wizard in a tool-window form. Each constructor builds the
 * designer controls, then gives a wizard container a new web browser bound to this form plus the
 * instance or instance element. ApplyOption forwards to that container. A top-right icon opens
 * browser developer tools, found lazily by searching the control tree.
 */
using System;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.GXplorer.Common;
using System.Collections.Generic;
using Artech.Common;
using GarmeLin.GarroTix.InstanceGeneratorWizard;

namespace GarmeLin.GarroTix
{
	public partial class InstanceGeneratorWizardForm : Form
	{
		private LanviRa.Utils.UI.Controls.WebBrowser m_browser;
		private bool m_browserLoaded;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox DeveloperToolsCtl;
		// The wizard the form shows.
		private InstanceGeneratorWizardContainer wizardContainer;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="instance"></param>
		public InstanceGeneratorWizardForm(PatternInstance instance)
		{
			InitializeComponent();

			wizardContainer = new InstanceGeneratorWizardContainer(new LanviRa.Utils.UI.Controls.WebBrowser(this), instance);
			// Only this constructor hides the developer-tools icon; the element constructor leaves
			// it visible.
			DeveloperToolsCtl.Visible = false;
		}
		public InstanceGeneratorWizardForm(PatternInstanceElement patternInstanceElement)
		{
			InitializeComponent();

			wizardContainer = new InstanceGeneratorWizardContainer(new LanviRa.Utils.UI.Controls.WebBrowser(this), patternInstanceElement);
		}

		public void ApplyOption()
		{
			wizardContainer.ApplyOption();
		}

		private LanviRa.Utils.UI.Controls.WebBrowser Browser
		{
			get
			{
				if (!m_browserLoaded)
				{
					// Set before searching, so a failed search runs once and later reads return
					// null at once.
					m_browserLoaded = true;
					// Depth-first walk from FindForm(); the first control whose Tag holds a
					// browser wins.
					Stack<Control> c = new Stack<Control>();
					c.Push(FindForm());
					while (c.Count > 0)
					{
						Control ctl = c.Pop();
						if (ctl.Tag is LanviRa.Utils.UI.Controls.WebBrowser)
						{
							m_browser = (LanviRa.Utils.UI.Controls.WebBrowser)ctl.Tag;
							break;
						}

						foreach (Control child in ctl.Controls)
							c.Push(child);
					}
				}

				return m_browser;
			}
		}

		private void DeveloperToolsCtl_Click(object sender, EventArgs e)
		{
			// Null when no control's Tag held a browser; the click then does nothing.
			if (Browser != null)
				Browser.OpenDeveloperTools();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstanceGeneratorWizardForm));
			this.DeveloperToolsCtl = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.DeveloperToolsCtl)).BeginInit();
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
			// InstanceGeneratorWizardForm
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
	}
}
