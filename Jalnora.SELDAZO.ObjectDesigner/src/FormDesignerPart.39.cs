/*
 * Keeps a tree of designer nodes for a knowledge-base object part and stores it as XML. A
 * generator manager, found by Guid in the package's registry on every access, builds the root node
 * in SetGeneratorManager or DeserializeData. SerializeData writes the node hierarchy under a
 * FormDesignerData element, with GeneratorId and GeneratorVersion attributes. DeserializeData
 * reads these back and runs a version adapter around parsing when the stored and current generator
 * versions differ. The part also keeps two lazily created lists of objects, to remove and to
 * update after save, that hold no duplicates.
 */
using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Artech.Udm.Framework.Entity;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.ObjectDesigner
{	
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description="Designer")]
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, Jalnora.Architecture.Common.Objects.IOptionalPart, Jalnora.Architecture.Common.Objects.ISource
	{
		public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
		public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;
		/// <summary>
		/// The collection is created on first use, and an object already in it is not added again.
		/// </summary>
		public void AddObjectToRemove(KBObject kBObject)
		{
			if(_ObjectsToRemove==null)
				_ObjectsToRemove=new BaseCollection<KBObject>();
			if (!_ObjectsToRemove.Contains(kBObject))
				_ObjectsToRemove.Add(kBObject);
			
		}
		
		/// <summary>
		/// Returns null until the first AddObjectToRemove. Clearing empties the collection but
		/// keeps it, so it is never null again.
		/// </summary>
		public BaseCollection<KBObject> ObjectsToRemove
		{
			get 
			{
				return _ObjectsToRemove;
			}
		}
		
		public void ClearObjetsToRemove()
		{
			if (_ObjectsToRemove!=null)
				_ObjectsToRemove.Clear();
		}
					
		/// <summary>
		/// Same pattern as AddObjectToRemove: created lazily, with duplicates skipped by Contains.
		/// </summary>
		public void AddObjectToUpdateAfterSave(KBObject kBObject)
		{
			if (_ObjectsToUpdateAfterSave==null)
				_ObjectsToUpdateAfterSave=new BaseCollection<KBObject>();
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
			if (_ObjectsToUpdateAfterSave!=null)
				_ObjectsToUpdateAfterSave.Clear();
		}
		
		/// <summary>
		/// Null means the part is bound to no generator. GeneratorManager then returns null, and
		/// SerializeData writes no designer data.
		/// </summary>
		internal Guid? GeneratorManagerGuid { get; set; }

		/// <summary>
		/// DeserializeData sets GeneratorManagerGuid, so the part's data is loaded before the
		/// check.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			EnsureDataLoaded();
			return !GeneratorManagerGuid.HasValue;
		}
		
		public void ReleaseObject()
		{			
			// The hierarchy is released only when both Model and a root exist. The callback
			// actions it collects are discarded.
			if (Model != null && RootElement != null)
			{
				System.Collections.Generic.List<string> callbackActions = new System.Collections.Generic.List<string>();
				RootElement.ReleaseElementHierarchy(ref callbackActions);
			}			
							
			// After this, GeneratorManager returns null until SetGeneratorManager or a new
			// deserialize binds the part again.
			_RootNode = null;
			GeneratorManagerGuid = null;
		}

		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			// The Guid is set before the root is created, so GeneratorManager already resolves to
			// this manager while the node is built.
			GeneratorManagerGuid = generatorManager.Guid;
			_RootNode = generatorManager.CreateRootNode(this);
		}
		
		public TData GetSettingsProperties<TData>() where TData:BaseDesignerNodeSettings
		{
			return GeneratorManager.GetSettingsProperties<TData>(Model);
		}
		
		internal GeneratorManager GetGeneratorManager()
		{
			return GeneratorManager as GeneratorManager;
		}
		
		public IGeneratorManager GeneratorManager
		{
			get
			{
				// Not cached: each access looks up the manager in the registry again, and returns
				// null if the Guid is unset.
				if (GeneratorManagerGuid.HasValue)
				{
					return GeneratorManagers.GetGeneratorManager(GeneratorManagerGuid.Value);
				}
				return null;
			}
		}
		
		public IGeneratorManagers GeneratorManagers
		{
			get
			{
				return (PackageManager.Instance.GetPackage(Package.Guid) as Package).GeneratorManagers;
			}
		}
		
		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			// SaveData runs before subscribers are notified. With no Model the save is skipped,
			// but the event is still raised.
			if (Model!=null)
				SaveData(Modification.ModifyDependent, null);
			if (OnMetadataChange!=null)
				OnMetadataChange(this,new OnMetadataChangeArgs(this,operation));
		}

		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{			
			// The root comes first, followed by the nodes NodesCollection appends. With no root
			// the collection is empty.
			BaseDesignerNodeCollection collection = new BaseDesignerNodeCollection();
			if (RootElement != null)
			{
				collection.Add(RootElement);
				RootElement.NodesCollection(ref collection, recursive);
			}
			return collection;
		}
		
		#region "Properties"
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
		
		#endregion
		
		#region Serialization methods
		
		protected override byte[] SerializeData()
		{

			XmlDocument xmlDoc = new XmlDocument();
			XmlElement dataElement = (XmlElement)xmlDoc.CreateElement("FormDesignerData");

			// Without a generator manager the data element is never appended, so the bytes hold an
			// empty document with no attributes.
			if (GeneratorManager != null)
			{
				SerializeDataTo(dataElement, SerializationFormat.Internal);
				xmlDoc.AppendChild(dataElement);

				XmlAttribute genIdAttribute = (XmlAttribute)xmlDoc.CreateAttribute("GeneratorId");
				genIdAttribute.Value = GeneratorManager.Guid.ToString("D");
				dataElement.Attributes.Append(genIdAttribute);

				XmlAttribute genVersionAttribute = (XmlAttribute)xmlDoc.CreateAttribute("GeneratorVersion");
				genVersionAttribute.Value = GetGeneratorManager().Version.ToString();
				dataElement.Attributes.Append(genVersionAttribute);
			}
			return Utils.StringToByteArray(xmlDoc.OuterXml);

		}
		
		/// <summary>
		/// The child element is named after the root node's runtime type. The manager ensures
		/// settings for that type name before the hierarchy is written. Returns false only when
		/// dataElement is null.
		/// </summary>
		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			if (dataElement != null)
			{
				XmlElement designerElement = (XmlElement)dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
				GeneratorManager.EnsureDesignerSettings(RootElement.GetType().FullName);
				RootElement.SerializeElementHierarchyTo(designerElement, format);
				dataElement.AppendChild(designerElement);
				return true;
			}
			return false;
		}
		
		protected override void DeserializeData(byte[] data)
		{			
			// Empty or null data leaves the root node and the Guid as they were.
			if (data == null || data.Length == 0)
				return;
			
			XmlDocument docDesignerData = new XmlDocument();
			docDesignerData.LoadXml(GetDeserializeDataString(data, null));
			XmlElement dataElement = (XmlElement)docDesignerData.SelectSingleNode("FormDesignerData");
					
			XmlAttribute genIdAttribute = dataElement.GetAttributeNode("GeneratorId");

			if (genIdAttribute != null)
			{
				GeneratorManagerGuid = new Guid(genIdAttribute.Value);
			}
			else
			{
				// Without GeneratorId the part becomes unbound and no root node is rebuilt.
				GeneratorManagerGuid = null;
				return;
			}
			
			// The version of the currently registered manager. It stays null if the stored Guid is
			// not in the registry.
			Version genVersionForRegeneration = null;
			if (GeneratorManager != null)
				genVersionForRegeneration = ((GeneratorManager) GeneratorManager).Version;
			
			XmlAttribute genVersionAttribute = dataElement.GetAttributeNode("GeneratorVersion");
			Version genVersion = new Version("10.8.1.6"); //Assumes that if we dont have genVersion attribute, we have selected a version earlier than 10.8.1.7
			if (genVersionAttribute != null)
				genVersion = new Version(genVersionAttribute.Value);
			
			// Only managers implementing IFormDesignerVersionAdapter take part. BeforeDeserialize
			// may rewrite the document, so FormDesignerData is selected again afterwards.
			IFormDesignerVersionAdapter adapter = GetGeneratorManager() as IFormDesignerVersionAdapter;
			if (adapter != null && IsGeneratorVersionChanged(genVersion, genVersionForRegeneration))
			{
				adapter.BeforeDeserialize(docDesignerData, genVersion, genVersionForRegeneration);
				dataElement = (XmlElement)docDesignerData.SelectSingleNode("FormDesignerData");
			}
			DeserializeDataFrom(dataElement, GeneratorManager, SerializationFormat.Internal);
			// AfterDeserialize runs on the already built tree, with the same version pair as the
			// earlier check.
			if (adapter != null && IsGeneratorVersionChanged(genVersion, genVersionForRegeneration))
			{
				adapter.AfterDeserialize(this, docDesignerData, genVersion, genVersionForRegeneration, false);
			}
		}
		
		/// <summary>
		/// Replaces any existing root node. Returns false when the data element has no child.
		/// </summary>
		private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			if (dataElement != null && dataElement.FirstChild != null)
			{			
				using (ScopedModelObjectCache cache = new  ScopedModelObjectCache(ModelObjectCache.CreateOptions(Model)))
				{
					// The first child is imported into its own document, so FromXml receives a
					// standalone root element. The model object cache is scoped to this parse.
					XmlDocument doc = new XmlDocument();
					doc.AppendChild(doc.ImportNode(dataElement.FirstChild, true));
					XmlElement elem = (XmlElement)doc.FirstChild;
					if (elem != null)
					{
						List<string> hints = new List<string>();
						List<string> callbackActions = new List<string>();
						_RootNode = generatorManager.CreateRootNode(this);
						// The hints and callback actions gathered while parsing are not used
						// afterwards.
						RootElement.FromXml(elem, SerializationFormat.Internal, ref hints, ref callbackActions, true);
						return true;
					}
				}
			}
			return false;
		}
#endregion
		
		#region IXPathNavigable implementation
		/// <summary>
		/// The navigator walks the designer node tree from RootElement instead of raw XML.
		/// </summary>
		public XPathNavigator CreateNavigator()
		{
			return new FormDesignerXPathNavigator(RootElement);
		}
		
		public Jalnora.Common.Collections.IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			// Evaluates the XPath over the designer nodes through the navigator's helper and
			// returns the matching nodes, not XML.
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}
		
		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			return FormDesignerXPathNavigator.SelectSingleElement(this, xpath);
		}
		#endregion
	}
}
