// Stand-in for CefSharp: the event flags passed to context menu commands.
namespace CefSharp
{
    public enum CefEventFlags
    {
        None = 0
    }
}
