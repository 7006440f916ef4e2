// Stand-in for the host IDE SDK: the part of a pattern instance (or settings object) holding its element tree. Stored
// as XML: <Instance pattern="pattern Guid" parent="name of the object it was applied to"> with the root element inside.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;

namespace Artech.Packages.Patterns.Objects
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000102")]
    public class PatternInstancePart : KBObjectPart
    {
        private PatternInstanceElement m_root;

        public PatternInstancePart(KBObject obj) : base(obj) { }

        public PatternDefinition Definition { get; set; }
        public PatternInstanceElement RootElement
        {
            get => m_root;
            set
            {
                m_root = value;
                if (value != null)
                    value.Instance = KBObject;
            }
        }
        /// <summary>The element of the panel: the root element (made when there is none yet).</summary>
        public PatternInstanceElement PanelElement => RootElement ?? (RootElement = new PatternInstanceElement("Panel"));
        /// <summary>The name of the object the instance was applied to, as read from the file (the host finds the object after loading).</summary>
        public string ParentName { get; private set; }

        public IEnumerable<PatternInstanceElement> SelectElements(string xpath) => RootElement?.SelectElements(xpath) ?? Enumerable.Empty<PatternInstanceElement>();

        public PatternInstanceElement SelectSingleElement(string xpath) => SelectElements(xpath).FirstOrDefault();

        public override string SerializedContent
        {
            get
            {
                if (Definition == null && RootElement == null)
                    return null;
                var doc = new XmlDocument();
                XmlElement instance = doc.CreateElement("Instance");
                doc.AppendChild(instance);
                if (Definition != null)
                    instance.SetAttribute("pattern", Definition.Id.ToString());
                if (KBObject?.Parent != null && !(KBObject.Parent is Module))
                    instance.SetAttribute("parent", KBObject.Parent.Name);
                if (RootElement != null)
                {
                    XmlElement root = doc.CreateElement(XmlConvert.EncodeLocalName(RootElement.Type));
                    RootElement.ToXml(root);
                    instance.AppendChild(root);
                }
                return instance.OuterXml;
            }
            set
            {
                var doc = new XmlDocument();
                doc.LoadXml(value);
                if (Guid.TryParse(doc.DocumentElement.GetAttribute("pattern"), out Guid id))
                    Definition = PatternEngine.GetPatternDefinition(id);
                ParentName = doc.DocumentElement.GetAttribute("parent");
                XmlElement root = doc.DocumentElement.ChildNodes.OfType<XmlElement>().FirstOrDefault();
                RootElement = root == null ? null : new PatternInstanceElement(XmlConvert.DecodeName(root.LocalName));
                RootElement?.FromXml(root, SerializationFormat.Internal);
            }
        }
    }
}
