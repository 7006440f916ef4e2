// Stand-in for the host IDE SDK: an error of the IDE.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Diagnostics
{
    public class GxException : Exception
    {
        public GxException(string message) : base(message) { }
        public GxException(string message, Exception inner) : base(message, inner) { }
    }
}
