// Stand-in for CefSharp: the objects registered for a browser's script, by name.
using System;
using System.Collections.Generic;
using CefSharp.Event;

namespace CefSharp.WinForms
{
    public class JavascriptObjectRepository : IJavascriptObjectRepository
    {
        readonly Dictionary<string, object> m_objects = new Dictionary<string, object>();

        public event EventHandler<JavascriptBindingEventArgs> ResolveObject;

        public bool IsBound(string name)
        {
            return m_objects.ContainsKey(name);
        }

        public void Register(string name, object objectToBind, bool isAsync = false)
        {
            m_objects.Add(name, objectToBind);
        }
    }
}
