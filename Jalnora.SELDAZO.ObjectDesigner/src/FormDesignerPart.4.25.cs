/*
 * Writes a form designer part as a "Data" element holding one CDATA block, which contains an
 * indented XML document. The document's root "FormDesignerData" carries the part's data in
 * import/export format, plus the generator's id and plug-in version as attributes. A part without
 * a generator manager is not written.
 */
using System;

using System.Xml;

using System.Runtime.InteropServices;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;

using System.Xml.XPath;
using System.IO;

using Jalnora.Common.Helpers.Kmw;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        #region Serialization

        private class KmwFormDesignerPartSerializer : KmwElementSerializer
        {
            public override bool Serialize(object container, string property, Type type, object value, IKmwWriter writer, KmwElementAttribute options, SerializationContext context)
            {
                FormDesignerPart part = (FormDesignerPart)container;

                // Returning false here writes nothing, since the "Data" element is only opened
                // afterwards.
                if (part.GeneratorManager == null)
                    return false;

                writer.WriteStartElement("Data");

                XmlDocument doc = new XmlDocument();

                XmlElement element = doc.CreateElement("FormDesignerData");
                // The part's data is written into the root element before the root is attached to
                // the document and given its attributes.
                part.SerializeDataTo(element, FormDesignerPart.SerializationFormat.ImportExport);

                doc.AppendChild(element);

                XmlAttribute attribGUID = doc.CreateAttribute("GeneratorId");
                // The "D" format writes the id as 32 hex digits in hyphen-separated groups,
                // without braces.
                attribGUID.Value = part.GeneratorManager.Id.ToString("D");
                element.Attributes.Append(attribGUID);

                XmlAttribute attribVersionGenerador = doc.CreateAttribute("GeneratorVersion");
                attribVersionGenerador.Value = part.GetGeneratorManager().GetPlugInVersion().ToString();
                element.Attributes.Append(attribVersionGenerador);

                string data = string.Empty;
                using (StringWriter sw = new StringWriter())
                using (XmlTextWriter xtw = new XmlTextWriter(sw))
                {
                    xtw.Formatting = Formatting.Indented;
                    doc.Save(xtw);

                    data = sw.ToString();
                }
                // The whole document is written as one CDATA text value rather than as nested
                // elements.
                writer.WriteValue(KmwElementType.CData, null, data);
                writer.WriteEndElement();

                return true;
            }
        };

        #endregion
    }
}
