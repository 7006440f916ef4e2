/*
 * Writes the form designer part's data as a single text value inside a Data element, but only when
 * the part has a generator manager; otherwise nothing is written and false is returned. The part's
 * own SerializeDataTo fills a FormDesignerData element in import/export format. That element is
 * stamped with the generator's id and plug-in version, saved as indented XML text, and the
 * resulting string is passed to the writer.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.IO;

using Jalnora.Architecture.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner.Managers;

using Jalnora.Common.Helpers.Kmw;

namespace Jalnora.SELDAZO.ObjectDesigner
{
   [System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
   [Jalnora.Architecture.Common.Descriptors.KBObjectPartDescriptor("FormDesigner"
      , "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder"
	   , Description = "Designer")]
   public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
   {
      private class KmwFormDesignerPartSerializer : KmwElementSerializer
      {
         public override bool Serialize(object container, string property, Type type, object value, IKmwWriter writer, KmwElementAttribute options, SerializationContext context)
         {
            FormDesignerPart part = (FormDesignerPart)container;
            if (part.GeneratorManager != null)
            {
               writer.WriteStartElement("Data");
               XmlDocument xmldata = new XmlDocument();
               XmlElement formDesignerData = (XmlElement)xmldata.CreateElement("FormDesignerData");
               part.SerializeDataTo(formDesignerData, FormDesignerPart.SerializationFormat.ImportExport);
               xmldata.AppendChild(formDesignerData);
               XmlAttribute xmlAttribute = (XmlAttribute)xmldata.CreateAttribute("GeneratorId");
               // The D format gives 32 hexadecimal digits separated by hyphens, without braces.
               xmlAttribute.Value = part.GeneratorManager.Id.ToString("D");
               formDesignerData.Attributes.Append(xmlAttribute);
               XmlAttribute xmlAttributeVersion = (XmlAttribute)xmldata.CreateAttribute("GeneratorVersion");
               // The version comes from GetGeneratorManager, not from the GeneratorManager
               // property checked above.
               xmlAttributeVersion.Value = part.GetGeneratorManager().GetPlugInVersion().ToString();
               formDesignerData.Attributes.Append(xmlAttributeVersion);


               string data = string.Empty;
               StringWriter sw = new StringWriter();
               try
               {
                  using (XmlTextWriter xw = new XmlTextWriter(sw))
                  {
                     xw.Formatting = Formatting.Indented;
                     xmldata.Save(xw);
                     data = sw.ToString();
                  }
               }
               finally
               {
                  ((IDisposable)sw).Dispose();
               }
               // The whole XML document is stored as one text value, so a reader must parse the
               // string back into XML.
               writer.WriteValue(KmwElementType.Text, null, data);
               writer.WriteEndElement();
               return true;
            }
            return false;
         }
      }
   }
}
