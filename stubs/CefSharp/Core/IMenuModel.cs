// Stand-in for CefSharp: the items of a context menu.
namespace CefSharp
{
    public interface IMenuModel
    {
        bool Clear();
    }
}
