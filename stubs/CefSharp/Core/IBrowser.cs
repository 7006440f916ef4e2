// Stand-in for CefSharp: the browser behind a browser control, with its frames.
namespace CefSharp
{
    public interface IBrowser
    {
        bool IsLoading { get; }
        IFrame MainFrame { get; }
        IFrame GetFrame(string name);
        void ShowDevTools();
        void CloseDevTools();
    }
}
