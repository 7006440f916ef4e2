// Stand-in for the host IDE SDK: a line and column in source code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Location
{
    public class SourceCodePosition : IPosition
    {
        public SourceCodePosition(int line, int @char)
        {
            Line = line;
            Char = @char;
        }

        public int Line { get; }
        public int Char { get; }
        public string Description => "line " + Line + ", position " + Char;
    }
}
