/*
 * Turns the form designer's layout to and from XML and checks and regenerates the owning object.
 * GetXmlDocument writes RootElement under the layout root and stamps the plug-in version, and
 * ObtainBytesFromKB turns that document into bytes. DeserializeFormDesigner reads _xmlDocument
 * back into RootElement. It first compares the stored version with the current adapter version, so
 * older data is converted before reading, and again after a failed read. ValidateData combines the
 * generator, layout and object checks. GenerateKB stores every designer part of the object, saves
 * it and reports to the build output when a UI is present.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Constants;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Services;
using System.Diagnostics.CodeAnalysis;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using LanviRa.Utils.Properties;
using Jalnora.Architecture.Common.Cache;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[System.Runtime.InteropServices.GuidAttribute("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		#region Part info

		private const string DEFAULT_ROOT_IMPL = "";
		private const string DEFAULT_ROOT_INTF = "";


		#endregion


		#region Implmentation of the serialization

		/// <summary>
		/// Builds a fresh document each call; when RootElement has no children, only the root
		/// element and its version attribute are written.
		/// </summary>
		private XmlDocument GetXmlDocument(SerializationFormat format)
		{
			XmlDocument document = new XmlDocument();
			document.AppendChild(document.CreateElement(XppFormDesignerNode.ROOT.Name));
			if (RootElement.HasChildNodes)
			{
				// GetRootElement falls back to the document element when the layout root path is
				// not found in the new document.
				RootElement.ToXml(GetRootElement(document), format);
			}
			// Records the plug-in version that wrote the data; GetPlugInVersionOfDocument reads
			// this same attribute back when loading.
			XmlAttribute att = document.CreateAttribute(XppFormDesignerNode.ATT_DESIGNER_VERSION.Name);
			att.Value = GeneratorManager.GetPlugInVersion();
			document.DocumentElement.Attributes.Append(att);
			return document;
		}

		private static byte[] GetDocumentAsBytes(XmlDocument document)
		{
			return document.ToByteArray();
		}

		private XmlElement GetRootElement(XmlDocument document)
		{
			// A matching node that is not an XmlElement gives null from the "as" cast rather than
			// falling back.
			XmlNode node = document.SelectSingleNode(_xppLayoutRootElement.ToXPath());
			if (node == null)
				return document.DocumentElement;
			else
				return node as XmlElement;
		}

		#endregion

		#region Generic Serialization/Deserialization



		private const string DESIGNER_VERSION = "dv";

		private void UpdateDataVersion()
		{
			// Appending an attribute whose name already exists replaces the old one, so this
			// overwrites the stored version instead of adding a second one.
			XmlNode rootNode = _xmlDocument.SelectSingleNode(XppFormDesignerNode.ROOT.Name);
			XmlAttribute att = rootNode.OwnerDocument.CreateAttribute(XppFormDesignerNode.ATT_DESIGNER_VERSION.Name);
			att.Value = GeneratorManager.GetPlugInVersion();
			rootNode.Attributes.Append(att);
		}

		private byte[] ObtainBytesFromKB()
		{
			// AddResources runs first, then the document is built in Normal format and converted
			// to bytes.
			AddResources();
			return GetDocumentAsBytes(GetXmlDocument(SerializationFormat.Normal));
		}



		private bool _IsDeserializing = false;


		private static Version GetDataVersion(XmlDocument document)
		{
			// The attribute text must parse as a Version, such as "1.2.3"; text that does not
			// parse makes the Version constructor throw.
			return new Version(GetPlugInVersionOfDocument(document));
		}

		private static string GetPlugInVersionOfDocument(XmlDocument document)
		{
			XmlElement rootNode = document.SelectSingleNode(XppFormDesignerNode.ROOT.Name) as XmlElement;
			// Expects the root element to carry the version attribute written by GetXmlDocument or
			// UpdateDataVersion.
			return rootNode.GetAttributeNode(XppFormDesignerNode.ATT_DESIGNER_VERSION.Name).Value;
		}

		#endregion

		#region Private methods


		private void DeserializeFormDesigner()
		{
			#region Edit The RootElement

			XmlNode rootNode = GetRootNode(_xmlDocument);
			if (rootNode != null)
			{
				Version docPlugInVersion = GetDataVersion(_xmlDocument);
				Version curPlugInVersion = GeneratorManager.GetDataVersionAdapter();

				// For example, data stored at 1.2 with a current version of 1.3 is converted
				// before reading, while equal or newer data skips conversion; a false result from
				// the adapter stops loading.
				if (docPlugInVersion < curPlugInVersion)
				{
					if (!GeneratorManager.GeneratorEntryPoint.FormDesignerVersionAdapter.ConvertBeforeRead(_xmlDocument, docPlugInVersion, curPlugInVersion, this.Model))
						return;
				}

				// Only the root node's first child is treated as the layout to read.
				XPathNavegators.XppNavigator layout = new XPathNavegators.XppNavigator(rootNode.FirstChild);
				if (!this.RootElement.FromXpp(layout))
				{
					// Runs only when reading fails; if the after-read conversion also reports
					// false, UpdateGeneratedObjects is skipped.
					if (!GeneratorManager.GeneratorEntryPoint.FormDesignerVersionAdapter.ConvertAfterRead(this, _xmlDocument, docPlugInVersion, GeneratorManager.GetDataVersionAdapter(), this._Importing))
						return;
				}

				UpdateGeneratedObjects();
			}
			#endregion

		}

		#endregion

		/// <summary>
		/// Each check runs even after an earlier one fails, so the output collects every message;
		/// non-root parts always report valid.
		/// </summary>
		protected override bool ValidateData(OutputMessages output)
		{
			bool valid = true;
			if (IsRootPart)
			{
				if (!this.GeneratorManager.ValidatePart(this))
					valid = false;

				if (!this.RootElement.ValidateData(output))
					valid = false;

				if (Context.IsRunningWithUI && !this.KBObject.Validate(output))
					valid = false;
			}
			return valid;
		}


		private void GenerateKB()
		{
			// Without a UI or a document manager, nothing is stored, saved or reported.
			if (!Context.IsRunningWithUI)
				return;

			var manager = UIServices.DocumentManager;

			if (manager == null)
				return;

			string put = null;
			foreach (IGxDocument doc in manager.GetDocuments())
				if (doc.Object == KBObject)
				{
					// If the main part fixed slots are changed then validate the main part data
					// before regenerate. In other case the generation will no work properly because
					// is reading the viejo binary data.
					foreach (var editor in doc.Editors)
					{
						// The editor may not have the part instantiated
						// Ej: If the editor was opened but not active
						if (editor.Part == null)
							continue;
						// If the editor part model is diferent
						// Ej: A external object editor only with source
						if (editor.Part.Model != Model)
							continue;
						// Validates only the first editor whose part shares this model, so the
						// part data is current before it is stored.
						editor.ValidatePart();
						break;
					}
					foreach (var part in this.KBObject.Parts.Get<FormDesignerPart>())
						part.StoreData();
					doc.SaveNew();
					put = Messages.ObjectDesignerUpdatingObject;
					break;
				}

			// This assignment always happens, so the block below runs whether or not an open
			// document matched, and the parts store their data again.
			put = Messages.ObjectDesignerUpdatingObject;

			if (put != null)
			{
				foreach (var part in this.KBObject.Parts.Get<FormDesignerPart>())
					part.StoreData();

				// Selects and shows the build output, then writes the updating message with the
				// object's qualified name.
				Jalnora.Architecture.Common.Services.CommonServices.Output.SelectOutput(Jalnora.Architecture.Common.Constants.Outputs.BUILD);

				IOutputTarget build = Jalnora.Architecture.Common.Services.CommonServices.Output.GetOutputTarget(Jalnora.Architecture.Common.Constants.Outputs.BUILD);
				build.Show();
				build.AddText(string.Format(put, KBObject.QualifiedName));
				// Validacion para evitar que se actualice mas de una vez un objeto durante la compilacion, 
				// en parte se debe a que cuando se guarda un form, se marca el KBObject.Dirty, salta el evento de guardado del KBObject
				// y se regenera por segunda vez
				if (!(KBObject as SDPanel).GetPart<SDPanelPart>().Dirty)
					(KBObject as SDPanel).GetPart<SDPanelPart>().Dirty = true;
				// Saves after every designer part has stored its data; the "as SDPanel" casts
				// above require KBObject to be an SDPanel.
				KBObject.Save();

				build.AddLine(Environment.NewLine);
			}
		}

		#region Eventos del managerGenertor
		/// <summary>
		/// Partial hooks around deleting the generated module; when no part of the class implements
		/// them, calls to them have no effect.
		/// </summary>
		partial void OnBeforeDeleteGenerateModule();
		partial void OnAfterDeleteGenerateModule();

		#endregion

	}
}
