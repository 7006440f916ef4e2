// Stand-in for the host IDE SDK: a variant of an object type (e.g. a web panel marked as a layout), declared by a package.
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;

namespace Artech.Architecture.Common.Descriptors
{
    /// <summary>Found by its name as a descriptor; its objects are those of the base type that carry its properties.</summary>
    public class KBObjectDerivedDescriptor : KBObjectDescriptor
    {
        public KBObjectDerivedDescriptor(KBObjectDescriptor baseDescriptor, string name, string description) : base(baseDescriptor.Id, name, baseDescriptor.ObjectType)
        {
            BaseDescriptor = baseDescriptor;
            Description = description;
        }

        public KBObjectDerivedDescriptor(KBObjectDescriptor baseDescriptor, string category, string name, string description) : this(baseDescriptor, name, description)
        {
            Category = category;
        }

        public KBObjectDescriptor BaseDescriptor { get; }
        public string Category { get; }
        public new Dictionary<string, object> Properties { get; } = new Dictionary<string, object>();
        public ModuleInterfaceType ModuleInterfaceType { get; set; }

        public override IEnumerable<KBObject> GetObjects(KBModel model) => base.GetObjects(model).Where(o => Properties.All(p => Equals(o.GetPropertyValue(p.Key), p.Value)));
    }
}
