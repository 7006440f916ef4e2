// Stand-in for CefSharp: a frame of the page; it keeps its url, its html and the scripts it was asked to run.
using System.Collections.Generic;

namespace CefSharp.WinForms
{
    public class ChromiumFrame : IFrame
    {
        readonly ChromiumBrowser m_browser;

        internal ChromiumFrame(ChromiumBrowser browser, string name, ChromiumFrame parent)
        {
            m_browser = browser;
            Name = name;
            Parent = parent;
        }

        public string Name { get; }
        public string Url { get; internal set; }
        public string Html { get; internal set; }
        public bool IsValid { get; internal set; } = true;
        public IFrame Parent { get; }
        public IBrowser Browser => m_browser;
        public List<string> ExecutedScripts { get; } = new List<string>();

        public void LoadUrl(string url)
        {
            m_browser.Owner.LoadFrame(this, url, null);
        }

        public void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1)
        {
            ExecutedScripts.Add(code);
        }
    }
}
