// Stand-in for the host IDE SDK: marks a class as an object type a package adds (its name, icon, flags).
using System;

namespace Artech.Architecture.Common.Descriptors
{
    [AttributeUsage(AttributeTargets.Class)]
    public class KBObjectDescriptorAttribute : Attribute
    {
        public KBObjectDescriptorAttribute(string id, string name, string icon)
        {
            Id = id;
            Name = name;
            Icon = icon;
        }

        public KBObjectDescriptorAttribute(string id, string name, string icon, ObjectTypeFlags objectType) : this(id, name, icon)
        {
            ObjectType = objectType;
        }

        public string Id { get; }
        public string Name { get; }
        public string Icon { get; }
        public ObjectTypeFlags ObjectType { get; set; }
        public ModuleAssociation ModuleAssociation { get; set; } = ModuleAssociation.Module;
        public string Description { get; set; }
    }
}
