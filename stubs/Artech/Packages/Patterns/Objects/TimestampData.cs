// Stand-in for the host IDE SDK: a time an instance keeps internally (its last build's, set by the engine's build).
using System;

namespace Artech.Packages.Patterns.Objects
{
    internal class TimestampData
    {
        internal DateTime? Timestamp { get; set; }
    }
}
