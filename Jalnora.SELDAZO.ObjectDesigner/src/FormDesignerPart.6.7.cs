/*
 * Gives FormDesignerPart a custom Kmw serializer and a set of static helpers that take plain
 * object arguments. The serializer runs only when the part has a generator manager. It has the
 * part fill a FormDesignerData element, tags that element with the generator's id and plug-in
 * version, renders the document as indented XML text, and writes that text inside a Data element.
 * Each helper casts its object arguments to string, Entity or SourcePart and then makes one call
 * or one assignment. An argument of another type therefore throws InvalidCastException.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.Security;
using System.Linq;
using System.Runtime.InteropServices;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Enums;
using GarmeLin.Allocator;
using Artech.Architecture.Common.Descriptors;
using Artech.Udm.Framework;
using Artech.Architecture.BL.Framework;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.BL.Utilities;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Design;
using Artech.Architecture.BL.Managers;
using Artech.Architecture.UI.Framework.Packages;
using Jalnora.SELDAZO.ObjectDesigner.Utilities;
using Artech.Packages.Patterns;
using Artech.Common.Helpers;
using GarmeLin.WorkWithDevices.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Framework.Options;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.FormEditor;
using Artech.Common.Helpers.Kmw;
using GarmeLin.WorkWithDevices;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common.ApplicationServices;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Domain;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.Common.Domain;
using Artech.Architecture.Common;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Plugin;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	////////////////////////////////////////////////////////////////////////
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder",
		Description = "Designer")]
    [Guid("0B6C8A65-E172-4196-A2B6-ABD64EBD96D6")]

    public partial class FormDesignerPart : KBObjectPart
        , IXPathNavigable
        , IOptionalPart
        , Jalnora.Architecture.Common.Objects.ISource
	{
		#region Kmw Serializer
		////////////////////////////////////////////////////////////////////////
		private class KmwFormDesignerPartSerializer : KmwElementSerializer
		{
			////////////////////////////////////////////////////////////////////////
			public override bool Serialize(object container, string property, Type type, object value, IKmwWriter writer, KmwElementAttribute options, Jalnora.Common.Helpers.Kmw.SerializationContext context)
			{
				// The container is cast directly, so this serializer works only on
				// FormDesignerPart instances; any other container throws InvalidCastException.
				FormDesignerPart part = (FormDesignerPart)container;

				// Without a generator manager there is no id or version to write, so nothing is
				// written and false is returned.
				if (part.GeneratorManager != null)
				{
					writer.WriteStartElement("Data");

					// The data is built in its own XmlDocument and later turned into a single text
					// value, rather than written node by node through the Kmw writer.
					XmlDocument document = new XmlDocument();
					XmlElement dataEl = document.CreateElement("FormDesignerData");
					XmlAttribute xRootAttrib;
					XmlAttribute xVersion;

					// The element is filled with the part's data in import/export form before it
					// is attached, which works because an element created by a document can be
					// populated while still detached.
					part.SerializeDataTo(dataEl, SerializationFormat.ImportExport);

					// Appending it as the document's only child makes it the root, and that root
					// is what Save writes out below.
					document.AppendChild(dataEl);

					// The "D" format gives 32 hex digits in hyphenated groups without braces, as
					// in xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx.
					xRootAttrib = document.CreateAttribute("GeneratorId");
					xRootAttrib.Value = part.GeneratorManager.Id.ToString("D");
					dataEl.Attributes.Append(xRootAttrib);

					xVersion = document.CreateAttribute("GeneratorVersion");
					// The version is read through GetGeneratorManager() and stored as the text
					// from the plug-in version's ToString().
					xVersion.Value = part.GetGeneratorManager().GetPlugInVersion().ToString();
					dataEl.Attributes.Append(xVersion);

					string xml = String.Empty;
					using (StringWriter textWriter = new StringWriter())
					using (XmlTextWriter xmlWriter = new XmlTextWriter(textWriter))
					{
						// Indented formatting puts each child element on its own line, so the
						// stored text contains line breaks and indentation.
						xmlWriter.Formatting = Formatting.Indented;

						document.Save(xmlWriter);
						// The text is read from the StringWriter after Save has run and while both
						// writers are still open.
						xml = textWriter.ToString();
					}
					// The whole XML document goes out as one plain-text value with a null name,
					// and it is the only content of the Data element.
					writer.WriteValue(KmwElementType.PlainText, null, xml);

					writer.WriteEndElement();

					// True reports that this serializer wrote the value itself.
					return true;
				}

				return false;
			}
		}


        #endregion Kmw Serializer
        #region Methods

        ////////////////////////////////////////////////////////////////////////
        internal static bool HasFixedSlot(
object source, object slotName
)
        {
            // Both arguments are cast to string before the call; null passes the cast unchanged,
            // while a non-string argument throws InvalidCastException.
            return FixedSlotHelper.HasSlot((
string)source, (
string)slotName);
        }

        ////////////////////////////////////////////////////////////////////////
        internal static object RemoveFixedSlot(
object source, object slotName
)
        {
            // Uses the same string casts as HasFixedSlot, and FixedSlotHelper's result is returned
            // typed as object.
            return FixedSlotHelper.RemoveSlot((
string)source, (
string)slotName);
        }

        ////////////////////////////////////////////////////////////////////////
        internal static void SetSourcePartSource(
object sourcePart, object source
)
        {
            ((Jalnora.Genexus.Common.Parts.SourcePart)sourcePart).Source = (
string)source;
        }

        ////////////////////////////////////////////////////////////////////////
        internal static void SetEntityDirty(
object entity, bool dirty
)
        {
            ((Entity)entity).Dirty = dirty;
        }

        ////////////////////////////////////////////////////////////////////////
        internal static object GetFixedSlotContent(
object source, object slotName
)
        {
            // Uses the same string casts, and the slot content from FixedSlotHelper is returned
            // typed as object.
            return FixedSlotHelper.GetSlotContent((
string)source, (
string)slotName);
        }
        #endregion Methods

        ////////////////////////////////////////////////////////////////////////
        internal static bool StringsDiffer(
object first, object second
)
        {
            // Casting both to string makes != the string operator, which compares contents
            // ordinally instead of references: two separately built "ab" strings give false, null
            // and null give false, and null and "" give true.
            return (
string)first != (
string)second;
        }

        ////////////////////////////////////////////////////////////////////////
        internal static object ReplaceFixedSlot(
object source, object slotName, object content
)
        {
            // All three arguments must be strings or null; the replaced text comes back typed as
            // object.
            return FixedSlotHelper.ReplaceSlot((
string)source, (
string)slotName, (
string)content);
        }

        ////////////////////////////////////////////////////////////////////////
        internal static object AddFixedSlotAtStart(
object source, object slotName, object content
)
        {
            // Uses the same three string casts as ReplaceFixedSlot, with
            // FixedSlotHelper.AddSlotAtStart doing the insertion.
            return FixedSlotHelper.AddSlotAtStart((
string)source, (
string)slotName, (
string)content);
        }
    }
}
