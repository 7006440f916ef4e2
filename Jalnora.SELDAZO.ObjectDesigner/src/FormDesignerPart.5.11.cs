/*
 * Writes a form designer part's data as one indented XML text, stored as CDATA inside a Data
 * element, but only when the part has a generator manager. The nested serializer casts its
 * container to the part and builds a FormDesignerData root from the part's import-export data. It
 * then stamps the root with the generator's id and plug-in version and returns whether anything
 * was written.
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
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    [KBObjectPartDescriptor("FormDesigner", @"Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = @"Designer")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        #region Kmw PropertiesObject wrapper
        private class KmwFormDesignerPartSerializer : KmwElementSerializer
        {
            public override bool Serialize(object container, string property, Type type, object value, IKmwWriter writer, KmwElementAttribute options, SerializationContext context)
            {
                // The cast throws InvalidCastException if the container is not a FormDesignerPart.
                FormDesignerPart part = (FormDesignerPart)container;

                if (part.GeneratorManager != null)
                {
                    writer.WriteStartElement("Data");

                    XmlDocument document = new XmlDocument();
                    XmlElement dataElement = document.CreateElement("FormDesignerData");
                    part.SerializeDataTo(dataElement, SerializationFormat.ImportExport);
                    document.AppendChild(dataElement);

                    XmlAttribute generatorId = document.CreateAttribute("GeneratorId");
                    // The "D" format gives 32 hex digits in hyphenated groups with no braces.
                    generatorId.Value = part.GeneratorManager.Id.ToString("D");
                    dataElement.Attributes.Append(generatorId);

                    XmlAttribute generatorVersion = document.CreateAttribute("GeneratorVersion");
                    generatorVersion.Value = part.GetGeneratorManager().GetPlugInVersion().ToString();
                    dataElement.Attributes.Append(generatorVersion);

                    string codeWritten;

                    using (StringWriter sw = new StringWriter())
                    using (XmlTextWriter xw = new XmlTextWriter(sw))
                    {
                        xw.Formatting = Formatting.Indented;
                        document.Save(xw);
                        codeWritten = sw.ToString();
                    }

                    // As CDATA, the whole document, declaration and markup included, is stored as
                    // one text value rather than as nested elements.
                    writer.WriteValue(KmwElementType.CData, null, codeWritten);
                    writer.WriteEndElement();
                    return true;
                }
                // Without a generator manager nothing is written, not even the Data element.
                return false;
            }
        }
        #endregion
    }
}
