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
    public class SourcePosition : KBObjectPosition
    {
        public SourcePosition(KBObjectPart part, int line, int column) : base(part)
        {
            Line = line;
            Column = column;
        }

        public int Line { get; }
        public int Column { get; }
    }
}
