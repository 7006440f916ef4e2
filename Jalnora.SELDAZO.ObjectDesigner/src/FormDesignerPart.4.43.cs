/*
 * Writes a FormDesigner part into a Kmw export. Only when the part has a generator manager does it
 * open a "Data" element. It builds a standalone XML document whose root, FormDesignerData, holds
 * the part's own data serialized in ImportExport format. The root also carries the generator's id
 * and plug-in version. That document is written as indented text inside a CDATA value. With no
 * generator manager, nothing is written and the serializer reports false.
 */
using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diff;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Exceptions;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Kmw;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resources;
using Artech.Genexus.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.GXLibraryProvider.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Integration.Enums;
using Jalnora.SELDAZO.Common.Integration.GeneratorManager;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Models;
using LanviRa;
using LanviRa.PackageFormDesignerCustomization;
using LanviRa.PackageFormDesignerCustomization.Providers;
using LanviRa.Utils.UI;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        #region Serializers...
        /// <summary>
        /// Nested serializer; the container it receives is expected to be the FormDesignerPart
        /// itself.
        /// </summary>
        private class KmwFormDesignerPartSerializer : KmwElementSerializer
        {
            /// <summary>
            /// Returns true when the Data element was written and false when nothing was emitted.
            /// </summary>
            public override bool Serialize(object container, string property, Type type, object value, IKmwWriter writer, KmwElementAttribute options, SerializationContext context)
            {
                // A container of any other type makes this cast throw InvalidCastException.
                FormDesignerPart part = (FormDesignerPart)container;
                // Without a generator manager the part has nothing to export here, so no element
                // is started.
                if (part.GeneratorManager != null)
                {
                    writer.WriteStartElement("Data");

                    XmlDocument doc = new XmlDocument();
                    // The root is filled by SerializeDataTo before AppendChild attaches it to the
                    // document.
                    XmlElement element = (XmlElement)doc.CreateElement("FormDesignerData");
                    part.SerializeDataTo(element, SerializationFormat.ImportExport);
                    doc.AppendChild(element);
                    XmlAttribute generatorId = (XmlAttribute)doc.CreateAttribute("GeneratorId");
                    // The "D" format gives 32 hex digits in hyphen-separated groups with no
                    // braces.
                    generatorId.Value = part.GeneratorManager.Id.ToString("D");
                    element.Attributes.Append(generatorId);
                    XmlAttribute generatorVersion = (XmlAttribute)doc.CreateAttribute("GeneratorVersion");
                    // The version comes from GetGeneratorManager(), not from the GeneratorManager
                    // property checked above.
                    generatorVersion.Value = part.GetGeneratorManager().GetPlugInVersion().ToString();
                    element.Attributes.Append(generatorVersion);

                    string xml = string.Empty;
                    using (StringWriter stringWriter = new StringWriter())
                    {
                        using (XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter))
                        {
                            // Indented formatting puts each nested element on its own line in the
                            // exported text.
                            xmlWriter.Formatting = System.Xml.Formatting.Indented;
                            doc.Save(xmlWriter);
                            xml = stringWriter.ToString();
                        }
                    }

                    // Written as CDATA, so the XML markup stays literal text inside the Data
                    // element.
                    writer.WriteValue(KmwElementType.CData, null, xml);
                    // Closes the Data element opened before the document was built.
                    writer.WriteEndElement();
                    return true;
                }
                return false;
            }
        }
        #endregion
    }
}
