/*
 * Keeps a tree of designer nodes for a knowledge-base object, along with the GUID of the generator
 * manager that built it. The tree is stored as XML under a "FormDesignerData" element that carries
 * the generator id and version. When the tree is read back, an optional version adapter first
 * upgrades data written by an older plug-in. On save, the static methods do four things: import
 * generator resources, create, rename or queue the objects that generator nodes produce, rebuild
 * the owner's variables, form or layout, rules slot and events, then write a summary of the
 * changes. While the form or layout generator runs, control names are collected into shared fields
 * between StartCollectControls and EndCollectControls, so event generation can tell kept, new and
 * deleted controls apart. After the save, queued objects are deleted or released, and deferred
 * objects are reparented under the owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Runtime.InteropServices;
using System.Security;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Kmw;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Location;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using System.IO;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils.Helpers;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Packages.Patterns;
using Strings = LanviRa.Utils.Helpers.Strings;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.WorkWithDevices.Objects;
using Artech.Packages.Patterns.WorkWithDevices.Parts;
using LanviRa.Resources;
using Artech.Architecture.Common.Cache;
using static Jalnora.SELDAZO.Common.EventsHandlers;
using Artech.Common.Properties;
using OutputError = Artech.Common.Diagnostics.OutputError;
using Messages = LanviRa.Resources.Messages;
using MethodCode = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodCode;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;
using CodeFragment = Jalnora.SELDAZO.ObjectDesigner.Generator.CodeFragment;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	/// <summary>
	/// Part attached to a knowledge-base object that holds the designer tree. It can be queried
	/// through XPath, it is optional on its object, and it exposes a read-only text view of the
	/// tree as its source.
	/// </summary>
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", Description = "Designer")]
	public class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		#region Constants

		/// <summary>
		/// Type key that GetObjects uses to find every entity in a model that carries this part.
		/// </summary>
		public static readonly Guid PartGuid = Constants.FormDesignerPartGUID;
		/// <summary>
		/// Stays null until SetGeneratorManager or DeserializeDataFrom builds a tree.
		/// GetNodesCollection and Source handle null, but most other members read RootElement and
		/// expect a tree to exist.
		/// </summary>
		private BaseDesignerRootNode _RootNode = null;
		/// <summary>
		/// Objects to delete after the owner is saved. Created on the first AddObjectToRemove, so
		/// it stays null until something is queued.
		/// </summary>
		private BaseCollection<KBObject> _ObjectsToRemove;
		/// <summary>
		/// Objects whose parent is set to this part's object after the owner is saved. Created
		/// lazily, like the removal queue.
		/// </summary>
		private BaseCollection<KBObject> _ObjectsToUpdateAfterSave;
		/// <summary>
		/// Name of the wrapper element around the serialized tree, used by internal storage, export
		/// and import alike.
		/// </summary>
		private const string k_DocumentData = "FormDesignerData";
		/// <summary>
		/// Attribute holding the generator manager GUID. On load, its presence decides whether the
		/// part gets a generator at all.
		/// </summary>
		internal const string GeneratorIdAttributeName = "GeneratorId";

		internal static readonly SerializationFormat[] FORMATS_TO_XML = new SerializationFormat[] { SerializationFormat.Clipboard, SerializationFormat.ImportExport, SerializationFormat.Internal };
		internal static readonly SerializationFormat[] FORMATS_FROM_XML = new SerializationFormat[] { SerializationFormat.Clipboard, SerializationFormat.ImportExport, SerializationFormat.Internal };

		public const string FormDesignerRuleSlotName = "PELRETEC";
		#endregion

		#region Definition of the format in which the definition of the designer will be stored.
		/// <summary>
		/// Passed down to the root node's ToXml and FromXml. Stored data uses Internal; the
		/// exported "Data" element and import use ImportExport.
		/// </summary>
		public enum SerializationFormat
		{
			Internal,
			ImportExport,
			Clipboard,
		}
		#endregion

		#region Events
		/// <summary>
		/// Raised by OnMetadataChanged after the part has been marked as modified.
		/// </summary>
		public event EventHandler<OnMetadataChangeEventArgs> OnMetadataChange;
		/// <summary>
		/// Raised once for each public generated method while events are built. A handler can
		/// replace the method's code through Str_Source, and that value is written back before the
		/// events are joined.
		/// </summary>
		public event EventHandler<UserMethodCustomizationEventArgs> OnBeforeSaveUserMethod;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates the part with no generator and no tree, so ShouldIgnorePart is true until a
		/// generator is set or data is loaded. The model check runs only when a model is already
		/// attached.
		/// </summary>
		public FormDesignerPart(KBObject kbObject)
			: base(typeof(FormDesignerPart).GUID, kbObject)
		{
			GeneratorManagerGuid = null;
			_RootNode = null;
			_ObjectsToRemove = null;
			if (Model != null)
			{
				SELDAZO.Common.EventsHandlers.CheckCurrentModel(Model);
			}
		}

		/// <summary>
		/// Resolves the manager from the registry and assigns it at once. That builds a fresh tree
		/// with its required children and marks the part dirty.
		/// </summary>
		public FormDesignerPart(KBObject kbObject, Guid generatorGuid)
			: this(kbObject)
		{
			SetGeneratorManager(GeneratorManagers.GetGeneratorManager(generatorGuid));
		}
		#endregion

		/// <summary>
		/// Duplicates are skipped, so each queued object is deleted at most once by
		/// RemoveGeneratedObjects.
		/// </summary>
		public void AddObjectToRemove(KBObject kBObject)
		{
			if (_ObjectsToRemove == null)
			{
				_ObjectsToRemove = new BaseCollection<KBObject>();
			}
			if (!_ObjectsToRemove.Contains(kBObject))
			{
				_ObjectsToRemove.Add(kBObject);
			}
		}

		/// <summary>
		/// Returns null when nothing has ever been queued, so callers must check before iterating.
		/// </summary>
		public BaseCollection<KBObject> ObjectsToRemove
		{
			get { return _ObjectsToRemove; }
		}

		/// <summary>
		/// Empties the queue but keeps the collection instance.
		/// </summary>
		public void ClearObjetsToRemove()
		{
			if (_ObjectsToRemove != null) _ObjectsToRemove.Clear();
		}


		/// <summary>
		/// Same lazy creation and duplicate rule as the removal queue.
		/// UpdateParentOfGeneratedObjects consumes these objects after save.
		/// </summary>
		public void AddObjectToUpdateAfterSave(KBObject kBObject)
		{
			if (_ObjectsToUpdateAfterSave == null)
			{
				_ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();
			}
			if (!_ObjectsToUpdateAfterSave.Contains(kBObject))
			{
				_ObjectsToUpdateAfterSave.Add(kBObject);
			}
		}

		/// <summary>
		/// Null until the first object is added.
		/// </summary>
		public BaseCollection<KBObject> ObjectsToUpdateAfterSave
		{
			get { return _ObjectsToUpdateAfterSave; }
		}

		public void ClearObjetsToUpdateAfterSave()
		{
			if (_ObjectsToUpdateAfterSave != null) _ObjectsToUpdateAfterSave.Clear();
		}

		/// <summary>
		/// Null means the part has no generator: it is ignored, its stored data is an empty
		/// document, and GeneratorManager returns null.
		/// </summary>
		internal Guid? GeneratorManagerGuid { get; set; }

		/// <summary>
		/// Forces stored data to load first, so the answer reflects the persisted generator id and
		/// not the constructor's default.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			this.EnsureDeserialization();
			return !GeneratorManagerGuid.HasValue;
		}

		/// <summary>
		/// Detaches the object from the designer. Generated objects are released before the GUID is
		/// cleared, because ReleaseGeneratedObject reads GeneratorManager to build its message. The
		/// tree is then dropped and the part returns to Create mode.
		/// </summary>
		public void ReleaseObject()
		{
			ReleaseGeneratedObjects(this);
			_RootNode = null;
			GeneratorManagerGuid = null;
			Mode = Artech.Common.Mode.Create;
			Reset();
		}

		/// <summary>
		/// The GUID must be set first, because GeneratorManager resolves through it. Any previous
		/// tree is replaced by a new root, and one node is created for each non-optional child
		/// definition of that root. The out value from CreateNode is discarded.
		/// </summary>
		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			GeneratorManagerGuid = generatorManager.Id;
			Dirty = true;
			_RootNode = GeneratorManager.CreateRootNode(this);
			foreach (ChildDefinitionAttribute childDefAttribute in _RootNode.GetNoOptionalChilds())
			{
				GeneratorManager.CreateNode(_RootNode, childDefAttribute.Type, true, out int _);
			}
		}

		/// <summary>
		/// Reads model-level settings from the current manager, so a generator must be assigned.
		/// </summary>
		public TData GetSettingsProperties<TData>()
			where TData : BaseDesignerNodeSettings
		{
			return GeneratorManager.GetSettingsProperties<TData>(Model);
		}

		/// <summary>
		/// Narrows to the concrete manager type. The result is null when the registry returns
		/// another IGeneratorManager implementation.
		/// </summary>
		internal GeneratorManager GetGeneratorManager()
		{
			return GeneratorManager as GeneratorManager;
		}

		/// <summary>
		/// Looked up in the package registry on every access from GeneratorManagerGuid, so changing
		/// the GUID changes the manager with no other state to reset.
		/// </summary>
		public IGeneratorManager GeneratorManager
		{
			get
			{
				if (GeneratorManagerGuid.HasValue)
				{
					return GeneratorManagers.GetGeneratorManager(GeneratorManagerGuid.Value);
				}
				return null;
			}
		}

		/// <summary>
		/// Fetches the package instance each time and asks it for its generator registry.
		/// </summary>
		public IGeneratorManagers GeneratorManagers
		{
			get
			{
				return (PackageManager.Manager.GetPackage(Package.Guid) as Package).GetIGeneratorsManagers();
			}
		}

		/// <summary>
		/// Marks the part modified before notifying, so handlers already see the part as changed.
		/// </summary>
		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			SetModeModified(Modification.Assign, null);
			OnMetadataChange?.Invoke(this, new OnMetadataChangeEventArgs(this, operation));
		}

		/// <summary>
		/// The root comes first, followed by the nodes its NodesCollection adds. With no tree the
		/// result is empty, not null.
		/// </summary>
		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			BaseDesignerNodeCollection NodesCollection = new BaseDesignerNodeCollection();

			if (RootElement != null)
			{
				NodesCollection.Add(RootElement);
				RootElement.NodesCollection(ref NodesCollection, recursive);
			}

			return NodesCollection;
		}

		public override string Name
		{
			get { return "FormDesignerPart"; }
		}

		/// <summary>
		/// Export writer for the "Data" element. It builds the same document as SerializeData, but
		/// in ImportExport format and indented, and writes it as CDATA text. It returns false when
		/// there is no generator, so no Data element is emitted and Import then sees no data.
		/// </summary>
		private class KmwFormDesignerPartSerializer : KmwElementSerializer
		{
			public override bool Serialize(object container, string property, Type type, object value, IKmwWriter writer, KmwElementAttribute options, SerializationContext context)
			{
				FormDesignerPart part = (FormDesignerPart)container;
				if (part.GeneratorManager != null)
				{
					writer.WriteStartElement("Data");
					XmlDocument xmlDocument = new XmlDocument();
					XmlElement rootNode = xmlDocument.CreateElement(k_DocumentData);
					part.SerializeDataTo(rootNode, SerializationFormat.ImportExport);
					xmlDocument.AppendChild(rootNode);
					XmlAttribute attributeGeneratorId = xmlDocument.CreateAttribute(GeneratorIdAttributeName);
					// The "D" format gives 32 hex digits in hyphen-separated groups, which the
					// Guid constructor on import accepts.
					attributeGeneratorId.Value = part.GeneratorManager.Id.ToString("D");
					rootNode.Attributes.Append(attributeGeneratorId);

					XmlAttribute version = xmlDocument.CreateAttribute("GeneratorVersion");
					// The plug-in version stored here is compared with the installed one on load
					// to decide whether the version adapter runs.
					version.Value = part.GetGeneratorManager().GetPlugInVersion().ToString();
					rootNode.Attributes.Append(version);

					string info = string.Empty;
					using (StringWriter stringWriter = new StringWriter())
					{
						using (XmlTextWriter textWriter = new XmlTextWriter(stringWriter))
						{
							textWriter.Formatting = Formatting.Indented;
							xmlDocument.Save(textWriter);
							info = stringWriter.ToString();
						}
					}
					writer.WriteValue(KmwElementType.CData, null, info);
					writer.WriteEndElement();
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Marks the tree for knowledge-base export, with the custom serializer above producing the
		/// element's content.
		/// </summary>
		[KmwElement(Name = "Data", Type = KmwElementType.CData, CustomSerializerType = typeof(KmwFormDesignerPartSerializer))]
		public BaseDesignerRootNode RootElement
		{
			get { return _RootNode; }
		}

		/// <summary>
		/// With no generator, the bytes of an empty document are returned. DeserializeData
		/// recognises that by the missing FormDesignerData element and leaves the part without a
		/// generator.
		/// </summary>
		protected override byte[] SerializeData()
		{
			XmlDocument document = new XmlDocument();
			if (this.GeneratorManager != null)
			{
				XmlElement rootNode = document.CreateElement(k_DocumentData);
				SerializeDataTo(rootNode, SerializationFormat.Internal);
				document.AppendChild(rootNode);
				#region Generator Information
				XmlAttribute attributeGeneratorId = document.CreateAttribute(GeneratorIdAttributeName);
				attributeGeneratorId.Value = this.GeneratorManager.Id.ToString("D");
				rootNode.Attributes.Append(attributeGeneratorId);

				XmlAttribute version = document.CreateAttribute("GeneratorVersion");
				version.Value = GetGeneratorManager().GetPlugInVersion().ToString();
				rootNode.Attributes.Append(version);
				#endregion

				return Artech.Common.Helpers.Convert.ToByteArray(document);
			}
			else
			{
				return Artech.Common.Helpers.Convert.ToByteArray(document);
			}
		}

		/// <summary>
		/// Appends a single child named after the root node's full type name and lets the root
		/// write itself into it. DeserializeDataFrom later reads exactly this first child. A tree
		/// must exist; false is returned only for a null target element.
		/// </summary>
		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			if (dataElement != null)
			{
				XmlElement node = dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
				var nodeDefAttribute = this.GeneratorManager.GetNodeInfo(RootElement.GetType().FullName);
				RootElement.ToXml(node, format);
				dataElement.AppendChild(node);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Rebuilds the part from stored bytes. The data element is copied into a standalone
		/// document, so the version adapter can rewrite it without touching the loaded source.
		/// </summary>
		protected override void DeserializeData(byte[] data)
		{
			XmlDocument xmlDocument = Artech.Common.Helpers.Convert.ToXmlDocument(data);
			XmlElement dataElement = (XmlElement)xmlDocument.SelectSingleNode(k_DocumentData);
			// A part saved with no generator holds an empty document: it loads with no generator.
			if (dataElement == null)
			{
				GeneratorManagerGuid = null;
				return;
			}

			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.ImportNode(dataElement, true));

			#region Generator Info

			// Data without a GeneratorId loads with no generator.
			if (dataElement.HasAttribute(GeneratorIdAttributeName))
			{

				XmlAttribute attributeGeneratorId = dataElement.GetAttributeNode(GeneratorIdAttributeName);
				// Set before the version lookup below, because GeneratorManager resolves from this
				// GUID.
				GeneratorManagerGuid = new Guid(attributeGeneratorId.Value);

				// Version of the installed plug-in, which is the target of any conversion.
				Version newVersion = (GeneratorManager as GeneratorManager).GetPlugInVersion();
				XmlAttribute valueAttribute = dataElement.GetAttributeNode("GeneratorVersion");
				// Data without a GeneratorVersion attribute is treated as the fixed baseline
				// version. For example, stored 2.0 and installed 2.1 runs the adapter, while equal
				// versions skip it.
				Version version = valueAttribute != null ? new Version(valueAttribute.Value) : new Version("10.8.1.6");

				Interop.IFormDesignerVersionAdapter formDesignerVersionAdapter = GetGeneratorManager().GetDataVersionAdapter();
				// Conversion rewrites the copied document, so the data element is selected again
				// afterwards: the adapter may have replaced it.
				if (formDesignerVersionAdapter != null && version < newVersion)
				{
					formDesignerVersionAdapter.ConvertBeforeRead(doc, version, newVersion, Model);
					dataElement = (XmlElement)doc.SelectSingleNode(k_DocumentData);
				}

				// Reads the possibly converted element into a new tree for the resolved manager.
				DeserializeDataFrom(dataElement, GeneratorManager, SerializationFormat.Internal);

				if (formDesignerVersionAdapter != null && version < newVersion)
				{
					// Second conversion pass, run on the built tree. The false flag separates a
					// load from storage from an import, which passes true.
					formDesignerVersionAdapter.ConvertAfterRead(this, doc, version, newVersion, false);
				}
			}
			else
			{
				GeneratorManagerGuid = null;
			}
			#endregion

		}

		/// <summary>
		/// Uses the first child of the data element, which is the root node written by
		/// SerializeDataTo, and replaces the current tree. When there is no child, it returns false
		/// and leaves _RootNode untouched. The variable and event lists passed to FromXml are
		/// scratch lists and are discarded.
		/// </summary>
		public bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			if (dataElement != null && dataElement.FirstChild != null)
			{
				// Model object caching is scoped to exclude this part's own object while the tree
				// is built.
				using (new ScopedModelObjectCache(CacheOptions.Exclude(KBObject)))
				{
					XmlDocument doc = new XmlDocument();
					// Importing into a fresh document detaches the node from the caller's
					// document, so FromXml works on its own copy.
					doc.AppendChild(doc.ImportNode((XmlElement)dataElement.FirstChild, true));

					XmlElement node = (XmlElement)doc.FirstChild;
					if (node != null)
					{
						List<String> lastVariables = new List<String>();
						List<String> lastEvents = new List<String>();

						_RootNode = generatorManager.CreateRootNode(this);
						RootElement.FromXml(node, format, ref lastVariables, ref lastEvents, true);

						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Navigates the tree itself rather than its XML form, which SelectElements and
		/// SelectSingleElement also rely on.
		/// </summary>
		public XPathNavigator CreateNavigator()
		{
			return new FormDesignerXPathNavigator(RootElement);
		}

		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			return FormDesignerXPathNavigator.SelectSingleElement(this, xpath);
		}

		/// <summary>
		/// Parts without a generator get only the base validation. Because of the &amp;&amp; chain,
		/// once a check fails, later nodes' ValidateData is not called, so messages come only from
		/// nodes up to the first failure.
		/// </summary>
		public override bool ValidateData(OutputMessages output)
		{
			bool valid = base.ValidateData(output);
			if(GeneratorManager != null)
			{
				valid = valid && GetGeneratorManager().ValidatePart(this);
				foreach (var node in GetNodesCollection(true))
				{
					valid = valid && node.ValidateData(output);
				}
			}
			return valid;
		}

		#region UpdateGeneratedObjects

		/// <summary>
		/// Brings the model's copies of generator resources up to date. It returns early while an
		/// update is already running for the model, which stops saves triggered by the resource
		/// update from re-entering, and on server knowledge bases. The guard flag is cleared in
		/// finally, so an exception does not leave it set.
		/// </summary>
		public static void ImportGeneratorResources(FormDesignerPart part)
		{
			if (Globals.UpdatingDesignerResources.GetValue(part.Model) || LanviRa.Utils.Context.GetIsServerKnowledgeBase(part.Model))
			{
				return;
			}

			try
			{
				Globals.UpdatingDesignerResources.SetValue(part.Model, true);
				LanviRaInstallationStatusProperty.Instance.SetValue(part.Model, LanviRaStatus.UpdatingResources);

				part.GeneratorManager.BeforeImportGeneratorResources(part);

				// Only definitions belonging to this part's generator are considered.
				IEnumerable<ResourceDefAttribute> resourcesDefinitions = part.GeneratorManager.GetResourcesDefinitionAttributes().Where(r => r.GeneratorId == part.GeneratorManager.Id);

				foreach (ResourceDefAttribute resourceDefinition in resourcesDefinitions)
				{
					// The model property must hold a parseable version string. For example, a
					// stored "1.0" against a definition version of 1.1 triggers an update, while
					// "1.1" does not.
					Version resourceVersion = new Version(part.KBObject.Model.GetPropertyValue<string>(resourceDefinition.GetResourcePropertyName()));
					if (resourceVersion < resourceDefinition.Version)
					{
						part.GeneratorManager.UpdateResourceObjects(part.Model, resourceDefinition);
					}
				}
			}
			finally
			{
				Globals.UpdatingDesignerResources.Reset(part.Model);
			}
		}

		/// <summary>
		/// Entry point on save. Web panels listed as imported are released instead of regenerated,
		/// and others regenerate only when ShouldUpdateObjectContents says so. Import removes an
		/// object from the list when its own designer data arrived, so only panels without imported
		/// data are released.
		/// </summary>
		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels )
		{
			// WebPanels imported by this FormDesignerPart 
			// We cannot generate them here because the FormDesignerPart of those WebPanels wasn't been already imported, by the way, 
			// the WebPanels imported are generated with the old form designer datas
			if (importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
			{
				part.ReleaseObject();
				return;
			}

			if (ShouldUpdateObjectContents(part))
			{
				GenerateObjectContent(part);
			}
		}

		/// <summary>
		/// Regenerates everything the designer drives for the owning object. An authorization
		/// failure shows a notice and stops before anything changes.
		/// </summary>
		public static void GenerateObjectContent(FormDesignerPart part)
		{
			#region Authorization
			string message;
			byte severity;
			int helpUrl;

			bool validAuthorization = HelperPol.CheckAuthorization(part.GeneratorManager.Id, part.Model, out helpUrl, out message, out severity);

			if (!validAuthorization)
			{
				HelperPol.ShowNotAuthorizedToUseLanviRa(part.GeneratorManager, message, severity);
				return;
			}
			#endregion

			// Skipped entirely while resources are being updated for the model, so objects saved
			// during the resource import are not regenerated recursively.
			if (!Globals.UpdatingDesignerResources.GetValue(part.Model))
			{
				ImportGeneratorResources(part);
				CommonServices.Output.SelectOutput("General");
				CommonServices.Output.Show();
				CommonServices.Output.AddText(string.Format(LanviRa.Resources.Messages.ObjectDesignerUpdatingObject, part.KBObject.QualifiedName.ToString()));

				// The dynamic layout version is bumped only when the designer part itself changed,
				// not when regeneration was triggered by web form edits.
				if (part.Dirty || part.DirtyProperties.Count > 0)
				{
					if (part.GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
					{
						(part.RootElement as BaseDesignerDynamicLayoutRootNode).IncrementLayoutVersionNumber();
					}

				}
				(part.GeneratorManager as GeneratorManager).GeneratorEntryPoint.BeforeGenerateObject(part);
				// Generated objects are handled before the owner's source, then a change summary
				// is written. The collect-control state is released only after ShowMessages, which
				// does not use it.
				UpdateGeneratedObjects(part);
				UpdateObject(part, true, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethod, out BaseCollection<MethodCode> deleteMethod, out BaseCollection<ReplaceMethod> sameMethod);
				part.ShowMessages(newVariables, deleteVariables, sameVariables, newMethod, deleteMethod, sameMethod);
				part.ReleaseCollectControls();
				(part.GeneratorManager as GeneratorManager).GeneratorEntryPoint.AfterGenerateObject(part);
			}
		}

		/// <summary>
		/// Runs after the owner is saved: first the generator hook, then deletion or release of
		/// queued objects, then reparenting of deferred objects. Both queues are emptied.
		/// </summary>
		internal static void AfterSaveKBObject(FormDesignerPart part)
		{
			(part.GeneratorManager as GeneratorManager).GeneratorEntryPoint.AfterSaveObject(part);
			RemoveGeneratedObjects(part);
			UpdateParentOfGeneratedObjects(part);
		}

		/// <summary>
		/// Regeneration needs a generator and a non-server knowledge base, plus a change either to
		/// this part or, for web panels, to the web form part.
		/// </summary>
		static bool ShouldUpdateObjectContents(FormDesignerPart formDesignerPart)
		{
			if (!formDesignerPart.GeneratorManagerGuid.HasValue)
			{
				return false;
			}

			if (LanviRa.Utils.Context.GetIsServerKnowledgeBase(formDesignerPart.Model))
			{
				return false;
			}

			if (formDesignerPart.Dirty || formDesignerPart.DirtyProperties.Count > 0)
			{
				return true;
			}

			// Edits made directly to a web panel's form also trigger regeneration, even when the
			// designer data is unchanged.
			if (formDesignerPart.KBObject is WebPanel)
			{
				var panelPart = formDesignerPart.KBObject.Parts.Get<WebFormPart>();
				return panelPart.Dirty || panelPart.DirtyProperties.Count > 0;
			}

			return false;
		}


		/// <summary>
		/// Runs source regeneration on this part and discards the change collections.
		/// </summary>
		public void UpdateObject(bool preValidate)
		{
			UpdateObject(this, preValidate, out BaseCollection<FormVariable> _, out BaseCollection<FormVariable> _, out BaseCollection<FormVariable> _, out BaseCollection<MethodCode> _, out BaseCollection<MethodCode> _, out BaseCollection<ReplaceMethod> _);
		}

		/// <summary>
		/// Used when the designer is detached: every flagged generated object is kept but handed
		/// back to the user.
		/// </summary>
		private static void ReleaseGeneratedObjects(FormDesignerPart part)
		{
			BaseCollection<KBObject> objectsToDelete = ListOfGeneratedObjects(part);
			foreach (KBObject kBObject in objectsToDelete)
			{
				ReleaseGeneratedObject(part, kBObject);
			}
		}

		/// <summary>
		/// A released object moves to the owner's parent and loses its generated flag, so later
		/// ListOfGeneratedObjects calls no longer return it.
		/// </summary>
		private static void ReleaseGeneratedObject(FormDesignerPart part, KBObject objectToRelease)
		{

			CommonServices.Output.AddText(string.Format(Messages.DesignerGeneratedObjectReleased, objectToRelease.TypeName, objectToRelease.Name, part.GeneratorManager.GeneratorDescription));

			objectToRelease.Parent = part.KBObject.Parent;

			objectToRelease.SetPropertyValue("SELDAZOObjectDesigner_GeneratedByDesigner", false);
			objectToRelease.Save();
		}

		/// <summary>
		/// Finds an object by the generator's class and name inside the owner's module.
		/// </summary>
		public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
		{
			KBObject outputObject = KBObject.Get(part.Model, objectGenerator.GetObjectClass(), new QualifiedName(part.KBObject.Module, objectGenerator.GetObjectName()));
			return outputObject;
		}


		/// <summary>
		/// Only nodes that implement IGenerateObject produce extra objects.
		/// </summary>
		static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(FormDesignerPart part)
		{
			return from BaseDesignerNode node in part.GetNodesCollection(true) where node is IGenerateObject select node;
		}

		/// <summary>
		/// Only objects whose save succeeds are recorded as present. Every other flagged object
		/// still referencing the owner, including one whose save failed, is queued for removal.
		/// </summary>
		static void UpdateGeneratedObjects(FormDesignerPart part)
		{
			BaseCollection<KBObject> objectsOnTheDesigner = new BaseCollection<KBObject>();

			foreach (BaseDesignerNode node in GetGenerateObjectNodes(part))
			{
				foreach (IObjectGenerator objectGenerator in (node as IGenerateObject).GetObjectGenerators())
				{
					UpdateGeneratedObject(part, node, objectGenerator, objectsOnTheDesigner);
				}
			}
			UpdateGeneratedObjectsToRemove(part, objectsOnTheDesigner);
		}

		/// <summary>
		/// Collects objects that reference the owner and carry the generated flag set to true.
		/// Objects whose type lacks that property are skipped.
		/// </summary>
		static BaseCollection<KBObject> ListOfGeneratedObjects(FormDesignerPart part)
		{
			BaseCollection<KBObject> generatedObjects = new BaseCollection<KBObject>();
			foreach (EntityReference generatedObjectReference in part.KBObject.GetReferencesTo(2))
			{
				KBObject kbObject = KBObject.Get(part.Model, generatedObjectReference.From);
				if (kbObject != null && kbObject.ContainsPropertyDefinition("SELDAZOObjectDesigner_GeneratedByDesigner") && kbObject.GetPropertyValue<bool>("SELDAZOObjectDesigner_GeneratedByDesigner"))
				{
					generatedObjects.Add(kbObject);
				}
			}
			return generatedObjects;
		}

		private static void UpdateGeneratedObjectsToRemove(FormDesignerPart part, BaseCollection<KBObject> objectsToGenerate)
		{
			foreach (KBObject objectGenerated in ListOfGeneratedObjects(part).Where(kbobject => !objectsToGenerate.Contains(kbobject)))
				part.AddObjectToRemove(objectGenerated);
		}

		/// <summary>
		/// Creates, updates or drops one generated object. The node keeps the object's GUID under
		/// the generator's id, which is how later saves find the same object even after a rename.
		/// </summary>
		static void UpdateGeneratedObject(FormDesignerPart part, BaseDesignerNode node, IObjectGenerator objectGenerator, BaseCollection<KBObject> generatedObjects)
		{
			KBObject generatedObject = null;

			if (objectGenerator.ShouldGenerateObject())
			{

				// No GUID recorded yet: a new object is created and its GUID is stored on the
				// node.
				if (node.GetGeneratedObjectGUIDFromId(objectGenerator.Id) == null)
				{
					generatedObject = CreateOrUpdateNewObject(part, node, objectGenerator, setGuidToProperty: true);
				}
				else
				{
					generatedObject = KBObjectUtils.GetKBObjectFromGUID(part.Model, new Guid(node.GetGeneratedObjectGUIDFromId(objectGenerator.Id)));

					// A GUID is recorded but the object is gone: it is recreated and given the
					// recorded GUID, so the node's reference stays valid.
					if (generatedObject == null)
					{
						generatedObject = CreateOrUpdateNewObject(part, node, objectGenerator, setGuidToProperty: false);
						generatedObject.Guid = new Guid(node.GetGeneratedObjectGUIDFromId(objectGenerator.Id));
					}

					// When the generator's name changes, the existing object is renamed instead of
					// being replaced.
					if (generatedObject.Name != objectGenerator.GetObjectName())
					{
						CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectRenaming, generatedObject.TypeName, objectGenerator.GetObjectName(), generatedObject.Name));
						generatedObject.Name = objectGenerator.GetObjectName();
					}
					else
					{
						CommonServices.Output.AddLine(string.Empty);
						CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectUpdating, generatedObject.TypeName, objectGenerator.GetObjectName()));
					}
					Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.SetParentObject(part, generatedObject);
				}

				// Content is regenerated in both the create and the update branch before saving.
				Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.UpdateKBObject(generatedObject, objectGenerator);
				if (LanviRa.Utils.KBObjectUtils.Save(generatedObject))
				{
					generatedObjects.Add(generatedObject);
				}
			}
			else
			{
				// The generator no longer wants the object: any existing object is queued for
				// deletion after save, and the node forgets its GUID.
				if (node.GetGeneratedObjectGUIDFromId(objectGenerator.Id) != null)
				{
					KBObject kbObject = KBObjectUtils.GetKBObjectFromGUID(part.Model, new Guid(node.GetGeneratedObjectGUIDFromId(objectGenerator.Id)));
					if (kbObject != null)
					{
						part.AddObjectToRemove(kbObject);
					}

					node.ResetGeneratedObjectGUIDFromId(objectGenerator.Id);
				}
			}
		}

		/// <summary>
		/// The updated flag from CreateNewObject only chooses between the "updating" and "creating"
		/// message. The GUID is written to the node only when the caller asks for it.
		/// </summary>
		static KBObject CreateOrUpdateNewObject(FormDesignerPart part, BaseDesignerNode node, IObjectGenerator objectGenerator, bool setGuidToProperty)
		{
			KBObject kbObject = Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.CreateNewObject(part, objectGenerator, out bool updated);
			if (setGuidToProperty)
			{
				node.SetGeneratedObjectGUIDFromId(objectGenerator.Id, kbObject.Guid.ToString());
			}

			CommonServices.Output.AddText(Environment.NewLine);
			if (updated)
			{
				CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectUpdating, kbObject.TypeName, objectGenerator.GetObjectName()));
			}
			else
			{
				CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectCreating, kbObject.TypeName, objectGenerator.GetObjectName()));
			}
			return kbObject;
		}

		/// <summary>
		/// Each queued object is removed, then the queue is emptied.
		/// </summary>
		static void RemoveGeneratedObjects(FormDesignerPart part)
		{
			if (part.ObjectsToRemove != null)
			{
				foreach (KBObject objectToRemove in part.ObjectsToRemove)
				{
					RemoveGeneratedObject(part, objectToRemove);
				}
				part.ClearObjetsToRemove();
			}
		}

		/// <summary>
		/// Deferred objects are reparented here, after the owner has been saved, and then the list
		/// is cleared.
		/// </summary>
		static void UpdateParentOfGeneratedObjects(FormDesignerPart part)
		{
			if (part.ObjectsToUpdateAfterSave != null)
			{
				
				foreach (KBObject objectToUpdate in part.ObjectsToUpdateAfterSave)
				{
					objectToUpdate.Parent = part.KBObject;
					objectToUpdate.Save();
				}
				part.ClearObjetsToUpdateAfterSave();
			}
		}

		/// <summary>
		/// When the framework refuses to delete an object, it is released instead, so it stays in
		/// the model without the generated flag.
		/// </summary>
		static void RemoveGeneratedObject(FormDesignerPart part, KBObject objectToRemove)
		{
			try
			{
				objectToRemove.Delete();
				LanviRa.Utils.SELDAZOOutput.Message(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectDeleting, objectToRemove.TypeName, objectToRemove.QualifiedName.ToString()));
			}
			catch (Artech.Common.Diagnostics.GxException)
			{
				LanviRa.Utils.SELDAZOOutput.Message(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectCannotBeDeleted, objectToRemove.QualifiedName.ToString()));
				ReleaseGeneratedObject(part, objectToRemove);
			}
		}
		#endregion
		#region Source Generators
		/// <summary>
		/// Dispatches on the owner's type. Only web panels and SD panels generate content, and
		/// owners of other types leave every out collection null. Afterwards the names used in this
		/// run are recorded on the tree for the next diff.
		/// </summary>
		static void UpdateObject(FormDesignerPart part, bool preValidate, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
		{
			newVariables = null;
			sameVariables = null;
			deleteVariables = null;
			newMethods = null;
			deleteMethods = null;
			sameMethods = null;
			// Names from the previous generation are read before generating, so variables can be
			// classified as new, kept or deleted.
			List<string> lastVariables = part.RootElement.LastGeneratedVariables();
			List<string> lastEvents = null;
			if (part.KBObject is WebPanel)
			{
				OnSaveWebPanel(part, preValidate, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			}
			else if (part.KBObject is Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel)
			{
				OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			}
			part.UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
		}

		/// <summary>
		/// Order matters here. Variables come first, and the form is next because it fills the
		/// control collections. Events come last, since they need the kept and deleted variables
		/// and controls. When preValidate is set and validation fails, the collect state is
		/// released before the exception is thrown.
		/// </summary>
		static void OnSaveWebPanel(FormDesignerPart part, bool preValidate, ref List<String> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<String> lastEvents)
		{
			lastVariables = GenerateVariables(part, lastVariables, out newVariables, out deleteVariables, out sameVariables);
			GenerateWebForm(part);
			GenerateRules(part);
			GenerateEvents(part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			OutputMessages output = new OutputMessages();
			if (preValidate && !part.KBObject.Validate(output))
			{
				part.ReleaseCollectControls();
				throw new ValidationException(String.Format(LanviRa.Resources.Messages.FormDesignerValidationError, part.KBObject.Name), output);
			}
		}

		/// <summary>
		/// The generator merges the current events source with the new fragments and reports new,
		/// deleted and kept methods. Subscribers may then rewrite public methods. The fragments are
		/// joined one per line into the events part, which is then invalidated.
		/// </summary>
		public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<String> lastEvents)
		{
			lastEvents = part.RootElement.LastGeneratedEvents();
			Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<EventsPart>().Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out BaseCollection<CodeFragment> listOfEvents);

			if (part.OnBeforeSaveUserMethod != null)
			{
				foreach (var methodCode in listOfEvents)
				{
					MethodCode code = methodCode as MethodCode;
					MethodDefAttribute attribute = code?.MethodDefAttribute;
					if (code != null && attribute != null && attribute.MethodVisibilityType == MethodVisibilityType_Enum.Public)
					{
						UserMethodCustomizationEventArgs eventArgs = new UserMethodCustomizationEventArgs(code.Name, code.Source, code.Node, attribute);
						part.OnBeforeSaveUserMethod(part, eventArgs);
						code.Source = eventArgs.Str_Source;
					}

				}
			}

			var strBuilder = new StringBuilder();
			foreach (CodeFragment fragment in listOfEvents)
			{
				strBuilder.AppendLine(fragment.ToString());
			}

			EventsPart eventPart = part.KBObject.Parts.Get<EventsPart>();
			eventPart.Source = strBuilder.ToString();
			eventPart.OnInvalidate();
		}

		/// <summary>
		/// Keeps the generated rules inside a named slot of the rules source. A null result removes
		/// the slot, a different result replaces its content, and a missing slot is added at the
		/// start. The part is marked dirty only when the source actually changes.
		/// </summary>
		public static void GenerateRules(FormDesignerPart formDesignerPart)
		{
			string rulesCode = Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateRules(formDesignerPart);
			RulesPart rules = formDesignerPart.KBObject.Parts.Get<RulesPart>();
			string objectRulesCode = rules.Source;
			string rulesSlotName = formDesignerPart.GeneratorManager.GeneratorRulesSlotName;

			if (rulesCode == null)
			{
				if (FixedSlotHelper.HasSlot(rulesSlotName, objectRulesCode))
				{
					rules.Source = FixedSlotHelper.RemoveSlot(rulesSlotName, objectRulesCode);
					rules.Dirty = true;
				}
			}
			else
			{
				if (FixedSlotHelper.HasSlot(rulesSlotName, objectRulesCode))
				{
					if (FixedSlotHelper.GetSlotContent(rulesSlotName, objectRulesCode) != rulesCode)
					{
						rules.Source = FixedSlotHelper.ReplaceSlot(rulesSlotName, objectRulesCode, rulesCode);
						rules.Dirty = true;
					}
				}
				else
				{
					rules.Source = FixedSlotHelper.AddSlotAtStart(rulesSlotName, objectRulesCode, rulesCode);
					rules.Dirty = true;
				}
			}
		}

		/// <summary>
		/// Returns the updated list of variable names that GenerateVariablesForWebPanel wrote
		/// through ref.
		/// </summary>
		public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
		{
			Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			return lastVariables;
		}

		/// <summary>
		/// Control names produced during web form generation are only collected inside this
		/// Start/End window.
		/// </summary>
		public static void GenerateWebForm(FormDesignerPart part)
		{
			part.StartCollectControls();
			Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateWebForm(part);
			part.EndCollectControls();
		}

		/// <summary>
		/// SD panel variant: variables, then the layout inside the collect window, then events from
		/// the virtual events part. The result is written back as one pattern "detail" element and
		/// validated unconditionally.
		/// </summary>
		static void OnSaveSDPanel(FormDesignerPart part, ref List<String> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<String> lastEvents)
		{
			SDPanel panel = part.KBObject as SDPanel;
			Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			VariablesPart variablesPart = panel.GetPart<VariablesPart>();
			lastEvents = part.RootElement.LastGeneratedEvents();
			part.StartCollectControls();
			// Computed inside the collect window, so control names met while building the layout
			// are classified for event generation.
			string layout = (part.RootElement as Jalnora.SELDAZO.ObjectDesigner.Interop.ISDRootLayoutGenerator).GetLayout();
			part.EndCollectControls();
			Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateEvents(part, new VirtualEventsPart(part.KBObject).Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out BaseCollection<CodeFragment> listOfEvents);

			if (part.OnBeforeSaveUserMethod != null)
			{
				foreach (var methodCode in listOfEvents)
				{
					MethodCode code = methodCode as MethodCode;
					MethodDefAttribute attribute = code?.MethodDefAttribute;
					if (code != null && attribute != null && attribute.MethodVisibilityType == MethodVisibilityType_Enum.Public)
					{
						UserMethodCustomizationEventArgs eventArgs = new UserMethodCustomizationEventArgs(code.Name, code.Source, code.Node, attribute);
						part.OnBeforeSaveUserMethod(part, eventArgs);
						code.Source = eventArgs.Str_Source;
					}
				}
			}

			var strBuilder = new StringBuilder();
			foreach (CodeFragment fragment in listOfEvents)
			{
				strBuilder.AppendLine(fragment.ToString());
			}
			
			// The variables, events and rules text become attribute values. SecurityElement.Escape
			// turns characters such as &, < and quotes into entities so the text fits inside
			// quoted attributes, while the layout is added unescaped as child markup and must be
			// well-formed for LoadXml.
			string variables = VariableTransformation.ToXml<KMString>(variablesPart);
			string conditions = "";

			StringBuilder xml = new StringBuilder();
			xml.Append(@"<detail ");
			xml.Append(@"variables=""");
			xml.Append(SecurityElement.Escape(variables));
			xml.Append(@""" ");
			xml.Append(@"events=""");
			xml.Append(SecurityElement.Escape(Jalnora.SELDAZO.Common.Helpers.EventCodeIndenter.IndentEventCode(strBuilder.ToString())));
			xml.Append(@""" ");
			xml.Append(@"conditions=""");
			xml.Append(SecurityElement.Escape(conditions));
			xml.Append(@""" ");
			xml.Append(@"rules=""");
			xml.Append(SecurityElement.Escape(panel.Parts.Get<VirtualRulesPart>().Source));
			xml.Append(@""">");
			xml.Append(layout);
			xml.Append(@"</detail>");

			XmlDocument document = new XmlDocument();
			document.LoadXml(xml.ToString());
			// Replaces the pattern's panel element with the generated detail.
			panel.PatternPart.PanelElement.FromXml(document.DocumentElement, Artech.Packages.Patterns.Objects.SerializationFormat.Internal);

			panel.Validate();

			OutputMessages output = new OutputMessages();
			// Unlike the web panel path, validation here is not optional: failure releases collect
			// state and throws.
			if (!part.KBObject.Validate(output))
			{
				part.ReleaseCollectControls();
				throw new ValidationException(String.Format(LanviRa.Resources.Messages.FormDesignerValidationError, part.KBObject.Name), output);
			}
		}

		/// <summary>
		/// Updates each BaseDesignerNode object from the Node Collection with the current values of the Generator (Layout, ...) 
		/// </summary>
		public void UpdateInformationOfGeneratedItems(List<String> lastVariables, List<String> lastEvents)
		{
			// Every node refreshes its generator-related properties before the lists are stored.
			// _lastControls holds the control names met in this run, as set by EndCollectControls.
			foreach (BaseDesignerNode node in this.GetNodesCollection(true))
			{
				node.UpdatePropertiesUsedInGenerator();
			}

			this.RootElement.SetLastGeneratedVariables(lastVariables);
			this.RootElement.SetLastGeneratedEvents(lastEvents);
			this.RootElement.SetLastGeneratedControls(this._lastControls);
		}

		#endregion

		#region Auto-generated on Save
		#region Collect Controls
		/// <summary>
		/// Control names met for the first time in this run.
		/// </summary>
		private BaseCollection<String> _newControls;
		/// <summary>
		/// Maps a previous control name to the name it was given in this run.
		/// </summary>
		private IDictionary<string, string> _sameControls;
		/// <summary>
		/// Previous control names that were not met again, filled in by EndCollectControls.
		/// </summary>
		private BaseCollection<String> _deleteControls;
		/// <summary>
		/// Before EndCollectControls these are the previous run's names, shrinking as matches are
		/// found; afterwards they are this run's names.
		/// </summary>
		private List<String> _lastControls;
		/// <summary>
		/// Every visible control name met in this run, in order.
		/// </summary>
		private List<String> _newLastControls;
		/// <summary>
		/// Name lookups are recorded only while this is true.
		/// </summary>
		private bool _insideWebFormGenerator = false;

		/// <summary>
		/// Must run before the generator asks for control names, so the previous names are loaded
		/// and the collections exist.
		/// </summary>
		private void StartCollectControls()
		{
			_insideWebFormGenerator = true;
			_newControls = new BaseCollection<String>();
			_deleteControls = new BaseCollection<String>();
			_sameControls = new Dictionary<string, string>();
			_lastControls = RootElement.LastGeneratedControls();
			_newLastControls = new List<String>();
		}

		/// <summary>
		/// Drops the per-run collections but keeps _lastControls, which
		/// UpdateInformationOfGeneratedItems stores on the tree.
		/// </summary>
		private void ReleaseCollectControls()
		{
			_newControls = null;
			_deleteControls = null;
			_sameControls = null;
			_newLastControls = null;
		}

		/// <summary>
		/// Previous names still unmatched become deletions. For example, previous [A, B] with this
		/// run meeting A (renamed A2) and C gives kept {A: A2}, new [C], deleted [B], and last [A2,
		/// C].
		/// </summary>
		private void EndCollectControls()
		{
			_insideWebFormGenerator = false;
			_deleteControls.AddRange(_lastControls);
			_lastControls = _newLastControls;
		}

		private bool RuningFormGenerator
		{
			get
			{
				return _insideWebFormGenerator;
			}
		}

		/// <summary>
		/// Called for each control name lookup. Lookups outside the generator window and controls
		/// marked NoVisible are ignored. A matched old name is taken off the previous list, so it
		/// is counted as kept only once.
		/// </summary>
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, String newName, string oldName)
		{
			if (RuningFormGenerator && (controlDefAtt.ControlVisibilityType != ControlVisibilityType_Enum.NoVisible))
			{
				if (_lastControls.Contains(oldName))
				{
					_sameControls[oldName] = newName;
					_lastControls.Remove(oldName);
				}
				else
				{
					_newControls.Add(newName);
				}
				_newLastControls.Add(newName);
			}
		}
		#endregion
		#region ShowMessages

		/// <summary>
		/// Writes the save summary to the output. All six collections must be non-null. Renamed
		/// items are numbered from 1 in the order found, and output sections appear only when
		/// non-empty.
		/// </summary>
		private void ShowMessages(BaseCollection<FormVariable> newVariables, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, BaseCollection<MethodCode> newMethods, BaseCollection<MethodCode> deleteMethods, BaseCollection<ReplaceMethod> sameMethods)
		{
			CommonServices.Output.AddLine(Messages.Success);

			StringBuilder listNewVariables = new StringBuilder();
			StringBuilder listDeleteVariables = new StringBuilder();
			StringBuilder listNewMethods = new StringBuilder();
			StringBuilder listDeleteMethods = new StringBuilder();

			// Lists are joined as "a, b, c": the first name is written plainly and later ones are
			// prefixed with ", ".
			if (newVariables.Count > 0)
			{
				newVariables.FindAll(formVariable => true);
				listNewVariables.Append(newVariables[0].Variable.Name);
			}
			for (int i = 1; i < newVariables.Count; i++)
			{
				listNewVariables.AppendFormat(", {0}", newVariables[i].Variable.Name);
			}

			if (deleteVariables.Count > 0) listDeleteVariables.Append(deleteVariables[0].Variable.Name);
			for (int i = 1; i < deleteVariables.Count; i++)
			{
				listDeleteVariables.AppendFormat(", {0}", deleteVariables[i].Variable.Name);
			}

			OutputMessages sameVariablesChangeName = new OutputMessages();
			foreach (FormVariable fvar in sameVariables)
			{
				// A kept variable is reported only when its name differs from the one it replaced.
				if (fvar.ReplacedFormVariable.Variable.Name != fvar.Variable.Name)
				{
					sameVariablesChangeName.Add(new OutputError(String.Format(Messages.VariableRenamedLine, sameVariablesChangeName.Count + 1, fvar.ReplacedFormVariable.Variable.Name, fvar.Variable.Name)));
				}
			}

			OutputMessages userMethodsToCustomize = new OutputMessages();

			EventsPart eventsPart = KBObject.Parts.Get<EventsPart>();
			// Public new methods get a warning. When the events part exists, the warning carries a
			// position so the user can jump to the event or subroutine to customize it.
			if (newMethods.Count > 0)
			{
				if (newMethods[0].MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Public)
				{
					if (newMethods[0].MethodDefAttribute.MethodType == MethodType_Enum.Event)
					{
						if (eventsPart != null)
						{
							userMethodsToCustomize.Add(new OutputError(string.Format(Messages.FormDesignerNewUserEvent, newMethods[0].Name, KBObject.Name), MessageLevel.Warning, new EventPosition(eventsPart, newMethods[0].Name)));
						}
						else
						{
							userMethodsToCustomize.Add(new OutputError(string.Format(Messages.FormDesignerNewUserEvent, newMethods[0].Name, KBObject.Name), MessageLevel.Warning));
						}
					}
					else
					{
						if (eventsPart != null)
						{
							userMethodsToCustomize.Add(new OutputError(string.Format(Messages.FormDesignerNewUserSubroutine, newMethods[0].Name, KBObject.Name), MessageLevel.Warning, new SubroutinePosition(eventsPart, newMethods[0].Name)));
						}
						else
						{
							userMethodsToCustomize.Add(new OutputError(string.Format(Messages.FormDesignerNewUserSubroutine, newMethods[0].Name, KBObject.Name), MessageLevel.Warning));
						}
					}
				}

				listNewMethods.Append(newMethods[0].Name);
			}

			// Same handling as the first method, for the rest of the list.
			for (int i = 1; i < newMethods.Count; i++)
			{
				listNewMethods.AppendFormat(", {0}", newMethods[i].Name);
				if (newMethods[i].MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Public)
				{
					if (newMethods[i].MethodDefAttribute.MethodType == MethodType_Enum.Event)
					{
						if (eventsPart != null)
						{
							userMethodsToCustomize.Add(new OutputError(string.Format(Messages.FormDesignerNewUserEvent, newMethods[i].Name, KBObject.Name), MessageLevel.Warning, new EventPosition(eventsPart, newMethods[i].Name)));
						}
						else
						{
							userMethodsToCustomize.Add(new OutputError(string.Format(Messages.FormDesignerNewUserEvent, newMethods[i].Name, KBObject.Name), MessageLevel.Warning));
						}
					}
					else
					{
						if (eventsPart != null)
						{
							userMethodsToCustomize.Add(new OutputError(string.Format(Messages.FormDesignerNewUserSubroutine, newMethods[i].Name, KBObject.Name), MessageLevel.Warning, new SubroutinePosition(eventsPart, newMethods[i].Name)));
						}
						else
						{
							userMethodsToCustomize.Add(new OutputError(string.Format(Messages.FormDesignerNewUserSubroutine, newMethods[i].Name, KBObject.Name), MessageLevel.Warning));
						}
					}
				}
			}

			if (deleteMethods.Count > 0) listDeleteMethods.Append(deleteMethods[0].Name);
			for (int i = 1; i < deleteMethods.Count; i++)
			{
				listDeleteMethods.AppendFormat(", {0}", deleteMethods[i].Name);
			}

			OutputMessages sameMethodsChangeName = new OutputMessages();
			// A kept method is reported only when renamed; the message includes both the old and
			// new types.
			foreach (ReplaceMethod rpmtd in sameMethods)
			{
				if (rpmtd.NewMethod.Name != rpmtd.OldMethod.Name)
				{
					sameMethodsChangeName.Add(new OutputError(String.Format(Messages.MethodRenamedLine, sameMethodsChangeName.Count + 1, rpmtd.OldMethod.Name, rpmtd.NewMethod.Name, rpmtd.OldMethod.Type, rpmtd.NewMethod.Type)));
				}
			}
			if (newVariables.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerNewVariables, newVariables.Count)));
				CommonServices.Output.Add(new OutputError(listNewVariables.ToString()));
				CommonServices.Output.AddLine("");
			}

			if (deleteVariables.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerDeletedVariables, deleteVariables.Count, KBObject.Name)));
				CommonServices.Output.Add(new OutputError(listDeleteVariables.ToString()));
				CommonServices.Output.AddLine("");
			}

			if (sameVariablesChangeName.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerRenamedVariables, sameVariablesChangeName.Count, KBObject.Name)));
				CommonServices.Output.AddAll(sameVariablesChangeName, false);
				CommonServices.Output.AddLine("");
			}

			if (newMethods.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerNewMethods, KBObject.Name, newMethods.Count)));
				CommonServices.Output.Add(new OutputError(listNewMethods.ToString()));
				CommonServices.Output.AddLine("");
			}

			if (deleteMethods.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerDeletedMethods, KBObject.Name, deleteMethods.Count)));
				CommonServices.Output.Add(new OutputError(listDeleteMethods.ToString()));
				CommonServices.Output.AddLine("");
			}

			if (sameMethodsChangeName.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerRenamedMethods, KBObject.Name, sameMethodsChangeName.Count)));
				CommonServices.Output.AddAll(sameMethodsChangeName, false);
				CommonServices.Output.AddLine("");
			}

			if (userMethodsToCustomize.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerUserMethodsToCustomize, KBObject.Name, userMethodsToCustomize.Count)));
				CommonServices.Output.AddAll(userMethodsToCustomize, false);
				CommonServices.Output.AddLine("");
			}
		}
		#endregion
		#endregion
		#region Auto-generated on UpdateObject
		/// <summary>
		/// Delegates to the manager, so a generator must be assigned.
		/// </summary>
		public void UpdateDynamicLayoutSections()
		{
			GeneratorManager.UpdateDynamicLayoutSections(this);
		}
		#endregion
		#region Validate Source

		/// <summary>
		/// Bookkeeping properties hidden from Source, matched case-insensitively.
		/// </summary>
		private static readonly HashSet<string> InternalProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"InternalNameUsedInGenerator",
			"LastGeneratedVariables",
			"LastGeneratedEvents",
			"LastGeneratedControls"
		};

		/// <summary>
		/// Renders the tree depth-first, with each node's non-default properties. Children are
		/// pushed in reverse, so they pop in their original order. With a tab of 3, a depth-1
		/// node's header is "--&gt;Name;", a depth-2 header has three leading spaces, and
		/// properties at depth d are indented 3·d spaces. The setter ignores assignments.
		/// </summary>
		public String Source
		{
			get
			{
				int tab = 3;
				StringBuilder text = new StringBuilder();
				Stack<ValueTuple<int, BaseDesignerNode>> nodes = new Stack<ValueTuple<int, BaseDesignerNode>>();

				if (_RootNode != null) nodes.Push(new ValueTuple<int, BaseDesignerNode>(0, _RootNode));
				while (nodes.Count > 0)
				{
					var node = nodes.Pop();
					if (node.Item1 > 0)
					{
						var header = Strings.Repeat(" ", (node.Item1 - 1) * tab);
						var bullet = Strings.Repeat("-", tab - 1);
						text.AppendLine(header + bullet + ">" + node.Item2.Name + ";");
					}
					var offset = Strings.Repeat(" ", node.Item1 * tab);
					foreach (var property in node.Item2.Attributes.Properties)
					{
						if (!property.IsDefault && !InternalProperties.Contains(property.Name))
						{
							string name = node.Item2.Attributes.GetPropertyDefinition(property.Name).DisplayName;
							string value = node.Item2.Attributes.GetPropertyValueString(property.Name);
							text.AppendLine(offset + name + " = " + value + ";");
						}
					}
					// Increments the popped tuple copy, so the children pushed next sit one level
					// deeper.
					++node.Item1;
					foreach (var child in Enumerable.Reverse<BaseDesignerNode>(node.Item2.Children))
					{
						nodes.Push(new ValueTuple<int, BaseDesignerNode>(node.Item1, child));
					}
				}
				return text.ToString();
			}
			set
			{ }
		}

		#endregion

		/// <summary>
		/// An invalid name loses a leading non-letter and every character other than letters,
		/// digits and underscore, with a warning. For example, "12x" becomes "2x" because only the
		/// first character is tested for being a letter. A case-insensitive clash then appends 1, 2
		/// and so on to the cleaned name: "Name" with "name" and "Name1" taken becomes "Name2".
		/// </summary>
		public string GetNewInternalName(string candidateName, IEnumerable<string> disregard)
		{
			if (!ControlNameValidResolver.IsValid(candidateName))
			{
				candidateName = candidateName ?? String.Empty;
				string originalCandidate = candidateName;
				candidateName = System.Text.RegularExpressions.Regex.Replace(candidateName, @"^[^a-zA-Z]|[^a-zA-Z0-9_]", String.Empty);
				CommonServices.Output.AddWarningLine(String.Format(LanviRa.Resources.Messages.FormDesignerInternalNameNotSupported, originalCandidate, candidateName));
			}

			String prefix = candidateName;
			int i = 0;
			if (disregard != null)
			{
				while (disregard.Any(x => String.Equals(x, candidateName, StringComparison.OrdinalIgnoreCase)))
				{
					candidateName = String.Format("{0}{1}", prefix, ++i);
				}
			}
			return candidateName;
		}

		/// <summary>
		/// Sets the name silently, avoiding the notifications a normal property set would raise.
		/// </summary>
		public void SetNewInternalName(BaseDesignerNode n)
		{
			n.Attributes.SilentSetPropertyValue("InternalName", GetNewInternalName(n.CandidateInternalName, UsedInternalNames(n)));
		}

		/// <summary>
		/// The node itself is excluded, so it can keep its own current name.
		/// </summary>
		public IEnumerable<string> UsedInternalNames(BaseDesignerNode baseNode)
		{
			return
				from x in GetNodesCollection(true).Where(x => x != baseNode)
				select x.InternalName;
		}

		#region Import Data
		/// <summary>
		/// Import counterpart of DeserializeData. When the exported part has a Data element, the
		/// object is dropped from importedWebPanels, so OnSaveKBObject regenerates it instead of
		/// releasing it.
		/// </summary>
		internal static void Import(FormDesignerPart formDesignerPart, XPathNavigator partNavigator, ImportOptions options, BaseCollection<Guid> importedWebPanels)
		{
			if (partNavigator.SelectChildren("Data", string.Empty).Count > 0)
			{

				if (importedWebPanels != null && importedWebPanels.Contains(formDesignerPart.KBObject.Guid))
				{
					importedWebPanels.Remove(formDesignerPart.KBObject.Guid);
				}
			}

			if (partNavigator.MoveToChild(XPathNodeType.Element))
			{
				if (partNavigator.Name == "Data")
				{
					//Get the content without mess up XPathNavigator with unserialized designer datas
					XmlDocument document = new XmlDocument();
					// XPathNavigator.ToString returns the element's text value, which is the CDATA
					// document written on export; it is parsed on its own so the navigator is left
					// as it was.
					document.LoadXml(partNavigator.ToString());
					XmlElement dataElement = (XmlElement)document.SelectSingleNode(k_DocumentData);

					if (dataElement.GetAttribute(GeneratorIdAttributeName) != null)
					{
						XmlAttribute attributeGeneratorId = dataElement.GetAttributeNode(GeneratorIdAttributeName);
						formDesignerPart.GeneratorManagerGuid = new Guid(attributeGeneratorId.Value);

						Version newVersion = (formDesignerPart.GeneratorManager as GeneratorManager).GetPlugInVersion();
						XmlAttribute valueAttribute = dataElement.GetAttributeNode("GeneratorVersion");
						// Same version rules as DeserializeData: a missing attribute means the
						// fixed baseline, and conversion runs only when older.
						Version version = valueAttribute != null ? new Version(valueAttribute.Value) : new Version("10.8.1.6");

						Interop.IFormDesignerVersionAdapter formDesignerVersionAdapter = formDesignerPart.GetGeneratorManager().GetDataVersionAdapter();
						if (formDesignerVersionAdapter != null && version < newVersion)
						{
							formDesignerVersionAdapter.ConvertBeforeRead(document, version, newVersion, formDesignerPart.Model);
							dataElement = (XmlElement)document.SelectSingleNode(k_DocumentData);
						}

						// Import uses the ImportExport format and passes true to ConvertAfterRead,
						// then marks the part dirty so it is saved.
						formDesignerPart.DeserializeDataFrom(dataElement, formDesignerPart.GeneratorManager, SerializationFormat.ImportExport);
						if (formDesignerVersionAdapter != null && version < newVersion)
						{
							formDesignerVersionAdapter.ConvertAfterRead(formDesignerPart, document, version, newVersion, true);
						}

						formDesignerPart.Dirty = true;
					}
					else
					{
						formDesignerPart.GeneratorManagerGuid = null;
					}
				}
			}
		}
		#endregion
		#region Instance Queries
		/// <summary>
		/// One entry per node, in GetNodesCollection order, root first.
		/// </summary>
		internal List<String> GetAllInternalNames()
		{
			List<String> listOfInternalNames = new List<string>();
			foreach (BaseDesignerNode node in this.GetNodesCollection(true))
			{
				listOfInternalNames.Add(node.InternalName);
			}
			return listOfInternalNames;
		}

		/// <summary>
		/// Nodes without a generator-used name are skipped.
		/// </summary>
		internal List<String> GetAllNamesUsedInGeneraor()
		{
			List<String> listOfNamesUsedInGenerator = new List<string>();
			foreach (BaseDesignerNode node in this.GetNodesCollection(true))
			{
				if (!String.IsNullOrEmpty(node.InternalNameUsedInGenerator))
				{
					listOfNamesUsedInGenerator.Add(node.InternalNameUsedInGenerator);
				}
			}
			return listOfNamesUsedInGenerator;
		}

		/// <summary>
		/// A name counts as valid unless it appears in the list; a null list accepts every name.
		/// </summary>
		internal bool IsValidInternalNameUsedInGenerator(string internalName, List<string> disregard)
		{
			if (disregard != null)
				if (disregard.Contains(internalName))
					return false;
			return true;
		}
		#endregion
		#region Instance Queries (Design Time)
		/// <summary>
		/// Lazily yields the objects of the generator's target type whose designer part uses this
		/// generator. Web panels are loaded by compound key, and other types as SD panels by id.
		/// </summary>
		public static IEnumerable<KBObject> GetObjects(Guid genGuid, KBModel model)
		{
			var gen = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
			foreach (Entity entityWithFormDesignerPart in model.GetEntitiesByType(PartGuid))
			{
				EntityKey compoundKey = model.GetCompoundKey(entityWithFormDesignerPart.Key);
				if (compoundKey != null && compoundKey.Type == gen.GetGeneratedObjectGuid())
				{
					KBObject kBObject = (compoundKey.Type == ObjClass.WebPanel
						? KBObject.Get(model, compoundKey)
						: SDPanel.Get(model, compoundKey.Id));
					if (kBObject != null)
					{
						FormDesignerPart part = kBObject.Parts.Get<FormDesignerPart>();
						if (part != null)
						{
							if (part.GeneratorManagerGuid.HasValue)
							{
								if (part.GeneratorManagerGuid.Value == genGuid)
									yield return kBObject;
							}
						}
					}
				}
			}
		}
		#endregion

		#region References

		/// <summary>
		/// Adds node references only when the generator targets web panels; other parts contribute
		/// only the base references.
		/// </summary>
		public override IEnumerable<EntityReference> GetPartReferences()
		{
			List<EntityReference> references = new List<EntityReference>(base.GetPartReferences());
			if (GeneratorManager != null)
			{
				if (GeneratorManager.GetGeneratedObjectGuid() == ObjClass.WebPanel)
				{
					foreach (var node in GetNodesCollection(true))
					{
						references.AddRange(node.GetKBObjectReferences());
					}
				}
			}
			return references;
		}
		#endregion
	}
}
