/*
 * Keeps a tree of designer nodes bound to a generator manager, which is picked by GUID, and stores
 * that tree as XML. On save, it rebuilds the owning web panel's or SD panel's form, rules,
 * variables and events from the tree. Serialization writes a FormDesignerData element that carries
 * the generator id and plug-in version. Deserialization and import read that element back and run
 * the generator's version adapter before and after reading when the stored version is lower than
 * the current one. A save flows through OnSaveKBObject, UpdateObject and then OnSaveWebPanel or
 * OnSaveSDPanel, which call the static Generator routines and record the generated variables,
 * events and controls so the next save can compare against them. The control sets are shared
 * state: StartCollectControls must run before form generation and EndCollectControls after it, and
 * BeforeReturnGetControlNameFromId fills the sets in between.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using System.Collections;
using System.Collections.Generic;

using LanviRa.Utils;
using LanviRa.Resources;

using Artech.Core;
using Artech.Common;
using Artech.Common.Cache;
using Artech.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Common.Collections;
using Artech.Common.Location;
using Artech.Common.Helpers.Kmw;
using Artech.Common.Properties;
using Artech.Common.Properties.Mappers;

using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework.Extractors;
using Artech.Udm.Framework.PropertyManager.Attributes;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language;
using Artech.Architecture.Language.Procedures;

using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Location;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Model;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;

using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.ObjectValidators;

using Artech.Packages.Patterns.Tables;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	/// <summary>
	/// The part holds content only while a generator GUID is set. ShouldIgnorePart reports the
	/// unbound case, and most operations return early or return null when no generator is bound.
	/// </summary>
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart
	{
        /// <summary>
        /// Same value as the class Guid attribute. GetObjects uses it to find entities of this part
        /// type in a model.
        /// </summary>
        internal static readonly Guid PartGuid = new Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6");

        /// <summary>
        /// Null means no generator is bound. GeneratorManager then returns null, and SerializeData
        /// writes a document with no FormDesignerData element.
        /// </summary>
        Nullable<Guid> _GeneratormanagerGuid;

        #region Public Members

        /// <summary>
        /// Raised by OnMetadataChanged, only after the part has been switched to the modified
        /// state.
        /// </summary>
        public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
        /// <summary>
        /// Raised once for each user-visibility method fragment during event generation. The
        /// handler's Str_Source is written back into the fragment before the events source is
        /// assembled.
        /// </summary>
        public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

        internal Nullable<Guid> GeneratorManagerGuid
        {
            get
            {
                return _GeneratormanagerGuid;
            }
            set
            {
                _GeneratormanagerGuid = value;
            }
        }

        #region Public Object Methods
        /// <summary>
        /// Deserialization is forced first so the answer reflects the stored data and not a part
        /// that has not been loaded yet.
        /// </summary>
        public bool ShouldIgnorePart()
        {
            EnsureDeserialization();
            return !_GeneratormanagerGuid.HasValue;
        }

        /// <summary>
        /// Drops the node tree and the generator binding and returns to normal mode. OnSaveKBObject
        /// uses this for objects that are being imported, so their content is left untouched.
        /// </summary>
        public void ReleaseObject()
        {
            _RootNode = null;
            GeneratorManagerGuid = null;
            Mode = Mode.Normal;
            Reset();
        }

        /// <summary>
        /// The GUID must be set before CreateRootNode is called, because the GeneratorManager
        /// property resolves the manager through that GUID. Any existing tree is replaced by a new
        /// root, and the part is marked dirty so it gets saved.
        /// </summary>
        public void SetGeneratorManager(IGeneratorManager generatorManager)
        {
            GeneratorManagerGuid = generatorManager.Id;
            Dirty = true;
            _RootNode = (BaseDesignerRootNode)GeneratorManager.CreateRootNode(this);
        }

        /// <summary>
        /// Delegates to the bound manager, passing this part's model. A generator must already be
        /// bound.
        /// </summary>
        public TData GetSettingsProperties<TData>() where TData : Jalnora.SELDAZO.ObjectDesigner.UDM.Settings.BaseDesignerNodeSettings
        {
            return GeneratorManager.GetSettingsProperties<TData>(this.Model);
        }

        /// <summary>
        /// Returns null when no generator is bound or when the manager is not the concrete
        /// GeneratorManager type.
        /// </summary>
        internal GeneratorManager GetGeneratorManager()
        {
            return this.GeneratorManager as GeneratorManager;
        }


        /// <summary>
        /// Looked up through GeneratorManagers on every access, with no caching. Returns null while
        /// GeneratorManagerGuid is unset.
        /// </summary>
        public IGeneratorManager GeneratorManager
        {
            get
            {
                if (GeneratorManagerGuid != null)
                    return this.GeneratorManagers.GetGeneratorManager((Guid)GeneratorManagerGuid);
                else
                    return null;
            }
        }

        /// <summary>
        /// Resolved through the package manager from the package GUID on each call.
        /// </summary>
        public IGeneratorManagers GeneratorManagers
        {
            get
            {
                return (IGeneratorManagers)(PackageManager.Manager.GetPackage(Package.Guid) as Package).GetIGeneratorsManagers();
            }
        }

        /// <summary>
        /// The part is switched to modified before subscribers are notified, so handlers already
        /// see the modified state.
        /// </summary>
        internal void OnMetadataChanged(IFormDesignerOperation operation)
        {
            this.SetModeModified(Jalnora.Udm.Framework.Entity.Modification.SwitchToModified, null);

            if (OnMetadataChange != null)
                OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
        }


        /// <summary>
        /// The root is added first, then NodesCollection appends its descendants, recursing only
        /// when asked. With no root the collection is empty, so callers that loop over it do
        /// nothing.
        /// </summary>
        public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
        {
            BaseDesignerNodeCollection nodes = new BaseDesignerNodeCollection();
            if (this.RootElement != null)
            {
                nodes.Add(this.RootElement);
                this.RootElement.NodesCollection(ref nodes, recursive);
            }
            return nodes;
        }


        #endregion

        #region Public Object Properties

        /// <summary>
        /// Constant name, independent of the bound generator.
        /// </summary>
        public override string Name
        {
            get
            {
                return "FormDesignerPart";
            }
        }


        /// <summary>
        /// Replaced by SetGeneratorManager and DeserializeDataFrom, and cleared by ReleaseObject.
        /// </summary>
        Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode _RootNode;

        public BaseDesignerRootNode RootElement
        {
            get
            {
                return this._RootNode;
            }
        }
        #endregion

        #endregion

        #region Protected Methods

        /// <summary>
        /// Passed to the nodes' ToXml and FromXml. Stored data uses Internal, and the KMW export
        /// path and Import use ImportExport.
        /// </summary>
        internal enum SerializationFormat { Clipboard, ImportExport, Internal };
        static readonly SerializationFormat[] FORMATS_TO_XML = { SerializationFormat.Clipboard, SerializationFormat.ImportExport, SerializationFormat.Internal };
        static readonly SerializationFormat[] FORMATS_FROM_XML = { SerializationFormat.Clipboard, SerializationFormat.ImportExport, SerializationFormat.Internal };

		/// <summary>
		/// The result has the same shape that DeserializeData expects: a FormDesignerData root
		/// whose single child holds the node tree, plus GeneratorId and GeneratorVersion
		/// attributes. When unbound, an empty XmlDocument is converted instead.
		/// </summary>
		protected override byte[] SerializeData()
		{
			XmlDocument doc = new XmlDocument();
            if (this.GeneratorManager != null)
            {
                XmlElement dataElement = doc.CreateElement("FormDesignerData");
                // The element was created by doc, so its OwnerDocument is usable for creating
                // children before it is appended.
                this.SerializeDataTo(dataElement, SerializationFormat.Internal);
                doc.AppendChild(dataElement);

                XmlAttribute attrGenerator = doc.CreateAttribute("GeneratorId");
                // The "D" format gives 32 hex digits in hyphenated 8-4-4-4-12 groups, which the
                // Guid string constructor accepts on read.
                attrGenerator.Value = this.GeneratorManager.Id.ToString("D");
                dataElement.Attributes.Append(attrGenerator);

                XmlAttribute attrGeneratorVersion = doc.CreateAttribute("GeneratorVersion");
                attrGeneratorVersion.Value = this.GetGeneratorManager().GetPlugInVersion().ToString();
                dataElement.Attributes.Append(attrGeneratorVersion);
            }

            return Jalnora.Common.Helpers.Convert.ToByteArray(doc);
        }

        #region Serialization

        /// <summary>
        /// Writes one child element named after the root node's runtime type full name. The read
        /// side takes only the first child, so the tree must fit in this one element. Returns false
        /// only when the target element is null.
        /// </summary>
        private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			if (dataElement != null)
			{
				XmlElement structElement = dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
				this.GeneratorManager.GetNodeInfo(RootElement.GetType().FullName);
				// The root node writes its own subtree in the requested format.
				RootElement.ToXml(structElement, format);
				dataElement.AppendChild(structElement);
				return true;
			}
			else
				return false;
		}
		
		#endregion
		
		#region Deserialization

		/// <summary>
		/// The element is copied into a separate document so the version adapter can rewrite a
		/// standalone FormDesignerData document.
		/// </summary>
		protected override void DeserializeData(byte[] data)
        {
            XmlElement dataElement = (XmlElement)Jalnora.Common.Helpers.Convert.ToXmlDocument(data, null).SelectSingleNode("FormDesignerData");
            XmlDocument doc = new XmlDocument();
            if (dataElement != null)
                doc.AppendChild(doc.ImportNode(dataElement, true));

            // This branch is taken only when FormDesignerData carries a GeneratorId attribute;
            // otherwise the part is left with no generator.
            if (dataElement != null && dataElement.HasAttribute("GeneratorId"))
            {
                XmlAttribute attr = dataElement.GetAttributeNode("GeneratorId");
                this.GeneratorManagerGuid = new Guid(attr.Value);

                // Current plug-in version, compared below with the version the data was written
                // by.
                Version current = (this.GeneratorManager as GeneratorManager).GetPlugInVersion();
                XmlAttribute version = dataElement.GetAttributeNode("GeneratorVersion");
                // When the GeneratorVersion attribute is missing, a fixed default version is
                // assumed, so the comparison below still runs.
                Version readerVersion = version != null ? new Version(version.Value) : new Version("10.8.1.6");

                IFormDesignerVersionAdapter versionAdapter = (IFormDesignerVersionAdapter)this.GetGeneratorManager().GetDataVersionAdapter();
                // Conversion runs only when the stored version is strictly lower. For example,
                // data from 2.0 read by 2.1 is converted, while data from 2.1 or later is read as
                // is.
                if (versionAdapter != null && readerVersion < current)
                {
                    versionAdapter.ConvertBeforeRead(doc, readerVersion, current);
                    // Selected again because the adapter may have replaced the element inside doc.
                    // Without conversion, the original element is read.
                    dataElement = (XmlElement)doc.SelectSingleNode("FormDesignerData");
                }

                // Stored data is always read in Internal format. Import reads the same structure
                // in ImportExport format.
                this.DeserializeDataFrom(dataElement, GeneratorManager, SerializationFormat.Internal);

                if (versionAdapter != null && readerVersion < current)
                {
                    // The after-read pass receives the part so it can adjust the rebuilt node
                    // tree. The false flag separates this path from Import, which passes true.
                    versionAdapter.ConvertAfterRead(this, doc, readerVersion, current, false);
                }
                return;
            }
            this.GeneratorManagerGuid = null;
		}
		
		/// <summary>
		/// Rebuilds the tree from the first child of FormDesignerData. Returns false and keeps the
		/// current tree when the element is null or has no children.
		/// </summary>
		bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			if ((dataElement != null) && (dataElement.FirstChild != null))
			{
                // The model object cache is scoped to this block and excludes this part's own KB
                // object while nodes are rebuilt.
                using (ScopedModelObjectCache cache = new ScopedModelObjectCache(CacheOptions.Exclude(this.KBObject)))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.AppendChild(doc.ImportNode(dataElement.FirstChild, true));
                    XmlElement structElement = (XmlElement)doc.FirstChild;
                    if (structElement != null)
                    {
                        // Filled by FromXml through ref and not kept here. The remembered names
                        // come from the root node itself.
                        List<string> lastVariables = new List<string>();
                        List<string> lastEvents = new List<string>();
                        // A new root from the given manager replaces any previous tree before
                        // reading.
                        _RootNode = (BaseDesignerRootNode)generatorManager.CreateRootNode(this);
                        this.RootElement.FromXml(structElement, SerializationFormat.Internal, ref lastVariables, ref lastEvents, true);
                        return true;
                    }
                }
			}
			return false;
		}
		#endregion
		#endregion

		#region XPath Navigation

		/// <summary>
		/// The navigator walks the designer node tree, not the serialized XML.
		/// </summary>
		public XPathNavigator CreateNavigator()
		{
			return new FormDesignerXPathNavigator(RootElement);
		}

		/// <summary>
		/// XPath is evaluated over this part's node tree by FormDesignerXPathNavigator.
		/// </summary>
		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		/// <summary>
		/// Same evaluation, returning the first match cast to a designer node.
		/// </summary>
		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			return (BaseDesignerNode)FormDesignerXPathNavigator.SelectSingleElement(this, xpath);
		}

		#endregion

		#region Validation

		/// <summary>
		/// Base validation runs first, and an unbound part returns its result only. ValidatePart is
		/// skipped once the result is false, but every node's ValidateData still runs because of
		/// &amp;=, so all node messages reach output.
		/// </summary>
		public override bool ValidateData(OutputMessages output)
		{
			bool isValid = base.ValidateData(output);
			if (GeneratorManager == null)
				return isValid;

			isValid = isValid && GetGeneratorManager().ValidatePart(this);
			foreach (BaseDesignerNode node in GetNodesCollection(true))
			{
				isValid &= node.ValidateData(output);
			}
			return isValid;
		}

		#endregion

		#region KMW Serialize

		/// <summary>
		/// Export writes a "Data" element whose string value is the indented FormDesignerData XML
		/// in ImportExport format. Import later reads that text back. Returning false writes
		/// nothing for an unbound part.
		/// </summary>
		private class KmwFormDesignerPartSerializer : KmwElementSerializer
		{
			public override bool Serialize(object container, string property, Type type, object value, IKmwWriter writer, KmwElementAttribute options, SerializationContext context)
			{
				FormDesignerPart formDesignerPart = (FormDesignerPart)container;
				if (formDesignerPart.GeneratorManager == null)
					return false;

				writer.WriteStartElement("Data");

				XmlDocument doc = new XmlDocument();
				XmlElement dataElement = doc.CreateElement("FormDesignerData");
				formDesignerPart.SerializeDataTo(dataElement, SerializationFormat.ImportExport);
				doc.AppendChild(dataElement);

				XmlAttribute attrGenerator = doc.CreateAttribute("GeneratorId");
				attrGenerator.Value = formDesignerPart.GeneratorManager.Id.ToString("D");
				dataElement.Attributes.Append(attrGenerator);

                XmlAttribute attrGeneratorVersion = doc.CreateAttribute("GeneratorVersion");
                attrGeneratorVersion.Value = formDesignerPart.GetGeneratorManager().GetPlugInVersion().ToString();
                dataElement.Attributes.Append(attrGeneratorVersion);

				string data = string.Empty;
				// The XML is saved through an XmlTextWriter into a StringWriter and read back as
				// text while both writers are still open.
				using (StringWriter outWriter = new StringWriter())
				{
					using (XmlTextWriter xWriter = new XmlTextWriter(outWriter))
					{
						xWriter.Formatting = Formatting.Indented;
						doc.Save(xWriter);
						data = outWriter.ToString();
					}
				}
				writer.WriteValue(KmwElementType.String, null, data);
				writer.WriteEndElement();
				return true;
			}
		}
		#endregion


		/// <summary>
		/// Returns false only when the name is in the disregard list, using an exact,
		/// case-sensitive match. A null list always gives true.
		/// </summary>
		internal bool IsValidInternalNameUsedInGenerator(string internalName, List<string> disregard)
		{
			if (disregard!=null)
				if (disregard.Contains(internalName))
						return false;
			return true;
		}
		/// <summary>
		/// A valid name is a letter followed by letters, digits or underscores. For example, "a1_b"
		/// matches, while "1ab" and "my-name" do not.
		/// </summary>
		static readonly Regex validInternalNameRegexp = new Regex(@"^[A-Za-z][A-Za-z0-9_]*$");

		/// <summary>
		/// Cleans an invalid candidate, then makes it unique against the disregard list ignoring
		/// case. For example, "Grid" against ["grid", "Grid1"] becomes "Grid1", then "Grid2", which
		/// is returned.
		/// </summary>
		internal string GetNewInternalName(string candidateName, List<string> disregard)
		{
			//Verify candidate name
			if (!IsValidInternalName(candidateName))
			{
				string candidateInternalName = candidateName;
				// Removes a leading non-letter and every character that is not a letter, digit or
				// underscore. For example, "9x-y" becomes "xy".
				candidateName = Regex.Replace(candidateName, @"^[^a-zA-Z]|[^a-zA-Z0-9_]", String.Empty);
				// The warning shows both the original name and the cleaned name.
				CommonServices.Output.AddWarningLine(String.Format(Messages.FormDesignerInternalNameNotSupported, candidateInternalName, candidateName));
			}
			//Verify disregard list
			string tempName = candidateName;
			int i = 0;
			if (disregard != null)
			{
				// Suffixes are always added to the cleaned base and never to the previous attempt,
				// so the sequence runs Name1, Name2 and so on.
				while (disregard.Exists(disregardStr => string.Equals(disregardStr, candidateName, StringComparison.OrdinalIgnoreCase)))
				{
					candidateName = String.Format("{0}{1}", tempName, ++i);
				}
			}
			return candidateName;
		}

		/// <summary>
		/// Every other node's InternalName is collected, leaving the node itself out so its current
		/// name does not count as a clash. The unique name is built from its CandidateInternalName.
		/// </summary>
		public void SetNewInternalName(BaseDesignerNode n)
		{
			List<string> internalNames = new List<string>();
			foreach (BaseDesignerNode node in this.GetNodesCollection(true))
			{
				if (node!=n)
					internalNames.Add(node.InternalName);
			}
			n.Attributes.SilentSetPropertyValue("InternalName", GetNewInternalName(n.CandidateInternalName, internalNames));
		}

		/// <summary>
		/// Builds the model property key "&lt;generator GUID&gt;_&lt;resource id&gt;".
		/// ImportGeneratorResources reads the stored resource version under this key.
		/// </summary>
		private string GetResourcePropertyName(ResourceDefAttribute att)
		{
			return string.Format("{0}_{1}", GeneratorManager.Id.ToString(), att.Id);
		}

		/// <summary>
		/// Returns null when the owner is not an SD panel. In the desktop environment, when the
		/// panel is open in an editor, the open document's instance is returned so changes go to
		/// the object being edited.
		/// </summary>
		public KBObject SDPanel
		{
			get
			{
				if (!(this.KBObject is GarmeLin.WorkWithDevices.Objects.SDPanel))
					return null;

				GarmeLin.WorkWithDevices.Objects.SDPanel sdPanel = this.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;
				IGxDocument document;
				if (Connector.EnvironmentType == EnvironmentType.Desk && UIServices.DocumentManager.IsOpenDocument(sdPanel, out document))
					sdPanel = document.Object as GarmeLin.WorkWithDevices.Objects.SDPanel;
				return sdPanel;
			}
		}

		#region Static Methods

		/// <summary>
		/// The argument is cast to string before matching.
		/// </summary>
		internal static bool IsValidInternalName(object name)
		{
			return validInternalNameRegexp.IsMatch((string)name);
		}

		/// <summary>
		/// Does nothing in the Server and MSBuild environments. Otherwise, after
		/// BeforeImportGeneratorResources, each resource definition of this generator whose version
		/// is newer than the one stored in the model property is updated.
		/// </summary>
		private static void ImportGeneratorResources(object part)
		{
			// save generator resources
			FormDesignerPart formDesignerPart = (FormDesignerPart)part;
            if (Connector.EnvironmentType != EnvironmentType.Server && Connector.EnvironmentType != EnvironmentType.MSBuild)
			{
				formDesignerPart.GeneratorManager.BeforeImportGeneratorResources(formDesignerPart);
				foreach (ResourceDefAttribute att in formDesignerPart.GeneratorManager.GetResourcesDefinitionAttributes().Where(r => r.GeneratorId == formDesignerPart.GeneratorManager.Id))
				{
					// The stored value is parsed as a Version and compared with the definition's
					// version. Updating happens only when the stored value is lower.
					if (new Version(((PropertiesObject)formDesignerPart.KBObject.Model).GetPropertyValue<string>(formDesignerPart.GetResourcePropertyName(att))) < att.Version)
						formDesignerPart.GeneratorManager.UpdateResourceObjects(formDesignerPart.Model, att);
				}
			}
		}
		#endregion
		#region Object Designer Methods


        /// <summary>
        /// Save entry point. The steps run in this order: skip imported objects, check for changes,
        /// authorize, import resources, report progress, bump the layout version, regenerate, show
        /// messages, clear control sets and call the after-generate hook.
        /// </summary>
        internal static void OnSaveKBObject(object part, Jalnora.Common.Collections.BaseCollection<Guid> importedWebPanels)
        {

            // Si se esta realizando un importar y esta objeto tiene que no hay que tocar su parte contenido
            if (importedWebPanels!=null && importedWebPanels.Contains((((FormDesignerPart)part).KBObject).Guid))
            {
                ((FormDesignerPart)part).ReleaseObject();
                return;
            }

            // Nothing is regenerated for an unbound part or one with no pending changes.
            if (ShouldUpdateObjectContents(part))
            {

                int cant = 0;
                string errMessage = string.Empty;
                // When authorization fails, a message is shown and the save handling stops before
                // any resource or code generation.
                if (!HelperPol.CheckAuthorization(((FormDesignerPart)part).GeneratorManager.Id, ((FormDesignerPart)part).Model, out cant, out errMessage))
                {
                    HelperPol.ShowNotAuthorizedToUseLanviRa(((FormDesignerPart)part).GeneratorManager, errMessage);
                    return;
                }

                ImportGeneratorResources(part);

                CommonServices.Output.SelectOutput("General");
                CommonServices.Output.Show();
                CommonServices.Output.AddText(string.Format(Messages.ObjectDesignerUpdatingObject, ((FormDesignerPart)part).KBObject.QualifiedName.ToString()));

                // Only changes to this part bump the dynamic layout version. A change made only in
                // the web form does not.
                if (((FormDesignerPart)part).Dirty || ((FormDesignerPart)part).DirtyProperties.Count > 0)
                {

                    if (((FormDesignerPart)part).GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
                    {
                        ((BaseDesignerDynamicLayoutRootNode)((FormDesignerPart)part).RootElement).IncrementLayoutVersionNumber();
                    }
                }
                BaseCollection<FormVariable> newVariables;
                BaseCollection<FormVariable> sameVariables;
                BaseCollection<FormVariable> deleteVariables;
                BaseCollection<MethodCode> newMethods;
                BaseCollection<MethodCode> deleteMethods;
                BaseCollection<ReplaceMethod> sameMethods;

                // The out collections feed ShowMessages. They are null only for owners that are
                // neither web panels nor SD panels.
                UpdateObject(part, out newVariables, out sameVariables, out deleteVariables, out newMethods, out deleteMethods, out sameMethods);

                ((FormDesignerPart)part).ShowMessages(newVariables, deleteVariables, sameVariables, newMethods, deleteMethods, sameMethods);
                ((FormDesignerPart)part).ReleaseCollectControls();

                (((FormDesignerPart)part).GeneratorManager as GeneratorManager).GeneratorEntryPoint.AfterGenerateObject((FormDesignerPart)part);
            }
        }




		/// <summary>
		/// Forwards the after-save notification to the bound generator's entry point.
		/// </summary>
		internal static void AfterSaveKBObject(object part)
		{
			(((FormDesignerPart)part).GeneratorManager as GeneratorManager).GeneratorEntryPoint.AfterSaveObject((FormDesignerPart)part);
		}

		/// <summary>
		/// True for a bound part that is dirty or has dirty properties. For web panels, pending
		/// changes in the WebFormPart also count. An unbound part always returns false.
		/// </summary>
		static bool ShouldUpdateObjectContents(object part)
		{
			Nullable<Guid> generatorManagerGuid = ((FormDesignerPart)part).GeneratorManagerGuid;
			if (generatorManagerGuid != null)
			{
                if (((FormDesignerPart)part).Dirty)
                    return true;
                if (((PropertiesObject)part).DirtyProperties.Count > 0)
                    return true;

                if (((KBObjectPart)part).KBObject is WebPanel)
                {
                    WebFormPart webFormPart = ((KBObjectPart)part).KBObject.Parts.Get<WebFormPart>();
                    if (webFormPart.Dirty)
                        return true;
                    return webFormPart.DirtyProperties.Count > 0;
                }
			}
			return false;
		}

		/// <summary>
		/// Runs the same regeneration as a save and discards the result collections. It shows no
		/// messages and does no authorization or resource import.
		/// </summary>
		public void UpdateObject()
		{
			BaseCollection<FormVariable> newVariables;
			BaseCollection<FormVariable> sameVariables;
			BaseCollection<FormVariable> deleteVariables;
			BaseCollection<MethodCode> newMethods;
			BaseCollection<MethodCode> deleteMethods;
			BaseCollection<ReplaceMethod> sameMethods;

			UpdateObject(this, out newVariables, out sameVariables, out deleteVariables, out newMethods, out deleteMethods, out sameMethods);

		}

		/// <summary>
		/// Dispatches on the owner type. For other types every out collection is null and
		/// lastEvents stays null, but the generated-item information is still refreshed.
		/// </summary>
		private static void UpdateObject(object part,
			out BaseCollection<FormVariable> newVariables, 
			out BaseCollection<FormVariable> sameVariables,
			out BaseCollection<FormVariable> deleteVariables, 
			out BaseCollection<MethodCode> newMethods,
			out BaseCollection<MethodCode> deleteMethods,
			out BaseCollection<ReplaceMethod> sameMethods)
		{
			// Names generated by the previous run, read before generation and updated by ref so
			// they can be stored afterwards.
			List<string> lastVariables = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedVariables();
			List<string> lastEvents = null;
			if (((KBObjectPart)part).KBObject is WebPanel)
            {
                OnSaveWebPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

            }
            else
            {
                if (((KBObjectPart)part).KBObject is SDPanel)

                {
                    OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
                }
                else
                {
                    newVariables = null;
                    sameVariables = null;
                    deleteVariables = null;
                    newMethods = null;
                    deleteMethods = null;
                    sameMethods = null;
                }
            }

            ((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents); 
		}


		/// <summary>
		/// Order matters. Variables come first because events need the deleted and kept variables.
		/// The web form comes before events because it fills the control sets that event generation
		/// uses.
		/// </summary>
		private static void OnSaveWebPanel(object part,
			ref List<string> lastVariables, 
			out BaseCollection<FormVariable> newVariables, 
			out BaseCollection<FormVariable> deleteVariables,
			out BaseCollection<FormVariable> sameVariables,
			out BaseCollection<MethodCode> newMethods, 
			out BaseCollection<MethodCode> deleteMethods, 
			out BaseCollection<ReplaceMethod> sameMethods,
			out List<string> lastEvents)
		{
            // The generator updates lastVariables by ref, and the returned list is written back to
            // the caller's reference.
            lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);

            //Generate code
            GenerateWebForm((FormDesignerPart)part);

            //Generate rules   
            GenerateRules((FormDesignerPart)part);

            //Generate events
            GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

            // On validation failure the control sets are cleared before ValidationException is
            // thrown with the collected messages. Parts already written by the generators are not
            // restored here.
            OutputMessages output = new OutputMessages();

            //Validate KBObject
            if (!((KBObjectPart)part).KBObject.Validate(output))
            {
                ((FormDesignerPart)part).ReleaseCollectControls();
                throw new Jalnora.Common.Diagnostics.ValidationException(string.Format(Messages.FormDesignerValidationError, ((Jalnora.Udm.Framework.Entity)((KBObjectPart)part).KBObject).Name), output);
            }
		}

        /// <summary>
        /// Replaces the whole EventsPart source with the generated fragments. lastEvents starts
        /// from the names stored in the root and is updated by the generator through ref.
        /// </summary>
        public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables,
            out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods,
            out List<string> lastEvents)
        {
            lastEvents = part.RootElement.LastGeneratedEvents();
            BaseCollection<CodeFragment> codeToGenerate;
            Generator.Generator.GenerateEvents(part, ((EventsPart)part.KBObject.Parts.Get<EventsPart>()).Source, sameVariables, deleteVariables, part._sameControls,
                part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeToGenerate);

            // Only MethodCode fragments with user visibility go to handlers, and each handler's
            // returned source replaces the fragment's.
            if (part.OnBeforeSaveUserMethod != null)
            {
                foreach (CodeFragment frag in codeToGenerate)
                {
                    if (frag is MethodCode)
                    {
                        MethodCode me = (MethodCode)frag;
                        if (me.MethodDefAttribute != null && me.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
                        {
                         UserMethodCustomizationArgs Args=  new UserMethodCustomizationArgs(me.Name, me.Source, me.Node, me.MethodDefAttribute);
                            part.OnBeforeSaveUserMethod(part, Args);
                            me.Source = Args.Str_Source;
                        }
                    }
                }
            }

            // Each fragment becomes one line of the new events source, in generator order.
            StringBuilder source = new StringBuilder();
            foreach (CodeFragment code in codeToGenerate)
            {
                source.AppendLine(code.ToString());
            }

            EventsPart eventsPart = (EventsPart)part.KBObject.Parts.Get<EventsPart>();
            eventsPart.Source = source.ToString();
            // Invalidation is called after Source is replaced.
            eventsPart.OnInvalidate();
        }

        /// <summary>
        /// Genera el código de las rules de un generador
        /// </summary>
        public static void GenerateRules(FormDesignerPart formDesignerPart)
        {
            // Generated rules live in a named slot inside the RulesPart source. A null result
            // removes the slot, a different result replaces its content, and a missing slot is
            // added at the start. Dirty is set only when the source actually changes.
            string lastCodeRules = Generator.Generator.GenerateRules(formDesignerPart);
            RulesPart rulesPart = ((KBObjectPart)formDesignerPart).KBObject.Parts.Get<RulesPart>();
            string source = rulesPart.Source;
            string slotName = formDesignerPart.GeneratorManager.GeneratorRulesSlotName;
            if (lastCodeRules == null)
            {
                if (FixedSlotHelper.HasSlot(slotName, source))
                {
                    rulesPart.Source = FixedSlotHelper.RemoveSlot(slotName, source);
                    rulesPart.Dirty = true;
                }
                return;
            }

            if (FixedSlotHelper.HasSlot(slotName, source))
            {
                // Comparing first keeps the rules part clean when regenerated rules match the
                // existing slot exactly.
                if (FixedSlotHelper.GetSlotContent(slotName, source) != lastCodeRules)
                {
                    rulesPart.Source = FixedSlotHelper.ReplaceSlot(slotName, source, lastCodeRules);
                    rulesPart.Dirty = true;
                }
            }
            else
            {
                rulesPart.Source = FixedSlotHelper.AddSlotAtStart(slotName, source, lastCodeRules);
                rulesPart.Dirty = true;
            }
        }



        /// <summary>
        /// Thin wrapper. The generator updates lastVariables through ref and the list is returned
        /// for the caller to keep.
        /// </summary>
        public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables,out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
        {
            Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            return lastVariables;
        }

        /// <summary>
        /// Bracketed by Start and EndCollectControls so that BeforeReturnGetControlNameFromId
        /// records the controls named during generation.
        /// </summary>
        public static void GenerateWebForm(FormDesignerPart part)
        {
            part.StartCollectControls();
            Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateWebForm(part); 
            part.EndCollectControls();
         }

        /// <summary>
        /// Generate the metadata for an SDPanel object, final parts and variables
        /// </summary>

		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			// Read through the SDPanel property so that an instance open in the editor is the one
			// updated.
			GarmeLin.WorkWithDevices.Objects.SDPanel sdPanelObject = ((FormDesignerPart)part).SDPanel as GarmeLin.WorkWithDevices.Objects.SDPanel;

			// Variables
			Generator.Generator.GenerateVariablesForSDPanel((FormDesignerPart)part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			// Taken after variable generation so its XML includes the new variables.
			Jalnora.Genexus.Common.Parts.VariablesPart newVariablesPart = sdPanelObject.GetPart();

			// Loaded before the layout is generated, then updated by ref during event generation.
			lastEvents = ((FormDesignerPart)part).RootElement.LastGeneratedEvents();
			((FormDesignerPart)part).StartCollectControls();
			// The layout is generated inside the collect bracket so that control renames and
			// deletions are known before events are generated.
			string layout = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GetLayout();
			((FormDesignerPart)part).EndCollectControls();

			BaseCollection<CodeFragment> eventsCode;
			// SD panel events are read from a VirtualEventsPart built on the owner object, not
			// from EventsPart.
			Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateEvents((FormDesignerPart)part, new GarmeLin.WorkWithDevices.Parts.VirtualEventsPart(((KBObjectPart)part).KBObject).Source, sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out eventsCode);

			if (((FormDesignerPart)part).OnBeforeSaveUserMethod != null)
			{
				foreach (CodeFragment inFragment in eventsCode)
				{
					if (inFragment is MethodCode)
					{
						MethodCode meCod = (MethodCode)inFragment;
						if (meCod.MethodDefAttribute != null && meCod.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
						{
							UserMethodCustomizationArgs Args = new UserMethodCustomizationArgs(meCod.Name, meCod.Source, meCod.Node, meCod.MethodDefAttribute);
							((FormDesignerPart)part).OnBeforeSaveUserMethod(part, Args);
							meCod.Source = Args.Str_Source;
						}
					}
				}
			}

			StringBuilder outStr = new StringBuilder();
			foreach (CodeFragment inFragment in eventsCode)
			{
				outStr.AppendLine(inFragment.ToString());
			}

			// Generate final parts
			string sVariables = newVariablesPart.ToXml<Jalnora.Common.Properties.KMString>();
			string conditions = "";

			StringBuilder firstPart = new StringBuilder();
			firstPart.Append("<detail variables=\"");
			// SecurityElement.Escape replaces &, <, >, " and ', so any text stays inside the
			// quoted attribute.
			firstPart.Append(System.Security.SecurityElement.Escape(sVariables));

			firstPart.Append("\" events=\"");
			firstPart.Append(System.Security.SecurityElement.Escape(EventCodeIndenter.IndentEventCode(outStr.ToString())));

			firstPart.Append("\" conditions=\"");
			firstPart.Append(System.Security.SecurityElement.Escape(conditions));

			firstPart.Append("\" rules=\"");
			firstPart.Append(System.Security.SecurityElement.Escape(sdPanelObject.Parts.Get<GarmeLin.WorkWithDevices.Parts.VirtualRulesPart>().Source));

			firstPart.Append("\">");
			firstPart.Append(layout);
			firstPart.Append("</detail>");

			XmlDocument docum = new XmlDocument();
			docum.LoadXml(firstPart.ToString());

			GarmeLin.WorkWithDevices.Parts.WorkWithDevicesPatternPart patternPart = (GarmeLin.WorkWithDevices.Parts.WorkWithDevicesPatternPart)sdPanelObject.PatternPart;
			// The pattern panel is rebuilt from the assembled detail element in External format.
			patternPart.PanelElement.FromXml(docum.DocumentElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.External);

			((KBObjectPart)part).KBObject.Validate();

			// In the desktop environment, if the panel is open, only the first layout document
			// part is marked dirty so the editor picks up the regenerated layout.
			if (Connector.EnvironmentType == EnvironmentType.Desk)
			{
				IGxDocument document;
				if (UIServices.DocumentManager.IsOpenDocument(sdPanelObject, out document))
				{
					foreach (IGxDocumentPart documentPart in document.GetDocumentParts())
					{
						if (documentPart.Part is GarmeLin.WorkWithDevices.Parts.VirtualLayoutPart)
						{
							documentPart.Dirty = true;
							break;
						}
					}
				}
			}

			// A second validation collects messages. A failure clears the control sets and throws,
			// just as in the web panel path.
			OutputMessages output = new OutputMessages();

			//Validate KBObject
			if (!((KBObjectPart)part).KBObject.Validate(output))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new Jalnora.Common.Diagnostics.ValidationException(string.Format(Messages.FormDesignerValidationError, ((Jalnora.Udm.Framework.Entity)((KBObjectPart)part).KBObject).Name), output);
			}
		}

		#endregion

		/// <summary>
		/// Each node first refreshes the values it used in generation. Then the root stores the
		/// variable, event and control names that the next save compares against.
		/// </summary>
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			foreach (BaseDesignerNode n in this.GetNodesCollection(true))
			{
				n.UpdatePropertiesUsedInGenerator();
			}

            RootElement.SetLastGeneratedVariables(lastVariables);
            RootElement.SetLastGeneratedEvents(lastEvents);
            // _lastControls holds the list EndCollectControls set, so this must run after form
            // generation.
            RootElement.SetLastGeneratedControls(this._lastControls);
        }

        /// <summary>
        /// True only between StartCollectControls and EndCollectControls.
        /// </summary>
        bool _insideWebFormGenerator = false;
        /// <summary>
        /// After EndCollectControls, holds previously generated controls that were not seen again
        /// and therefore count as deleted.
        /// </summary>
        Jalnora.Common.Collections.BaseCollection<string> _deleteControls;
        /// <summary>
        /// Before EndCollectControls, the earlier names that are still unmatched. After it, the
        /// names from the latest generation.
        /// </summary>
        List<string> _lastControls;
        /// <summary>
        /// Names seen during the current generation. It becomes _lastControls when collection ends.
        /// </summary>
        List<string> _newLastControls;
        Jalnora.Common.Collections.BaseCollection<string> _newControls;
        /// <summary>
        /// Maps the old name of a kept control to its new name.
        /// </summary>
        Dictionary<string,string> _sameControls;

        /// <summary>
        /// Clears the per-generation sets but keeps _lastControls, which
        /// UpdateInformationOfGeneratedItems still needs.
        /// </summary>
        void ReleaseCollectControls()
        {
            _deleteControls = null;
            _sameControls = null;
            _newControls = null;
            _newLastControls = null;
        }

        /// <summary>
        /// Any unmatched old names become deletions. For example, last [a, b] with a seen as a2 and
        /// a new control c gives same {a: a2}, delete [b] and last [a2, c].
        /// </summary>
        void EndCollectControls()
        {
            _deleteControls.AddRange(_lastControls);
            _lastControls = _newLastControls;
            _insideWebFormGenerator = false;
        }

        bool RuningFormGenerator { get { return _insideWebFormGenerator; } }

        /// <summary>
        /// Starts from the names the root stored at the previous save. Must run before generation,
        /// because BeforeReturnGetControlNameFromId writes into these sets.
        /// </summary>
        void StartCollectControls()
        {
            _lastControls = RootElement.LastGeneratedControls();
            _newControls = new BaseCollection<string>();
            _newLastControls = new List<string>();
            _deleteControls = new BaseCollection<string>();
            _sameControls = new Dictionary<string, string>();
            _insideWebFormGenerator = true;
        }

        


        /// <summary>
        /// Only deleteable controls named while form generation is running are tracked. A control
        /// whose old name was generated before is kept under its new name, and any other name
        /// counts as new.
        /// </summary>
        internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
        {
            if (RuningFormGenerator)
            {
                if (controlDefAtt.ControlVisibilityType == ControlVisibilityType_Enum.Deleteable)
                {
                    if (_lastControls.Contains(oldName))
                    {
                        _sameControls[oldName] = newName;
                        _lastControls.Remove(oldName);
                        _newLastControls.Add(newName);
                    }
                    else
                    {
                    _newControls.Add(newName);
                       _newLastControls.Add(newName);
                    }
                }


            }

        }

        /// <summary>
        /// Writes a success line, then a warning section for each non-empty group: new, deleted and
        /// renamed variables, then new, deleted and renamed methods, then user methods to
        /// customize. Names are joined with ", ".
        /// </summary>
        private void ShowMessages(BaseCollection<FormVariable> newVariables, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables,
			BaseCollection<MethodCode> newMethods, BaseCollection<MethodCode> deleteMethods, BaseCollection<ReplaceMethod> sameMethods)
		{
			CommonServices.Output.AddLine(Messages.Success);
			StringBuilder varForArrayList = new StringBuilder();
			if (newVariables.Count > 0)
			{
				newVariables.FindAll(formVariable => true);
				varForArrayList.Append(newVariables[0].Variable.Name);
			}
			for(int i = 1; i < newVariables.Count; i++)
				varForArrayList.AppendFormat(", {0}", newVariables[i].Variable.Name);

			StringBuilder deleteVarStr = new StringBuilder();
			if (deleteVariables.Count > 0)
				deleteVarStr.Append(deleteVariables[0].Variable.Name);
			for (int i = 1; i < deleteVariables.Count; i++)
				deleteVarStr.AppendFormat(", {0}", deleteVariables[i].Variable.Name);

			OutputMessages renVars = new OutputMessages();
			// A kept variable counts as renamed only when its name differs from the variable it
			// replaced.
			foreach (FormVariable fV in sameVariables)
			{
				if (fV.ReplacedFormVariable.Variable.Name != fV.Variable.Name)
					renVars.Add(new OutputError(String.Format(Messages.VariableRenamedLine, fV.ReplacedFormVariable.Variable.Name, fV.Variable.Name), MessageLevel.Warning));
			}

			OutputMessages uMesages = new OutputMessages();
			// The events part lets each user-method warning carry a position that points at the
			// event or subroutine.
			EventsPart eP = ((Jalnora.Architecture.Common.Collections.KBPartCollection<Jalnora.Architecture.Common.Objects.KBObject, Jalnora.Architecture.Common.Objects.KBObjectPart>)base.KBObject.Parts).Get<EventsPart>();

			StringBuilder newMetStr = new StringBuilder();
			// A user-visibility method gets an event warning when its type is Event and a
			// subroutine warning otherwise. It gets a position only when the events part exists.
			if (newMethods.Count > 0)
			{
				if (newMethods[0].MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
				{
					if (newMethods[0].MethodDefAttribute.MethodType == MethodType_Enum.Event)
					{
						if (eP != null)
							uMesages.Add(new OutputError(String.Format(Messages.FormDesignerNewUserEvent, newMethods[0].Name), MessageLevel.Warning, new EventPosition(eP, newMethods[0].Name)));
						else
							uMesages.Add(new OutputError(String.Format(Messages.FormDesignerNewUserEvent, newMethods[0].Name), MessageLevel.Warning));
					}
					else
					{
						if (eP != null)
							uMesages.Add(new OutputError(String.Format(Messages.FormDesignerNewUserSubroutine, newMethods[0].Name), MessageLevel.Warning, new SubroutinePosition(eP, newMethods[0].Name)));
						else
							uMesages.Add(new OutputError(String.Format(Messages.FormDesignerNewUserSubroutine, newMethods[0].Name), MessageLevel.Warning));
					}
				}
				newMetStr.Append(newMethods[0].Name);
			}
			// Same classification for the remaining methods, with each name also appended to the
			// joined list.
			for (int i = 1; i < newMethods.Count; i++)
			{
				newMetStr.AppendFormat(", {0}", newMethods[i].Name);
				if (newMethods[i].MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
				{
					if (newMethods[i].MethodDefAttribute.MethodType == MethodType_Enum.Event)
					{
						if (eP != null)
							uMesages.Add(new OutputError(String.Format(Messages.FormDesignerNewUserEvent, newMethods[i].Name), MessageLevel.Warning, new EventPosition(eP, newMethods[i].Name)));
						else
							uMesages.Add(new OutputError(String.Format(Messages.FormDesignerNewUserEvent, newMethods[i].Name), MessageLevel.Warning));
					}
					else
					{
						if (eP != null)
							uMesages.Add(new OutputError(String.Format(Messages.FormDesignerNewUserSubroutine, newMethods[i].Name), MessageLevel.Warning, new SubroutinePosition(eP, newMethods[i].Name)));
						else
							uMesages.Add(new OutputError(String.Format(Messages.FormDesignerNewUserSubroutine, newMethods[i].Name), MessageLevel.Warning));
					}
				}
			}
			StringBuilder deleteMetStr = new StringBuilder();
			if (deleteMethods.Count > 0)
				deleteMetStr.Append(deleteMethods[0].Name);
			for (int i = 1; i < deleteMethods.Count; i++)
				deleteMetStr.AppendFormat(", {0}", deleteMethods[i].Name);

			OutputMessages renamMethMsgs = new OutputMessages();
			// A kept method counts as renamed only when the old and new names differ. The message
			// includes both types.
			foreach (ReplaceMethod met in sameMethods)
			{
				if (met.NewMethod.Name != met.OldMethod.Name)
					renamMethMsgs.Add(new OutputError(String.Format(Messages.MethodRenamedLine, met.OldMethod.Name, met.NewMethod.Name, met.OldMethod.Type, met.NewMethod.Type), MessageLevel.Warning));
			}

			if (newVariables.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerNewVariables, newVariables.Count), MessageLevel.Warning));
				CommonServices.Output.Add(new OutputError(varForArrayList.ToString(), MessageLevel.Warning));
				CommonServices.Output.AddLine("");
			}
			if (deleteVariables.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerDeletedVariables, deleteVariables.Count), MessageLevel.Warning));
				CommonServices.Output.Add(new OutputError(deleteVarStr.ToString(), MessageLevel.Warning));
				CommonServices.Output.AddLine("");
			}
			if (renVars.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerRenamedVariables, renVars.Count), MessageLevel.Warning));
				CommonServices.Output.AddAll(renVars, false);
				CommonServices.Output.AddLine("");
			}
			if (newMethods.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerNewMethods, newMethods.Count), MessageLevel.Warning));
				CommonServices.Output.Add(new OutputError(newMetStr.ToString(), MessageLevel.Warning));
				CommonServices.Output.AddLine("");
			}
			if (deleteMethods.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerDeletedMethods, deleteMethods.Count), MessageLevel.Warning));
				CommonServices.Output.Add(new OutputError(deleteMetStr.ToString(), MessageLevel.Warning));
				CommonServices.Output.AddLine("");
			}
			if (renamMethMsgs.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerRenamedMethods, renamMethMsgs.Count), MessageLevel.Warning));
				CommonServices.Output.AddAll(renamMethMsgs, false);
				CommonServices.Output.AddLine("");
			}
			if (uMesages.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerUserMethodsToCustomize, uMesages.Count), MessageLevel.Warning));
				CommonServices.Output.AddAll(uMesages, false);
				CommonServices.Output.AddLine("");
			}
		}

		#region Dynamic Layouts
		/// <summary>
		/// Delegates to the bound generator, which must be set.
		/// </summary>
		public void UpdateDynamicLayoutSections()
		{
            this.GeneratorManager.UpdateDynamicLayoutSections(this);
		}
        #endregion

        #region Import

        /// <summary>
        /// Takes the Data element written by the KMW serializer. When it is present, the object's
        /// GUID is removed from the list so OnSaveKBObject processes this object instead of
        /// releasing it.
        /// </summary>
        internal static void Import(object formDesignerPart, object partNavigator, object options,Jalnora.Common.Collections.BaseCollection<Guid> importedWebPanels)
        {
            XPathNavigator navigator = (XPathNavigator)partNavigator;

            // Si es un import y existe esta Form (Objecto) que se esta importando se la elimina de la lista de objectos a actualizar
            if (navigator.SelectChildren("Data", navigator.BaseURI).Count>0 && importedWebPanels!=null && importedWebPanels.Contains(((FormDesignerPart)formDesignerPart).KBObject.Guid))
                importedWebPanels.Remove(((FormDesignerPart)formDesignerPart).KBObject.Guid);


            if (navigator.MoveToChild(XPathNodeType.Element) && navigator.Name == "Data")
            {
                XmlDocument doc = new XmlDocument();
                // The navigator's string value is the indented FormDesignerData XML text that was
                // exported.
                doc.LoadXml(navigator.ToString());
                XmlElement dataElement = (XmlElement)doc.SelectSingleNode("FormDesignerData");
                if (dataElement.GetAttribute("GeneratorId") != null)
                {
                    XmlAttribute attr = dataElement.GetAttributeNode("GeneratorId");
                    ((FormDesignerPart)formDesignerPart).GeneratorManagerGuid = new Guid(attr.Value);

                    Version current = (((FormDesignerPart)formDesignerPart).GeneratorManager as GeneratorManager).GetPlugInVersion();
                    XmlAttribute version = dataElement.GetAttributeNode("GeneratorVersion");
                    // Missing version attribute falls back to the same default as DeserializeData.
                    Version readerVersion = version != null ? new Version(version.Value) : new Version("10.8.1.6");

                    IFormDesignerVersionAdapter versionAdapter = ((FormDesignerPart)formDesignerPart).GetGeneratorManager().GetDataVersionAdapter();
                    if (versionAdapter != null && readerVersion < current)
                    {
                        versionAdapter.ConvertBeforeRead(doc, readerVersion, current);
                        dataElement = (XmlElement)doc.SelectSingleNode("FormDesignerData");
                    }

                    ((FormDesignerPart)formDesignerPart).DeserializeDataFrom(dataElement, ((FormDesignerPart)formDesignerPart).GeneratorManager, FormDesignerPart.SerializationFormat.ImportExport);

                    if (versionAdapter != null && readerVersion < current)
                    {
                        versionAdapter.ConvertAfterRead(((FormDesignerPart)formDesignerPart), doc, readerVersion, current, true);
                    }
                    ((FormDesignerPart)formDesignerPart).Dirty = true;
                }
                else
                    ((FormDesignerPart)formDesignerPart).GeneratorManagerGuid = null;
            }
        }

        /// <summary>
        /// Includes the root node. Duplicates are kept.
        /// </summary>
        internal List<string> GetAllInternalNames()
        {
            List<string> result = new List<string>();
            foreach (BaseDesignerNode node in this.GetNodesCollection(true))
            {
                result.Add(node.InternalName);
            }
            return result;
        }

        /// <summary>
        /// Nodes with a null or empty generator-used name are skipped.
        /// </summary>
        internal List<string> GetAllNamesUsedInGeneraor()
        {
            List<string> result = new List<string>();
            foreach (BaseDesignerNode node in this.GetNodesCollection(true))
            {
                if (!String.IsNullOrEmpty(node.InternalNameUsedInGenerator))
                    result.Add(node.InternalNameUsedInGenerator);
            }
            return result;
        }

        #endregion

        #region Xpath

        /// <summary>
        /// Lazy iterator. It keeps entities of this part type whose compound key type matches the
        /// generator's generated object type, loads them as web panels or SD panels, and yields
        /// only objects whose part is bound to the same generator.
        /// </summary>
        public static IEnumerable<KBObject> GetObjects(Guid genGuid, KBModel model)
        {
            IGeneratorManager gm = (IGeneratorManager)((IGeneratorManagers)Package.GetPackage.GetIGeneratorsManagers()).GetGeneratorManager(genGuid);
            foreach (Jalnora.Udm.Framework.Entity result in model.GetEntitiesByType(FormDesignerPart.PartGuid))
            {
                Jalnora.Udm.Framework.EntityKey key = model.GetCompoundKey(result.Key);
                if (key != null && key.Type == gm.GetGeneratedObjectGuid())
                {
                    KBObject o;
                    if (key.Type == Jalnora.Genexus.Common.ObjClass.WebPanel)
                        o = Jalnora.Architecture.Common.Objects.KBObject.Get(model, key);
                    else
                        o = GarmeLin.WorkWithDevices.Objects.SDPanel.Get(model, key.Id);

                    if (o != null)
                    {
                        FormDesignerPart part = o.Parts.Get<FormDesignerPart>();
                        if (part != null && part.GeneratorManagerGuid.HasValue && part.GeneratorManagerGuid.Value == genGuid)
                        {
                            yield return o;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Base references are always included. Node references are added only when the bound
        /// generator produces web panels.
        /// </summary>
        public override IEnumerable<EntityReference> GetPartReferences()
        {
            List<EntityReference> references = new List<EntityReference>(base.GetPartReferences());

            if (GeneratorManager != null && GeneratorManager.GetGeneratedObjectGuid() == Jalnora.Genexus.Common.ObjClass.WebPanel)
            {
                foreach (BaseDesignerNode baseNode in GetNodesCollection(true))
                {
                        references.AddRange(baseNode.GetKBObjectReferences());
                }
            }

            return references;
        }

        #endregion

	}
}
