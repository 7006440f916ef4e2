// Stand-in for CefSharp: a frame of a browser (the main frame or a named iframe).
namespace CefSharp
{
    public interface IFrame
    {
        string Name { get; }
        string Url { get; }
        bool IsValid { get; }
        IFrame Parent { get; }
        IBrowser Browser { get; }
        void LoadUrl(string url);
        void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1);
    }
}
