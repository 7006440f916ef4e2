/*
 * Holds a designer tree whose root node is built by a generator manager, found through a stored
 * generator Guid. Serializing writes the root node's XML inside a FormDesignerData element stamped
 * with the generator Guid and version. Deserializing reads the Guid back and rebuilds the root
 * node. When the stored data is older than the running generator and an adapter exists, the
 * imported document is then passed to that adapter. Two lazily created collections hold objects to
 * remove and objects to update after save, and metadata changes notify listeners before
 * advertising a content modification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

using Artech.Common;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Entity;
using Artech.Udm.Framework.Exceptions;
using Artech.Udm.Framework.Models;
using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.BL.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;

using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder",
		Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
		public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

		#region Private Methods
		private BaseCollection<KBObject> _ObjectsToRemove;

		/// <summary>
		/// Creates the collection on first use and skips an object it already contains, so each
		/// object is listed once; ObjectsToRemove returns null until the first call.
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

		public BaseCollection<KBObject> ObjectsToRemove
		{
			get
			{
				return _ObjectsToRemove;
			}
		}

		/// <summary>
		/// Empties the list but keeps the instance; before any add it does nothing and
		/// ObjectsToRemove stays null.
		/// </summary>
		public void ClearObjetsToRemove()
		{
			if (_ObjectsToRemove != null)
			{
				_ObjectsToRemove.Clear();
			}
		}

		private BaseCollection<KBObject> _ObjectsToUpdateAfterSave;

		/// <summary>
		/// Follows the same lazy-create, no-duplicate rule as AddObjectToRemove, for a separate
		/// list.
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
			{
				_ObjectsToUpdateAfterSave.Clear();
			}
		}

		/// <summary>
		/// Null means no generator is bound: GeneratorManager then returns null and SerializeData
		/// writes an empty document.
		/// </summary>
		Nullable<Guid> _GeneratormanagerGuid = null;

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

		/// <summary>
		/// Calls TryDeserialize before testing the Guid; the part counts as ignorable whenever no
		/// generator Guid is set afterwards.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			TryDeserialize();

			return !_GeneratormanagerGuid.HasValue;
		}

		/// <summary>
		/// The Guid and root node are cleared before the change is raised, so listeners see
		/// GeneratorManager and RootElement as null; the content modification is still advertised.
		/// </summary>
		public void ReleaseObject()
		{
			GeneratorManagerGuid = null;
			UnregisterEvents();
			_RootNode = null;
			OnMetadataChanged(null);
		}
		
		/// <summary>
		/// When a Guid is already set and the object has a model, the stored data decides the
		/// generator and the argument's Guid is not used; otherwise the argument's Guid is taken.
		/// </summary>
		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			if (GeneratorManagerGuid.HasValue && KBObject.Model != null)
			{
				TryDeserialize();
			}
			else
			{
				this.GeneratorManagerGuid = generatorManager.Guid;
			}
				
			// In both branches a new root node from the resolved manager replaces the current one,
			// including any tree that TryDeserialize built.
			UnregisterEvents();
			_RootNode = GeneratorManager.CreateRootNode(this);
		}

		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
		{
			return GeneratorManager.GetSettingsProperties<TData>(this.Model);
		}

		internal GeneratorManager GetGeneratorManager()
		{
			return GeneratorManager as GeneratorManager;
		}

		/// <summary>
		/// Resolved through the package's generator definitions on every access; null when either
		/// the definitions or the Guid is missing.
		/// </summary>
		public IGeneratorManager GeneratorManager
		{
			get
			{
				return GeneratorManagers != null && GeneratorManagerGuid.HasValue ? GeneratorManagers.GetGeneratorForPart(GeneratorManagerGuid.Value) : null;
			}
		}

		public IGeneratorManagers GeneratorManagers
		{
			get
			{
				return this.KBObject.Repository.GetGeneratorsDefinition(this.Package.Guid) as IGeneratorManagers;
			}
		}

		/// <summary>
		/// Listeners are notified first, and the modification is advertised even when no handler is
		/// attached.
		/// </summary>
		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			if (this.OnMetadataChange != null)
				this.OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));

			AdvertiseModification(Modification.Content, null);
		}
		#endregion

		/// <summary>
		/// The root comes first, followed by whatever NodesCollection appends; the result is empty
		/// when there is no root.
		/// </summary>
		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			BaseDesignerNodeCollection elements = new BaseDesignerNodeCollection();

			if (RootElement != null)
			{
				elements.Add(RootElement);
				RootElement.NodesCollection(ref elements, recursive);
			}
			return elements;
		}

		public override string Name
		{
			get { return "FormDesignerPart"; }
		}

		public BaseDesignerRootNode RootElement
		{
			get { return _RootNode; }
		}

		#region Serializing

		/// <summary>
		/// Without a generator the output is the XML of an empty document; otherwise
		/// FormDesignerData holds the root node XML plus GeneratorId in hyphenated "D" form and
		/// GeneratorVersion.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "switch",
			Justification = "It has to be with this name according to the backward compatibility")]
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Artech.SELDAZO.ObjectDesigner.FormDesignerPart.SerializeDataTo(System.Xml.XmlElement,Artech.SELDAZO.ObjectDesigner.FormDesignerPart+SerializationFormat)",
			Justification = "In this context the response of the synchronization is not going to be used")]
		protected override byte[] SerializeData()
		{
			XmlDocument doc = new XmlDocument();
			if (GeneratorManager != null)
			{
				XmlElement dataElement = doc.CreateElement("FormDesignerData");
				SerializeDataTo(dataElement, SerializationFormat.Internal);
				doc.AppendChild(dataElement);
				XmlAttribute guidAttr = doc.CreateAttribute("GeneratorId");
				guidAttr.Value = GeneratorManager.Guid.ToString("D");
				dataElement.Attributes.Append(guidAttr);
				XmlAttribute versionAttr = doc.CreateAttribute("GeneratorVersion");
				versionAttr.Value = GetGeneratorManager().Version.ToString();
				dataElement.Attributes.Append(versionAttr);
			}
			return doc.OuterXml.GetBytes();
		}

		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			if (dataElement == null)
			{
				return false;
			}
			// The child element is named after the root node's full type name; DeserializeDataFrom
			// reads the first child without checking that name.
			XmlElement rootElement = dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
			RootElement.ToXml(rootElement, format);
			dataElement.AppendChild(rootElement);
			return true;
		}
	   
		protected override void DeserializeData(byte[] data)
		{
			// Takes the FormDesignerData element and imports a copy into a separate document
			// before anything else, so a migration can work on its own document.
			XmlElement dataElement = (XmlElement)GetXmlDesignerata(data, null).SelectSingleNode("FormDesignerData");
			XmlDocument dataXML = new XmlDocument();
			dataXML.AppendChild(dataXML.ImportNode(dataElement, true));

			// A missing GeneratorId clears the Guid and stops without building a tree, which makes
			// ShouldIgnorePart return true.
			if (dataElement.SafeAttributeValue("GeneratorId") == null)
			{
				GeneratorManagerGuid = null;
				return;
			}
			XmlAttribute guidAttribute = dataElement.GetAttributeNode("GeneratorId");
			GeneratorManagerGuid = new Guid(guidAttribute.Value);

			// This must follow the Guid assignment, because GetGeneratorManager resolves the
			// manager through that Guid.
			Version serializedGeneratingwithVersion = this.GetGeneratorManager().Version;
			XmlAttribute sourceVersion = dataElement.GetAttributeNode("GeneratorVersion");
			Version dataGeneratingVersion = (sourceVersion != null ? new Version(sourceVersion.Value) : new Version("10.8.1.6"));

			// Get the version interop
			IFormDesignerVersionAdapter versionLayerInterop = this.GetGeneratorManager().GetVersionAdapter();
			// The migration adapter runs only when the stored GeneratorVersion is older than the running
			// generator's version; data from the same version is loaded without it. Data with no
			// GeneratorVersion attribute is treated as version 10.8.1.6.
			bool updateVersion = versionLayerInterop != null && dataGeneratingVersion < serializedGeneratingwithVersion;
			if (updateVersion)
			{
				// When migrating, the tree is read from the imported copy, so the adapter receives
				// the same document the tree was loaded from.
				dataElement = (XmlElement)dataXML.SelectSingleNode("FormDesignerData");
			}
			DeserializeDataFrom(dataElement, GeneratorManager, SerializationFormat.Internal);
			if (updateVersion)
			{
				versionLayerInterop.UpdateVersion(this, dataXML, dataGeneratingVersion, serializedGeneratingwithVersion, false);
			}
		}

		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Artech.SELDAZO.ObjectDesigner.FormDesignerPart.DeserializeDataFrom(System.Xml.XmlElement,System.Int32,Artech.SELDAZO.ObjectDesigner.FormDesignerPart+SerializationFormat)",
			Justification = "In this context the response of the synchronization is not going to be used")]
		[SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "switch",
			Justification = "It has to be with this name according to the backward compatibility")]
		private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			// Returns false with no child, leaving the current root node unchanged.
			if (dataElement == null || dataElement.FirstChild == null)
			{
				return false;
			}

			// KB specific cache to avoid problems with the ModelCache
			ScopedModelObjectCache cache = new ScopedModelObjectCache(CachesFactory.GetFormDesignerPartSerializerCacheOptions(this));
			// The scoped cache is disposed in finally, whether FromXml returns or throws.
			try
			{
				XmlDocument doc = new XmlDocument();
				// Only the first child is imported into a fresh document; the root node is
				// replaced only once that element exists.
				doc.AppendChild(doc.ImportNode(dataElement.FirstChild, true));
				XmlElement rootElement = (XmlElement)doc.FirstChild;
				if (rootElement != null)
				{
					_RootNode = generatorManager.CreateRootNode(this);
					List<String> installedKBObjectSources = new List<string>(); // We have to pass the list of the installed KBObjectSources
					List<String> attributesDeSerialized = new List<string>();
					// Both lists start empty and are passed by reference; their contents are not
					// read after the call.
					RootElement.FromXml(rootElement, SerializationFormat.Internal, ref installedKBObjectSources, ref attributesDeSerialized, true);
					return true;
				}
			}
			finally
			{
				if (cache != null)
					cache.Dispose();
			}
			return false;
		}

		#endregion //Serializing

		#region XPath
		/// <summary>
		/// The navigator starts at RootElement, which is null until a generator manager has built a
		/// root.
		/// </summary>
		public XPathNavigator CreateNavigator()
		{
			return new FormDesignerXPathNavigator(this.RootElement);
		}

		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		/// <summary>
		/// Returns the first matching node, or null when nothing matches.
		/// </summary>
		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements(this, xpath).FirstOrDefault();
		}
		#endregion
	}
}
