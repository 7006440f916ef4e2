// Stand-in for the host IDE SDK: the descriptor of an object type.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;

namespace Artech.Architecture.Common.Descriptors
{
    public class KBObjectDescriptor
    {
        private static readonly List<KBObjectDescriptor> s_descriptors = new List<KBObjectDescriptor>();

        static KBObjectDescriptor()
        {
            // Every object class of the host carries its type as [Guid].
            foreach (Type t in typeof(KBObject).Assembly.GetTypes())
                if (typeof(KBObject).IsAssignableFrom(t) && !t.IsAbstract && t.IsDefined(typeof(System.Runtime.InteropServices.GuidAttribute), false))
                    s_descriptors.Add(new KBObjectDescriptor(t.GUID, t.Name, t));
        }

        public KBObjectDescriptor(Guid id, string name, Type objectType)
        {
            Id = id;
            Name = name;
            Description = name;
            ObjectType = objectType;
        }

        public Guid Id { get; }
        public string Name { get; }
        public string Description { get; set; }
        public Type ObjectType { get; }
        public ModuleAssociation ModuleAssociation { get; set; } = ModuleAssociation.Module;
        public PropertiesDefinition Properties { get; } = new PropertiesDefinition();

        public IEnumerable<KBObject> GetObjects(KBModel model) => model.Objects.GetAll(Id);

        public static void Register(KBObjectDescriptor descriptor)
        {
            s_descriptors.RemoveAll(d => d.Name == descriptor.Name);
            s_descriptors.Add(descriptor);
        }

        public static KBObjectDescriptor Get(Guid id) => s_descriptors.FirstOrDefault(d => d.Id == id);

        public static KBObjectDescriptor Get<T>() where T : KBObject => Get(typeof(T).GUID);

        public static KBObjectDescriptor Get(string name) => s_descriptors.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));

        public static IEnumerable<KBObjectDescriptor> GetAll() => s_descriptors.ToList();
    }
}
