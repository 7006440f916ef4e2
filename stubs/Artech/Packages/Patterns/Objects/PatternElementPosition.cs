// Stand-in for the host IDE SDK: a position in a pattern instance: an element (a validation message points at it).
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
