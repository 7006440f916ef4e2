/*
 * Writes a form designer part's data into the Kmw stream as one CDATA value inside a "Data"
 * element. The part's data is first built into a standalone XML document whose FormDesignerData
 * root is tagged with GeneratorId and GeneratorVersion. That document is then saved as indented
 * text.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Kmw;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		private class KmwFormDesignerPartSerializer : KmwElementSerializer
		{
			public override bool Serialize(object container, string property, Type type, object value, IKmwWriter writer, KmwElementAttribute options, SerializationContext context)
			{
				FormDesignerPart formDesigner = (FormDesignerPart)container;
				// With no generator manager there is no id to record, so nothing is written and
				// false is returned.
				if (formDesigner.GeneratorManager == null)
				{
					return false;
				}
				writer.WriteStartElement("Data");
				XmlDocument dataXmlDoc = new XmlDocument();
				XmlElement dataElement = dataXmlDoc.CreateElement("FormDesignerData");
				// The part fills the root with its import/export form before the generator
				// attributes are added.
				formDesigner.SerializeDataTo(dataElement, SerializationFormat.ImportExport);
				dataXmlDoc.AppendChild(dataElement);
				XmlAttribute genIdAttr = dataXmlDoc.CreateAttribute("GeneratorId");
				// The "D" format gives the hyphenated form, such as
				// 0b6c8a65-e172-4196-a2b6-abd64ebd96d6.
				genIdAttr.Value = formDesigner.GeneratorManager.Id.ToString("D");
				dataElement.Attributes.Append(genIdAttr);
				XmlAttribute genVersionAttr = dataXmlDoc.CreateAttribute("GeneratorVersion");
				genVersionAttr.Value = formDesigner.GetGeneratorManager().GetPlugInVersion().ToString();
				dataElement.Attributes.Append(genVersionAttr);
				string documentString = string.Empty;
				using (StringWriter stringWriter = new StringWriter())
				{
					using (XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter))
					{
						xmlWriter.Formatting = Formatting.Indented;
						dataXmlDoc.Save(xmlWriter);
						documentString = stringWriter.ToString();
					}
				}
				// As CDATA, the nested document's markup is carried as text rather than as child
				// elements of "Data".
				writer.WriteValue(KmwElementType.CData, null, documentString);
				writer.WriteEndElement();
				return true;
			}
		}
	}
}
