// Stand-in for the host IDE SDK: logs exceptions to the trace of the process.
using System;
using System.Diagnostics;

namespace Artech.Common.Exceptions
{
    public static class ExceptionManager
    {
        public static void LogException(Exception exception) => Trace.TraceError(exception.ToString());
    }
}
