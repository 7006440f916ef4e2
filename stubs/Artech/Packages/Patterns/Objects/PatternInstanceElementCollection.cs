// Stand-in for the host IDE SDK: the child elements of a pattern instance element.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Collections;

namespace Artech.Packages.Patterns.Objects
{
    public class PatternInstanceElementCollection : BaseCollection<PatternInstanceElement>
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
        public PatternInstanceElement CreateChildElement(string type)
        {
            var element = new PatternInstanceElement(type) { Parent = Owner };
            element.Type = element.Specification?.Name ?? type;
            return element;
        }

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

        /// <summary>Moves a child to the given position among the owner's children.</summary>
        public void MoveElement(PatternInstanceElement element, int index)
        {
            base.Remove(element);
            base.Insert(Math.Min(index, Count), element);
        }
    }
}
