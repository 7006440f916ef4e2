// Stand-in for the host IDE SDK: an object of a knowledge base model: name, module, parts and properties held in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors;
using Artech.Udm.Framework.References;

namespace Artech.Architecture.Common.Objects
{
    public abstract class KBObject : Entity
    {
        private readonly KBObjectParts m_parts = new KBObjectParts();

        protected KBObject(KBModel model)
        {
            Model = model;
            Guid = Guid.NewGuid();
            Timestamp = DateTime.UtcNow;
            CreateParts();
        }

        /// <summary>Creates the parts every object of the type has.</summary>
        protected virtual void CreateParts() { }

        public KnowledgeBase KB => Model?.KB;
        public virtual string Name { get; set; }
        public virtual string Description { get; set; }
        public Guid Guid { get; set; }
        public Guid EntityGuid => Guid;
        public DateTime Timestamp { get; set; }
        public DateTime LastUpdate => Timestamp;
        public bool Dirty { get; set; } = true;
        public Artech.Common.Mode Mode => IsNew ? Artech.Common.Mode.New : Dirty ? Artech.Common.Mode.Update : Artech.Common.Mode.None;
        public bool IsNew => Key == null || Model?.Objects.Get(Key) != this;
        public KBObject Parent { get; set; }

        /// <summary>The .NET type's [Guid] is the object type.</summary>
        public Guid TypeGuid => GetType().GUID;
        public KBObjectDescriptor TypeDescriptor => KBObjectDescriptor.Get(TypeGuid);

        public Module Module
        {
            get
            {
                for (KBObject p = Parent; p != null; p = p.Parent)
                    if (p is Module m)
                        return m;
                return null;
            }
            set => Parent = value;
        }

        public QualifiedName QualifiedName
        {
            get
            {
                Module m = this is Module ? (Parent as Module) : Module;
                string moduleName = m == null || m.IsRoot ? string.Empty : m.QualifiedName.ToString();
                return new QualifiedName(moduleName, Name);
            }
        }

        public string QualifiedNameString => QualifiedName.ToString();

        public string GetFullName() => QualifiedNameString;

        public KBObjectParts Parts => m_parts;

        /// <summary>The references from other objects to this one.</summary>
        public IEnumerable<EntityReference> GetReferencesTo() => Model.GetReferencesTo(Key);

        /// <summary>The references this object holds through a property value (from the given part or style) to other objects.</summary>
        public static IEnumerable<EntityReference> GetPropertiesReferences(KBModel model, EntityKey key, PropertiesObject properties)
        {
            foreach (Property p in properties)
                if (!p.IsDefault && p.Value is KBObjectReference r && r.EntityKey.Id != 0)
                    yield return new EntityReference(model, key, r.EntityKey, 1, ReferenceType.Hard);
        }


        public override PropertiesDefinition GetPropertiesDefinition() => TypeDescriptor?.Properties ?? base.GetPropertiesDefinition();

        /// <summary>The objects this object references.</summary>
        public virtual IEnumerable<EntityReference> GetReferences() => Model.References.Where(r => r.From == Key).ToList();

        public void Save()
        {
            if (Key == null)
                Key = Model.Objects.NewKey(TypeGuid);
            Timestamp = DateTime.UtcNow;
            Model.Objects.Add(this);
            Dirty = false;
            KBObjectEvents.RaiseAfterSave(this);
        }

        public void EnsureSave() => Save();

        public void Delete()
        {
            Model.Objects.Remove(this);
            KBObjectEvents.RaiseAfterDelete(this);
        }

        public override string ToString() => QualifiedNameString;

        public static KBObject Get(KBModel model, EntityKey key) => model?.Objects.Get(key);

        public static KBObject Get(KBModel model, KBObjectReference reference) => reference == null ? null : model?.Objects.Get(reference.EntityKey);

        public static KBObject Get(KBModel model, Guid type, QualifiedName name) => model?.Objects.Get(type, name);

        public static KBObject Get(KBModel model, Guid type, string name) => Get(model, type, new QualifiedName(name));

        public static KBObject Get(KBModel model, Guid objectGuid) => model?.Objects.FirstOrDefault(o => o.Guid == objectGuid);

        public static EntityKey GetKey(KBModel model, Guid objectGuid) => Get(model, objectGuid)?.Key;

        public static T Create<T>(KBModel model) where T : KBObject => (T)Activator.CreateInstance(typeof(T), model);

        public static KBObject Create(KBModel model, Guid type) => (KBObject)Activator.CreateInstance(KBObjectDescriptor.Get(type).ObjectType, model);

        /// <summary>Resolves a name from a module: the object in that module, else in the root.</summary>
        public static KBObject ResolveName(Module module, Guid type, string name)
        {
            KBModel model = module.Model;
            KBObject found = model.Objects.GetAll(type).FirstOrDefault(o => o.Module == module && string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase));
            return found ?? Get(model, type, new QualifiedName(name));
        }
    }
}
