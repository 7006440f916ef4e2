// Stand-in for the host IDE SDK: the descriptor of an object type.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Architecture.Common.Packages;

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
                {
                    // Its category is the one its namespace names (e.g. "Objects").
                    var descriptor = new KBObjectDescriptor(t.GUID, t.Name, t);
                    descriptor.Categories.Add(t.Namespace.Substring(t.Namespace.LastIndexOf('.') + 1));
                    s_descriptors.Add(descriptor);
                }
        }

        public KBObjectDescriptor(Guid id, string name, Type objectType)
        {
            Id = id;
            Name = name;
            Description = name;
            ObjectType = objectType;
        }

        /// <summary>A type a package declares (its objects made by the package, see CreateInstance).</summary>
        public KBObjectDescriptor(string objectTypeName, string name, string imageName, ObjectTypeFlags flags)
        {
            Name = name;
            Description = name;
            Flags = flags;
            ObjectType = string.IsNullOrEmpty(objectTypeName) ? null : Type.GetType(objectTypeName);
        }

        public Guid Id { get; set; }
        public string Name { get; }
        public string Description { get; set; }
        public Type ObjectType { get; }
        public ObjectTypeFlags Flags { get; set; }
        /// <summary>The package that declared the type.</summary>
        public AbstractPackage Package { get; set; }
        public string Namespace { get; set; }
        /// <summary>Names of the categories of the type.</summary>
        public List<string> Categories { get; } = new List<string>();
        /// <summary>The part types an object of this type has, in order.</summary>
        public List<Guid> Parts { get; } = new List<Guid>();

        public void AddPart(Guid partType) => Parts.Add(partType);

        /// <summary>A new object of this type, made by its package when it has one.</summary>
        public KBObject CreateInstance(KBModel model) => Package != null ? Package.Create(model, Id) : KBObject.Create(model, Id);
        public ModuleAssociation ModuleAssociation { get; set; } = ModuleAssociation.Module;
        public PropertiesDefinition Properties { get; } = new PropertiesDefinition();

        public virtual IEnumerable<KBObject> GetObjects(KBModel model) => model.Objects.GetAll(Id);

        public static void Register(KBObjectDescriptor descriptor)
        {
            s_descriptors.RemoveAll(d => d.Name == descriptor.Name);
            s_descriptors.Add(descriptor);
        }

        public static KBObjectDescriptor Get(Guid id) => s_descriptors.FirstOrDefault(d => d.Id == id);

        public static KBObjectDescriptor Get<T>() where T : KBObject => Get(typeof(T).GUID);

        public static KBObjectDescriptor Get(string name) => s_descriptors.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));

        public static IEnumerable<KBObjectDescriptor> GetAll() => s_descriptors.ToList();

        /// <summary>The provider of the type: its package's (a plain one for the host's own types).</summary>
        public KBObjectTypeProvider Provider => Package?.GetObjectTypeProvider() ?? new KBObjectTypeProvider();

        /// <summary>The icon the IDE shows for objects of this type (a package may replace it).</summary>
        public System.Drawing.Icon Icon { get; set; }
    }
}
