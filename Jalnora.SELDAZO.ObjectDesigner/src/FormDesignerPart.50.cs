/*
 * Keeps a tree of designer nodes tied to a generator manager, which is identified by a stored
 * Guid, and saves and loads that tree as XML. The Guid and the root node are the shared state. The
 * Guid must be set before a root node is built or serialized, because the GeneratorManager
 * property resolves through it. Saving writes a FormDesignerData element with the generator's id,
 * its version and the root node's XML. Loading reads that element back and runs the generator's
 * version adapter hooks when the stored version differs from the current one. Two de-duplicated
 * lists track objects to remove and objects to update after save, and XPath queries run over the
 * tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Cache;
using System.Runtime.InteropServices;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using Jalnora.SELDAZO.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Linq;
using Artech.Common;
using Artech.Udm.Framework.Entity;
using Artech.Common.Collections;
using Artech.Architecture.UI.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Architecture.UI.Framework.Commands;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Artech.Genexus.Common.Entities;
using Artech.Packages.Languages.Common;
using Artech.Architecture.Common.Entities;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		#region Events
		public event EventHandler<UDM.OnMetadataChangeArgs> OnMetadataChange;
		public event EventHandler<Generator.UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

		#endregion

		#region Private members
		private BaseDesignerRootNode _RootNode;
		private BaseCollection<KBObject> _ObjectsToRemove;
		private BaseCollection<KBObject> _ObjectsToUpdateAfterSave;
		#endregion
		#region Update Semantics support
		/// <summary>
		/// Creates the list on the first add and skips objects it already contains. ObjectsToRemove
		/// stays null until something has been added.
		/// </summary>
		public void AddObjectToRemove(KBObject kBObject)
		{
			if (_ObjectsToRemove == null)
				_ObjectsToRemove = new BaseCollection<KBObject>();
			if (!_ObjectsToRemove.Contains(kBObject))
				_ObjectsToRemove.Add(kBObject);
		}
		public Jalnora.Common.Collections.BaseCollection<KBObject> ObjectsToRemove
		{
			get { return _ObjectsToRemove; }
		}
		/// <summary>
		/// Keeps the list instance. If nothing was ever added, the property stays null.
		/// </summary>
		public void ClearObjetsToRemove()
		{
			if (_ObjectsToRemove != null)
				_ObjectsToRemove.Clear();
		}

		/// <summary>
		/// Works like the removal list, with the same lazy creation and de-duplication, but keeps a
		/// separate list.
		/// </summary>
		public void AddObjectToUpdateAfterSave(KBObject kBObject)
		{
			if (_ObjectsToUpdateAfterSave == null)
				_ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();
			if (!_ObjectsToUpdateAfterSave.Contains(kBObject))
				_ObjectsToUpdateAfterSave.Add(kBObject);
		}
		public Jalnora.Common.Collections.BaseCollection<KBObject> ObjectsToUpdateAfterSave
		{
			get { return _ObjectsToUpdateAfterSave; }
		}
		public void ClearObjetsToUpdateAfterSave()
		{
			if (_ObjectsToUpdateAfterSave != null)
				_ObjectsToUpdateAfterSave.Clear();
		}

		#endregion

		private Guid? _GeneratormanagerGuid;
		internal Guid? GeneratorManagerGuid
		{
			get { return _GeneratormanagerGuid; }
			set { _GeneratormanagerGuid = value; }
		}

		/// <summary>
		/// The part is ignorable whenever no generator Guid is set, for example after ReleaseObject
		/// or after loading data with no GeneratorId attribute.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			this.VerifyLoad();
			return _GeneratormanagerGuid == null;
		}

		/// <summary>
		/// Releases the tree and resets the base part only when a root node exists. The Guid is
		/// cleared in every case.
		/// </summary>
		public void ReleaseObject()
		{
			if (_RootNode != null)
			{
				_RootNode.ReleaseDesignerNode();
				base.Release(Mode.Reset);
				_RootNode = null;
			}
			GeneratorManagerGuid = null;
		}
		/// <summary>
		/// The Guid is assigned first because the GeneratorManager property used on the next lines
		/// resolves through it. Any existing tree is replaced by a fresh root node.
		/// </summary>
		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			GeneratorManagerGuid = generatorManager.GetGuid();
			this.Dirty = true;
			_RootNode = (BaseDesignerRootNode)GeneratorManager.NewDesignerRootNode(this);
		}

		public TData GetSettingsProperties<TData>()
			where TData : BaseDesignerNodeSettings
		{
			return this.GeneratorManager.GetSettingsProperties<TData>(this.Model);
		}

		internal GeneratorManager GetGeneratorManager()
		{
			return this.GeneratorManager as GeneratorManager;
		}

		/// <summary>
		/// Looked up again on each access. Returns null when no Guid is set.
		/// </summary>
		public IGeneratorManager GeneratorManager
		{
			get
			{
				if (GeneratorManagerGuid.HasValue)
					return this.GeneratorManagers.Get(GeneratorManagerGuid.Value);
				else
					return null;
			}
		}

		public IGeneratorManagers GeneratorManagers
		{
			// Finds the part's package in the knowledge base by Guid and asks it for its generator
			// managers.
			get { return ((Package)this.KnowledgeBase.FindKBObject(this.Package.Guid)).GetGeneratorManagers(); }
		}

		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			// Raises the event only when there are subscribers.
			if (OnMetadataChange != null)
				OnMetadataChange(this, new UDM.OnMetadataChangeArgs(this, operation));
		}

		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			// Lists the root first, then its descendants, going deeper only when recursive is
			// true. Returns an empty collection when there is no root.
			BaseDesignerNodeCollection BaseDesignerNodeCollection = new BaseDesignerNodeCollection();

			if (this.RootElement != null)
			{
				BaseDesignerNodeCollection.Add(this.RootElement);
				this.RootElement.NodesCollection(ref BaseDesignerNodeCollection, recursive);
			}

			return BaseDesignerNodeCollection;
		}


		public override string Name
		{
			get { return "FormDesignerPart"; }
		}

		public BaseDesignerRootNode RootElement
		{
			get { return this._RootNode; }
		}

		#region Serialization

		protected override byte[] SerializeData()
		{
			XmlDocument document = new XmlDocument();
			XmlElement rootElement
				= document.CreateElement("FormDesignerData");

			// When no manager resolves, the root element is never appended, so an empty document
			// is returned. Otherwise the result is a FormDesignerData element with GeneratorId and
			// GeneratorVersion attributes and one child that holds the tree.
			if (this.GeneratorManager != null)
			{
				XmlAttribute xAttr = document.CreateAttribute("GeneratorId");
				xAttr.Value = this.GeneratorManager.GetGuid().ToString("D");
				rootElement.Attributes.Append(xAttr);

				xAttr = document.CreateAttribute("GeneratorVersion");
				xAttr.Value = this.GetGeneratorManager().GetVersion().ToString();
				rootElement.Attributes.Append(xAttr);

				SerializeDataTo(rootElement, SerializationFormat.Internal);

				document.AppendChild(rootElement);
			}
			return document.GetBytes();
		}

		/// <summary>
		/// Names the child element after the root node's full type name. DeserializeDataFrom reads
		/// only this first child back. Requires RootElement to be non-null.
		/// </summary>
		private bool SerializeDataTo(
			XmlElement dataElement, SerializationFormat format)
		{
			if (dataElement != null)
			{
				XmlElement formDataElement
					=
					(XmlElement)dataElement.AppendChild(
						dataElement.OwnerDocument.CreateElement(
							this.RootElement.GetType().FullName
							)
						);
				// Makes sure the manager has loaded the embedded resource for this node type
				// before the tree writes itself.
				this.GeneratorManager.EnsureFormDesignerPartEmbeddedResourceLoaded(this.RootElement.GetType().FullName);
				this.RootElement.ToXml(formDataElement, format);
				return true;
			}
			else
				return false;
		}

		protected override void DeserializeData(byte[] data)
		{
			XmlElement baseElement = null;
			XmlDocument sourceDocument = new XmlDocument();
			// A null resolver keeps the loader from resolving external resources while it reads
			// the stored XML.
			sourceDocument.XmlResolver = null;
			using (MemoryStream stream = new MemoryStream(data))
				sourceDocument.Load(stream);

			baseElement =
				(XmlElement)
					sourceDocument.SelectSingleNode(
						"FormDesignerData"
						);

			// Copies the data into a separate document, so the version adapter can rewrite the
			// copy rather than the parsed source.
			XmlDocument document = new XmlDocument();
			document.AppendChild(document.ImportNode(baseElement, true));

			XmlAttribute xAttrGenId =
				baseElement.GetAttributeNode("GeneratorId");
			if (xAttrGenId
				!=
				null)
			{
				// Set before GetGeneratorManager is called, since that call resolves the manager
				// through this Guid.
				GeneratorManagerGuid = new Guid(xAttrGenId.Value);
				Version currentVersion = this.GetGeneratorManager().GetVersion();

				XmlAttribute xAttrGenVer
					= baseElement.GetAttributeNode("GeneratorVersion");
				// A missing version attribute is read as a fixed default version, so older data
				// still goes through the adapter comparison.
				Version partVersion = xAttrGenVer == null ? new Version("10.8.1.6") : new Version(xAttrGenVer.Value);

				IFormDesignerVersionAdapter formDesignerVersionAdapter = this.GetGeneratorManager() as IFormDesignerVersionAdapter;
				if (formDesignerVersionAdapter != null)
				{
					// Runs only when the versions differ. BaseElement is then re-read from the
					// rewritten copy, so the adapted XML is what gets deserialized. When the
					// versions are equal, both hooks are skipped and the copy is not used.
					if (!partVersion.Equals(currentVersion))
					{
						formDesignerVersionAdapter.BeforeSerialize(document, partVersion, currentVersion);
						baseElement = (XmlElement)document.SelectSingleNode("FormDesignerData");
					}
					DeserializeDataFrom(baseElement, this.GeneratorManager, SerializationFormat.Internal);
					if (!partVersion.Equals(currentVersion))
					{
						// Runs after the tree has been rebuilt and receives the part itself, so it
						// can adjust the loaded nodes.
						formDesignerVersionAdapter.AfterSerialize(this, document, partVersion, currentVersion, false);
					}
				}
				else
					DeserializeDataFrom(baseElement, this.GeneratorManager, SerializationFormat.Internal);
			}
			else
				GeneratorManagerGuid = null;
		}

		/// <summary>
		/// Returns false when the element or its first child is missing. Only the first child is
		/// read, after it is imported into its own document. The scoped cache is disposed in
		/// finally, even when FromXml throws.
		/// </summary>
		private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			if (dataElement != null && dataElement.FirstChild != null)
			{
				ScopedModelObjectCache modelObjectCache = new ScopedModelObjectCache((CacheOptions)this.Model.CacheOptions);
				try
				{
					XmlDocument xmlDocument = new XmlDocument();
					xmlDocument.AppendChild(xmlDocument.ImportNode((XmlElement)dataElement.FirstChild, true));
					XmlElement formData = (XmlElement)xmlDocument.FirstChild;

					if (formData == null)
						return false;

					List<string> propertyNames = new List<string>();
					List<string> affectedEvents = new List<string>();

					// A new root node replaces any existing one before FromXml fills it. The
					// property names and events that FromXml collects are not used afterwards.
					this._RootNode = (BaseDesignerRootNode)generatorManager.NewDesignerRootNode(this);
					this.RootElement.FromXml(formData, SerializationFormat.Internal, ref propertyNames, ref affectedEvents, true);

					return true;
				}
				finally
				{
					modelObjectCache?.Dispose();
				}
			}
			else
				return false;

		}
		#endregion

		#region IXPathNavigable Members

		public XPathNavigator CreateNavigator()
		{
			// The navigator walks the designer nodes starting from RootElement.
			return new XPathNavegators.FormDesignerXPathNavigator(this.RootElement);
		}

		public Jalnora.Common.Collections.IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return XPathNavegators.FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			// Returns the first match, or null when the query matches nothing.
			return (BaseDesignerNode)this.SelectElements(xpath).FirstOrDefault();
		}

		#endregion
	}
}
