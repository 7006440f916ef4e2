/*
 * Lets the user edit a ConditionalThemeClasses value in a hosted web page and returns the result
 * through Value with an OK dialog result. The Browser property finds the page's browser once by
 * walking the form's control tree, and the developer-tools icon opens that browser's tools.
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

        private LanviRa.Utils.UI.Controls.WebBrowser Browser
        {
            get
            {
                // The search runs only once, even if it finds nothing, so a browser attached later
                // is not picked up.
                if (!m_browserLoaded)
                {
                    m_browserLoaded = true;
                    Stack<Control> pendingNodes = new Stack<Control>();
                    pendingNodes.Push(this);
                    while (pendingNodes.Count > 0)
                    {
                        Control control = pendingNodes.Pop();
                        // The browser is read from a control's Tag, not from the control itself;
                        // the stack makes the search depth-first and the first match wins.
                        if (control.Tag is LanviRa.Utils.UI.Controls.WebBrowser)
                        {
                            m_browser = (LanviRa.Utils.UI.Controls.WebBrowser)control.Tag;
                            break;
                        }

                        foreach (Control childControl in control.Controls)
                        {
                            pendingNodes.Push(childControl);
                        }
                    }
                }

                return m_browser;
            }
        }

        private void DeveloperToolsCtl_Click(object sender, EventArgs e)
        {
            // When no browser was found, the click does nothing.
            Browser?.OpenDeveloperTools();
        }

        internal void CloseDialog(ConditionalThemeClasses value)
        {
            // Value is stored before closing, so the caller can read it after ShowDialog returns
            // OK.
            Value = value;
            DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
