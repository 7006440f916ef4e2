/*
 * Dialog form holding a ConditionalThemeClasses value and class names; it lazily finds an embedded
 * web browser in its control tree, opens that browser's developer tools on a picture-box click,
 * and closes with OK after storing a returned value.
 */
using LanviRa.Resources;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.Types;

namespace SELDAZO.Packages.Editors.UI.Editor
{
	public partial class ConditionalThemeClassesHTMLEditor : SELDAZOForm
	{

		public ConditionalThemeClasses  Value
		{
			get;
			set;
		}

		public string[] AvailableClasses
		{
			get;
			set;
		}

		private LanviRa.Utils.UI.Controls.WebBrowser Browser
		{
			get
			{
				if (!m_browserLoaded)
				{
					// Set before searching, so the walk runs once; if nothing matches, m_browser
					// stays null on every later call.
					m_browserLoaded = true;
					// Depth-first walk from the owning form; the first control whose Tag is a
					// WebBrowser wins.
					Stack<Control> stack = new Stack<Control>();
					stack.Push(FindForm());
					while (stack.Count > 0)
					{
						Control control = stack.Pop();
						if (control.Tag is LanviRa.Utils.UI.Controls.WebBrowser)
						{
							m_browser = (LanviRa.Utils.UI.Controls.WebBrowser)control.Tag;
							break;
						}
						foreach (Control control2 in control.Controls)
							stack.Push(control2);
					}
				}
				return m_browser;
			}
		}

		void DeveloperToolsCtl_Click(object sender, EventArgs e)
		{
			var browser = Browser;
			if (browser != null)
				browser.OpenDeveloperTools();
		}

		internal void CloseDialog(ConditionalThemeClasses value)
		{
			Value = value;
			DialogResult = DialogResult.OK;
			Close();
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



		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConditionalThemeClassesHTMLEditor));
			this.DeveloperToolsCtl = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.DeveloperToolsCtl)).BeginInit();
			this.SuspendLayout();
			// 
			// DeveloperToolsCtl
			// 
			this.DeveloperToolsCtl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.DeveloperToolsCtl.Image = ((System.Drawing.Image)(resources.GetObject("DeveloperToolsCtl.Image")));
			this.DeveloperToolsCtl.Location = new System.Drawing.Point(561, 1);
			this.DeveloperToolsCtl.Name = "DeveloperToolsCtl";
			this.DeveloperToolsCtl.Size = new System.Drawing.Size(21, 22);
			this.DeveloperToolsCtl.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.DeveloperToolsCtl.TabIndex = 0;
			this.DeveloperToolsCtl.TabStop = false;
			this.DeveloperToolsCtl.Click += new System.EventHandler(this.DeveloperToolsCtl_Click);
			// 
			// ConditionalThemeClassesHTMLEditor
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(584, 361);
			this.Controls.Add(this.DeveloperToolsCtl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConditionalThemeClassesHTMLEditor";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "Conditional Theme Classes";
			((System.ComponentModel.ISupportInitialize)(this.DeveloperToolsCtl)).EndInit();
			this.ResumeLayout(false);

		}
	}
}
