// Stand-in for the host IDE's knowledge base storage: the stand-in's own plain XML file of objects,
// their properties and parts, read into the SDK stand-in's in-memory knowledge base and written back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;

namespace Host
{
    public static class KnowledgeBaseFile
    {
        /// <summary>The object kinds the packages declare (e.g. a web panel kind): created as their base type with their properties set.</summary>
        public static readonly List<KBObjectDerivedDescriptor> DerivedDescriptors = new List<KBObjectDerivedDescriptor>();

        /// <summary>Opens the file: each Object element (type by name or Guid) becomes an object of the design model.</summary>
        public static KnowledgeBase Open(string path)
        {
            var doc = new XmlDocument();
            doc.Load(path);
            XmlElement root = doc.DocumentElement;
            var kb = new KnowledgeBase(root.GetAttribute("name"), path);
            foreach (XmlElement e in root.SelectNodes("Object"))
            {
                string type = e.GetAttribute("type");
                KBObjectDerivedDescriptor derived = DerivedDescriptors.FirstOrDefault(d => d.Name == type);
                KBObjectDescriptor descriptor = derived?.BaseDescriptor ?? (Guid.TryParse(type, out Guid id) ? KBObjectDescriptor.Get(id) : KBObjectDescriptor.Get(type));
                if (descriptor == null)
                    throw new InvalidOperationException($"Unknown object type '{type}' in {path}");
                KBObject obj = KBObject.Create(kb.DesignModel, descriptor.Id);
                if (derived != null)
                    foreach (KeyValuePair<string, object> property in derived.Properties)
                        obj.SetPropertyValue(property.Key, property.Value);
                KBObjectXml.ReadInto(e, obj);
                obj.Save();
            }
            // A pattern instance's part names the object it was applied to, found once every object is read.
            foreach (Artech.Packages.Patterns.Objects.PatternInstance instance in kb.DesignModel.Objects.GetAll().OfType<Artech.Packages.Patterns.Objects.PatternInstance>())
                instance.Parent = kb.DesignModel.Objects.GetByName(instance.PatternPart.ParentName).FirstOrDefault(o => o != instance) ?? instance.Parent;
            // As in the IDE, an object of no module sits in the root module (when the file holds one).
            Module rootModule = Module.GetRoot(kb.DesignModel);
            foreach (KBObject obj in kb.DesignModel.Objects.GetAll().Where(o => o.Parent == null && o != rootModule))
                obj.Parent = rootModule;
            return kb;
        }

        /// <summary>Writes every object of the design model back to the file.</summary>
        public static void Save(KnowledgeBase kb, string path)
        {
            var doc = new XmlDocument();
            XmlElement root = doc.CreateElement("KnowledgeBase");
            root.SetAttribute("name", kb.Name);
            doc.AppendChild(root);
            foreach (KBObject obj in kb.DesignModel.Objects.GetAll().OrderBy(o => o.Name))
                root.AppendChild(KBObjectXml.Write(doc, obj));
            doc.Save(path);
        }
    }
}
