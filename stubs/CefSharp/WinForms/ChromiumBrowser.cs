// Stand-in for CefSharp: the browser behind a ChromiumWebBrowser, holding its main frame and the iframes of the loaded page.
using System.Collections.Generic;

namespace CefSharp.WinForms
{
    public class ChromiumBrowser : IBrowser
    {
        readonly Dictionary<string, ChromiumFrame> m_frames = new Dictionary<string, ChromiumFrame>();

        internal ChromiumBrowser(ChromiumWebBrowser owner)
        {
            Owner = owner;
            MainFrame = new ChromiumFrame(this, "", null);
        }

        internal ChromiumWebBrowser Owner { get; }

        public IFrame MainFrame { get; }

        public bool IsLoading => Owner.IsLoading;

        public bool DevToolsShown { get; private set; }

        public IFrame GetFrame(string name)
        {
            ChromiumFrame frame;
            return m_frames.TryGetValue(name, out frame) ? frame : null;
        }

        public void ShowDevTools()
        {
            DevToolsShown = true;
        }

        public void CloseDevTools()
        {
            DevToolsShown = false;
        }

        /// <summary>
        /// A newly loaded page replaces the iframes of the previous one.
        /// </summary>
        internal void SetChildFrames(IEnumerable<KeyValuePair<string, string>> nameAndUrls)
        {
            foreach (ChromiumFrame old in m_frames.Values)
            {
                old.IsValid = false;
            }
            m_frames.Clear();
            foreach (KeyValuePair<string, string> nameAndUrl in nameAndUrls)
            {
                m_frames[nameAndUrl.Key] = new ChromiumFrame(this, nameAndUrl.Key, (ChromiumFrame)MainFrame) { Url = nameAndUrl.Value };
            }
        }
    }
}
