// Stand-in for the host IDE SDK: an error in a pattern's definition (it or one of its objects missing).
using System;

namespace Artech.Packages.Patterns
{
    public class PatternDefinitionException : Exception
    {
        public PatternDefinitionException(string message) : base(message) { }
    }
}
