// Stand-in for the host IDE SDK: an object a pattern generates, with its parts.
using System.Collections.Generic;

namespace Artech.Packages.Patterns
{
    public class PatternObject
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string QueryExpression { get; set; }
        public List<PatternObjectPart> Parts { get; } = new List<PatternObjectPart>();
    }
}
