// Stand-in for the host IDE SDK: converts instances stored by an older edition of a pattern (an instance file) into
// instances of this one. The import helper's own members do the XML work on the old instance document: renaming
// elements and attributes, removing them, and turning the old references (object names, "Type:Name" or "Name, Module")
// into references to the objects of the open knowledge base (their key text, as the instance's attributes keep them).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;

namespace Artech.Packages.Patterns.Custom
{
    public interface IPatternImportHelper
    {
        KBObjectNameKey GetParentObject(KBModel model, Module baseModule, OldInstanceFile oldInstanceFile);
        void ConvertDocument(OldInstanceFile oldInstanceFile);
        void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile);
        IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile);
    }

    /// <summary>An instance file of the older edition: its XML.</summary>
    public class OldInstanceFile
    {
        public OldInstanceFile(System.Xml.XmlDocument document)
        {
            Document = document;
        }

        public System.Xml.XmlDocument Document { get; }

        /// <summary>The instance file read from its path.</summary>
        public OldInstanceFile(string filename) : this(Load(filename))
        {
            Filename = filename;
        }

        /// <summary>The path of the instance file (null when the document was handed in alone).</summary>
        public string Filename { get; }

        private static XmlDocument Load(string filename)
        {
            var document = new XmlDocument();
            document.Load(filename);
            return document;
        }
    }

    /// <summary>The import helper with nothing of the pattern's own: no parent found, nothing converted.</summary>
    public class PatternImportHelper : IPatternImportHelper
    {
        public PatternImportHelper(PatternDefinition definition)
        {
            Definition = definition;
        }

        /// <summary>The pattern whose old instances the helper converts.</summary>
        public PatternDefinition Definition { get; }

        public virtual KBObjectNameKey GetParentObject(KBModel model, Module baseModule, OldInstanceFile oldInstanceFile) => null;
        public virtual void ConvertDocument(OldInstanceFile oldInstanceFile) { }
        public virtual void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile) { }
        public virtual IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile) => new KBObjectNameKey[0];
        /// <summary>The instance format the helper converts to.</summary>
        public virtual System.Version InstanceVersion => new System.Version(1, 0);
    
        /// <summary>The model whose objects the references name: the open knowledge base's.</summary>
        private static KBModel Model => UIServices.KB?.CurrentModel;

        /// <summary>The name an old reference stands for: the name after a type ("Attribute:CustomerId"), the object's
        /// qualified name for a key ("type:id"), else the text itself (a plain name).</summary>
        protected string ConvertReferenceToName(string reference)
        {
            if (string.IsNullOrEmpty(reference))
                return reference;
            int i = reference.IndexOf(':');
            if (i > 0 && KBObjectDescriptor.Get(reference.Substring(0, i)) != null)
                return reference.Substring(i + 1);
            if (EntityKey.TryParse(reference, out EntityKey key))
                return KBObject.Get(Model, key)?.QualifiedName.ToString() ?? reference;
            return reference;
        }

        /// <summary>The attribute's reference replaced by the name it stands for.</summary>
        protected void ConvertReferenceToName(XmlElement element, string attributeName)
        {
            XmlAttribute attribute = element.Attributes[attributeName];
            if (attribute != null)
                attribute.Value = ConvertReferenceToName(attribute.Value);
        }

        protected void ConvertReferencesToNames(XmlElement root, string xpath, string attributeName)
        {
            foreach (XmlElement element in root.SelectNodes(xpath).OfType<XmlElement>().ToList())
                ConvertReferenceToName(element, attributeName);
        }

        /// <summary>The attribute's old reference replaced by a reference to the object of that type (any type for
        /// Guid.Empty) and name ("Name, Module" for an object of another module): its key text when the object is in the
        /// model, else its type and name ("Type:Module.Name"); an empty value stays empty.</summary>
        protected void ConvertReference(XmlElement element, string attributeName, Guid type)
        {
            XmlAttribute attribute = element.Attributes[attributeName];
            if (attribute == null || string.IsNullOrEmpty(attribute.Value))
                return;
            string name = ConvertReferenceToName(attribute.Value);
            int comma = name.IndexOf(',');
            QualifiedName qualifiedName = comma < 0 ? new QualifiedName(name.Trim()) : new QualifiedName(name.Substring(comma + 1).Trim(), name.Substring(0, comma).Trim());
            KBModel model = Model;
            KBObject obj = type == Guid.Empty ? model?.Objects.GetAll().FirstOrDefault(o => o.QualifiedName.Equals(qualifiedName)) : KBObject.Get(model, type, qualifiedName);
            if (obj != null)
                attribute.Value = new KBObjectReference(obj).ToString();
            else if (KBObjectDescriptor.Get(type) != null)
                attribute.Value = new KBObjectNameKey(model, type, qualifiedName).ToString();
        }

        protected void ConvertReferences(XmlElement root, string xpath, string attributeName, Guid type)
        {
            foreach (XmlElement element in root.SelectNodes(xpath).OfType<XmlElement>().ToList())
                ConvertReference(element, attributeName, type);
        }

        /// <summary>The attribute's value moved to an attribute of the new name (nothing when the element lacks it).</summary>
        protected void RenameAttribute(XmlElement element, string oldName, string newName)
        {
            XmlAttribute attribute = element.Attributes[oldName];
            if (attribute == null)
                return;
            element.Attributes.Remove(attribute);
            element.SetAttribute(newName, attribute.Value);
        }

        protected void RenameAttributes(XmlElement root, string xpath, string oldName, string newName)
        {
            foreach (XmlElement element in root.SelectNodes(xpath).OfType<XmlElement>().ToList())
                RenameAttribute(element, oldName, newName);
        }

        /// <summary>The element replaced in its parent by one of the new name with its attributes and children; the new element.</summary>
        protected XmlElement RenameElement(XmlElement element, string newName)
        {
            if (element == null)
                return null;
            XmlElement renamed = element.OwnerDocument.CreateElement(newName);
            foreach (XmlAttribute attribute in element.Attributes)
                renamed.SetAttribute(attribute.Name, attribute.Value);
            while (element.HasChildNodes)
                renamed.AppendChild(element.FirstChild);
            element.ParentNode?.ReplaceChild(renamed, element);
            return renamed;
        }

        protected void RenameElements(XmlElement root, string xpath, string newName)
        {
            foreach (XmlElement element in root.SelectNodes(xpath).OfType<XmlElement>().ToList())
                RenameElement(element, newName);
        }

        protected void RemoveElement(XmlElement element) => element?.ParentNode?.RemoveChild(element);

        protected void RemoveElements(XmlElement root, string xpath)
        {
            foreach (XmlElement element in root.SelectNodes(xpath).OfType<XmlElement>().ToList())
                RemoveElement(element);
        }

        /// <summary>The attributes without a value taken off the elements the path selects.</summary>
        protected void RemoveEmptyAttributes(XmlElement root, string xpath)
        {
            foreach (XmlElement element in root.SelectNodes(xpath).OfType<XmlElement>().ToList())
                foreach (XmlAttribute attribute in element.Attributes.Cast<XmlAttribute>().Where(a => string.IsNullOrEmpty(a.Value)).ToList())
                    element.Attributes.Remove(attribute);
        }
    }
}
