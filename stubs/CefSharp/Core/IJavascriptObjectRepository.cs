// Stand-in for CefSharp: the .NET objects bound to a browser's script.
using System;
using CefSharp.Event;

namespace CefSharp
{
    public interface IJavascriptObjectRepository
    {
        event EventHandler<JavascriptBindingEventArgs> ResolveObject;
        bool IsBound(string name);
        void Register(string name, object objectToBind, bool isAsync = false);
    }
}
