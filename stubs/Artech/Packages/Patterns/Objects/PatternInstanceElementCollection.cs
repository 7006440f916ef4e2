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

        /// <summary>Adds a new child element of the given name (its type is the one the definition gives that name, else the name).</summary>
        public PatternInstanceElement AddNewElement(string type)
        {
            var element = new PatternInstanceElement(type) { Parent = Owner };
            element.Type = element.Specification?.Name ?? type;
            Add(element);
            return element;
        }

        /// <summary>The first child of that name (added when there is none).</summary>
        public PatternInstanceElement this[string name] => this.FirstOrDefault(e => e.Name == name) ?? AddNewElement(name);

        /// <summary>A new child element of the given type for the owner, not yet added.</summary>
        public PatternInstanceElement CreateChildElement(string type) => new PatternInstanceElement(type) { Parent = Owner };

        /// <summary>Removes the children given.</summary>
        public void RemoveAll(IEnumerable<PatternInstanceElement> elements)
        {
            foreach (PatternInstanceElement element in elements.ToList())
                Remove(element);
        }

        /// <summary>Adds a child element made by CreateChildElement.</summary>
        public void AddElement(PatternInstanceElement element)
        {
            element.Parent = Owner;
            Add(element);
        }

        /// <summary>Moves a child element to the given position among its siblings.</summary>
        public void MoveElement(PatternInstanceElement element, int index)
        {
            Remove(element);
            Insert(index, element);
        }
    }
}
