/*
 * Edits a ConditionalThemeClasses value in a dialog: CloseDialog stores the result in Value, sets
 * DialogResult to OK and closes the form. A developer-tools picture button opens the developer
 * tools of a WebBrowser found in the Tag of a control in this form's control tree. That lookup
 * runs once and is cached through m_browserLoaded.
 */
using Jalnora.SELDAZO.Common.Types;
using System.Collections.Generic;
using System.Windows.Forms;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls;
using WebBrowser = LanviRa.Utils.UI.Controls.WebBrowser;

namespace SELDAZO.Packages.Editors.UI.Editor
{
    public partial class ConditionalThemeClassesHTMLEditor : K2BForm
    {
        /// <summary>
        /// Assigned by CloseDialog just before the dialog closes with OK.
        /// </summary>
        public ConditionalThemeClasses Value { get; set; }

        /// <summary>
        /// Gets the browser, that's the WebPage control.
        /// </summary>
        /// <value>
        /// The browser.
        /// </value>
        private WebBrowser Browser
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                if (m_browserLoaded)
                {
                    return m_browser;
                }
                // The flag is set before searching, so a failed search is not repeated and later
                // calls return m_browser as it stands, possibly null.
                m_browserLoaded = true;
                // Depth-first walk of the control tree with an explicit stack. It starts at the
                // form and stops at the first control whose Tag holds a WebBrowser.
                Stack<Control> toVisit = new Stack<Control>();
                toVisit.Push(this.FindForm());
                while (toVisit.Count > 0)
                {
                    Control n = toVisit.Pop();
                    if (n.Tag is WebBrowser)
                    {
                        m_browser = (WebBrowser)n.Tag;
                        break;
                    }
                    // Children are pushed only when the current control's Tag is not a browser, so
                    // the search descends past non-matching controls.
                    foreach (Control o in n.Controls)
                        toVisit.Push(o);
                }
                return m_browser;
            }
        }

        /// <summary>
        /// Handles the Click event of the DeveloperToolsCtl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DeveloperToolsCtl_Click(object sender, System.EventArgs e)
        {
            // If no browser was found, the click does nothing.
            Browser?.OpenDeveloperTools();
        }

        public string[] AvailableClasses {get;set;}

        /// <summary>
        /// Close the dialog.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void CloseDialog(ConditionalThemeClasses value)
        {
            Value = value;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on explicit disposal, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Windows Form Designer generated code

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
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
