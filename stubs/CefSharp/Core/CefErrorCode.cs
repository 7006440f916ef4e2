// Stand-in for CefSharp: the load error codes the project tests for.
namespace CefSharp
{
    public enum CefErrorCode
    {
        None = 0,
        Aborted = -3,
        FileNotFound = -6
    }
}
