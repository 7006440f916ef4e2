// Stand-in for CefSharp: the settings of a browser.
namespace CefSharp
{
    public interface IBrowserSettings
    {
        CefState Javascript { get; set; }
    }
}
