// Stand-in for the host IDE SDK: the error raised when a pattern instance's element tree is not as its classes expect
// (an element loaded into or saved from a class of another element type, an unknown child).
using System;

namespace Artech.Packages.Patterns
{
    public class PatternInstanceException : Exception
    {
        public PatternInstanceException(string message) : base(message) { }

        public PatternInstanceException(string message, Exception inner) : base(message, inner) { }
    }
}
