// Stand-in for the host IDE SDK: the alignment of a report layout control (horizontal and vertical flags).
using System;

namespace Artech.Genexus.Common.Parts.Layout
{
    [Flags]
    public enum Alignment
    {
        LEFT = 1,
        RIGHT = 2,
        CENTER = 4,
        JUSTIFIED = 8,
        VERTICAL_CENTER = 16,
    }
}
