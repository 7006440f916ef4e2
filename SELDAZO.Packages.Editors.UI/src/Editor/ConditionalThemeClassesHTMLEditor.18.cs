/*
 * Dialog form for editing a ConditionalThemeClasses value inside an embedded web browser. On first
 * use, the form searches its own control tree for a control whose Tag holds a WebBrowser and
 * caches the result; the developer-tools picture box uses it. CloseDialog stores the edited value
 * and closes with OK. The companion web page builds its HTML from a template and loads it into the
 * browser once, when the hosting form is first shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Types;
using Artech.Common.Framework;
using Artech.Common.Helpers;
using SELDAZO.Packages.Editors.Editor;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls;
using Artech.FrameworkDE;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Types;
using WebBrowser = LanviRa.Utils.UI.Controls.WebBrowser;

namespace SELDAZO.Packages.Editors.UI.Editor
{
#pragma warning disable

    public partial class ConditionalThemeClassesHTMLEditor : SELDAZOForm
    {
        /// <summary>
        /// Cached result of the control-tree search; stays null if no control carries a WebBrowser
        /// in its Tag.
        /// </summary>
        private WebBrowser m_browser;
        private bool m_browserLoaded;

        public ConditionalThemeClasses Value { get; set; }               

        public string[] AvailableClasses { get; set; }

        private WebBrowser Browser
        {
            get
            {
                if (!m_browserLoaded)
                {
                    // Set before searching, so the search runs at most once even when it finds
                    // nothing.
                    m_browserLoaded = true;
                    // Depth-first walk; the first control popped whose Tag is a WebBrowser wins.
                    Stack<Control> controls = new Stack<Control>();
                    controls.Push(this.FindForm());
                    while (controls.Count > 0)
                    {
                        Control c = controls.Pop();
                        if (c.Tag is WebBrowser)
                        {
                            m_browser = (WebBrowser)c.Tag;
                            break;
                        }
                        foreach (Control child in c.Controls)
                            controls.Push(child);
                    }
                }
                return m_browser;
            }
        }

        private void DeveloperToolsCtl_Click(object sender, EventArgs e)
        {
            // Clicks do nothing when no browser was found.
            WebBrowser browser = this.Browser;
            if (browser != null)
                browser.OpenDeveloperTools();
        }

        internal void CloseDialog(ConditionalThemeClasses value)
        {
            // Value is set before closing so a caller that reads it after ShowDialog returns OK
            // sees the edited result.
            this.Value = value;
            this.DialogResult = DialogResult.OK;

            this.Close();
        }
    }

#pragma warning restore

    public partial class ConditionalThemeClassesWebPage : WebPage
    {
        public override string Html
        {
            get { return content.TransformText(); }
        }

        private void Control_Shown(object sender, EventArgs e)
        {
            // Unsubscribing first means the HTML is loaded only on the first Shown event.
            this.Browser.Control.FindForm().Shown -= Control_Shown;

            this.Browser.SetHtml(this.Html);
        }
    }
}
