// Stand-in for the host IDE SDK: the error a pattern raises when it cannot go on (a default instance generator
// refuses an object it does not apply to).
using System;

namespace Artech.Packages.Patterns
{
    public class PatternException : Exception
    {
        public PatternException(string message) : base(message) { }
    }
}
