/*
 * Keeps a form designer's node tree for a knowledge-base object and turns it to and from XML. The
 * tree is tied to a generator manager through a stored Guid, and that manager builds the root
 * node, serializes it and supplies settings. When the part is saved, a FormDesignerData element is
 * written holding the root's XML plus the generator id and version. When it is loaded, the version
 * is read back and an adapter upgrades older data before and after the tree is rebuilt. The part
 * also queues objects to remove and objects to update after save, and it exposes XPath navigation
 * over the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Runtime.InteropServices;

using Jalnora.Common;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Common.Collections;

using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Cache;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
  
namespace Jalnora.SELDAZO.ObjectDesigner 
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description ="Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{		
		public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
		public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

		
		/// <summary>
		/// Runs the single-argument constructor first, then looks up the manager by Guid and builds
		/// a fresh root node for it.
		/// </summary>
		public FormDesignerPart(KBObject kbObject, Guid generatorGuid)
			: this(kbObject)
		{
			this.SetGeneratorManager(this.GeneratorManagers[generatorGuid]);
		}

		/// <summary>
		/// Creates the pending-removal collection lazily and skips duplicates, so each object is
		/// queued at most once.
		/// </summary>
		public void AddObjectToRemove(KBObject kBObject)		
		{
			if(_ObjectsToRemove == null)			
				_ObjectsToRemove = new BaseCollection<KBObject>();

			if(!_ObjectsToRemove.Contains(kBObject))			
				_ObjectsToRemove.Add(kBObject);			
		}
		
		/// <summary>
		/// Stays null until the first object is queued, so callers must handle a null collection.
		/// </summary>
		public BaseCollection<KBObject> ObjectsToRemove { get { return _ObjectsToRemove; } }

		public void ClearObjetsToRemove()
		{
			if(_ObjectsToRemove != null)
				_ObjectsToRemove.Clear();
		}

		/// <summary>
		/// Uses the same lazy-create and skip-duplicate rule as the removal queue.
		/// </summary>
		public void AddObjectToUpdateAfterSave(KBObject kBObject)
		{
			if(_ObjectsToUpdateAfterSave == null)			
				_ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();

			if(!_ObjectsToUpdateAfterSave.Contains(kBObject))			
				_ObjectsToUpdateAfterSave.Add(kBObject);			
		}

		public BaseCollection<KBObject> ObjectsToUpdateAfterSave { get { return _ObjectsToUpdateAfterSave; } }

		public void ClearObjetsToUpdateAfterSave()
		{
			if(_ObjectsToUpdateAfterSave != null)
				_ObjectsToUpdateAfterSave.Clear();
		}

		internal Nullable<Guid> GeneratorManagerGuid { get; set; }

		/// <summary>
		/// Reloads the stored data first, so the answer reflects whether the saved XML named a
		/// generator rather than the in-memory state.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			this.ReloadPart();
			return (this.GeneratorManagerGuid == null);
		}


		/// <summary>
		/// Clears the root node and the generator Guid, so the GeneratorManager property returns
		/// null and serialization writes an empty document until a manager is set again.
		/// </summary>
		public void ReleaseObject()
		{			
			base.ReleaseObject();                        
			this._RootNode = null;
			this.GeneratorManagerGuid = null;
			if (this.Model != null)
				this.Model.Load(Mode.None);
		}

		/// <summary>
		/// The Guid must be assigned before the root is created, because the GeneratorManager
		/// property used on the next line resolves through that Guid.
		/// </summary>
		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			this.GeneratorManagerGuid = generatorManager.GetGuid();
			this._RootNode = (BaseDesignerRootNode)GeneratorManager.CreateRootNode(this);
		}

		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
        {
			return GeneratorManager.GetSettingsProperties<TData>(Model);
        }

		internal GeneratorManager GetGeneratorManager()
		{
			return GeneratorManager as GeneratorManager;
		}

		/// <summary>
		/// Returns null whenever no Guid is stored, for example after release or after loading data
		/// without a GeneratorId attribute.
		/// </summary>
		public IGeneratorManager GeneratorManager
		{
			get
			{				
				if (this.GeneratorManagerGuid != null)
					return GeneratorManagers[(Guid)GeneratorManagerGuid];
				else
					return null;
			}			
		}

		public IGeneratorManagers GeneratorManagers
		{ 
			get
			{
				return this.Package.Component(IGeneratorManagersRepository.GUID).ComponentObject as IGeneratorManagers;
			}
		}

		/// <summary>
		/// Marks the part's properties as modified before notifying listeners, so handlers already
		/// see a dirty part.
		/// </summary>
		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			this.SetModified(Modification.Properties, null);

			if (this.OnMetadataChange != null)
				this.OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
		}


		/// <summary>
		/// The root comes first, followed by whatever NodesCollection appends, which covers deeper
		/// levels only when recursive is true. Without a root the list is empty.
		/// </summary>
		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			BaseDesignerNodeCollection list = new BaseDesignerNodeCollection();
			if (this.RootElement != null)
			{
				list.Add(this.RootElement);
				this.RootElement.NodesCollection(ref list,recursive);
			}			
			return list;
		}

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
				return this._RootNode;
			}
		}

		/// <summary>
		/// With no generator manager, the document has no root element and is serialized empty,
		/// which DeserializeData later reads as having no generator.
		/// </summary>
		protected override byte[] SerializeData()
		{
			XmlDocument doc = new XmlDocument();
			if (this.GeneratorManager == null)
				return doc.ToByteArray();

			XmlElement dataElement = (XmlElement)doc.CreateElement("FormDesignerData");

			SerializeDataTo(dataElement, SerializationFormat.Internal);
			doc.AppendChild(dataElement);

			XmlAttribute GeneratorIdAttribute = doc.CreateAttribute("GeneratorId");
			GeneratorIdAttribute.Value = this.GeneratorManager.GetGuid().ToString("D");
			dataElement.Attributes.Append(GeneratorIdAttribute);

			XmlAttribute GeneratorVersionAttribute = doc.CreateAttribute("GeneratorVersion");
			GeneratorVersionAttribute.Value = this.GetGeneratorManager().GetGeneratorVersion().ToString();
			dataElement.Attributes.Append(GeneratorVersionAttribute);

			return doc.ToByteArray();
		}
		
		/// <summary>
		/// The child element is named after the root node's full runtime type name. This code
		/// assumes RootElement is not null.
		/// </summary>
		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{					
			if (dataElement == null)
				return false;

			XmlElement rootDataElement = (XmlElement)dataElement.OwnerDocument.CreateElement(this.RootElement.GetType().FullName);
			this.GeneratorManager.LoadError(this.RootElement.GetType().FullName);
			this.RootElement.ToXml(rootDataElement, format);

			dataElement.AppendChild(rootDataElement);
			return true;
		}
		
		/// <summary>
		/// A missing FormDesignerData element or a missing GeneratorId attribute leaves the part
		/// without a generator, so ShouldIgnorePart returns true.
		/// </summary>
		protected override void DeserializeData(byte[] data)
		{
			XmlElement dataElement = (XmlElement)XmlDocumentExtensions.FromByteArray(data, null).SelectSingleNode("FormDesignerData");
			if (dataElement == null)
			{
				GeneratorManagerGuid = null;
				return;
			}

			// Works on an imported copy, so the version adapter can rewrite the XML without
			// touching the source document.
			XmlDocument dataDocument = new XmlDocument();
			dataDocument.AppendChild(dataDocument.ImportNode(dataElement, true));

			var GeneratorManagerIdAttribute = dataElement.GetAttributeNode("GeneratorId");

			if (GeneratorManagerIdAttribute != null)
			{
				GeneratorManagerGuid = new Guid(GeneratorManagerIdAttribute.Value);

				Version generatorVersion, currentGeneratorVersion;
				currentGeneratorVersion = this.GetGeneratorManager().GetGeneratorVersion();

				var GeneratorVersionAttribute = dataElement.GetAttributeNode("GeneratorVersion");

				if (GeneratorVersionAttribute != null)
				{
					generatorVersion = new Version(GeneratorVersionAttribute.Value);
				}
				else
				{
					//If the XML does not have detailed information about the generator version, it means that the FD has never been opened.
					//So we assume it comes from version 10.0 ATU2.
					generatorVersion = new Version("10.8.1.6");
				}

				IFormDesignerVersionAdapter versionAdapter = this.GetGeneratorManager().CreateVersionAdapter();

				// Upgrades run only when the stored version is older. For example, stored 1.0
				// against current 2.0 triggers both adapter passes, while equal versions skip
				// both.
				if (versionAdapter != null && generatorVersion < currentGeneratorVersion)
				{
					versionAdapter.AdaptToLatestVersion(dataDocument, generatorVersion, currentGeneratorVersion, this.Model);
					// The adapter may have replaced nodes, so the element is selected again from
					// the adapted document.
					dataElement = (XmlElement)dataDocument.SelectSingleNode("FormDesignerData");
				}

				this.DeserializeDataFrom(dataElement, GeneratorManager, SerializationFormat.Internal);

				if (versionAdapter != null && generatorVersion < currentGeneratorVersion)
				{
					// This second pass works on the rebuilt part itself, because some changes can
					// only be made once the node tree exists.
					versionAdapter.AdaptToLatestVersion(this, dataDocument, generatorVersion, currentGeneratorVersion, false);
				}
			}
			else
			{				
				GeneratorManagerGuid = null;
			}
			
		}
		
		/// <summary>
		/// Only the first child of dataElement is parsed, as the serialized root. The method
		/// returns true when that child is an element and a new root was built from it through the
		/// given manager.
		/// </summary>
		public bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			bool deserialized = false;
			if (dataElement != null)
			{
				if (dataElement.FirstChild != null)
				{
					// The scoped cache stays open while the whole tree is parsed and is disposed
					// once parsing finishes.
					using (ScopedModelObjectCache cache = new ScopedModelObjectCache(this.KBObject.Model))
					{
						XmlDocument xmlDoc = new XmlDocument();
						xmlDoc.AppendChild(xmlDoc.ImportNode((XmlElement)dataElement.FirstChild, true));

						XmlElement child = xmlDoc.FirstChild as XmlElement;

						if (child != null)
						{
							deserialized = true;
							var errors = new List<string>();
							List<string> warnings = new List<string>();

							this._RootNode = (BaseDesignerRootNode)generatorManager.CreateRootNode(this);

							RootElement.FromXml(child, SerializationFormat.Internal, ref errors, ref warnings, true);
						}
					}
				}
			}
			return deserialized;
		}

		/// <summary>
		/// Navigation starts at the current root, so it reflects whatever tree was last built or
		/// deserialized.
		/// </summary>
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
			return (BaseDesignerNode)FormDesignerXPathNavigator.SelectSingleElement(this, xpath);
		}
	}
}
