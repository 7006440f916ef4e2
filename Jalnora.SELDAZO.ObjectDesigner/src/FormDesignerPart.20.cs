/*
 * Stores a form designer part's node tree as XML and restores it, tied to a generator manager
 * chosen by GUID. The part keeps only the generator's GUID. The manager itself is looked up on
 * every access through the package's generator managers, and setting a manager builds a fresh root
 * node through it. Saving writes a FormDesignerData element holding the generator id, the
 * generator's internal version and the root node's XML. Loading reads these back; when the stored
 * version is older, it runs the version adapter's AfterUpgrade before rebuilding the tree and its
 * Upgrade afterwards. Two lazily created collections track objects to remove and objects to update
 * after save.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop.Events;
using Jalnora.SELDAZO.ObjectDesigner.Base;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Enumerables;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using PartImplementationStatus = Artech.Architecture.Common.Objects.KBObjectParts.Serializer.PartImplementationStatus;
using PartImplementationSize = Artech.Architecture.Common.Objects.KBObjectParts.Serializer.PartImplementationSize;
using Artech.Architecture.Common.Cache;
using System.IO;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common;
using Artech.Architecture.Common.Objects.KBObjectParts.Serializer;
using Artech.Architecture.Language.Definitions.Builtin;
using Jalnora.SELDAZO.ObjectDesigner.Chains.Operations;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner",
	"Artech.SELDAZO.ObjectDesigner.Resources, Folder",
	Description = "Designer")]
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	// Class should be constructed with a constructor that accepts a KBObject parameter.
	[SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
	public partial class FormDesignerPart : KBObjectPart,
#pragma warning restore 618
				IXPathNavigable, IOptionalPart, ISource
	{
		public event EventHandler<OnMetadataChangeEventArgs> OnMetadataChange;
		public event EventHandler<UserMethodCustomizationEventArgs> OnBeforeSaveUserMethod;
		/// <summary>
		/// Initializes a new instace of the FormDesignerPart class.
		/// </summary>
		/// <param name="kbObject">Parent SELDAZO object.</param>
		/// <param name="generatorGuid">Identifier of the generator manager to use.</param>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
		public FormDesignerPart(KBObject kbObject, Guid generatorGuid)
			: this(kbObject)
		{
			// The GUID is looked up in the package's managers, and SetGeneratorManager then
			// records it and builds the root node.
			SetGeneratorManager(GeneratorManagers[generatorGuid]);
		}

		/// <summary>
		/// The collection is created on the first add, so ObjectsToRemove returns null until
		/// something is added. A duplicate object is added only once.
		/// </summary>
		public void AddObjectToRemove(KBObject kBObject)
		{
			if (this._ObjectsToRemove == null)
			{
				this._ObjectsToRemove = new BaseCollection<KBObject>();
			}
			if (!this._ObjectsToRemove.Contains(kBObject))
			{
				this._ObjectsToRemove.Add(kBObject);
			}
		}

		/// <summary>
		/// Returns null when nothing was ever added, so callers must check for null.
		/// </summary>
		public BaseCollection<KBObject> ObjectsToRemove
		{
			get
			{
				return this._ObjectsToRemove;
			}
		}

		/// <summary>
		/// Empties the collection but keeps the instance; a collection that was never created stays
		/// null.
		/// </summary>
		public void ClearObjetsToRemove()
		{
			if (_ObjectsToRemove != null)
				_ObjectsToRemove.Clear();
		}

		/// <summary>
		/// Follows the same rules as AddObjectToRemove: the collection is created lazily and
		/// duplicates are skipped.
		/// </summary>
		public void AddObjectToUpdateAfterSave(KBObject kBObject)
		{
			if (this._ObjectsToUpdateAfterSave == null)
			{
				this._ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();
			}
			if (!this._ObjectsToUpdateAfterSave.Contains(kBObject))
			{
				this._ObjectsToUpdateAfterSave.Add(kBObject);
			}
		}

		public BaseCollection<KBObject> ObjectsToUpdateAfterSave
		{
			get
			{
				return this._ObjectsToUpdateAfterSave;
			}
		}

		public void ClearObjetsToUpdateAfterSave()
		{
			if (_ObjectsToUpdateAfterSave != null)
				_ObjectsToUpdateAfterSave.Clear();
		}

		/// <summary>
		/// This is the part's only link to its generator. When it is null, GeneratorManager returns
		/// null and serialization writes no data.
		/// </summary>
		internal Guid? GeneratorManagerGuid { get; set; }

		/// <summary>
		/// CheckIfShouldIgnoreGenerator runs first; the part is then ignored exactly when no
		/// generator GUID is set.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			this.CheckIfShouldIgnoreGenerator();
			return !this.GeneratorManagerGuid.HasValue;
		}

		/// <summary>
		/// The root node is released and dropped first, then the generator manager is released and
		/// its GUID cleared, so GeneratorManager returns null from then on.
		/// </summary>
		public void ReleaseObject()
		{
			if (_RootNode != null)
			{
				_RootNode.OnRelease();
				_RootNode = null;
			}
			if (!this.ShouldIgnorePart())
			{
				this.GeneratorManager.OnRelease();
				this.GeneratorManagerGuid = null;
			}
			base.ReleaseObject();
		}

		/// <summary>
		/// The GUID must be set before CreateNewtonsoftRootNode is called, because GeneratorManager
		/// resolves through it; in the reverse order the root would come from the previous manager
		/// or from null. Any existing root node is replaced without calling OnRelease on it.
		/// </summary>
		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			GeneratorManagerGuid = generatorManager.Guid;
			_RootNode = this.GeneratorManager.CreateNewtonsoftRootNode(this);
		}

		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
		{
			return GeneratorManager.GetSettingsProperties<TData>(this.Model);
		}

		/// <summary>
		/// Returns null when no generator is set or when the manager is not a concrete
		/// GeneratorManager.
		/// </summary>
		internal GeneratorManager GetGeneratorManager()
		{
			return this.GeneratorManager as GeneratorManager;
		}

		public IGeneratorManager GeneratorManager
		{
			get
			{
				if (this.GeneratorManagerGuid == null)
					return null;
				return this.GeneratorManagers[this.GeneratorManagerGuid.Value];
			}
		}

		public IGeneratorManagers GeneratorManagers
		{
			get
			{
				// The package and its managers are resolved through the service locator again on
				// every access.
				var package = ServiceLocator.GetService<ITypeDescriptorContext>().Instance as Package;
				return package.GetGeneratorManagers();
			}
		}

		[SuppressMessage("Microsoft.Usage", "CA2219:DoNotRaiseExceptionsInExceptionClauses")]
		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			// The part is marked dirty before handlers run, so they see it as modified.
			this.ForceDirty(Entity.Modification.Id);

			if (this.OnMetadataChange != null)
                this.OnMetadataChange(this, new OnMetadataChangeEventArgs(this, operation));
		}

		/// <summary>
		/// The root comes first, followed by the nodes that NodesCollection appends. Without a root
		/// the result is an empty collection.
		/// </summary>
		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			BaseDesignerNodeCollection items = new BaseDesignerNodeCollection();

			if (RootElement != null)
				items.Add(RootElement);

			if (this.RootElement != null)
				this.RootElement.NodesCollection(ref items, recursive);

			return items;
		}

		public override string Name
		{
			get { return "FormDesignerPart"; }
		}

		public BaseDesignerRootNode RootElement
		{
			get { return _RootNode; }
		}

		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
		protected override byte[] SerializeData()
		{
			XmlDocument doc = new XmlDocument();

			// Without a generator the document stays empty, and DeserializeData later treats it as
			// a part with no generator.
			if (this.GeneratorManager != null)
			{
				XmlElement element = (XmlElement)doc.AppendChild(doc.CreateElement("FormDesignerData"));

				// Save Generator Identity in the XML.
				XmlAttribute generatorID = (XmlAttribute)doc.CreateAttribute("GeneratorId");
				// Format "D" writes the GUID as 32 hex digits with hyphens.
				generatorID.Value = this.GeneratorManager.Guid.ToString("D");
				element.Attributes.Append(generatorID);

				XmlAttribute generatorVersion = (XmlAttribute)doc.CreateAttribute("GeneratorVersion");
				generatorVersion.Value = this.GetGeneratorManager().InternalVersion.ToString();
				element.Attributes.Append(generatorVersion);

				// Adds one child element named after the root node's runtime type full name, and
				// the node writes its content into it.
				this.SerializeDataTo(element, FormDesignerPart.SerializationFormat.Internal);
			}

			return doc.AsByteArray();
		}

		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
		private bool SerializeDataTo(XmlElement dataElement, FormDesignerPart.SerializationFormat format)
		{
			XmlElement container;

			if (dataElement != null)
			{
				// Requires RootElement to be non-null whenever dataElement is given.
				container = (XmlElement)dataElement.AppendChild(dataElement.OwnerDocument.CreateElement(this.RootElement.GetType().FullName));

				this.RootElement.ToXml(container, format);
				return true;
			}
			return false;
		}

		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
		protected override void DeserializeData(byte[] data)
		{
			XmlDocument doc = new XmlDocument();
			// With a null resolver, external entities and DTDs referenced by the data are not
			// fetched while loading.
			doc.XmlResolver = null;
			using (MemoryStream stream = new MemoryStream(data))
				doc.Load(stream);

			XmlElement rootElement = (XmlElement)doc.SelectSingleNode("FormDesignerData");

			// A separate copy of the tree, so the version adapter can rewrite it; rootElement is
			// then re-selected from this copy.
			XmlDocument rootTree = new XmlDocument();
			if (rootElement != null)
				rootTree.AppendChild(rootTree.ImportNode(rootElement, true));

			// A missing FormDesignerData element or GeneratorId attribute leaves the part with no
			// generator and no tree.
			if (rootElement == null || rootElement.GetAttributeNode("GeneratorId") == null)
			{
				this.GeneratorManagerGuid = null;
				return;
			}

			XmlAttribute generatorId = rootElement.GetAttributeNode("GeneratorId");
			// A malformed GUID string makes the Guid constructor throw FormatException.
			this.GeneratorManagerGuid = new Guid(generatorId.Value);

			Version generatorVersion = this.GetGeneratorManager().InternalVersion;

			XmlAttribute versionAttribute = rootElement.GetAttributeNode("GeneratorVersion");
			Version version;
			if (versionAttribute != null)
				version = new Version(versionAttribute.Value);
			else
				version = new Version("10.8.1.6");

			IFormDesignerVersionAdapter versionAdapter = this.GetGeneratorManager().AsVersionAdapter();

			// Version compares its components in order; an equal or newer stored version skips
			// both adapter calls.
			if (version < generatorVersion)
				if (versionAdapter != null)
				{
					versionAdapter.AfterUpgrade(rootTree, version, generatorVersion, this.RootElement);
					rootElement = (XmlElement)rootTree.SelectSingleNode("FormDesignerData");
				}

			this.DeserializeDataFrom(rootElement, this.GeneratorManager, FormDesignerPart.SerializationFormat.Internal);

			// Upgrade runs after the tree is rebuilt, so it receives the part with its new root
			// node.
			if (version < generatorVersion)
				if (versionAdapter != null)
					versionAdapter.Upgrade(this, rootTree, version, generatorVersion, false);
		}

		public bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, FormDesignerPart.SerializationFormat format)
		{
			// The root node's element is expected as the first child of dataElement, matching what
			// SerializeDataTo writes.
			if (dataElement == null || dataElement.FirstChild == null)
				return false;

			using (var cache = new ScopedModelObjectCache(Model.Environment.KB.Cache.GetOptions()))
			{
				XmlDocument doc = new XmlDocument();
				// Copies that first child into a standalone document before parsing it.
				doc.AppendChild(doc.ImportNode((XmlElement)dataElement.FirstChild, true));
				XmlElement element = (XmlElement)doc.FirstChild;
				if (element != null)
				{

					bool result = false;
					List<string> outputSFRequestList = new List<string>();
					List<string> outputConstantList = new List<string>();

					// The root node is rebuilt from the given generatorManager, replacing any
					// current root.
					this._RootNode = generatorManager.CreateNewtonsoftRootNode(this);
					this.RootElement.FromXml(element, FormDesignerPart.SerializationFormat.Internal, out outputSFRequestList, out outputConstantList, true);
					result = true;

					return result;
				}
			}
			return false;
		}

		public System.Xml.XPath.XPathNavigator CreateNavigator()
		{
			// The navigator walks the designer node tree starting at the root node.
			return new FormDesignerXPathNavigator(this.RootElement);
		}

		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			// First throws when the XPath matches no element, rather than returning null.
			return this.SelectElements(xpath).First();
		}
	}
}
