/*
 * A tool-window dialog for editing a ConditionalThemeClasses value, with the candidate class names
 * passed in through AvailableClasses. The Browser property finds the embedded web browser once, by
 * walking the form's control tree, and caches the result. The developer-tools icon in the
 * top-right corner opens that browser's developer tools. CloseDialog is the exit path that returns
 * a result: it stores the value, marks the dialog OK and closes it.
 */
using Artech.Architecture.UI.Framework.Controls;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LanviRa.Utils.UI.Controls;

namespace SELDAZO.Packages.Editors.UI.Editor
{
    public partial class ConditionalThemeClassesHTMLEditor : LanviRa.Utils.UI.SELDAZOForm
    {
        public ConditionalThemeClasses Value { get; set; }

        public string[] AvailableClasses { get; set; }

        // The cache the Browser property fills.
        private LanviRa.Utils.UI.Controls.WebBrowser m_browser;
        /// <summary>
        /// Set once the search has run, so a search that found nothing is cached as null and never
        /// repeated.
        /// </summary>
        private bool m_browserLoaded;

        #region WEB BROWSER
        private LanviRa.Utils.UI.Controls.WebBrowser Browser
        {
            get
            {
                if (!m_browserLoaded)
                {
                    // Depth-first search starting at the form that contains this control, using an
                    // explicit stack instead of recursion. The first control whose Tag holds a
                    // WebBrowser is the one used. Children are pushed in collection order, so the
                    // last child added is visited first.
                    Stack<Control> stack = new Stack<Control>();
                    stack.Push(FindForm());

                    while (stack.Count > 0)
                    {
                        Control current = stack.Pop();
                        if (current.Tag is LanviRa.Utils.UI.Controls.WebBrowser)
                        {
                            m_browser = current.Tag as LanviRa.Utils.UI.Controls.WebBrowser;
                            break;
                        }

                        foreach (Control child in current.Controls)
                        {
                            stack.Push(child);
                        }
                    }

                    // Set even when no match was found, so later reads skip the walk.
                    m_browserLoaded = true;
                }

                return m_browser;
            }
        }
        #endregion // WEB BROWSER

        #region EVENT HANDLERS
        private void DeveloperToolsCtl_Click(object sender, EventArgs e)
        {
            // If no browser was found, the null-conditional call makes this click do nothing.
            Browser?.OpenDeveloperTools();
        }
        #endregion // EVENT HANDLERS

        #region UTILS
        /// <summary>
        /// The value is stored before closing, so a caller that gets OK back from ShowDialog can
        /// read it from Value.
        /// </summary>
        internal void CloseDialog(ConditionalThemeClasses value)
        {
            Value = value;
            DialogResult = DialogResult.OK;
            Close();
        }
        #endregion //UTILS


        #region DISPOSE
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
        #endregion // DISPOSE

        #region DESIGNER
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
        #endregion //DESIGNER

        // The designer fields that Dispose and InitializeComponent above use.
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox DeveloperToolsCtl;
    }
}
