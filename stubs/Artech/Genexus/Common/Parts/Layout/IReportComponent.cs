// Stand-in for the host IDE SDK: an element of a report layout (band or control), with its position.
using System;
using Artech.Architecture.Common.Objects;

namespace Artech.Genexus.Common.Parts.Layout
{
    public interface IReportComponent
    {
        string Name { get; set; }
        string InternalName { get; set; }
        KBObject KBObject { get; set; }
        int X { get; set; }
        int Y { get; set; }
        int Width { get; set; }
        int Height { get; set; }
    }
}
