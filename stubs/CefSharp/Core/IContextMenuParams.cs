// Stand-in for CefSharp: where and on what a context menu was opened.
namespace CefSharp
{
    public interface IContextMenuParams
    {
    }
}
