// Stand-in for the host IDE SDK: reads and writes an object as plain XML (name, module, properties, parts).
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Architecture.Common.Descriptors;

namespace Artech.Architecture.Common.Objects
{
    public static class KBObjectXml
    {
        public static System.Xml.XmlElement Write(System.Xml.XmlDocument doc, KBObject obj)
        {
            System.Xml.XmlElement e = doc.CreateElement("Object");
            e.SetAttribute("type", obj.TypeGuid.ToString());
            e.SetAttribute("guid", obj.Guid.ToString());
            e.SetAttribute("name", obj.Name);
            e.SetAttribute("fullyQualifiedName", obj.QualifiedNameString);
            e.SetAttribute("description", obj.Description ?? string.Empty);
            e.SetAttribute("timestamp", obj.Timestamp.ToString("o", System.Globalization.CultureInfo.InvariantCulture));
            if (obj.Module != null && !obj.Module.IsRoot)
                e.SetAttribute("module", obj.Module.QualifiedNameString);
            System.Xml.XmlElement props = doc.CreateElement("Properties");
            e.AppendChild(props);
            foreach (string name in obj.SetPropertyNames)
            {
                System.Xml.XmlElement p = doc.CreateElement("Property");
                System.Xml.XmlElement n = doc.CreateElement("Name");
                n.InnerText = name;
                System.Xml.XmlElement v = doc.CreateElement("Value");
                v.InnerText = ToText(obj.GetPropertyValue(name));
                p.AppendChild(n);
                p.AppendChild(v);
                props.AppendChild(p);
            }
            foreach (KBObjectPart part in obj.Parts)
            {
                if (part is IOptionalPart optional && optional.ShouldIgnorePart())
                    continue;
                string content = part.SerializedContent;
                if (content == null)
                    continue;
                System.Xml.XmlElement pe = doc.CreateElement("Part");
                pe.SetAttribute("type", part.Type.ToString());
                pe.InnerText = content;
                e.AppendChild(pe);
            }
            // The pattern element tree of an SD panel (its layouts) or of a pattern's settings is written as its element under Pattern.
            Artech.Packages.Patterns.Objects.PatternInstancePart pattern = PatternPartOf(obj);
            if (pattern?.RootElement != null)
            {
                System.Xml.XmlElement element = doc.CreateElement(System.Xml.XmlConvert.EncodeLocalName(pattern.RootElement.Type));
                pattern.RootElement.ToXml(element);
                e.AppendChild(doc.CreateElement("Pattern")).AppendChild(element);
            }
            return e;
        }

        /// <summary>Sets name, module, description, properties (texts converted to each property's type when defined) and part contents.</summary>
        public static void ReadInto(System.Xml.XmlElement e, KBObject obj)
        {
            obj.Name = e.GetAttribute("name");
            if (e.HasAttribute("description"))
                obj.Description = e.GetAttribute("description");
            if (!string.IsNullOrEmpty(e.GetAttribute("guid")))
                obj.Guid = new Guid(e.GetAttribute("guid"));
            string module = e.GetAttribute("module");
            if (!string.IsNullOrEmpty(module))
                obj.Module = Module.Get(obj.Model, new QualifiedName(module));
            foreach (System.Xml.XmlElement p in e.SelectNodes("Properties/Property"))
            {
                string name = p.SelectSingleNode("Name")?.InnerText;
                string value = p.SelectSingleNode("Value")?.InnerText;
                if (name != null)
                    obj.SetPropertyValue(name, obj.GetPropertyValueFromString(name, value));
            }
            foreach (System.Xml.XmlElement pe in e.SelectNodes("Part"))
            {
                // A part is named by its type Guid or by its name (e.g. "WebForm" for the WebFormPart).
                string type = pe.GetAttribute("type");
                KBObjectPart part = Guid.TryParse(type, out Guid id) ? obj.Parts.Get(id) : obj.Parts.Cast<KBObjectPart>().FirstOrDefault(p => p.GetType().Name == type + "Part");
                if (part != null)
                    part.SerializedContent = pe.InnerText;
            }
            if (PatternPartOf(obj) is Artech.Packages.Patterns.Objects.PatternInstancePart pattern && e.SelectSingleNode("Pattern/*") is System.Xml.XmlElement element)
                (pattern.RootElement = new Artech.Packages.Patterns.Objects.PatternInstanceElement(element.LocalName)).FromXml(element, Artech.Packages.Patterns.Objects.SerializationFormat.Internal);
        }

        private static Artech.Packages.Patterns.Objects.PatternInstancePart PatternPartOf(KBObject obj) =>
            (obj as Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel)?.PatternPart ?? (obj as Artech.Packages.Patterns.Objects.PatternSettings)?.PatternPart;

        private static string ToText(object value)
        {
            if (value == null)
                return string.Empty;
            var converter = System.ComponentModel.TypeDescriptor.GetConverter(value.GetType());
            return converter.CanConvertTo(typeof(string)) ? converter.ConvertToInvariantString(value) : value.ToString();
        }
    }
}
