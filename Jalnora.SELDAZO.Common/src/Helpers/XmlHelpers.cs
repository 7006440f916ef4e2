/*
 * Reads and writes attributes on XML nodes, including custom properties kept as a serialized XML
 * document inside the PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute. That document has a Properties
 * root with Property children, each holding a Name and a Value. The custom-property getter and
 * setter parse that string, work on the parsed copy, and the setter writes the whole document back
 * into the attribute.
 */
using System.Xml;

namespace Jalnora.SELDAZO.Common.Helpers
{
    public static class XmlHelpers
    {
        /// <summary>
        /// Copies the value of the source attribute into the target, creating the target if needed,
        /// and leaves the source attribute on the node. It returns false and changes nothing when
        /// the source is absent.
        /// </summary>
        public static bool RenameXmlProperty(this XmlNode node, string from, string to)
        {
            if (node.Attributes[from] != null)
            {
                SetXmlProperty(node, to, node.Attributes[from].Value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Like RenameXmlProperty, but the value is stored as a custom property named to.
        /// </summary>
        public static bool MoveXmlPropertyToCustom(XmlNode node, string from, string to)
        {
            if (node.Attributes[from] != null)
            {
                SetCustomXmlProperty(node, to, node.Attributes[from].Value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates the attribute through the owner document when it is missing, then overwrites its
        /// value.
        /// </summary>
        public static void SetXmlProperty(this XmlNode node, string name, string value)
        {
            if (node.Attributes[name] == null)
            {
                XmlAttribute attr = node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(attr);
            }

            node.Attributes[name].Value = value;
        }

        /// <summary>
        /// Returns null when the attribute is missing or has no property with that name; otherwise
        /// it returns the text of the first matching Value. The name is placed in a single-quoted
        /// XPath literal.
        /// </summary>
        public static string GetCustomXmlProperty(XmlNode node, string name)
        {
            XmlAttribute prop =
                node.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

            if (prop == null || prop.Value == null)
            {
                return null;
            }
            XmlDocument customPropertiesXml = new XmlDocument();
            customPropertiesXml.LoadXml(prop?.Value);

            XmlNode valueNode = customPropertiesXml.SelectSingleNode($"//Name[text() = '{name}']/parent::Property/Value");

            return valueNode?.InnerText;
        }

        /// <summary>
        /// Seeds an empty Properties document when the attribute is missing. It updates the first
        /// matching Value, or appends a new Property with Name and Value, then writes the whole
        /// document back into the attribute.
        /// </summary>
        public static void SetCustomXmlProperty(XmlNode node, string name, string value)
        {
            XmlAttribute prop =
                node.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

            if (prop == null)
            {
                prop = node.OwnerDocument.CreateAttribute("PATTERN_ELEMENT_CUSTOM_PROPERTIES");
                prop.Value = "<Properties></Properties>";
                node.Attributes.Append(prop);
            }

            XmlDocument customPropertiesXml = new XmlDocument();

            customPropertiesXml.LoadXml(prop.Value);

            XmlNode propertyNode =
                customPropertiesXml.SelectSingleNode($"//Name[text() = '{name}']/parent::Property/Value");

            if (propertyNode == null)
            {
                XmlNode customProperties = customPropertiesXml.SelectSingleNode("//Properties");
                XmlNode property = customPropertiesXml.CreateElement("Property");
                customProperties.AppendChild(property);

                XmlNode propertyName = customPropertiesXml.CreateElement("Name");
                propertyName.InnerText = name;
                property.AppendChild(propertyName);

                propertyNode = customPropertiesXml.CreateElement("Value");
                property.AppendChild(propertyNode);
            }

            propertyNode.InnerText = value;
            node.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = customPropertiesXml.OuterXml;
        }

        public static void RemoveNode(XmlDocument doc, string xPathExpression)
        {
            RemoveNode(doc.DocumentElement, xPathExpression);
        }

        /// <summary>
        /// Removes only the first node the XPath expression selects. A null node or no match leaves
        /// everything unchanged.
        /// </summary>
        public static void RemoveNode(XmlNode node, string xPathExpression)
        {
            XmlNode childNode = node?.SelectSingleNode(xPathExpression);
            if (childNode != null)
            { 
                childNode.ParentNode.RemoveChild(childNode);
            }
        }
    }
}
