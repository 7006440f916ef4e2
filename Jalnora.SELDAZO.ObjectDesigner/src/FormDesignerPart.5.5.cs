/*
 * Writes a form designer part into a Kmw stream as a "Data" element. The element holds the part's
 * data as one indented XML string, rooted at FormDesignerData and stamped with the generator's id
 * and plug-in version. The serializer needs a FormDesignerPart as its container. When the part has
 * no generator manager, it writes nothing and returns false.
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
	/// <summary>
	/// This part is the owner of the data model used to create the form
	/// </summary>	
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		#region Kmw Serializer Nested class

		class KmwFormDesignerPartSerializer : KmwElementSerializer
		{
			/// <summary>
			/// Writes to the Kmw the FormDesignerPart XML representation
			/// </summary>
            /// <param name="container">The container must be a FormDesignerPart</param>
			public override bool Serialize(object container, string property, Type type, object value, IKmwWriter writer, KmwElementAttribute options, SerializationContext context)
			{
				// A container of any other type throws InvalidCastException here.
				FormDesignerPart kbPart = (FormDesignerPart)container;

				if (kbPart.GeneratorManager != null)
				{
                    writer.WriteStartElement("Data");

					XmlDocument doc;
					XmlElement root;
					XmlAttribute attrGenVersion, attrGenerator;

					doc = new XmlDocument();

					root = (XmlElement)doc.CreateElement("FormDesignerData");
                    // The part fills the root in import/export format before the root joins the
                    // document and gets its generator attributes.
                    kbPart.SerializeDataTo(root, FormDesignerPart.SerializationFormat.ImportExport);
					doc.AppendChild(root);

					attrGenerator = (XmlAttribute)doc.CreateAttribute("GeneratorId");
					// The "D" format writes the id as 32 hex digits in hyphenated groups, without
					// braces.
					attrGenerator.Value = kbPart.GeneratorManager.Id.ToString("D");
					root.Attributes.Append(attrGenerator);

					attrGenVersion = (XmlAttribute)doc.CreateAttribute("GeneratorVersion");
					attrGenVersion.Value = kbPart.GetGeneratorManager().GetPlugInVersion().ToString();
					root.Attributes.Append(attrGenVersion);

					string xmlData;
					using (StringWriter sw = new StringWriter())
					{
						using (XmlTextWriter xtw = new XmlTextWriter(sw))
						{
							xtw.Formatting = System.Xml.Formatting.Indented;

							doc.Save(xtw);
							xmlData = sw.ToString();
						}
					}
					// The whole document goes in as one string value inside the open Data element.
					writer.WriteValue(KmwElementType.Element, null, xmlData);

                    writer.WriteEndElement();

                    return true;
                }
                else
                    return false;
			}
		}

		#endregion
	}
}
