// Stand-in for the host IDE SDK: the base of a package: the IDE creates it by its [Guid], calls Initialize(services) and PostInitialize, and OnAfterOpenKB after each KB open (RaiseAfterOpenKB).
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;

namespace Artech.Architecture.Common.Packages
{
    public abstract class AbstractPackage : IGxPackage
    {
        private static readonly List<AbstractPackage> s_packages = new List<AbstractPackage>();
        private readonly List<KBObjectDescriptor> m_objectTypes = new List<KBObjectDescriptor>();
        private readonly List<Type> m_partTypes = new List<Type>();
        private readonly List<KeyValuePair<Guid, string>> m_categories = new List<KeyValuePair<Guid, string>>();

        /// <summary>Every package object the host creates takes part in the KB events.</summary>
        protected AbstractPackage()
        {
            s_packages.Add(this);
            PackageManager.Manager.Register(this);
        }

        public virtual Guid Id => GetType().GUID;
        public virtual string Name => GetType().FullName;

        /// <summary>The packages created so far, in order.</summary>
        public static IEnumerable<AbstractPackage> Packages => s_packages.ToList();

        public virtual void Initialize(IGxServiceProvider services) { }

        /// <summary>The host stand-in's call: initializes without IDE services.</summary>
        public void Initialize() => Initialize(null);

        public virtual void PostInitialize() { }

        public virtual void OnAfterOpenKB(object sender, KBEventArgs e) { }

        /// <summary>Called by the host after it opened a knowledge base: each package hears of it.</summary>
        public static void RaiseAfterOpenKB(KnowledgeBase kb)
        {
            var args = new KBEventArgs(kb);
            foreach (AbstractPackage package in s_packages.ToList())
                package.OnAfterOpenKB(kb, args);
        }

        /// <summary>Adds property definitions for a kind of bag (e.g. the key of KBModel); later models show them.</summary>
        public void AddPropertiesDefinition(string key, PropertiesDefinition definition) => PropertiesDefinition.Register(key, definition);

        /// <summary>Registers an object type the package adds (its class carries [Guid] and [KBObjectDescriptor]).</summary>
        protected void AddObjectType<T>() where T : KBObject
        {
            Type type = typeof(T);
            var attribute = (KBObjectDescriptorAttribute)Attribute.GetCustomAttribute(type, typeof(KBObjectDescriptorAttribute));
            var descriptor = new KBObjectDescriptor(type.GUID, string.IsNullOrEmpty(attribute?.Name) ? type.Name : attribute.Name, type);
            if (attribute != null)
            {
                descriptor.ModuleAssociation = attribute.ModuleAssociation;
                if (attribute.Description != null)
                    descriptor.Description = attribute.Description;
            }
            KBObjectDescriptor.Register(descriptor);
            m_objectTypes.Add(descriptor);
        }

        /// <summary>Registers a part type the package adds.</summary>
        protected void AddPart<T>() where T : KBObjectPart => m_partTypes.Add(typeof(T));

        /// <summary>The part types the package registered.</summary>
        internal IEnumerable<Type> PartTypes => m_partTypes;

        /// <summary>Registers a category (folder) of objects the package adds.</summary>
        protected void AddCategory(Guid id, string name, System.Drawing.Icon icon) => m_categories.Add(new KeyValuePair<Guid, string>(id, name));

        /// <summary>Creates an object of a type (the package may create its own kinds).</summary>
        public virtual KBObject Create(KBModel model, Guid type) => KBObject.Create(model, type);

        /// <summary>Reads a part of the package's own from an export file; the base package has none.</summary>
        public virtual void ReadPart(KBObjectPart part, System.Xml.XPath.XPathNavigator partNavigator, ImportOptions options, IReferenceResolver resolver, Artech.Common.Diagnostics.OutputMessages output) { }

        public virtual IEnumerable<KBObjectDescriptor> GetKBObjectDescriptors() => m_objectTypes.ToList();

        private readonly KBObjectTypeProvider m_objectTypeProvider = new KBObjectTypeProvider();

        /// <summary>The provider of the package's object types (it names new objects).</summary>
        public KBObjectTypeProvider GetObjectTypeProvider() => m_objectTypeProvider;

        public virtual IEnumerable<KBObjectDerivedDescriptor> GetKBObjectDerivedDescriptors() => Enumerable.Empty<KBObjectDerivedDescriptor>();
    }
}
