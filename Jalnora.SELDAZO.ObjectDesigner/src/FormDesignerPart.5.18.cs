/*
 * Writes the form designer part's data for the Kmw writer. When the part has a generator manager,
 * it builds an XML document whose root holds the part's data in import/export format, tags it with
 * the generator's id and plug-in version, and writes the indented XML text as one string inside a
 * "Data" element.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.XPath;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Kmw;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", @"Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		
		#region Fields

		private class KmwFormDesignerPartSerializer : KmwElementSerializer
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override bool Serialize(object container, string property, Type type, object value, IKmwWriter writer, KmwElementAttribute options, SerializationContext context)
			{
				FormDesignerPart part = (FormDesignerPart)container;
				// Returning false here writes nothing, not even the "Data" element, and the
				// generator id read further down depends on this check.
				if (part.GeneratorManager == null)
				{
					return false;
				}

				writer.WriteStartElement("Data");
				XmlDocument xmlDocument = new XmlDocument();
				XmlElement xmlElement = xmlDocument.CreateElement("FormDesignerData");
				part.SerializeDataTo(xmlElement, FormDesignerPart.SerializationFormat.ImportExport);
				xmlDocument.AppendChild(xmlElement);

				XmlAttribute xmlAttribute = xmlDocument.CreateAttribute("GeneratorId");
				// The "D" format gives the hyphenated 32-digit form without braces.
				xmlAttribute.Value = part.GeneratorManager.Id.ToString("D");
				xmlElement.Attributes.Append(xmlAttribute);
				xmlAttribute = xmlDocument.CreateAttribute("GeneratorVersion");
				xmlAttribute.Value = part.GetGeneratorManager().GetPlugInVersion().ToString();
				xmlElement.Attributes.Append(xmlAttribute);

				using (StringWriter stringWriter = new StringWriter())
				{
					using (XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter))
					{
						xmlWriter.Formatting = Formatting.Indented;
						xmlDocument.Save(xmlWriter);

						string s = stringWriter.ToString();
						// The whole XML document travels as a single string value rather than as
						// nested Kmw elements.
						writer.WriteValue(KmwElementType.String, null, s);
					}
				}
				// Closes the "Data" element opened above; returning true reports that the value
				// was written.
				writer.WriteEndElement();
				return true;
			}
		}
		#endregion
	}
}
