// Stand-in for CefSharp: the settings a browser control starts with.
namespace CefSharp.WinForms
{
    public class BrowserSettings : IBrowserSettings
    {
        public CefState Javascript { get; set; } = CefState.Default;
    }
}
