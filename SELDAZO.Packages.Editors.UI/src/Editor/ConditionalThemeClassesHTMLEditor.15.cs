/*
 * Dialog that hands a ConditionalThemeClasses result to its caller through CloseDialog, and can
 * open developer tools for a web browser held in a control's Tag. That browser is found on first
 * use and cached.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils.UI;


namespace SELDAZO.Packages.Editors.UI.Editor
{
	public partial class ConditionalThemeClassesHTMLEditor : K2BForm
	{
		public ConditionalThemeClasses Value { get; set; }

		public string[] AvailableClasses { get; set; }

		private LanviRa.Utils.UI.Controls.WebBrowser Browser
		{
			get
			{
				if (!m_browserLoaded)
				{
					// Depth-first search with an explicit stack from the containing form; it stops
					// at the first control whose Tag holds a WebBrowser.
					Stack<Control> t = new Stack<Control>();
					t.Push(this.FindForm());

					while (t.Count > 0)
					{
						Control control = t.Pop();

						if (control.Tag is LanviRa.Utils.UI.Controls.WebBrowser)
						{
							m_browser = (LanviRa.Utils.UI.Controls.WebBrowser)control.Tag;
							break;
						}

						foreach (Control child in control.Controls)
							t.Push(child);
					}

					// Set even when nothing was found, so a failed search is not repeated and
					// Browser stays null.
					m_browserLoaded = true;
				}

				return m_browser;
			}
		}

		private void DeveloperToolsCtl_Click(object sender, EventArgs e)
		{
			// The null-conditional call makes the click do nothing when no browser was found.
			Browser?.OpenDeveloperTools();
		}

		internal void CloseDialog(ConditionalThemeClasses value)
		{
			Value = value;
			// Set before Close so a ShowDialog caller sees OK and can read Value.
			DialogResult = DialogResult.OK;

			this.Close();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}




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
