// Stand-in for the host IDE SDK: an element type of a pattern's instance or settings structure (from its definition
// file): its name, its attributes with their defaults, and the element types it holds.
using System.Collections.Generic;

namespace Artech.Packages.Patterns.Specification
{
    public class SpecificationType
    {
        public SpecificationType(string name)
        {
            Name = name;
        }

        public string Name { get; }
        /// <summary>Attribute name to default value (as text).</summary>
        public Dictionary<string, string> Defaults { get; } = new Dictionary<string, string>();
        public List<SpecificationType> Children { get; } = new List<SpecificationType>();
        /// <summary>The name an element of the type takes under its parent (its definition's name=; the type's name when none).</summary>
        public string ElementName { get; set; }
        /// <summary>Attribute name to the type name of the resolver that gives its default (its definition's attribute.resolver=).</summary>
        public Dictionary<string, string> Resolvers { get; } = new Dictionary<string, string>();
    }
}
