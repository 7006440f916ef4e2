/*
 * Stores a form designer tree as a knowledge-base object part. It records the owning generator
 * manager by Guid, builds the root designer node through that manager's factory, and converts the
 * tree to and from XML bytes. SetGeneratorManager or DeserializeData must set the Guid before
 * GeneratorManager, RootElement or serialization yield anything, because the manager is looked up
 * from the Guid. Saved data wraps the root node's XML in a FormDesignerData element tagged with
 * the generator's id and version. On load, a version that differs from the current one is first
 * handed to the manager as an adapter for conversion.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;


using Jalnora.Common.Extensions;
using Jalnora.Common.Storage;
using Jalnora.Common.Classes;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Reflection;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Cache;
using Jalnora.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Runtime.InteropServices;
using Jalnora.Common.Collections;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		#region Events definition

		/// <summary>
		/// Raised by OnMetadataChanged with this part and the operation that changed the designer.
		/// </summary>
		public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;

		public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;


		#endregion Events definition

		#region Internal Methods

		/// <summary>
		/// Creates the list on first use and skips a KBObject already present, so each object is
		/// queued once.
		/// </summary>
		public void AddObjectToRemove(KBObject kBObject)
		{
			if (_ObjectsToRemove == null)
				_ObjectsToRemove = new BaseCollection<KBObject>();
			if (!_ObjectsToRemove.Contains(kBObject))
				_ObjectsToRemove.Add(kBObject);

		}

		/// <summary>
		/// Null until AddObjectToRemove is first called, so callers must check before enumerating.
		/// </summary>
		public BaseCollection<KBObject> ObjectsToRemove
		{
			get 
			{
				return _ObjectsToRemove;
			}
		}

		/// <summary>
		/// Empties the list but keeps the instance, so ObjectsToRemove stays non-null once created.
		/// </summary>
		public void ClearObjetsToRemove()
		{
			if (_ObjectsToRemove != null)
				_ObjectsToRemove.Clear();

		}

		/// <summary>
		/// Same lazy, duplicate-free queue as AddObjectToRemove, kept separately for objects
		/// handled after save.
		/// </summary>
		public void AddObjectToUpdateAfterSave(KBObject kBObject)
		{
			if (_ObjectsToUpdateAfterSave == null)
				_ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();
			if (!_ObjectsToUpdateAfterSave.Contains(kBObject))
				_ObjectsToUpdateAfterSave.Add(kBObject);
		}

		public BaseCollection<KBObject> ObjectsToUpdateAfterSave
		{
			get
			{
				return _ObjectsToUpdateAfterSave;
			}
		}

		public void ClearObjetsToUpdateAfterSave()
		{
			if (_ObjectsToUpdateAfterSave != null)
				_ObjectsToUpdateAfterSave.Clear();
		}

		#endregion

		#region Internal Properties

		/// <summary>
		/// Identifies the owning generator manager; null means no generator is attached.
		/// </summary>
		internal Guid? GeneratorManagerGuid
		{
			get; set;
		}
		#endregion

		#region Internal Methods

		/// <summary>
		/// True while no Guid is set, as after ReleaseObject or after loading data without a
		/// GeneratorId attribute.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			return (this.GeneratorManagerGuid == null);
		}

		public void ReleaseObject()
		{
			base.ReleaseObject();
			// Clearing the Guid together with the root leaves the part ignorable and without a
			// tree.
			this.GeneratorManagerGuid = null;
			this._RootNode = null;
		}

		/// <summary>
		/// The Guid is set first because the GeneratorManager lookup used to build the new root
		/// depends on it. The previous tree is replaced and the part is marked modified.
		/// </summary>
		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			GeneratorManagerGuid = generatorManager.Guid;
			this.Modified = true;
			_RootNode = (BaseDesignerRootNode)(GeneratorManager.DesignerRootNodeFactory.Create(this));
		}

		/// <summary>
		/// Settings are read through the current manager for this part's model, so a manager must
		/// be attached.
		/// </summary>
		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
		{
			return GeneratorManager.GetSettingsProperties<TData>(this.Model);
		}

		/// <summary>
		/// Returns null when the manager is not the concrete GeneratorManager type.
		/// </summary>
		internal GeneratorManager GetGeneratorManager()
		{
			return GeneratorManager as GeneratorManager;
		}
		#endregion

		#region Public Properties
		public IGeneratorManager GeneratorManager
		{
			get 
			{
				// Looked up again on every access rather than cached, so it follows the current
				// Guid.
				if (GeneratorManagerGuid != null)
					return (IGeneratorManager)GeneratorManagers.FindGeneratorCommandManager(GeneratorManagerGuid.Value);
				else
					return null;
			}
		}

		public IGeneratorManagers GeneratorManagers
		{
			get
			{
				// The package object, fetched by its Guid from the model instance, serves as the
				// registry of generator managers.
				return (IGeneratorManagers)(Md.Instance.GetKBObject(Package.Guid) as Package);
			}

		}
		#endregion

		#region Internal Events
		/// <summary>
		/// Does nothing when no handler is subscribed.
		/// </summary>
		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			if (this.OnMetadataChange != null)
				this.OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
		}
		#endregion

		#region Designer Selection Elements

		/// <summary>
		/// The root comes first, then NodesCollection appends to the same list with the recursive
		/// flag passed through. The list is empty when there is no root.
		/// </summary>
		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			var nodes = new BaseDesignerNodeCollection();
			if (RootElement != null)
			{
				nodes.Add(RootElement);
				RootElement.NodesCollection(ref nodes, recursive);
			}
			return nodes;
		}
		#endregion

		#region BaseObject Overrides

		public override string Name
		{
			get
			{
				return "FormDesignerPart";
			}
		}

		public BaseDesignerRootNode RootElement
		{
			get
			{
				return _RootNode;
			}
		}

		/// <summary>
		/// Without a generator manager nothing is appended, so the bytes hold an empty document and
		/// a later load finds no FormDesignerData element.
		/// </summary>
		protected override byte[] SerializeData()
		{
			XmlDocument doc = new XmlDocument();

			XmlElement formDesignerElement = (XmlElement)doc.CreateElement("FormDesignerData");

			if (GeneratorManager != null)
			{
				SerializeDataTo(formDesignerElement, SerializationFormat.Internal);
				XmlAttribute GeneratorIdAttr = doc.CreateAttribute("GeneratorId");
				// The "D" format gives hyphenated hex digits, which new Guid parses back on load.
				GeneratorIdAttr.Value = GeneratorManager.Guid.ToString("D");
				formDesignerElement.Attributes.Append(GeneratorIdAttr);
				XmlAttribute GeneratorVersionAttr = doc.CreateAttribute("GeneratorVersion");
				GeneratorVersionAttr.Value = GetGeneratorManager().Version.ToString();
				formDesignerElement.Attributes.Append(GeneratorVersionAttr);

				doc.AppendChild(formDesignerElement);
			}

			return doc.Serialize();
		}

		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			if (dataElement != null)
			{
				// The child element is named after the root node's full type name.
				// DeserializeDataFrom reads the first child without checking that name.
				XmlElement formDesignerElement = (XmlElement)dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
				RootElement.ToXml(formDesignerElement, format);
				dataElement.AppendChild(formDesignerElement);
				return true;

			}

			return false;
		}

		protected override void DeserializeData(byte[] data)
		{
			// Data without a FormDesignerData element leaves the part unchanged.
			XmlElement formDesignerElement = (XmlElement)XmlDocumentExtensions.Deserialize(data).SelectSingleElement("FormDesignerData");
			if (formDesignerElement != null)
			{

				if (formDesignerElement.GetAttributeNode("GeneratorId") != null)
				{
					XmlAttribute generatorGuidAttr = formDesignerElement.GetAttributeNode("GeneratorId");
					GeneratorManagerGuid = new Guid(generatorGuidAttr.Value);

					var currentVersion = GetGeneratorManager().Version;
					XmlAttribute generatorVersionAttr = formDesignerElement.GetAttributeNode("GeneratorVersion");

					// Data saved without a GeneratorVersion attribute is treated as this fixed
					// version. It is converted whenever that version differs from the current one.
					var generatorVersion = (generatorVersionAttr != null) ? new Version(generatorVersionAttr.Value) : new Version("10.8.1.6");
				        var versionAdapter = (IFormDesignerVersionAdapter)GetGeneratorManager();

					if (versionAdapter != null && generatorVersion != currentVersion)
					{
						// The element is imported into a standalone document so the adapter can
						// rewrite it. The converted FormDesignerData element is then selected
						// again from that document.
						XmlDocument formDesignerFullDocument = new XmlDocument();
						XmlNode e = formDesignerFullDocument.ImportNode(formDesignerElement, true);
						formDesignerFullDocument.AppendChild(e);
						versionAdapter.Convert(formDesignerFullDocument, generatorVersion, currentVersion);
						formDesignerElement = (XmlElement)formDesignerFullDocument.SelectSingleElement("FormDesignerData");

						DeserializeDataFrom(formDesignerElement, this.GeneratorManager, SerializationFormat.Internal);
					}
					else
					{
						DeserializeDataFrom(formDesignerElement, this.GeneratorManager, SerializationFormat.Internal);
					}

				}
				else
				{
					// Data without a GeneratorId makes the part ignorable and skips building a
					// tree.
					GeneratorManagerGuid = null;
				}
			}
		}

		private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			if ((dataElement != null) && (dataElement.FirstChild != null))
			{
				XmlDocument propertyDocument;
				// A model object cache scoped to this part is held while the tree is rebuilt and
				// disposed afterwards.
				using (ScopedModelObjectCache cache = new ScopedModelObjectCache(ModelObjectCacheServiceBase.BuildOption(this)))
				{
					propertyDocument = new XmlDocument();
					// Only the first child, the serialized root node, is copied into its own
					// document before parsing.
					XmlNode e = propertyDocument.ImportNode((XmlElement)dataElement.FirstChild, true);
					propertyDocument.AppendChild(e);

					XmlElement formDesignerElement = (XmlElement)propertyDocument.FirstChild;
					if (formDesignerElement != null)
					{
						List<string> relations = new List<string>();
						List<string> errors = new List<string>();

						// A fresh root from the given manager's factory replaces any earlier tree
						// before FromXml fills it.
						_RootNode = (BaseDesignerRootNode)(generatorManager.DesignerRootNodeFactory.Create(this));
						RootElement.FromXml(formDesignerElement, SerializationFormat.Internal, ref relations, ref errors, true);
						return true;
					}
				}
			}
			return false;
		}
		#endregion

		#region IXPathNavigable implementation
		public XPathNavigator CreateNavigator()
		{
			// The navigator walks the designer node tree starting at RootElement.
			return (XPathNavigator)new FormDesignerXPathNavigator(this.RootElement);
		} //CreateNavigator

		public IBaseCollection<global::Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode> SelectElements(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		public global::Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode SelectSingleElement(string xpath)
		{
			return FormDesignerXPathNavigator.SelectSingleElement(this, xpath);
		}
		#endregion
    }
}
