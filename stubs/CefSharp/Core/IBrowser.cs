// Stand-in for CefSharp: the browser behind a browser control, with its frames.
namespace CefSharp
{
    public interface IBrowser
    {
        IFrame MainFrame { get; }
        IFrame GetFrame(string name);
        void ShowDevTools();
        void CloseDevTools();
    }
}
