// Stand-in for the host IDE SDK: an element of a pattern instance: its type, name, attributes and child elements.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace Artech.Packages.Patterns.Objects
{
    public class PatternInstanceElement
    {
        private PatternBaseData m_instance;

        public PatternInstanceElement(string name)
        {
            Name = name;
            Type = name;
            Attributes = new PatternInstanceElementAttributes(this);
            Children = new PatternInstanceElementCollection(this);
        }

        public string Name { get; }
        /// <summary>The element's kind (as in the pattern definition).</summary>
        public string Type { get; set; }
        public PatternInstanceElementAttributes Attributes { get; }
        public PatternInstanceElementCollection Children { get; }
        public PatternInstanceElement Parent { get; internal set; }

        /// <summary>The instance (or settings) object the element tree belongs to.</summary>
        public PatternBaseData Instance { get => m_instance ?? Parent?.Instance; set => m_instance = value; }

        /// <summary>The element's place: the names from the root, each with its position among the siblings of its name when there are several (instance/menu/subMenu[2]).</summary>
        public string InternalPath
        {
            get
            {
                if (Parent == null)
                    return Name;
                List<PatternInstanceElement> named = Parent.Children.Where(c => c.Name == Name).ToList();
                return Parent.InternalPath + "/" + Name + (named.Count > 1 ? "[" + (named.IndexOf(this) + 1) + "]" : "");
            }
        }

        /// <summary>The element's type in its pattern's definition: the instance's (or settings') structure for the root, else the parent type's child of the element's name (a child given by type alone is that type as defined elsewhere in the structure).</summary>
        public Specification.SpecificationType Specification
        {
            get
            {
                PatternDefinition definition = (Instance as PatternBaseData)?.Definition;
                Specification.SpecificationType root = Instance is PatternSettings ? definition?.SettingsStructure : definition?.InstanceStructure;
                if (Parent == null)
                    return root;
                Specification.SpecificationType type = Parent.Specification?.Children.FirstOrDefault(c => c.ElementName == Name);
                if (type == null || type.Defaults.Count > 0 || type.Children.Count > 0)
                    return type;
                return Find(root, type.Name) ?? type;
            }
        }

        private static Specification.SpecificationType Find(Specification.SpecificationType type, string name, int depth = 0)
        {
            if (type == null || depth > 20)
                return null;
            if (type.Name == name && (type.Defaults.Count > 0 || type.Children.Count > 0))
                return type;
            return type.Children.Select(c => Find(c, name, depth + 1)).FirstOrDefault(t => t != null);
        }

        /// <summary>The element's path in its tree (as InternalPath), which SelectSingleElement finds it by.</summary>
        public string Path => "/" + InternalPath;

        /// <summary>Empties the element (its attributes and children) before it is written again.</summary>
        public void Initialize()
        {
            Attributes.Reset();
            Children.Clear();
        }

        /// <summary>A deep copy of the element (its kind, attributes and children) under the parent given.</summary>
        public PatternInstanceElement CreateClone(PatternInstanceElement parent)
        {
            var doc = new XmlDocument();
            XmlElement node = doc.CreateElement(XmlConvert.EncodeLocalName(Type));
            ToXml(node);
            var clone = new PatternInstanceElement(Name) { Parent = parent };
            clone.FromXml(node, SerializationFormat.Internal);
            return clone;
        }

        public Artech.Common.Collections.IBaseCollection<PatternInstanceElement> SelectElements(string xpath)
        {
            var map = new Dictionary<XmlNode, PatternInstanceElement>();
            XmlNode context = ToXml(map);
            return new Artech.Common.Collections.BaseCollection<PatternInstanceElement>(context.SelectNodes(xpath).Cast<XmlNode>().Where(map.ContainsKey).Select(n => map[n]));
        }

        public PatternInstanceElement SelectSingleElement(string xpath) => SelectElements(xpath).FirstOrDefault();

        /// <summary>Writes the whole tree this element is in as XML (element = node named by its name, attributes as text) and returns this element's node.</summary>
        private XmlNode ToXml(Dictionary<XmlNode, PatternInstanceElement> map)
        {
            PatternInstanceElement root = this;
            while (root.Parent != null)
                root = root.Parent;
            var doc = new XmlDocument();
            doc.AppendChild(Write(doc, root, map));
            return map.First(p => p.Value == this).Key;
        }

        /// <summary>Writes the element's attributes and children into the XML element given, which stands for this element (as FromXml reads it back).</summary>
        public void ToXml(XmlElement element, SerializationFormat format = SerializationFormat.Internal)
        {
            XmlElement written = Write(element.OwnerDocument, this, new Dictionary<XmlNode, PatternInstanceElement>());
            foreach (XmlAttribute attribute in written.Attributes.Cast<XmlAttribute>().ToList())
                element.SetAttribute(attribute.Name, attribute.Value);
            foreach (XmlNode child in written.ChildNodes.Cast<XmlNode>().ToList())
                element.AppendChild(child);
        }

        /// <summary>Takes its kind, attributes and children from XML written as ToXml writes it.</summary>
        public void FromXml(XmlElement element, SerializationFormat format)
        {
            Type = Specification?.Name ?? XmlConvert.DecodeName(element.LocalName);
            Attributes.Reset();
            foreach (XmlAttribute attribute in element.Attributes)
                Attributes.SetPropertyValue(XmlConvert.DecodeName(attribute.LocalName), attribute.Value);
            Children.Clear();
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
                Children.AddNewElement(XmlConvert.DecodeName(child.LocalName)).FromXml(child, format);
        }

        private static XmlElement Write(XmlDocument doc, PatternInstanceElement element, Dictionary<XmlNode, PatternInstanceElement> map)
        {
            XmlElement node = doc.CreateElement(XmlConvert.EncodeLocalName(element.Name));
            map[node] = element;
            // An object set as an attribute (x) is written as its reference (xReference), as the attributes read it back.
            foreach (string name in element.Attributes.SetPropertyNames)
            {
                object value = element.Attributes.GetPropertyValue(name);
                if (value is KBObject o)
                    node.SetAttribute(XmlConvert.EncodeLocalName(name + "Reference"), Convert.ToString(new KBObjectReference(o), System.Globalization.CultureInfo.InvariantCulture));
                else
                    node.SetAttribute(XmlConvert.EncodeLocalName(name), Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
            }
            foreach (PatternInstanceElement child in element.Children)
                node.AppendChild(Write(doc, child, map));
            return node;
        }

        /// <summary>The part of the instance the element is in.</summary>
        public PatternInstancePart InstancePart => Instance?.PatternPart;
        /// <summary>The element's position among its parent's children.</summary>
        public int Index => Parent == null ? 0 : Parent.Children.IndexOf(this);

        /// <summary>The text the instance editor shows for the element: its name.</summary>
        public string Caption => Name;
    }
}
