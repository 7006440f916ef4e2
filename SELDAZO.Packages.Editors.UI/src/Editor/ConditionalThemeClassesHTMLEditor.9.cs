/*
 * Dialog that holds an edited ConditionalThemeClasses value and a list of class names. The
 * developer-tools picture button reaches a WebBrowser found by searching the form's controls, then
 * opens its developer tools. CloseDialog stores the result, sets OK and closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils.UI.Controls;

namespace SELDAZO.Packages.Editors.UI.Editor
{
    public partial class ConditionalThemeClassesHTMLEditor : LanviRa.Utils.UI.SELDAZOForm
    {
		public ConditionalThemeClasses Value { get; set; }
		public string[] AvailableClasses { get; set; }
		LanviRa.Utils.UI.Controls.WebBrowser Browser {
			get {
				// The flag is set before searching, so a failed search is not repeated and a null
				// browser stays cached.
				if (!m_browserLoaded) {
					m_browserLoaded = true;
					Stack<Control> s = new Stack<Control>();
					s.Push(FindForm());

					while (s.Count > 0) {
						Control curr = s.Pop();
						// The stack gives a depth-first walk; the first control whose Tag holds a
						// WebBrowser wins.
						if (curr.Tag is LanviRa.Utils.UI.Controls.WebBrowser) {
							m_browser = (LanviRa.Utils.UI.Controls.WebBrowser)curr.Tag;
							break;
						} else
							foreach (Control c in curr.Controls)
								s.Push(c);
					}
				}
				return m_browser;
			}
		}
		void DeveloperToolsCtl_Click(object sender, EventArgs e)
		{
			LanviRa.Utils.UI.Controls.WebBrowser browser = Browser;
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
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConditionalThemeClassesHTMLEditor));
			DeveloperToolsCtl = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(DeveloperToolsCtl)).BeginInit();
			SuspendLayout();
			// 
			// DeveloperToolsCtl
			// 
			DeveloperToolsCtl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			DeveloperToolsCtl.Image = ((System.Drawing.Image)(resources.GetObject("DeveloperToolsCtl.Image")));
			DeveloperToolsCtl.Location = new System.Drawing.Point(561, 1);
			DeveloperToolsCtl.Name = "DeveloperToolsCtl";
			DeveloperToolsCtl.Size = new System.Drawing.Size(21, 22);
			DeveloperToolsCtl.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			DeveloperToolsCtl.TabIndex = 0;
			DeveloperToolsCtl.TabStop = false;
			DeveloperToolsCtl.Click += new System.EventHandler(DeveloperToolsCtl_Click);
			// 
			// ConditionalThemeClassesHTMLEditor
			// 
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			ClientSize = new System.Drawing.Size(584, 361);
			Controls.Add(DeveloperToolsCtl);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ConditionalThemeClassesHTMLEditor";
			ShowIcon = false;
			ShowInTaskbar = false;
			Text = "Conditional Theme Classes";
			((System.ComponentModel.ISupportInitialize)(DeveloperToolsCtl)).EndInit();
			ResumeLayout(false);
		}
	}
}
