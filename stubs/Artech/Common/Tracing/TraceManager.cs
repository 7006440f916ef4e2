// Stand-in for the host IDE SDK: the IDE's trace log.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Tracing
{
    public static class TraceManager
    {
        public static readonly List<string> Entries = new List<string>();

        public static void Error(string message, Exception e)
        {
            Entries.Add("ERROR " + message + (e == null ? string.Empty : " " + e.GetType().Name + ": " + e.Message));
            System.Diagnostics.Trace.TraceError(message);
        }
    }
}
