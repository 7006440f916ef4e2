// Stand-in for the host IDE SDK: an error in a pattern instance's elements (one missing or of another type).
using System;

namespace Artech.Packages.Patterns
{
    public class PatternInstanceException : Exception
    {
        public PatternInstanceException(string message) : base(message) { }
    }
}
