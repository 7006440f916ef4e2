// Stand-in for the host IDE SDK: an object a pattern generates: for each element its query selects, an object of its
// type, named by its name (with {attribute} of the element and {parent}, the instance's object, filled in), with its parts.
using System.Collections.Generic;

namespace Artech.Packages.Patterns
{
    public class PatternObject
    {
        public string Id { get; set; }
        public string Name { get; set; }
        /// <summary>The object type's name (e.g. WebPanel).</summary>
        public string Type { get; set; }
        public string QueryExpression { get; set; }
        /// <summary>The element's boolean attribute that says whether the object is generated (always, when none).</summary>
        public string Condition { get; set; }
        public List<PatternObjectPart> Parts { get; } = new List<PatternObjectPart>();
    }
}
