// Stand-in for CefSharp: the state of a browser setting.
namespace CefSharp
{
    public enum CefState
    {
        Default = 0,
        Enabled = 1,
        Disabled = 2
    }
}
