/*
 * Dialog form that holds a ConditionalThemeClasses value being edited, plus the class names
 * offered for it. A picture button opens developer tools on a WebBrowser found by searching the
 * form's control tree for a Tag holding one. CloseDialog stores the chosen value and closes with
 * an OK result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LanviRa.Utils.UI;
using LanviRa.Utils.Helpers.UI;

using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.Helpers;
using WebBrowser = LanviRa.Utils.UI.Controls.WebBrowser;

namespace SELDAZO.Packages.Editors.UI.Editor
{
	public partial class ConditionalThemeClassesHTMLEditor : K2BForm
	{
		// Properties.
		public ConditionalThemeClasses Value { get; set; }
		public string[] AvailableClasses { get; set; }
		
		private WebBrowser Browser
		{
			get
			{
				if (m_browser == null)
				{
					// The search runs at most once: m_browserLoaded keeps a failed search from
					// repeating, so a null result stays cached.
					if (!m_browserLoaded)
					{
						// For each of the controls up the hierarchy.
						Stack<Control> controlsToCheck = new Stack<Control>();
						// Depth-first walk from the form that checks each control's Tag, pushes
						// its children, and stops at the first match or when the stack empties.
						for (Control dialog = FindForm(); ; dialog = controlsToCheck.Pop())
						{
							if ((m_browser = dialog.Tag as WebBrowser) != null) break;
							foreach (Control control in dialog.Controls) controlsToCheck.Push(control);
							if (controlsToCheck.Count <= 0) break;
						}
					}
					m_browserLoaded = true;
				}
				return m_browser;
			}
		}

		private void DeveloperToolsCtl_Click(object sender, EventArgs e)
		{
			WebBrowser browser = Browser;
			// If no browser was found, the click does nothing.
			if (browser == null) return;
			browser.OpenDeveloperTools();
		}

		// Methods.

		internal void CloseDialog(ConditionalThemeClasses value)
		{
			// Set before closing so the caller can read it after the dialog returns OK.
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

		#region Código generado por el Diseñador de Windows Forms
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConditionalThemeClassesHTMLEditor));
			this.DeveloperToolsCtl = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.DeveloperToolsCtl)).BeginInit();
			this.SuspendLayout();
			//
			// DeveloperToolsCtl
			//
            this.DeveloperToolsCtl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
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
		#endregion
	}
}
