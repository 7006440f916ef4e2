// Stand-in for the host IDE SDK: a position that points at a subroutine of an events part.
using Artech.Architecture.Common.Location;
using Artech.Genexus.Common.Parts;

namespace Artech.Genexus.Common.Location
{
    public class SubroutinePosition : KBObjectPosition
    {
        public SubroutinePosition(EventsPart part, string name) : base(part)
        {
            Name = name;
        }

        public string Name { get; }
        public override string PositionString => base.PositionString + ", subroutine " + Name;
    }
}
