// Stand-in for CefSharp.WinForms.ChromiumWebBrowser: a plain control holding the address and page it was given; a load completes at once and raises the load events.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        static readonly Regex IFrameTag = new Regex("<iframe\\b[^>]*?\\bname\\s*=\\s*[\"']([^\"']*)[\"'][^>]*>", RegexOptions.IgnoreCase);
        static readonly Regex SrcAttribute = new Regex("\\bsrc\\s*=\\s*[\"']([^\"']*)[\"']", RegexOptions.IgnoreCase);

        readonly ChromiumBrowser m_browser;

        public ChromiumWebBrowser(string address)
        {
            m_browser = new ChromiumBrowser(this);
            Load(address);
        }

        public event EventHandler IsBrowserInitializedChanged;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        public event EventHandler<LoadErrorEventArgs> LoadError;

        public string Address => m_browser.MainFrame.Url;
        public bool IsBrowserInitialized { get; private set; }
        public bool IsLoading { get; private set; }
        public IBrowserSettings BrowserSettings { get; set; } = new BrowserSettings();
        public IContextMenuHandler MenuHandler { get; set; }
        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

        public IBrowser GetBrowser()
        {
            return m_browser;
        }

        public void Load(string url)
        {
            LoadFrame((ChromiumFrame)m_browser.MainFrame, url, null);
        }

        public void LoadHtml(string html, string url)
        {
            LoadFrame((ChromiumFrame)m_browser.MainFrame, url, html);
        }

        /// <summary>
        /// A url naming a local file that does not exist fails with a load error; otherwise the load
        /// ends at once. A page loaded into the main frame brings its named iframes with it.
        /// </summary>
        internal void LoadFrame(ChromiumFrame frame, string url, string html)
        {
            frame.Url = url;
            frame.Html = html;
            IsLoading = true;
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(m_browser, true));
            FrameLoadStart?.Invoke(this, new FrameLoadStartEventArgs(m_browser, frame));
            if (frame == m_browser.MainFrame)
            {
                m_browser.SetChildFrames(IFrameTag.Matches(html ?? "").Cast<Match>()
                    .Select(tag => new System.Collections.Generic.KeyValuePair<string, string>(tag.Groups[1].Value, SrcAttribute.Match(tag.Value).Groups[1].Value)));
            }
            Uri uri;
            if (html == null && Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile && !System.IO.File.Exists(uri.LocalPath))
            {
                LoadError?.Invoke(this, new LoadErrorEventArgs(m_browser, frame, CefErrorCode.FileNotFound, "ERR_FILE_NOT_FOUND", url));
            }
            else
            {
                FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(m_browser, frame, 200));
            }
            IsLoading = false;
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(m_browser, false));
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            IsBrowserInitialized = true;
            IsBrowserInitializedChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
