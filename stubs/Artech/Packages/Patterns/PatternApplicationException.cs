// Stand-in for the host IDE SDK: the error raised while a pattern is applied.
using System;

namespace Artech.Packages.Patterns
{
    public class PatternApplicationException : Exception
    {
        public PatternApplicationException() { }

        public PatternApplicationException(string message) : base(message) { }

        public PatternApplicationException(string message, Exception inner) : base(message, inner) { }
    }
}
