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
        /// <summary>The element's kind (as in the pattern definition); XPath selects elements by it.</summary>
        public string Type { get; set; }
        public PatternInstanceElementAttributes Attributes { get; }
        public PatternInstanceElementCollection Children { get; }
        public PatternInstanceElement Parent { get; internal set; }

        /// <summary>The instance (or settings) object the element tree belongs to.</summary>
        public PatternBaseData Instance { get => m_instance ?? Parent?.Instance; set => m_instance = value; }

        public string InternalPath => Parent == null ? Type : Parent.InternalPath + "/" + Type;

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

        public IList<PatternInstanceElement> SelectElements(string xpath)
        {
            var map = new Dictionary<XmlNode, PatternInstanceElement>();
            XmlNode context = ToXml(map);
            return context.SelectNodes(xpath).Cast<XmlNode>().Where(map.ContainsKey).Select(n => map[n]).ToList();
        }

        public PatternInstanceElement SelectSingleElement(string xpath) => SelectElements(xpath).FirstOrDefault();

        /// <summary>Writes the whole tree this element is in as XML (element = node named by Type, attributes as text) and returns this element's node.</summary>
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
            Type = XmlConvert.DecodeName(element.LocalName);
            Attributes.Reset();
            foreach (XmlAttribute attribute in element.Attributes)
                Attributes.SetPropertyValue(XmlConvert.DecodeName(attribute.LocalName), attribute.Value);
            Children.Clear();
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
                Children.AddNewElement(XmlConvert.DecodeName(child.LocalName)).FromXml(child, format);
        }

        private static XmlElement Write(XmlDocument doc, PatternInstanceElement element, Dictionary<XmlNode, PatternInstanceElement> map)
        {
            XmlElement node = doc.CreateElement(XmlConvert.EncodeLocalName(element.Type));
            map[node] = element;
            foreach (string name in element.Attributes.SetPropertyNames)
                node.SetAttribute(XmlConvert.EncodeLocalName(name), Convert.ToString(element.Attributes.GetPropertyValue(name), System.Globalization.CultureInfo.InvariantCulture));
            foreach (PatternInstanceElement child in element.Children)
                node.AppendChild(Write(doc, child, map));
            return node;
        }
    }
}
