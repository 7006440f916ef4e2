using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;

namespace LanviRa.Utils.UI
{
    /// <summary>
    /// A modal message box whose message is HTML, shown in a browser, with OK and an optional
    /// Cancel. Following a link in the message raises LinkEventHandler; the box then closes with OK
    /// when CloseAfterNavigate is set, and otherwise shows the message again.
    /// </summary>
    public class HtmlMessageBox : Form
    {
        private const string MessageUrl = "gx-file://message/";

        private readonly ChromiumWebBrowser m_browser;
        private readonly Button m_ok;
        private readonly Button m_cancel;

        public event LinkEventHandler LinkEventHandler;

        public HtmlMessageBox()
        {
            m_browser = new ChromiumWebBrowser("about:blank") { Dock = DockStyle.Fill };
            m_browser.FrameLoadEnd += Browser_FrameLoadEnd;
            m_ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(316, 8), Size = new Size(75, 23) };
            m_cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(397, 8), Size = new Size(75, 23) };
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 39 };
            buttons.Controls.Add(m_ok);
            buttons.Controls.Add(m_cancel);
            Controls.Add(m_browser);
            Controls.Add(buttons);
            AcceptButton = m_ok;
            CancelButton = m_cancel;
            ClientSize = new Size(484, 261);
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        public string Message { get; set; }

        public bool CloseAfterNavigate { get; set; }

        public bool ShowCancelButton { get; set; }

        /// <summary>
        /// Shows the box modally; DialogResult then tells which button closed it.
        /// </summary>
        public new void Show()
        {
            m_cancel.Visible = ShowCancelButton;
            ShowMessage();
            ShowDialog();
        }

        private void ShowMessage()
        {
            m_browser.LoadHtml("<html><body><h3>" + WebUtility.HtmlEncode(Title) + "</h3>" + Message + "</body></html>", MessageUrl);
        }

        private void Browser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            if (e.Frame.Parent != null || e.Url == MessageUrl || e.Url == "about:blank")
                return;
            if (InvokeRequired)
                BeginInvoke(new Action(() => LinkFollowed(e.Url)));
            else
                LinkFollowed(e.Url);
        }

        private void LinkFollowed(string url)
        {
            LinkEventHandler?.Invoke(new Uri(url));
            if (CloseAfterNavigate)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                ShowMessage();
            }
        }
    }
}
