/*
 * Writes a form designer part as a Data element holding an indented FormDesignerData XML document
 * as CDATA text. The part fills that root in import/export format, then the generator id and
 * plug-in version are added as attributes. A part without a generator manager is not written.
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
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		#region KmwSerialization

		private class KmwFormDesignerPartSerializer : KmwElementSerializer
		{
			public override Boolean Serialize(object container, string property, Type type, object value, IKmwWriter writer, KmwElementAttribute options, SerializationContext context)
			{
				FormDesignerPart part = (FormDesignerPart)container;
				// Returning false means nothing was written, and the check comes before
				// WriteStartElement, so no element is left open.
				if (part.GeneratorManager == null)
					return false;

				writer.WriteStartElement("Data");

				XmlDocument doc = new XmlDocument();
				XmlElement data = doc.CreateElement("FormDesignerData");

				part.SerializeDataTo(data, FormDesignerPart.SerializationFormat.ImportExport);

				doc.AppendChild(data);

				// generator serialization
				XmlAttribute generator = doc.CreateAttribute("GeneratorId");
				// The "D" format gives the hyphenated form, e.g.
				// 0b6c8a65-e172-4196-a2b6-abd64ebd96d6.
				generator.Value = part.GeneratorManager.Id.ToString("D");
				data.Attributes.Append(generator);

				// generator version serialization
				XmlAttribute generatorVersion = doc.CreateAttribute("GeneratorVersion");
				generatorVersion.Value = part.GetGeneratorManager().GetPlugInVersion().ToString();
				data.Attributes.Append(generatorVersion);

				string xmlFormData = string.Empty;
				using (StringWriter sw = new StringWriter())
				{
					using (XmlTextWriter xw = new XmlTextWriter(sw))
					{
						xw.Formatting = Formatting.Indented;
						doc.Save(xw);
						xmlFormData = sw.ToString();
					}
				}
				// As CDATA, the markup stays text inside Data instead of becoming child elements.
				writer.WriteValue(KmwElementType.CData, null, xmlFormData);
				writer.WriteEndElement(); // Data tag
				return true;
			}
		}

		#endregion
	}
}
