// Stand-in for the host IDE SDK: an object a build of a pattern instance generates: the definition's object, the
// element it is generated for, its name, whether it is generated, and the KB object made for it.
using Artech.Architecture.Common.Objects;

namespace Artech.Packages.Patterns.Objects
{
    public class InstanceObject
    {
        public InstanceObject(string name, PatternInstanceElement element)
        {
            Name = name;
            Element = element;
        }

        /// <summary>The name of the object generated (a build process may rename it before it is made).</summary>
        public string Name { get; set; }
        public PatternInstanceElement Element { get; }
        public PatternObject Object { get; set; }
        public PatternInstance Instance { get; set; }
        /// <summary>False when the pattern's build process chose not to generate it.</summary>
        public bool Generate { get; set; } = true;
        public KBObject GeneratedObject { get; set; }
    }
}
