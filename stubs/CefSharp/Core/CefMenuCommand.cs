// Stand-in for CefSharp: the id of a context menu command.
namespace CefSharp
{
    public enum CefMenuCommand
    {
        NotFound = -1
    }
}
