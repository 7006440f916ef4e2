// Stand-in for CefSharp: the callback a custom context menu completes.
namespace CefSharp
{
    public interface IRunContextMenuCallback
    {
    }
}
