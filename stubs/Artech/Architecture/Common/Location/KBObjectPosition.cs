// Stand-in for the host IDE SDK: a position that points at a part of an object.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Common.Location;

namespace Artech.Architecture.Common.Location
{
    public class KBObjectPosition : IPosition
    {
        public KBObjectPosition(KBObjectPart part)
        {
            Part = part;
        }

        public KBObjectPart Part { get; }
        public string Description => Part?.KBObject?.QualifiedNameString + " (" + Part?.Name + ")";
        /// <summary>The position as text.</summary>
        public virtual string PositionString => Description;
    }
}
