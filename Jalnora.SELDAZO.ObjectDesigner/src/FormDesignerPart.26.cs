/*
 * Holds a tree of designer nodes tied to a generator manager, which is identified only by a stored
 * Guid and looked up again from the package model on every access. Saving writes the root node as
 * XML inside a FormDesignerData element, with GeneratorId and GeneratorVersion attributes. Loading
 * reads that element back, upgrades data older than the current generator version through the
 * manager's version transform, then rebuilds the tree from the XML. A null Guid marks the part as
 * having no generator, and ShouldIgnorePart reports this. The part also keeps de-duplicated lists
 * of objects to remove or update after save, raises an event on metadata changes, and offers XPath
 * selection over its nodes.
 */
using System;
using System.Runtime.InteropServices;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Common;
using Artech.Common.Collections;
using Xpf = System.Xml.XPath;
using System.Xml;
using Artech.Udm.Framework.Entity;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Common.Control;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Architecture.Common.Cache;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", @"Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart,
		Xpf.IXPathNavigable,
		IOptionalPart,
		ISource
	{
		/// <summary>
		/// The chained constructor runs first; then the manager registered under generatorGuid sets
		/// the Guid and creates the root node.
		/// </summary>
		public FormDesignerPart(KBObject kbObject, Guid generatorGuid) : this(kbObject)
		{
			SetGeneratorManager(GeneratorManagers[generatorGuid]);
		}

		#region Objetos a borrar, generado por el usuario

		public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
		public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;


        /// <summary>
        /// The collection is created on the first add, and Contains skips duplicates, so each
        /// object appears at most once.
        /// </summary>
        public void AddObjectToRemove(KBObject kBObject)
		{
			if (_ObjectsToRemove == null)
				_ObjectsToRemove = new BaseCollection<KBObject>();
			if (!_ObjectsToRemove.Contains(kBObject))
				_ObjectsToRemove.Add(kBObject);
		}

		/// <summary>
		/// Null until the first AddObjectToRemove; the clear method empties the collection but
		/// never sets it back to null.
		/// </summary>
		public BaseCollection<KBObject> ObjectsToRemove { get { return _ObjectsToRemove; } }

		public void ClearObjetsToRemove()
		{
			if (_ObjectsToRemove != null)
				_ObjectsToRemove.Clear();
		}


		/// <summary>
		/// Same lazy creation and duplicate check as AddObjectToRemove.
		/// </summary>
		public void AddObjectToUpdateAfterSave(KBObject kBObject)
		{
			if (_ObjectsToUpdateAfterSave == null)
				_ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();
			if (!_ObjectsToUpdateAfterSave.Contains(kBObject))
				_ObjectsToUpdateAfterSave.Add(kBObject);
		}

		/// <summary>
		/// Null until the first AddObjectToUpdateAfterSave.
		/// </summary>
		public BaseCollection<KBObject> ObjectsToUpdateAfterSave { get { return _ObjectsToUpdateAfterSave; } }

		public void ClearObjetsToUpdateAfterSave()
		{
			if (_ObjectsToUpdateAfterSave != null)
				_ObjectsToUpdateAfterSave.Clear();
		}

		#endregion

		internal Guid? GeneratorManagerGuid
		{
			get { return _GeneratormanagerGuid; }
			set { _GeneratormanagerGuid = value; }
		}

		/// <summary>
		/// The Guid is null after ReleaseObject, or after loading data that lacks FormDesignerData
		/// or a GeneratorId.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			return (this.GeneratorManagerGuid == null);
		}

		/// <summary>
		/// Release object
		/// </summary>
		public void ReleaseObject()
		{
			// The model is cancelled and disposed only while it is still in Edit state; otherwise
			// the tree is just dropped.
			if (this.RootElement != null && this.RootElement.Model != null && this.RootElement.Model.State == Mode.Edit)
			{
				this.RootElement.Model.Cancel();
				this.RootElement.Model.Dispose();
			}

			// After this, RootElement and GeneratorManager both return null and ShouldIgnorePart
			// returns true.
			_RootNode = null;
			this.GeneratorManagerGuid = null;
		}

		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			if (generatorManager == null)
				SetUninitialized();
			else
			{
				this.GeneratorManagerGuid = generatorManager.Guid;
				_RootNode = (BaseDesignerRootNode)generatorManager.OnCreateRootNode(this);
			}
		}

		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
		{
			// Calls through GeneratorManager, so a generator must be set; with a null Guid the
			// call is made on null.
			return this.GeneratorManager.GetSettingsProperties<TData>(this.Model);
		}

		internal GeneratorManager GetGeneratorManager()
		{
			// Returns null when the manager is not the concrete GeneratorManager type.
			return this.GeneratorManager as GeneratorManager;
		}

		public IGeneratorManager GeneratorManager
		{
			get
			{
				// Not cached, so the result follows whatever the package model holds for that Guid
				// at the time of the call.
				if (this.GeneratorManagerGuid != null)
					return this.GeneratorManagers[this.GeneratorManagerGuid.Value];
				return null;
			}
		}

		public IGeneratorManagers GeneratorManagers
		{
			get
			{
				// Each access repeats the package lookup through the factory service.
				Package p = _ServiceProvider.GetKBService<IGxUdmFactoryService>().GetEntityById(Package.Guid) as Package;
				return p.GetPackageModel(_ServiceProvider) as IGeneratorManagers;
			}
		}

		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			// The part is marked modified before handlers run, so they already see the modified
			// state.
			this.SetModified(Modification.ParentMethod);
			if (this.OnMetadataChange != null)
				this.OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
		}

		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			BaseDesignerNodeCollection collection = new BaseDesignerNodeCollection();
			// The root comes first in the collection, followed by whatever NodesCollection adds;
			// with no root, the collection is empty.
			if (this.RootElement != null)
			{
				collection.Add(this.RootElement);
				this.RootElement.NodesCollection(ref collection, recursive);
			}
			return collection;
		}

		/// <summary>
		/// Gets the part name.
		/// </summary>
		/// <value>The part name.</value>
		public override string Name
		{
			get { return "FormDesignerPart"; }
		}

		/// <summary>
		/// Gets the root element.
		/// </summary>
		/// <value>The root element.</value>
		public BaseDesignerRootNode RootElement
		{
			get { return _RootNode; }
		}

		#region PartImpl overrides
		protected override byte[] SerializeData()
		{
			XmlDocument doc = new XmlDocument();
			// Without a generator this writes an empty document, which DeserializeData reads back
			// as having no generator because FormDesignerData is missing.
			if (this.GeneratorManager == null)
				return doc.ExportToByteArray();

			XmlElement dataElem = (XmlElement)doc.CreateElement("FormDesignerData");
			this.SerializeDataTo(dataElem, SerializationFormat.Internal);
			doc.AppendChild(dataElem);

			XmlAttribute attrId = doc.CreateAttribute("GeneratorId");
			// The "D" format writes the hyphenated 32-digit form, which the Guid constructor in
			// DeserializeData parses back.
			attrId.Value = this.GeneratorManager.Guid.ToString("D");
			dataElem.Attributes.Append(attrId);

			XmlAttribute attrVersion = doc.CreateAttribute("GeneratorVersion");
			attrVersion.Value = this.GetGeneratorManager().Version.ToString();
			dataElem.Attributes.Append(attrVersion);

			return doc.ExportToByteArray();
		}

		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			if (dataElement != null)
			{
				// The element is named after the root node's full runtime type name. RootElement
				// must be non-null here.
				XmlElement xmlDesignerRootNode = (XmlElement)dataElement.OwnerDocument.CreateElement(this.RootElement.GetType().FullName);
				this.GeneratorManager.SetAttributesToXmlElement(this.RootElement.GetType().FullName);
				this.RootElement.ToXml(xmlDesignerRootNode, format);
				dataElement.AppendChild(xmlDesignerRootNode);
				return true;
			}
			return false;
		}

		protected override void DeserializeData(byte[] data)
		{
			Version oldVersion;
			Version currentVersion;

			// Expects a FormDesignerData element; data without it is read as having no generator.
			XmlElement dataElement = (XmlElement)data.ImportFromByteArray(null).SelectSingleNode("FormDesignerData");
			if (dataElement == null)
			{
				this.GeneratorManagerGuid = null;
				return;
			}
			XmlDocument adaptedDocument = new XmlDocument();
			// The copy lives in its own document so that Upgrade can rewrite it; dataElement is
			// then selected again from that copy.
			adaptedDocument.AppendChild(adaptedDocument.ImportNode(dataElement, true));

			if (dataElement.Attributes["GeneratorId"] == null)
			{
				this.GeneratorManagerGuid = null;
				return;
			}

			XmlAttribute attrId = (XmlAttribute)dataElement.Attributes["GeneratorId"];
			this.GeneratorManagerGuid = new Guid(attrId.Value);
			// The current version comes from the manager just resolved by the stored Guid.
			currentVersion = (this.GeneratorManager as GeneratorManager).Version;

			XmlAttribute attrVersion = (XmlAttribute)dataElement.Attributes["GeneratorVersion"];
			// A missing version attribute counts as the fixed version 10.8.1.6. For example,
			// stored 1.0 against current 2.0 runs Upgrade and later ProcessResult, while an equal
			// or newer stored version skips both.
			oldVersion = attrVersion == null ? new System.Version("10.8.1.6") : new Version(attrVersion.Value);
			IFormDesignerVersionAdapter versionTransform = (IFormDesignerVersionAdapter)this.GetGeneratorManager().GetVersionTransform();
			if (versionTransform != null && oldVersion < currentVersion)
			{
				versionTransform.Upgrade(adaptedDocument, oldVersion, currentVersion, this.KBObject);
				dataElement = (XmlElement)adaptedDocument.SelectSingleNode("FormDesignerData");
			}

			// When no upgrade ran, the element read from the original bytes is used unchanged.
			this.DeserializeDataFrom(dataElement, this.GeneratorManager, SerializationFormat.Internal);

			if (versionTransform != null && oldVersion < currentVersion)
			{
				// This runs after the tree is rebuilt, so it works on the new root node together
				// with the upgraded document.
				versionTransform.ProcessResult(this, adaptedDocument, oldVersion, currentVersion, false);
			}
		}

		public bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			// Only the first child of FormDesignerData is read, as the root node; any later
			// children are ignored.
			if ((dataElement == null) || (dataElement.FirstChild == null))
				return false;

			bool result = false;

			// The scoped cache wraps the whole rebuild so that model lookups during FromXml share
			// the model's cache; the cache is disposed when the block ends.
			using (ScopedModelObjectCache cacheObject = new ScopedModelObjectCache(this.KBObject.Model.ModelOptions.SharedCache))
			{
				XmlDocument document = new XmlDocument();
				// The root XML is imported into a fresh document so FromXml works on a standalone
				// copy.
				document.AppendChild(document.ImportNode((XmlElement)dataElement.FirstChild, true));
				XmlElement rootDesignerNode = (XmlElement)document.FirstChild;
				if (rootDesignerNode != null)
				{
					List<string> errorList = new List<string>();
					List<string> warningList = new List<string>();
					// A new root node from the given manager replaces any existing tree before
					// FromXml fills it.
					_RootNode = (BaseDesignerRootNode)generatorManager.OnCreateRootNode(this);
					this.RootElement.FromXml(rootDesignerNode, SerializationFormat.Internal, ref errorList, ref warningList, true);
					result = true;
				}
			}
			return result;
		}
		#endregion

		#region Navegacion XPath
		public Xpf.XPathNavigator CreateNavigator()
		{
			// The navigator starts from the current RootElement, so it reflects the tree as it is
			// when called.
			return new FormDesignerXPathNavigator(this.RootElement);
		}

		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			return (BaseDesignerNode)FormDesignerXPathNavigator.SelectSingleElement(this, xpath);
		}

		#endregion

		#region Serialization Format Methods
		/// <summary>
		/// Internal is the format used by the part's own save and load paths.
		/// </summary>
		public enum SerializationFormat
		{
			Internal,
			KMW
		}
		#endregion
	}
}
