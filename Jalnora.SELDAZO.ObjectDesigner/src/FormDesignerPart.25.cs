/*
 * Keeps a KB object's designer node tree, whose root node comes from a generator manager
 * identified only by a stored GUID and resolved from the package's manager registry on each use.
 * SerializeData writes a FormDesignerData element that carries the generator id, the generator
 * version and the root node's XML, all encoded as UTF-8. DeserializeData reads that element back
 * and passes the document to a version adapter when the manager supplies one; otherwise it
 * rebuilds the tree directly. Two lazily created, duplicate-free lists collect objects to remove
 * and objects to update after a save. Metadata changes mark the part dirty and raise an event, and
 * XPath queries run over the tree through a navigator.
 */
using System;
using System.IO;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Navigators;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Configuration;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Common.Collections;
using System.Linq;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using Artech.Packages.Patterns;
using GarmeLin.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		#region Events
		public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;

		public event EventHandler<Jalnora.SELDAZO.ObjectDesigner.Generator.UserMethodCustomizationArgs> OnBeforeSaveUserMethod;
		#endregion

		#region Constructors
		public FormDesignerPart(KBObject kbObject, Guid generatorGuid)
			: this(kbObject)
		{
			// After chaining to the single-argument constructor, this stores the manager's GUID
			// and builds a root node from that manager when none exists yet.
			this.SetGeneratorManager(this.GeneratorManagers.GetManager(generatorGuid));
		}
		#endregion

		#region Public

		#region Objects To Remove

		/// <summary>
		/// The collection is created on the first add, and the Contains check keeps each object in
		/// it only once.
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
		/// This is null until AddObjectToRemove is first called, so callers must check for null.
		/// </summary>
		public BaseCollection<KBObject> ObjectsToRemove
		{
			get { return _ObjectsToRemove; }
		}

		/// <summary>
		/// This empties the existing collection but keeps it; it does nothing when nothing was ever
		/// added.
		/// </summary>
		public void ClearObjetsToRemove()
		{
			if (_ObjectsToRemove != null)
			{
				_ObjectsToRemove.Clear();
			}
		}
		#endregion

		#region Objects to Update After Save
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

		/// <summary>
		/// Like ObjectsToRemove, this stays null until the first AddObjectToUpdateAfterSave.
		/// </summary>
		public BaseCollection<KBObject> ObjectsToUpdateAfterSave
		{
			get { return _ObjectsToUpdateAfterSave; }
		}

		public void ClearObjetsToUpdateAfterSave()
		{
			if (_ObjectsToUpdateAfterSave != null)
			{
				_ObjectsToUpdateAfterSave.Clear();
			}
		}
		#endregion

		internal Guid? GeneratorManagerGuid
		{
			get { return _GeneratormanagerGuid; }
			set { _GeneratormanagerGuid = value; }
		}

		/// <summary>
		/// LoadObjectData runs before the GUID is read; the part is then ignorable when no GUID is
		/// set, for example after DeserializeData finds no GeneratorId attribute.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			LoadObjectData();

			return (!_GeneratormanagerGuid.HasValue);
		}

		/// <summary>
		/// Clearing the GUID makes GeneratorManager return null, so a later SerializeData writes an
		/// empty document.
		/// </summary>
		public void ReleaseObject()
		{
			SetState(Jalnora.Common.Mode.Saved);

			if (_RootNode != null)
			{
				ReleaseObject(_RootNode);
				_RootNode = null;
			}

			this.GeneratorManagerGuid = null;
		}

		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			// The GUID must be set first, because the GeneratorManager property used on the next
			// lines resolves the manager from it.
			this.GeneratorManagerGuid = generatorManager.GeneratorManagerGuid;

			// An existing root node is kept, so calling this again with another manager does not
			// rebuild the tree.
			if (_RootNode == null)
			{
				_RootNode = GeneratorManager.CreateRootNode(this);
				_RootNode.Model.EntityLoaded = true;
			}
		}

		public TData GetSettingsProperties<TData>()
			where TData : BaseDesignerNodeSettings
		{
			return this.GeneratorManager.GetSettingsProperties<TData>(base.Model);
		}

		internal GeneratorManager GetGeneratorManager()
		{
			return GeneratorManager as GeneratorManager;
		}

		public IGeneratorManager GeneratorManager
		{
			get
			{
				// The manager is looked up on every access instead of being cached, and the result
				// is null when no GUID is set.
				if (this.GeneratorManagerGuid.HasValue)
				{
					return GeneratorManagers.GetManager(this.GeneratorManagerGuid.Value);
				}

				return null;
			}
		}

		public IGeneratorManagers GeneratorManagers
		{
			get
			{
				// The registry is this part's package as found in the owning object's model.
				return Package.Get(this.KBObject.Model, this.KBObject.Model.GetPackage(this.Package.Guid)) as IGeneratorManagers;
			}
		}

		/// <summary>
		/// Raises the documnet changed event.
		/// </summary>
		/// <param name="operation"></param>
		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			// The part is marked dirty before handlers run, so they already see it as dirty.
			base.SetDirty();

			if (OnMetadataChange != null)
			{
				OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
			}
		}

		/// <summary>
		/// The result is null when there is no root node; otherwise it holds the root first,
		/// followed by whatever NodesCollection appends, with only direct children or all
		/// descendants depending on recursive.
		/// </summary>
		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			BaseDesignerNodeCollection nodes = null;

			if (RootElement != null)
			{
				nodes = new BaseDesignerNodeCollection();
				nodes.Add(RootElement);

				RootElement.NodesCollection(ref nodes, recursive);
			}

			return nodes;
		}

		#endregion

		#region Overrides
		/// <summary>
		/// Name
		/// </summary>
		public override string Name
		{
			get { return "FormDesignerPart"; }
		}

		public BaseDesignerRootNode RootElement
		{
			get { return _RootNode; }
		}

		/// <summary>
		/// Serializes the FormDesignerPart data.
		/// </summary>
		/// <returns></returns>
		protected override byte[] SerializeData()
		{
			XmlDocument doc = new XmlDocument();

			// An empty document is written without a manager; on load, zero-length data is not
			// parsed, so DeserializeData clears the GUID.
			if (GeneratorManager == null)
			{
				return System.Text.Encoding.UTF8.GetBytes(doc.OuterXml);
			}

			XmlElement dataElement = doc.CreateElement("FormDesignerData");

			XmlAttribute generatorIdAttribute = (XmlAttribute)doc.CreateAttribute("GeneratorId");

			// The "D" format produces the hyphenated form, which the Guid(string) constructor in
			// DeserializeData parses back.
			generatorIdAttribute.Value = GeneratorManager.GeneratorManagerGuid.ToString("D");

			dataElement.Attributes.Append(generatorIdAttribute);

			XmlAttribute generatorVersionAttribute = (XmlAttribute)doc.CreateAttribute("GeneratorVersion");

			generatorVersionAttribute.Value = GetGeneratorManager().GeneratorVersion.ToString();

			dataElement.Attributes.Append(generatorVersionAttribute);

			doc.AppendChild(dataElement);

			// Serialize root element, which also serializes its children
			SerializeDataTo(dataElement, FormDesignerPart.SerializationFormat.Internal);

			return System.Text.Encoding.UTF8.GetBytes(doc.OuterXml);
		}

		/// <summary>
		/// Saves the context to an xml element.
		/// </summary>
		/// <param name="dataElement">Element that will contains the context data.</param>
		/// <param name="format">Serialization format.</param>
		/// <returns>True if the element is not null.</returns>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Needed in order to ensure data serialization")]
		private bool SerializeDataTo(XmlElement dataElement, FormDesignerPart.SerializationFormat format)
		{
			if (dataElement != null)
			{
				XmlElement rootElementTo = (XmlElement)dataElement.AppendChild(dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName));

				// Save listeners are told the root type name before the tree writes itself into
				// the new element.
				GetGeneratorManager().InvokeSaveStarted(RootElement.GetType().FullName);

				RootElement.ToXml(rootElementTo, format);

				return true;
			}

			return false;
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Needed in order to ensure data serialization")]
		protected override void DeserializeData(byte[] data)
		{
			XmlElement formDesignerNodesElement;
			XmlDocument xmlDoc = new XmlDocument();
			// Without a resolver, no external entities or DTDs are fetched while the stored XML
			// loads.
			xmlDoc.XmlResolver = null;

			if (data.Length > 0)
				using (MemoryStream stream = new MemoryStream(data))
				{
					xmlDoc.Load(stream);
				}
			formDesignerNodesElement = (XmlElement)xmlDoc.SelectSingleNode("FormDesignerData");

			//First let's check if we are loading the document from a restore point.  That's why we need to get the generator that was used to save the document.
			XmlAttribute generatorIdAttribute = formDesignerNodesElement == null ? null : (XmlAttribute)formDesignerNodesElement.Attributes["GeneratorId"];

			if (generatorIdAttribute != null)
			{
				// A malformed GeneratorId makes the Guid constructor throw, which stops the load.
				this.GeneratorManagerGuid = new Guid((string)generatorIdAttribute.Value);
			}
			else
			{
				this.GeneratorManagerGuid = null;
				return;
			}

			XmlAttribute generatorVersionAttribute = (XmlAttribute)formDesignerNodesElement.Attributes["GeneratorVersion"];

			Version documentGeneratorVersion;

			// Documents without a GeneratorVersion are treated as written by the fixed version
			// below, so the adapter can still compare versions.
			if (generatorVersionAttribute == null)
			{
				// If we don't have the generator version, we asume the version was 10.8.1.6.
				documentGeneratorVersion = new Version("10.8.1.6");
			}
			else
			{
				documentGeneratorVersion = new Version((string)generatorVersionAttribute.Value);
			}

			Version generatorVersion = (this.GeneratorManager as GeneratorManager).GeneratorVersion;

			IFormDesignerVersionAdapter adapter = GetGeneratorManager().GetDeserializeAdapter() as IFormDesignerVersionAdapter;

			// The adapter receives both the document version and the current generator version and
			// handles loading itself; without an adapter, both versions go unused and the element
			// is read in internal format.
			if (adapter != null)
			{
				adapter.DeserializeData(this, xmlDoc, documentGeneratorVersion, generatorVersion, false);
			}
			else
			{
				DeserializeDataFrom(formDesignerNodesElement, GeneratorManager, FormDesignerPart.SerializationFormat.Internal);
			}
		}

		public bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, FormDesignerPart.SerializationFormat format)
		{
			// At least one child element is required; its first child is the serialized root node.
			if (dataElement != null && dataElement.FirstChild != null)
			{
				List<string> errors = null;
				List<string> warnings = null;
				bool returnValue = false;

				// Model objects looked up while the tree rebuilds are cached only for the duration
				// of this scope.
				using (ScopedModelObjectCache cache = new ScopedModelObjectCache(GenexusApi.Instance.ModelCacheOptions))
				{
					XmlDocument tempDoc = new XmlDocument();
					// The root node XML is deep-copied into its own document so the root node
					// reads a standalone element.
					tempDoc.AppendChild(tempDoc.ImportNode((XmlElement)dataElement.FirstChild, true));
					XmlElement rootElementFrom = (XmlElement)tempDoc.FirstChild;

					if (rootElementFrom != null)
					{
						errors = new List<string>();
						warnings = new List<string>();

						// Any current root node is replaced by a fresh one from the given manager,
						// which then fills itself from the XML.
						this._RootNode = generatorManager.CreateRootNode(this);

						this.RootElement.FromXml(rootElementFrom, FormDesignerPart.SerializationFormat.Internal, ref errors, ref warnings, true);

						returnValue = true;
					}
				}

				return returnValue;
			}

			return false;
		}

		public System.Xml.XPath.XPathNavigator CreateNavigator()
		{
			return new FormDesignerXPathNavigator(this.RootElement);
		}

		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			// The cast throws if the selected item is not a BaseDesignerNode.
			return (BaseDesignerNode)FormDesignerXPathNavigator.SelectSingleElement(this, xpath);
		}
		#endregion

	}
}
