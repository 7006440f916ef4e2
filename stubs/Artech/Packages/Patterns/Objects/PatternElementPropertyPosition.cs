// Stand-in for the host IDE SDK: a position in a pattern instance: an element and one of its properties.
using Artech.Common.Location;

namespace Artech.Packages.Patterns.Objects
{
    public class PatternElementPropertyPosition : IPosition
    {
        public PatternElementPropertyPosition(PatternInstanceElement element, string propertyName)
        {
            Element = element;
            PropertyName = propertyName;
        }

        public PatternInstanceElement Element { get; }
        public string PropertyName { get; }
        public string Description => (Element?.InternalPath ?? string.Empty) + "." + PropertyName;
    }
}
