// Stand-in for CefSharp: raised when script asks for a .NET object by name.
using System;

namespace CefSharp.Event
{
    public class JavascriptBindingEventArgs : EventArgs
    {
        public JavascriptBindingEventArgs(IJavascriptObjectRepository objectRepository, string objectName)
        {
            ObjectRepository = objectRepository;
            ObjectName = objectName;
        }

        public IJavascriptObjectRepository ObjectRepository { get; }
        public string ObjectName { get; }
    }
}
