using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Controls;
using Newtonsoft.Json;
using J = Newtonsoft.Json;

namespace Jalnora.SELDAZO.Packages.Common.UI.MasterPage
{
    public class Control
    {
        public enum PropertyType
        {
            String,
            Boolean
        }
        [JsonPropertyAttribute("name"),XmlAttribute("name")]
        public string Identifier { get; set; }

        [XmlArray("properties"), JsonPropertyAttribute("properties"), XmlArrayItem("property")]
        public List<ConfigProperty> Properties;

        /// <summary>
        /// Writes the enum by name, e.g. "Boolean". ReadJson throws, so this converter supports
        /// serialization only.
        /// </summary>
        public class PropertyTypeJsonConverter : J.JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                // Only PropertyType values are converted
                return objectType == typeof(PropertyType);
            }

            public override object ReadJson(J.JsonReader reader, Type objectType, object existingValue, J.JsonSerializer serializer)
            {
                // Not supported, doesn't matter in this particular case
                throw new NotSupportedException();
            }

            public override void WriteJson(J.JsonWriter writer, object value, J.JsonSerializer serializer)
            {
                writer.WriteValue(value.ToString());
            }
        }

        [XmlIgnore, JsonIgnore]
        public System.Xml.XmlNode Xml;

        [XmlAttribute("identifierAttribute"), JsonPropertyAttribute("identifierAttribute")]
        public string IdentifierAttribute { get; set; }

        public class ConfigProperty
        {

            [XmlAttribute("controlName"), JsonPropertyAttribute("controlName")]
            public string ControlName;
            /// <summary>
            /// Derived key, e.g. ControlName "btn" and PropertyName "Caption" give "btnCaption".
            /// Two pairs can concatenate to the same id.
            /// </summary>
            [JsonProperty("controlId")]
            public string ControlId => ControlName + PropertyName;
            [XmlAttribute("propertyName"), JsonPropertyAttribute("propertyName")]
            public string PropertyName;
            [XmlAttribute("attributeName"),JsonPropertyAttribute("attributeName")]
            public string AttributeName = "controlName";

            [XmlAttribute("dataType"),JsonProperty("dataType"),JsonConverter(typeof(PropertyTypeJsonConverter))]
            public PropertyType Type;

            [XmlArray("synchproperties"),JsonPropertyAttribute("synchproperties"),XmlArrayItem("synchproperty")]
            public List<SynchProperty> SyncProperties = new List<SynchProperty>();
            public class SynchProperty
            {
                [XmlAttribute("controlName")]
                public string ControlName;
                [XmlAttribute("propertyName")]
                public string PropertyName;
                [XmlAttribute("attributeName")]
                public string AttributeName = "controlName";
                public string ControlId => ControlName + PropertyName;
            }

            [XmlIgnore, JsonIgnore]
            public System.Windows.Forms.Control Control;

            [XmlIgnore, JsonIgnore]
            public System.Xml.XmlNode ControlXml;

            /// <summary>
            /// Null when no GxControl is attached.
            /// </summary>
            [XmlIgnore,JsonIgnore]
            public Jalnora.Common.Properties.PropDefinition Definition
            {
                get
                {
                    IGxControl gxControl = GxControl;
                    if (gxControl == null)
                        return default;
                    return gxControl.Properties.PropDefinitionCollection[PropertyName];
                }
            }

            /// <summary>
            /// Reads and writes the live design-time property, so the value is never stored in this
            /// object. Without a GxControl, get returns null and set is ignored.
            /// </summary>
            [JsonProperty("value")]
            public string Value
            {
                get
                {
                    IGxControl gxControl = GxControl;
                    if (gxControl == null)
                        return default;
                    return gxControl.Properties.GetPropertyValueString(PropertyName);
                }
                set
                {
                    IGxControl gxControl = GxControl;
                    if (gxControl == null)
                        return;
                    gxControl.Properties.SetPropertyValue(PropertyName, value);
                }
            }

            [XmlIgnore,JsonIgnore]
            public IGxControl GxControl;
        }

        [XmlIgnore,JsonIgnore]
        public string ContainerClasses;

        /// <summary>
        /// Defaults are set here so a deserializer that calls this constructor keeps them when the
        /// attributes are absent.
        /// </summary>
        public Control()
        {
            IdentifierAttribute = "controlName";
            Properties = new List<ConfigProperty>();
        }

        public Control(string name) : this()
        {
            Identifier = name;
        }

        public System.Xml.XmlNode GetNode(XmlNode parent)
        {
            return GetNode(parent, Identifier, IdentifierAttribute);
        }

        public static System.Xml.XmlNode GetNode(System.Xml.XmlNode parent, string attributeValue, string attributeName)
        {
            System.Xml.XmlNode obj;

            // Look for a node having the attribute with the specified value
            obj = parent.SelectSingleNode("//*[@" + attributeName + "='" + attributeValue + "']");
            if (obj != null)
                // Node found
                return obj;

            // Check existing UC custom properties
            foreach (System.Xml.XmlNode userControl in parent.SelectNodes("//ucw[@PATTERN_ELEMENT_CUSTOM_PROPERTIES]"))
            {
                // Verify if the UC custom properties hold the attribute with the specified value
                if (new LanviRa.Utils.WebFormAttributes.Custom(userControl.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value).HasPropertyWithValue(attributeName, attributeValue))
                {
                    // UC node found
                    obj = userControl;
                    break;
                }
            }
            return obj;
        }

        /// <summary>
        /// Adds the specified child node to the specified parent node. If the parent (or its first child) is a row,
        /// a new cell is created in that row and the child node is added to the cell.
        /// If a containerClass is specified it is set as the cellClass of the node that receives the child
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="child"></param>
        /// <param name="containerClass"></param>
        /// <param name="prepend">Insert the new cell at the begining of the row's childs?</param>
        /// <returns></returns>
        public static System.Xml.XmlNode AddNode(XmlNode parent, XmlNode child, string containerClass, bool prepend)
        {
            // Ends as the node that receives the child: a new cell, the parent, or the document's
            // root element.
            XmlNode result;

            if (child == null)
                return null;

            // An empty table gets a first row where the child will be added
            if (parent.Name == "table" && !parent.HasChildNodes)
                parent.AppendChild(parent.OwnerDocument.CreateElement("row"));

            // The child will be added as a cell into the first row
            if (parent.FirstChild != null && parent.FirstChild.Name == "row")
                result = parent.FirstChild;
            else
                result = parent;

            if (result.Name == "row")
            {
                // The cell is created by parent's owner document; a parent that is itself an
                // XmlDocument would have a null OwnerDocument, but it can only reach here when its
                // first child is a row.
                if (prepend)
                    result = result.PrependChild(parent.OwnerDocument.CreateElement("cell"));
                else
                    result = result.AppendChild(parent.OwnerDocument.CreateElement("cell"));
            }

            // When parent is the document itself and no row was found, the child goes under the
            // document element, because a document allows only one root element.
            if (result is XmlDocument)
                result = ((XmlDocument)result).DocumentElement;

            // A null class leaves any existing cellClass untouched, while an empty string
            // overwrites it. When no row is involved, the class is set on parent itself, not on a
            // new cell.
            if (containerClass != null)
            {
                var attrCellClass = result.Attributes["cellClass"];
                if (attrCellClass == null)
                {
                    // Add cellClass atribute to the node
                    attrCellClass = result.OwnerDocument.CreateAttribute("cellClass");
                    result.Attributes.Append(attrCellClass);
                }
                attrCellClass.Value = containerClass;
            }

            // The return value is the inserted child, not the cell or parent that received it. The
            // child must belong to the same document as parent, or AppendChild throws.
            return result.AppendChild(child);
        }
    }
}
