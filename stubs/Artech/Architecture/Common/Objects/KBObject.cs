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
    public abstract class KBObject : Entity, IKBObject
    {
        private KBObjectParts m_parts = new KBObjectParts();
        /// <summary>The object as it was last saved: the revision stored under its VersionId.</summary>
        private KBObject m_stored;

        private readonly HashSet<string> m_dirtyProperties = new HashSet<string>();
        private string m_name;
        private bool m_definitionExtended;

        protected KBObject(KBModel model)
        {
            Model = model;
            Guid = Guid.NewGuid();
            Timestamp = DateTime.UtcNow;
            CreateParts();
            AddPackageParts(this, TypeDescriptor);
        }

        /// <summary>An object of a type a package declares: the argument names its type.</summary>
        protected KBObject(KBModel model, Guid type) : this(model) { m_type = type; AddPackageParts(this, TypeDescriptor); }

        private readonly Guid? m_type;

        /// <summary>Creates the parts every object of the type has.</summary>
        protected virtual void CreateParts() { }

        public KnowledgeBase KB => Model?.KB;
        /// <summary>The object itself (a reference to an object yields the object).</summary>
        public KBObject Object => this;
        public override string Name
        {
            get => m_name;
            set
            {
                if (m_name != value)
                    m_dirtyProperties.Add("Name");
                m_name = value;
            }
        }

        /// <summary>The properties changed since the last save.</summary>
        public IEnumerable<System.ComponentModel.PropertyDescriptor> DirtyProperties => m_dirtyProperties.Select(GetPropertyDescriptor).Where(d => d != null).ToList();

        public System.ComponentModel.PropertyDescriptor GetPropertyDescriptor(string name) => System.ComponentModel.TypeDescriptor.GetProperties(this)[name];

        /// <summary>Whether the object may not be changed (its version is frozen).</summary>
        public bool IsReadOnly => Model?.KBVersion?.IsFrozen ?? false;

        /// <summary>The stand-in always loads objects whole, never as a header only.</summary>
        public bool IsHeaderOnly() => false;

        /// <summary>This object as stored in each version of the knowledge base (as it was last saved there).</summary>
        public IEnumerable<KBObject> GetVersions() => KB?.Versions.Select(v => v.Model?.Objects.Get(Key)).Where(o => o != null).Select(o => o.m_stored ?? o).ToList() ?? new List<KBObject>();
        public override string Description { get; set; }
        public Guid Guid { get; set; }
        public Guid EntityGuid => Guid;
        public DateTime LastUpdate => Timestamp;
        public Artech.Common.Mode Mode => IsNew ? Artech.Common.Mode.New : Dirty ? Artech.Common.Mode.Update : Artech.Common.Mode.None;
        public bool IsNew => Key == null || Model?.Objects.Get(Key) != this;
        public KBObject Parent { get; set; }

        /// <summary>Puts the object in the category (once).</summary>
        public void AddCategory(KBCategory category)
        {
            if (category != null && !Categories.Contains(category))
                Categories.Add(category);
        }

        /// <summary>The object type: the one its constructor named, else the .NET type's [Guid].</summary>
        public Guid TypeGuid => m_type ?? GetType().GUID;
        /// <summary>The name of the object's type.</summary>
        public string TypeName => TypeDescriptor?.Name ?? GetType().Name;

        /// <summary>Checks every part of the object; the problems go to the output.</summary>
        public bool Validate() => Validate(new Artech.Common.Diagnostics.OutputMessages());

        public bool Validate(Artech.Common.Diagnostics.OutputMessages output)
        {
            bool valid = true;
            foreach (KBObjectPart part in Parts.ToList())
                valid &= part.Validate(output);
            return valid;
        }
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
        public List<EntityReference> GetReferencesTo(int linkType) => Model.GetReferencesTo(Key, linkType).ToList();

        /// <summary>The references this object holds through a property value (from the given part or style) to other objects.</summary>
        public static IEnumerable<EntityReference> GetPropertiesReferences(KBModel model, EntityKey key, PropertiesObject properties)
        {
            foreach (Property p in properties)
                if (!p.IsDefault && p.Value is KBObjectReference r && r.EntityKey.Id != 0)
                    yield return new EntityReference(model, key, r.EntityKey, 1, ReferenceType.Hard);
        }


        public override PropertiesDefinition GetPropertiesDefinition()
        {
            PropertiesDefinition definition = TypeDescriptor?.Properties ?? base.GetPropertiesDefinition();
            if (!m_definitionExtended)
            {
                m_definitionExtended = true;
                // Every object has a name and a description.
                foreach (string name in new[] { "Name", "Description" })
                    if (definition.Get(name) == null)
                        definition.Add(new PropDefinition(name, typeof(string)));
                // The definitions packages added for this object type (AbstractPackage.AddPropertiesDefinition).
                PropertiesDefinition registered = PropertiesDefinition.GetRegistered(GetType().FullName);
                if (registered != null)
                    definition.AddRange(registered);
                ExtendObjectPropertyDefinition(definition);
            }
            return definition;
        }

        /// <summary>Lets an object type add its own property definitions.</summary>
        protected virtual void ExtendObjectPropertyDefinition(PropertiesDefinition props) { }

        /// <summary>Called before the object is saved.</summary>
        protected virtual void OnBeforeSaveKBObject(Artech.Architecture.Common.Events.KBObjectEventArgs args) { }

        /// <summary>The objects this object references.</summary>
        public void Save(KBObjectSavePreferences preferences) => Save();

        public override void Save()
        {
            var args = new Artech.Architecture.Common.Events.KBObjectCancelEventArgs(this);
            OnBeforeSaveKBObject(args);
            KB?.Events.Raise("event://KnowledgeBase/BeforeSaveKBObject", this, args);
            bool isNew = IsNew;
            if (Key == null)
                Key = Model.Objects.NewKey(TypeGuid);
            Timestamp = DateTime.UtcNow;
            Model.Objects.Add(this);
            KB?.AddHistory(Key, Model, isNew ? Artech.Udm.Architecture.Common.HistoryOperation.Create : Artech.Udm.Architecture.Common.HistoryOperation.Update, Timestamp);
            Dirty = false;
            m_dirtyProperties.Clear();
            KBObjectEvents.RaiseAfterSave(this);
            KB?.Events.Raise("event://KnowledgeBase/AfterSaveKBObject", this, args);
            OnAfterSave();
            foreach (KBObjectPart part in Parts.ToList())
            {
                // Once saved, no part stands changed.
                part.Dirty = false;
                part.DirtyProperties.Clear();
                part.OnAfterSave();
            }
            // The stored revision: a copy of the object and its parts as saved (their content and whether each is its default).
            m_stored = null;
            m_stored = (KBObject)MemberwiseClone();
            m_stored.m_parts = new KBObjectParts();
            foreach (KBObjectPart part in Parts)
                m_stored.m_parts.Add(part.StoredCopy());
        }

        public void EnsureSave() => Save();

        public void Delete()
        {
            Model.Objects.Remove(this);
            KBObjectEvents.RaiseAfterDelete(this);
            KB?.Events.Raise("event://KnowledgeBase/AfterDeleteKBObject", this, new Artech.Architecture.Common.Events.KBObjectEventArgs(this));
        }

        public override string ToString() => QualifiedNameString;

        public static KBObject Get(KBModel model, EntityKey key) => model?.Objects.Get(key);

        public static KBObject Get(KBModel model, KBObjectReference reference) => reference == null ? null : model?.Objects.Get(reference.EntityKey);

        public static KBObject Get(KBModel model, Guid type, QualifiedName name) => model?.Objects.Get(type, name);

        public static KBObject Get(KBModel model, Guid type, string name) => Get(model, type, new QualifiedName(name));

        public static KBObject Get(KBModel model, Guid objectGuid) => model?.Objects.FirstOrDefault(o => o.Guid == objectGuid);

        public static EntityKey GetKey(KBModel model, Guid objectGuid) => Get(model, objectGuid)?.Key;

        public static T Create<T>(KBModel model) where T : KBObject => (T)Activator.CreateInstance(typeof(T), model);

        /// <summary>Creates an object of the type, with the parts packages added to the type's descriptor (a part adds itself to its object).</summary>
        public static KBObject Create(KBModel model, Guid type)
        {
            KBObjectDescriptor descriptor = KBObjectDescriptor.Get(type);
            var obj = (KBObject)Activator.CreateInstance(descriptor.ObjectType, model);
            AddPackageParts(obj, descriptor);
            return obj;
        }

        /// <summary>A part a package registered and added to the type's descriptor comes with the object, however it is created.</summary>
        private static void AddPackageParts(KBObject obj, KBObjectDescriptor descriptor)
        {
            if (descriptor == null)
                return;
            foreach (Type partType in Packages.AbstractPackage.Packages.SelectMany(p => p.PartTypes).Distinct().Where(t => descriptor.Parts.Contains(t.GUID) && obj.Parts.Get(t.GUID) == null).ToList())
                Activator.CreateInstance(partType, obj);
        }

        /// <summary>Resolves a name from a module: the object in that module, else in the root.</summary>
        public static KBObject ResolveName(Module module, Guid type, string name)
        {
            KBModel model = module.Model;
            KBObject found = model.Objects.GetAll(type).FirstOrDefault(o => o.Module == module && string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase));
            return found ?? Get(model, type, new QualifiedName(name));
        }

        /// <summary>Marks set on the object while tools work on it (not saved).</summary>
        public KBObjectFlags Flags { get; } = new KBObjectFlags();

        /// <summary>Whether the object is as its pattern generates it (the pattern may regenerate it).</summary>
        public bool IsDefault { get; set; }
    }
}
