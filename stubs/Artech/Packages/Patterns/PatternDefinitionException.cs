// Stand-in for the host IDE SDK: the error raised when a pattern's definition lacks what is asked of it.
using System;

namespace Artech.Packages.Patterns
{
    public class PatternDefinitionException : Exception
    {
        public PatternDefinitionException(string message) : base(message) { }
    }
}
