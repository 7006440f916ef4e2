/*
 * Dialog that holds a ConditionalThemeClasses result and a list of available class names, and
 * returns the result with an OK result through CloseDialog. The Browser property finds, only once,
 * a web browser object kept in the Tag of some control under the form. The developer-tools picture
 * box then uses that browser.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.Types;

namespace SELDAZO.Packages.Editors.UI.Editor
{
    public partial class ConditionalThemeClassesHTMLEditor : LanviRa.Utils.UI.K2BForm
    {
        public ConditionalThemeClasses Value { get; set; }
        public string[] AvailableClasses { get; set; }

        #region Private properties
        private LanviRa.Utils.UI.Controls.WebBrowser Browser
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
                // The flag is set before the search, so the tree walk runs only once even when no
                // browser is found; every later read then returns null.
                if (!m_browserLoaded)
                {
                    m_browserLoaded = true;
                    Stack<Control> nodes = new Stack<Control>();
                    nodes.Push(FindForm());
                    // Depth-first walk of the control tree from the form, stopping at the first
                    // control whose Tag is a browser.
                    while (nodes.Count > 0)
                    {
                        Control n = nodes.Pop();
                        if (!(n.Tag is LanviRa.Utils.UI.Controls.WebBrowser))
                            foreach (Control c in n.Controls)
                                nodes.Push(c);
                        else
                        {
                            m_browser = (LanviRa.Utils.UI.Controls.WebBrowser)n.Tag;
                            break;
                        }                        
                    }
                }
                return m_browser;
			}
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeveloperToolsCtl_Click(object sender, EventArgs e)
        {
            // The null check covers a form where no control's Tag holds a browser.
            Browser?.OpenDeveloperTools();
        }

        #region Public methods
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal void CloseDialog(ConditionalThemeClasses value)
		{
			// Value is set before the result and close, so a caller that sees OK can read the
			// chosen value.
			Value = value;
			DialogResult = DialogResult.OK;
			Close();
		}

		#endregion

		#region Overridden methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
        #endregion

        #region Windows Form Designer generated code

        [MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConditionalThemeClassesHTMLEditor));
            this.DeveloperToolsCtl = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.DeveloperToolsCtl)).BeginInit();
            this.SuspendLayout();
            this.DeveloperToolsCtl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.DeveloperToolsCtl.Image = (System.Drawing.Image)(resources.GetObject("DeveloperToolsCtl.Image"));
            this.DeveloperToolsCtl.Location = new System.Drawing.Point(561, 1);
            this.DeveloperToolsCtl.Name = "DeveloperToolsCtl";
            this.DeveloperToolsCtl.Size = new System.Drawing.Size(21, 22);
            this.DeveloperToolsCtl.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.DeveloperToolsCtl.TabIndex = 0;
            this.DeveloperToolsCtl.TabStop = false;
            this.DeveloperToolsCtl.Click += new System.EventHandler(this.DeveloperToolsCtl_Click);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(584, 361);
            this.Controls.Add(this.DeveloperToolsCtl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = (System.Drawing.Icon)(resources.GetObject("$this.Icon"));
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
