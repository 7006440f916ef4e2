/*
 * Keeps a designer tree for a knowledge-base object part and stores it as XML tied to the
 * generator manager that built it. The nullable GeneratorManagerGuid is the shared state:
 * SetGeneratorManager or DeserializeData sets it, the GeneratorManager property resolves it on
 * each access, and ReleaseObject or unreadable data clears it. SerializeData wraps the tree in a
 * FormDesignerData element stamped with the generator's id and version. DeserializeData reads
 * those back, lets the generator upgrade older XML, and then rebuilds the tree. Two lists of
 * objects to remove or update after save are collected alongside.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Entity;

using System.Xml;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Tree;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;

namespace Jalnora.SELDAZO.ObjectDesigner {
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, Jalnora.Architecture.Common.Objects.ISource {
		/// <summary>Variable Responsible for storing the Tree.</summary>
		private BaseDesignerRootNode _RootNode = null;

		public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
		public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

		[System.Diagnostics.DebuggerStepThrough()]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		public void AddObjectToRemove(KBObject kBObject) {
			// The collection is created on first use, so ObjectsToRemove returns null until
			// something has been added.
			if (_ObjectsToRemove == null)
				_ObjectsToRemove = new BaseCollection<KBObject>();

			// A duplicate add is ignored, so each object appears once however often callers
			// register it.
			if (!_ObjectsToRemove.Contains(kBObject))
				_ObjectsToRemove.Add(kBObject);
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2229:ImplementSerializationConstructors")]
		public BaseCollection<KBObject> ObjectsToRemove {
			[System.Diagnostics.DebuggerStepThrough()]
			get { return _ObjectsToRemove; }
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		[System.Diagnostics.DebuggerStepThrough()]
		public void ClearObjetsToRemove() {
			// Clearing empties the list but keeps it, so the getter returns an empty collection
			// rather than null afterwards.
			if (_ObjectsToRemove != null)
				_ObjectsToRemove.Clear();
		}

		[System.Diagnostics.DebuggerStepThrough()]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		public void AddObjectToUpdateAfterSave(KBObject kBObject) {
			// The list is created lazily, as in AddObjectToRemove, and ObjectsToUpdateAfterSave
			// stays null until the first add.
			if (_ObjectsToUpdateAfterSave == null)
				_ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();

			if (!_ObjectsToUpdateAfterSave.Contains(kBObject))
				_ObjectsToUpdateAfterSave.Add(kBObject);
		}

		public BaseCollection<KBObject> ObjectsToUpdateAfterSave {
			[System.Diagnostics.DebuggerStepThrough()]
			get { return _ObjectsToUpdateAfterSave; }
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		[System.Diagnostics.DebuggerStepThrough()]
		public void ClearObjetsToUpdateAfterSave() {
			if (_ObjectsToUpdateAfterSave != null)
				_ObjectsToUpdateAfterSave.Clear();
		}

		/// <summary>
		/// When this is null, the part has no generator manager: the GeneratorManager property
		/// returns null and ShouldIgnorePart returns true.
		/// </summary>
		internal Guid? GeneratorManagerGuid { get; set; }

		public  bool ShouldIgnorePart()
		{
			// The part is ignored only when no generator id is known, for example after
			// ReleaseObject or after loading data with no GeneratorId attribute.
			if (!GeneratorManagerGuid.HasValue)
			{
				return true;
			}
			return false;
		}

		[System.Diagnostics.DebuggerStepThrough()]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2229:ImplementSerializationConstructors")]
		public void ReleaseObject() {
			// Dropping both the tree and the id leaves the part as if no generator had ever been
			// set.
			_RootNode = null;
			GeneratorManagerGuid = null;
		}

		[System.Diagnostics.DebuggerStepThrough()]
		public void SetGeneratorManager(IGeneratorManager generatorManager) {
			// The id must be stored first, because the GeneratorManager property used two lines
			// below resolves the manager from it.
			GeneratorManagerGuid = generatorManager.Guid;
			Refresh();
			// Any existing tree is replaced by a fresh root from the new manager.
			_RootNode = (BaseDesignerRootNode)GeneratorManager.NewRootElement(this);
		}

		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings {
			return GeneratorManager.GetSettingsProperties<TData>(Model);
		}

		internal GeneratorManager GetGeneratorManager() {
			return GeneratorManager as GeneratorManager;
		}

		public IGeneratorManager GeneratorManager {
			// The manager is looked up in the model's collection on every access rather than
			// cached, so it follows whatever that collection holds for the stored id.
			get { return (GeneratorManagerGuid.HasValue) ? GeneratorManagers[GeneratorManagerGuid.Value] as IGeneratorManager: null; }
		}

		public IGeneratorManagers GeneratorManagers {
			get { return KBObjectsHelpers.GetGeneratorManagers(Model) as IGeneratorManagers; }
		}

		[System.Diagnostics.DebuggerStepThrough()]
		internal void OnMetadataChanged(Jalnora.SELDAZO.ObjectDesigner.Commands.IFormDesignerOperation operation) {
			//Mark the object as dirty.
			Model.SetModified(Modification.Always);
			// The model is marked modified before subscribers run, so a handler that checks the
			// modified state already sees it set.
			if (OnMetadataChange != null)
				OnMetadataChange.Invoke(this, new OnMetadataChangeArgs(this, operation));
		}

		[System.Diagnostics.DebuggerStepThrough()]
		public BaseDesignerNodeCollection GetNodesCollection(bool recursive) {
			BaseDesignerNodeCollection Nodes = new BaseDesignerNodeCollection();
			// With no root, the result is an empty collection; otherwise the root comes first,
			// followed by the nodes gathered from it.
			if (RootElement != null) {
				Nodes.Add(RootElement);
				RootElement.NodesCollection(ref Nodes, recursive);
			}

			return Nodes;
		}

		public override string Name {
			get { return "FormDesignerPart"; }
		}

		public BaseDesignerRootNode RootElement {
			get { return this._RootNode; }
		}

		#region Data Methods

		/// <summary>
		/// Returns the form designer data serialized as XML.
		/// </summary>
		protected override byte[] SerializeData() {
			XmlDocument xmlDoc = new XmlDocument();

			XmlAttribute idAttr;
			XmlAttribute versionAttr;
			// Without a generator manager the document stays empty, and the saved data has no
			// FormDesignerData element, which DeserializeData treats as having no generator.
			if (GeneratorManager != null) {
				XmlElement rootElement = xmlDoc.CreateElement("FormDesignerData");

				SerializeDataTo(rootElement, FormDesignerPart.SerializationFormat.Internal);

				xmlDoc.AppendChild(rootElement);

				idAttr = xmlDoc.CreateAttribute("GeneratorId");
				// The "D" format writes the hyphenated form, which the Guid(string) constructor
				// parses back in DeserializeData.
				idAttr.Value = GeneratorManager.Guid.ToString("D");
				rootElement.Attributes.Append(idAttr);

				versionAttr = xmlDoc.CreateAttribute("GeneratorVersion");
				versionAttr.Value = GetGeneratorManager().Version.ToString();
				rootElement.Attributes.Append(versionAttr);
			}

			return (byte[])Serialization.SerializeToByte(xmlDoc);
		}

		[System.Diagnostics.DebuggerStepThrough()]
		private bool SerializeDataTo(XmlElement dataElement, FormDesignerPart.SerializationFormat format) {
			if (dataElement != null) {
				// The child element is named after the root node's runtime type, and the same name
				// is passed to the manager before the tree is written into it.
				XmlElement element = dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);

				GeneratorManager.OnBeforeSerialize(RootElement.GetType().FullName);

				RootElement.ToXml(element, format);

				dataElement.AppendChild(element);

				return true;
			}

			return false;
		}

		[System.Diagnostics.DebuggerStepThrough()]
		protected override void DeserializeData(byte[] data) {
			System.Xml.XmlDocument xmlDoc;
			System.Xml.XmlDocument dataDoc;
			XmlElement rootElement;
			XmlAttribute idAttr;
			XmlAttribute versionAttr;
			Version version;
			Version currentVersion;
			IFormDesignerVersionAdapter versionAdapter;

			dataDoc = new System.Xml.XmlDocument();
			// With no resolver set, the loader does not fetch external resources referenced by the
			// stored XML.
			dataDoc.XmlResolver = null;
			using (MemoryStream stream = new MemoryStream(data))
				dataDoc.Load(stream);
			// When no FormDesignerData root is found, the generator id is cleared and no tree is
			// built, so the part will be ignored.
			rootElement = (XmlElement)dataDoc.SelectSingleNode("FormDesignerData");
			if (rootElement == null) {
				GeneratorManagerGuid = null;
				return;
			}

			xmlDoc = new System.Xml.XmlDocument();
			// The root is copied into a separate document, so a version upgrade edits the copy and
			// not the loaded data.
			xmlDoc.AppendChild(xmlDoc.ImportNode(rootElement, true));

			if (rootElement.Attributes["GeneratorId"] == null) {
				GeneratorManagerGuid = null;
				return;
			}

			idAttr = (XmlAttribute)rootElement.Attributes.GetNamedItem("GeneratorId");
			GeneratorManagerGuid = new Guid(idAttr.Value);

			currentVersion = GetGeneratorManager().Version;

			versionAttr = (XmlAttribute)rootElement.Attributes.GetNamedItem("GeneratorVersion");

			// Data saved without a version attribute is given a fixed baseline version, so it can
			// still be compared against the current generator version and upgraded.
			version = (versionAttr == null) ?
				new Version("10.8.1.6") : //let's assume this is the first version where the version is defined
				new Version(versionAttr.Value);

			versionAdapter = (IFormDesignerVersionAdapter)GetGeneratorManager().Instance;

			// XML is upgraded only when it is older than the generator. In that case rootElement
			// is re-read from the upgraded copy; otherwise the original element is used.
			if (versionAdapter != null && version < currentVersion) {
				versionAdapter.UpdateFormDesignerXml(xmlDoc, version, currentVersion);
				rootElement = (XmlElement)xmlDoc.SelectSingleNode("FormDesignerData");
			}

			DeserializeDataFrom(rootElement, GeneratorManager, FormDesignerPart.SerializationFormat.Internal);

			// The second adapter call runs after the tree exists, so it can adjust the rebuilt
			// nodes as well as the XML.
			if (versionAdapter != null && version < currentVersion)
				versionAdapter.UpdateFormDesignerPart(this, xmlDoc, version, currentVersion, false);
		}
		
		[System.Diagnostics.DebuggerStepThrough()]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "Gx String")]
		private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, FormDesignerPart.SerializationFormat format) {
			ScopedModelObjectCache cache = null;
			List<string> typesNotFound;

			// Returns false when there is no data element or it has no child, leaving any existing
			// tree unchanged.
			if (dataElement == null || dataElement.FirstChild == null)
				return false;

			// A scoped model cache is open while the tree is rebuilt. The finally block closes it
			// even if FromXml throws.
			cache = new Jalnora.Architecture.Common.Cache.ScopedModelObjectCache(ModelCache.GetCacheOptions(Model));
            try
            {
                XmlDocument newDataDoc = new XmlDocument();
                // Only the first child is read: the element named after the root node type that
                // SerializeDataTo wrote.
                newDataDoc.AppendChild(newDataDoc.ImportNode((XmlElement)dataElement.FirstChild, true));
                XmlElement node = (XmlElement)newDataDoc.FirstChild;
                if (node == null)
                    return false;

                typesNotFound = new List<string>();
                List<string> messages = new List<string>();

                // A new root from the given manager replaces the current tree before it is filled
                // from the XML.
                _RootNode = (BaseDesignerRootNode)generatorManager.NewRootElement(this);
                RootElement.FromXml(node, FormDesignerPart.SerializationFormat.Internal, ref typesNotFound, ref messages, true);

                return true;
            }
            finally
            {
                if (cache != null)
                    ModelCache.CloseScope(cache);
            }
		}
		#endregion

		public System.Xml.XPath.XPathNavigator CreateNavigator() {
			// Each navigator walks the tree as it stands when this is called. A null root is
			// passed through as is.
			return new Jalnora.SELDAZO.ObjectDesigner.XPathNavegators.FormDesignerXPathNavigator(RootElement);
		}

		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath) {
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		public BaseDesignerNode SelectSingleElement(string xpath) {
			// Evaluates the expression over a navigator from CreateNavigator and returns the first
			// match as a designer node.
			return (BaseDesignerNode)this.CreateNavigator().SelectSingleNode(xpath);
		}

	}
}
