// Stand-in for CefSharp: a browser control.
namespace CefSharp
{
    public interface IWebBrowser
    {
        string Address { get; }
        bool IsBrowserInitialized { get; }
        bool IsLoading { get; }
        IBrowserSettings BrowserSettings { get; set; }
        IContextMenuHandler MenuHandler { get; set; }
        IJavascriptObjectRepository JavascriptObjectRepository { get; }
        IBrowser GetBrowser();
        void Load(string url);
        void LoadHtml(string html, string url);
    }
}
