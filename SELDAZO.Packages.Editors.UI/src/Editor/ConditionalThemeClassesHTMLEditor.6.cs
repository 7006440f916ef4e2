/*
 * A dialog that holds a ConditionalThemeClasses value and a list of class names, both set and read
 * by the caller. CloseDialog stores the edited value, sets the result to OK and closes the dialog,
 * so callers read Value after it returns. Its picture box opens the developer tools of a browser
 * found by searching the form's controls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls;
using Jalnora.SELDAZO.Common.Types;
using WebBrowser = LanviRa.Utils.UI.Controls.WebBrowser;

namespace SELDAZO.Packages.Editors.UI.Editor
{
    public partial class ConditionalThemeClassesHTMLEditor : K2BForm
    {
        public ConditionalThemeClasses Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public string[] AvailableClasses
        {
            get { return m_operations; }
            set { m_operations = value; }
        }

        /// <summary>
        /// Returns Browser Control
        /// </summary>
        private WebBrowser Browser
        {
            get
            {
                if (m_browserLoaded) { return m_browser; }

                // Set before searching, so a search that finds nothing caches null and is not run
                // again.
                m_browserLoaded = true;
                Stack<Control> unvisited = new Stack<Control>();
                Control ctl;

                unvisited.Push(this.FindForm() as Control);

                while (unvisited.Count > 0)
                {
                    ctl = unvisited.Pop();
                    // Matches the first control, in depth-first order, whose Tag holds a browser;
                    // the control itself is not the browser.
                    if (ctl.Tag is WebBrowser)
                    {
                        m_browser = (WebBrowser)ctl.Tag;
                        break;
                    }
                    foreach (Control child in ctl.Controls)
                        unvisited.Push(child);
                }

                return m_browser;
            }
        }

        private void DeveloperToolsCtl_Click(object sender, EventArgs e)
        {
            if (Browser != null)
                Browser.OpenDeveloperTools();
        }

        internal void CloseDialog(ConditionalThemeClasses value)
        {
            this.Value = value;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
