/*
 * Writes a form designer part as a single "Data" element whose value is an indented XML document
 * holding the part's data plus the id and plug-in version of its generator. The nested serializer
 * runs only when the part has a generator manager. Without one it writes nothing and returns
 * false. The private enum picks which serialization format the part's data is written in.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Helpers.Kmw;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
        #region KmwFormDesignerPartSerializer
        class KmwFormDesignerPartSerializer : KmwElementSerializer
        {
            /// <summary>
            /// Returns true once the element has been written, and false when it has written
            /// nothing.
            /// </summary>
            public override bool Serialize(object container, string property, Type type, object value, IKmwWriter writer, KmwElementAttribute options, SerializationContext context)
            {
                FormDesignerPart part = (FormDesignerPart)container;

                // Without a generator manager there is no id to record, so nothing at all is
                // written, not even the start element.
                if (part.GeneratorManager != null)
                {
                    writer.WriteStartElement("Data");

                    XmlDocument doc = new XmlDocument();
                    XmlElement formData = (XmlElement)doc.CreateElement("FormDesignerData");

                    // The part fills the root element in the import/export format before the root
                    // is attached to the document.
                    part.SerializeDataTo(formData, SerializationFormat.ImportExport);
                    doc.AppendChild(formData);

                    XmlAttribute generatorId = (XmlAttribute)doc.CreateAttribute("GeneratorId");
                    // The "D" format gives 32 hex digits in hyphenated groups, such as
                    // xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx.
                    generatorId.Value = part.GeneratorManager.Id.ToString("D");
                    formData.Attributes.Append(generatorId);

                    XmlAttribute generatorVersion = (XmlAttribute)doc.CreateAttribute("GeneratorVersion");
                    generatorVersion.Value = part.GetGeneratorManager().GetPlugInVersion().ToString();
                    formData.Attributes.Append(generatorVersion);

                    string value2 = string.Empty; 
                    using (StringWriter sw = new StringWriter())
                    {
                        using (XmlWriter form = new XmlTextWriter(sw))
                        {
                            ((XmlTextWriter)form).Formatting = Formatting.Indented;

                            doc.Save(form);
                            value2 = sw.ToString();
                        }
                    }

                    // The whole document goes out as one data value, not as child elements.
                    writer.WriteValue(KmwElementType.Data, null, value2);
                    writer.WriteEndElement();

                    return true;
                }

                return false;
            }
        }
        #endregion

        /// <summary>
        /// Chooses which layout the part's data is serialized in.
        /// </summary>
        private enum SerializationFormat
		{
			Internal,
			ImportExport
		}
	}
}
