// Stand-in for the host IDE SDK: the child elements of a pattern instance element.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Packages.Patterns.Objects
{
    public class PatternInstanceElementCollection : List<PatternInstanceElement>
    {
        public PatternInstanceElementCollection(PatternInstanceElement owner)
        {
            Owner = owner;
        }

        public PatternInstanceElement Owner { get; }

        /// <summary>Adds a new child element of the given type.</summary>
        public PatternInstanceElement AddNewElement(string type)
        {
            var element = new PatternInstanceElement(type) { Parent = Owner };
            Add(element);
            return element;
        }

        /// <summary>A new child element of the given type for the owner, not yet added.</summary>
        public PatternInstanceElement CreateChildElement(string type) => new PatternInstanceElement(type) { Parent = Owner };
    }
}
