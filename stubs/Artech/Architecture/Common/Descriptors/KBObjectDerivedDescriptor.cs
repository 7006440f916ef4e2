// Stand-in for the host IDE SDK: a variant of an object type (e.g. a web panel marked as a layout), declared by a package.
using System.Collections.Generic;

namespace Artech.Architecture.Common.Descriptors
{
    public class KBObjectDerivedDescriptor
    {
        public KBObjectDerivedDescriptor(KBObjectDescriptor baseDescriptor, string name, string description)
        {
            BaseDescriptor = baseDescriptor;
            Name = name;
            Description = description;
        }

        public KBObjectDerivedDescriptor(KBObjectDescriptor baseDescriptor, string category, string name, string description) : this(baseDescriptor, name, description)
        {
            Category = category;
        }

        public KBObjectDescriptor BaseDescriptor { get; }
        public string Category { get; }
        public string Name { get; }
        public string Description { get; }
        public Dictionary<string, object> Properties { get; } = new Dictionary<string, object>();
        public ModuleInterfaceType ModuleInterfaceType { get; set; }
    }
}
