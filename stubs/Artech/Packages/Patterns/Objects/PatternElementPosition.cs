// Stand-in for the host IDE SDK: a position in a pattern instance: an element (what a validator's message points at).
using Artech.Common.Location;

namespace Artech.Packages.Patterns.Objects
{
    public class PatternElementPosition : IPosition
    {
        public PatternElementPosition(PatternInstanceElement element)
        {
            Element = element;
        }

        public PatternInstanceElement Element { get; }
        public string Description => Element?.InternalPath ?? string.Empty;
    }
}
