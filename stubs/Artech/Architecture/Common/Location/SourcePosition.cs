// Stand-in for the host IDE SDK: a line and column in a part's source.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Common.Location;

namespace Artech.Architecture.Common.Location
{
    public class SourcePosition : TextPosition
    {
        public SourcePosition(KBObjectPart part, int line, int column) : base(line, column)
        {
            Part = part;
        }

        public KBObjectPart Part { get; }
        public int Column => Char;
        public override string Description => Part?.KBObject?.QualifiedNameString + " (" + Part?.Name + "), " + base.Description;
    }
}
