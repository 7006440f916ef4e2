/*
 * Writes a form designer part's data through the Kmw serializer. The nested serializer builds a
 * separate XML document rooted at a FormDesignerData element and fills it from the part's own
 * import/export serialization. It then stamps that root with the generator's id and plug-in
 * version and writes the indented XML text as one value inside a Data element. Parts without a
 * generator manager produce no output.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.XPath;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Kmw;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0B6C8A65-E172-4196-A2B6-ABD64EBD96D6")]

    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {

        private class KmwFormDesignerPartSerializer : KmwElementSerializer
        {
            public override bool Serialize(object container, string property, Type type, object value, IKmwWriter writer, KmwElementAttribute options, SerializationContext context)
            {
                FormDesignerPart currentPart = (FormDesignerPart)container;

                // Returning false here happens before any element is opened, so a part without a
                // generator leaves no partial Data element behind.
                if (currentPart.GeneratorManager == null)
                    return false;

                writer.WriteStartElement("Data");

                XmlElement formDesignerDataNodeXml;
                XmlDocument xmlDocument = new XmlDocument();
                formDesignerDataNodeXml = xmlDocument.CreateElement("FormDesignerData");

                // The element is filled while still detached and only becomes the document root on
                // the next step.
                currentPart.SerializeDataTo(formDesignerDataNodeXml, SerializationFormat.ImportExport);

                xmlDocument.AppendChild(formDesignerDataNodeXml);

                XmlAttribute gma = xmlDocument.CreateAttribute("GeneratorId");
                // The "D" format writes the Guid as 32 hyphenated hex digits without braces.
                gma.Value = currentPart.GeneratorManager.Id.ToString("D");
                formDesignerDataNodeXml.Attributes.Append(gma);

                XmlAttribute va = xmlDocument.CreateAttribute("GeneratorVersion");
                va.Value = currentPart.GetGeneratorManager().GetPlugInVersion().ToString();
                formDesignerDataNodeXml.Attributes.Append(va);

                string XML = String.Empty;
                using(StringWriter sw = new StringWriter())
                {
                    using(XmlTextWriter xw = new XmlTextWriter(sw))
                    {
                        xw.Formatting = Formatting.Indented;
                        xmlDocument.Save(xw);
                        XML = sw.ToString();
                    }
                }

                // The whole document goes out as a single string value, not as nested Kmw
                // elements.
                writer.WriteValue(KmwElementType.Value, null, XML);
                writer.WriteEndElement();

                return true;
            }
        }
    }
}
