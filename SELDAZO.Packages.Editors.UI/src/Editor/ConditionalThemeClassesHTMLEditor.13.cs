/*
 * Shows a dialog that holds a ConditionalThemeClasses value and a list of available class names,
 * with a small picture button that opens developer tools for a hosted web browser. The browser is
 * found lazily by walking the form's control tree for a control whose Tag holds one, and the
 * result is cached after the first search. CloseDialog stores the result and closes with OK, so
 * Value holds the chosen classes once the dialog returns OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.FrameworkDE;
using Artech.Packages.Patterns.Objects;

using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls;
using Jalnora.SELDAZO.Common.Types;

namespace SELDAZO.Packages.Editors.UI.Editor
{
	public partial class ConditionalThemeClassesHTMLEditor : K2BForm
	{
		private ConditionalThemeClasses m_value;
		private string[] m_availableClasses;
		private LanviRa.Utils.UI.Controls.WebBrowser m_browser;
		private bool m_browserLoaded;
		private System.ComponentModel.IContainer components = null;

		public ConditionalThemeClasses Value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		public string[] AvailableClasses
		{
			get { return m_availableClasses; }
			set { m_availableClasses = value; }
		}

		/// <summary>
		/// Depth-first search with an explicit stack that starts at the containing form; the first
		/// control whose Tag is a WebBrowser wins, and its children are not searched further.
		/// </summary>
		private LanviRa.Utils.UI.Controls.WebBrowser Browser
		{
			get
			{
				if (m_browserLoaded)
					return m_browser;

				// Set before searching so the tree is walked at most once; if no browser is found,
				// every later read returns null.
				m_browserLoaded = true;
				Stack<Control> stack = new Stack<Control>();
				stack.Push(FindForm());

				while (stack.Count > 0)
				{
					// next control to look at is the top control in the stack
					Control control = stack.Pop();

					if (control.Tag is LanviRa.Utils.UI.Controls.WebBrowser)
					{
						m_browser = (LanviRa.Utils.UI.Controls.WebBrowser)control.Tag;
						break;
					}

					// look at this control's children
					foreach (Control child in control.Controls)
					{
						// push child onto the stack
						stack.Push(child);
					}
				}

				return m_browser;
			}
		}

		private void DeveloperToolsCtl_Click(object sender, EventArgs e) 
		{
			var browser = Browser;
			// Null when no control in the form carries a browser in its Tag.
			if (browser != null)
				browser.OpenDeveloperTools();
		}


		internal void CloseDialog(ConditionalThemeClasses value)
		{
			Value = value;
			// Setting DialogResult before Close makes a modal ShowDialog call return OK.
			DialogResult = DialogResult.OK;
			Close();
		}

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer generated code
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
            this.DeveloperToolsCtl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DeveloperToolsCtl.Location = new System.Drawing.Point(561, 1);
            this.DeveloperToolsCtl.Name = "DeveloperToolsCtl";
            this.DeveloperToolsCtl.Size = new System.Drawing.Size(21, 22);
            this.DeveloperToolsCtl.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.DeveloperToolsCtl.TabIndex = 0;
            this.DeveloperToolsCtl.TabStop = false;
            this.DeveloperToolsCtl.Image = ((System.Drawing.Image)(resources.GetObject("DeveloperToolsCtl.Image")));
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

		private PictureBox DeveloperToolsCtl;
	}
}
