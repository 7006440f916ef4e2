// Stand-in for the host IDE SDK: the part of a pattern instance (or settings object) holding its element tree. Stored
// as XML: <Instance pattern="pattern Guid" version="the pattern's version" parent="name of the object it was applied to">
// with the root element inside; stored by an older version of its pattern, it goes through the pattern's version adapter.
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
                if (value != null && KBObject is PatternBaseData data)
                    value.Instance = data;
                if (KBObject is PatternInstance instance)
                    InstanceChanged?.Invoke(this, new InstanceChangedEventArgs(instance));
            }
        }
        /// <summary>Raised when the instance's element tree is replaced.</summary>
        public event EventHandler<InstanceChangedEventArgs> InstanceChanged;
        /// <summary>The element of the panel: the root element (made when there is none yet).</summary>
        public PatternInstanceElement PanelElement => RootElement ?? (RootElement = new PatternInstanceElement("Panel"));
        /// <summary>The name of the object the instance was applied to, as read from the file (the host finds the object after loading).</summary>
        public string ParentName { get; private set; }

        /// <summary>The elements the XPath selects in the part's tree (a relative path starts at the top, above the root element).</summary>
        public IList<PatternInstanceElement> SelectElements(string xpath) => (IList<PatternInstanceElement>)RootElement?.SelectElements(xpath.StartsWith("/") ? xpath : "/" + xpath) ?? new List<PatternInstanceElement>();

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
                {
                    instance.SetAttribute("pattern", Definition.Id.ToString());
                    instance.SetAttribute("version", Definition.Version.ToString());
                }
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
                Version stored = Version.TryParse(doc.DocumentElement.GetAttribute("version"), out Version v) ? v : null;
                PatternImplementation implementation = Definition?.Implementation;
                Custom.IPatternVersionAdapter adapter = KBObject is PatternSettings ? implementation?.GetSettingsVersionAdapter() : implementation?.GetInstanceVersionAdapter();
                bool convert = adapter != null && stored != null && stored < Definition.Version && KBObject is PatternBaseData;
                // The adapters address the pattern's root element (Config, instance) as their document's.
                XmlElement root = doc.DocumentElement.ChildNodes.OfType<XmlElement>().FirstOrDefault();
                var data = new XmlDocument();
                if (root != null)
                    data.AppendChild(data.ImportNode(root, true));
                if (convert)
                    adapter.ConvertBeforeRead((PatternBaseData)KBObject, data, stored, Definition.Version);
                root = data.DocumentElement;
                RootElement = root == null ? null : new PatternInstanceElement(XmlConvert.DecodeName(root.LocalName));
                RootElement?.FromXml(root, SerializationFormat.Internal);
                if (convert)
                    adapter.ConvertAfterRead((PatternBaseData)KBObject, data, stored, Definition.Version);
            }
        }

        /// <summary>The part as stored (its SerializedContent) in a document.</summary>
        public XmlDocument ToXmlDocument()
        {
            var doc = new XmlDocument();
            doc.LoadXml(SerializedContent);
            return doc;
        }
    }
}
