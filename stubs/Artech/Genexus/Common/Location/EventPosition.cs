// Stand-in for the host IDE SDK: a position that points at a event of an events part.
using Artech.Architecture.Common.Location;
using Artech.Genexus.Common.Parts;

namespace Artech.Genexus.Common.Location
{
    public class EventPosition : KBObjectPosition
    {
        public EventPosition(EventsPart part, string name) : base(part)
        {
            Name = name;
        }

        public string Name { get; }
        public override string PositionString => base.PositionString + ", event " + Name;
    }
}
