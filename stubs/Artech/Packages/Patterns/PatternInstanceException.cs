// Stand-in for the host IDE SDK: the error raised when a pattern instance's element tree does not fit what reads or writes it.
using System;

namespace Artech.Packages.Patterns
{
    public class PatternInstanceException : Exception
    {
        public PatternInstanceException(string message) : base(message) { }

        public PatternInstanceException(string message, Exception inner) : base(message, inner) { }
    }
}
