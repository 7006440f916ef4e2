/*
 * A dialog that edits a ConditionalThemeClasses value and offers a list of class names to pick
 * from. On the first click of the corner picture box, it searches the owning form's control tree
 * for a control whose Tag holds a WebBrowser, caches the result, and opens that browser's
 * developer tools. CloseDialog stores the chosen value and closes the form with OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.FrameworkDE.Editor;
using Jalnora.SELDAZO.Common.Types;

using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls;

using WebBrowser = LanviRa.Utils.UI.Controls.WebBrowser;

namespace SELDAZO.Packages.Editors.UI.Editor
{
    public partial class ConditionalThemeClassesHTMLEditor : SELDAZOForm
    {
        #region Properties

        /// <summary>
        /// Edited result; CloseDialog overwrites it just before the dialog closes.
        /// </summary>
        public ConditionalThemeClasses Value { get; set; }

        public string[] AvailableClasses { get; set; }

        #endregion

        #region Methods

        private WebBrowser Browser
        {
            get
            {
                // The search runs only once: the flag is set before searching, so a failed search
                // is not repeated and m_browser stays null from then on.
                if(!m_browserLoaded)
                {
                    //mark as loaded even if not found
                    m_browserLoaded = true; 

                    // Initialize the stack
                    Stack<Control> stack = new Stack<Control>();

                    // Add the owner form to the stack
                    stack.Push(FindForm());

                    // Loop until the stack is empty
                    while (stack.Count > 0)
                    {
                        // Depth-first walk starting at the form; the first control whose Tag is a
                        // WebBrowser wins and ends the search.
                        var control = stack.Pop();
                        if (control.Tag is WebBrowser)
                        {
                            m_browser = (WebBrowser)control.Tag;
                            break;
                        }

                        // Push the content controls to the stack
                        foreach (Control contentControl in control.Controls)
                        {
                            stack.Push(contentControl);
                        }
                    }
                }
                return m_browser;
            }
        }

        private void DeveloperToolsCtl_Click(object sender, EventArgs e)
        {
            // Browser is null when no control carried a WebBrowser in its Tag, and the click then
            // does nothing.
            WebBrowser browser = Browser;
            // Open developer tools
            if (browser != null)            
                browser.OpenDeveloperTools();
        }

        internal void CloseDialog(ConditionalThemeClasses value)
        {
            Value = value;
            // DialogResult is set before Close so that a ShowDialog caller sees OK and can read
            // Value.
            DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        #endregion

        #region WinForms generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit Dispose, not during
            // finalization.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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

        #endregion

    }
}
