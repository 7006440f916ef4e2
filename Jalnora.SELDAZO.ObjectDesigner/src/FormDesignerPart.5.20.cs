/*
 * Writes a form designer part through the Kmw writer as a "Data" element whose content is one
 * indented XML document, stored as CDATA. The document's root holds the part's import/export data
 * plus the generator id and plug-in version as attributes. When the part has no generator manager,
 * nothing is written and false is returned.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Runtime.InteropServices;
#region Jalnora Namespaces
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Kmw;
#endregion
namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]

    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        #region KmWriter
        private class KmwFormDesignerPartSerializer : KmwElementSerializer
        {
            public override bool Serialize(object container, string property, Type type, object value, IKmwWriter writer, KmwElementAttribute options, SerializationContext context)
            {
                // The cast throws InvalidCastException if the container is not a FormDesignerPart.
                FormDesignerPart part = (FormDesignerPart)container;

                // No start element has been opened yet, so returning false here leaves the
                // writer's output unchanged.
                if (part.GeneratorManager != null)
                {
                    writer.WriteStartElement("Data");

                    XmlDocument doc = new XmlDocument();

                    Guid guid;
                    XmlElement documentNode = doc.CreateElement("FormDesignerData");

                    // The part fills the element before it becomes the document root.
                    part.SerializeDataTo(documentNode, SerializationFormat.ImportExport);
                    doc.AppendChild(documentNode);

                    XmlAttribute attributeGeneratorId = doc.CreateAttribute("GeneratorId");
                    guid = part.GeneratorManager.Id;
                    // The "D" format gives the 32 hex digits with hyphens and no braces.
                    attributeGeneratorId.Value = guid.ToString("D");
                    documentNode.Attributes.Append(attributeGeneratorId);

                    XmlAttribute attributeGeneratorVersion = doc.CreateAttribute("GeneratorVersion");
                    // The version comes from GetGeneratorManager(), not from the GeneratorManager
                    // property checked above.
                    attributeGeneratorVersion.Value = part.GetGeneratorManager().GetPlugInVersion().ToString();
                    documentNode.Attributes.Append(attributeGeneratorVersion);

                    string str = string.Empty;
                    using (StringWriter sw = new StringWriter())
                    using (XmlTextWriter xmlWriter = new XmlTextWriter(sw))
                    {
                        // The XML is saved to a string so it can be embedded as one CDATA value
                        // instead of nested elements.
                        xmlWriter.Formatting = Formatting.Indented;
                        doc.Save(xmlWriter);
                        str = sw.ToString();
                    }

                    writer.WriteValue(KmwElementType.CData, null, str);
                    // Closes the "Data" element opened at the start of this branch.
                    writer.WriteEndElement();
                    return true;
                }

                return false;
            }
        }
        #endregion
    }
}
