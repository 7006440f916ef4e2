/*
 * Holds a designer tree under a root node that a generator manager creates for a knowledge-base
 * object part, and converts that tree to and from XML. The manager is chosen by a nullable Guid
 * and is looked up again through the model's managers on each access, so clearing the Guid
 * detaches the part from any generator. SerializeData writes a FormDesignerData element holding
 * the root's XML plus generator id and version attributes. DeserializeData reads these back, lets
 * a version adapter rewrite the XML when the versions differ, rebuilds the root, and then lets the
 * adapter patch the result.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;

using PSC = System.ComponentModel;

using Artech.Core;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.OpenTool;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Cache;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Attributes;
using Artech.Udm.Framework.Entity;
using LanviRa.Utils;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
#pragma warning disable 618
namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		#region Constructors
		/// <summary>
		/// Runs the single-argument constructor first, then attaches the manager registered under
		/// generatorGuid, which also builds a new root node and marks the part dirty.
		/// </summary>
		public FormDesignerPart(KBObject kbObject,Guid generatorGuid):this(kbObject)
		{
			SetGeneratorManager(GeneratorManagers[generatorGuid]);
		}

		#endregion

		#region Static
		/// <summary>
		/// A null value means no generator is attached: GeneratorManager then returns null and
		/// ShouldIgnorePart returns true.
		/// </summary>
		internal Guid? GeneratorManagerGuid
		{
			get { return _GeneratormanagerGuid; }
			set { _GeneratormanagerGuid = value; }
		}
				
		#endregion

		#region Public Methods
		
		/// <summary>
		/// The list is created on the first add, and adding the same object a second time keeps a
		/// single entry.
		/// </summary>
		public void AddObjectToRemove(KBObject kBObject)
		{
			if (_ObjectsToRemove == null)
			{
				_ObjectsToRemove = new BaseCollection<KBObject>();
			}
			if (!_ObjectsToRemove.Contains(kBObject))
				_ObjectsToRemove.Add(kBObject);
		}
		/// <summary>
		/// Stays null until the first AddObjectToRemove call; clearing empties the list but does
		/// not set it back to null.
		/// </summary>
		public BaseCollection<KBObject> ObjectsToRemove { get { return _ObjectsToRemove; }}
		public void ClearObjetsToRemove()
		{
			if (_ObjectsToRemove != null)
				_ObjectsToRemove.Clear();
		}

		/// <summary>
		/// Follows the same lazy, duplicate-free pattern as the removal list.
		/// </summary>
		public void AddObjectToUpdateAfterSave(KBObject kBObject)
		{
			if (_ObjectsToUpdateAfterSave == null)
			{
				_ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();
			}
			if (!_ObjectsToUpdateAfterSave.Contains(kBObject))
				_ObjectsToUpdateAfterSave.Add(kBObject);
		}
		public BaseCollection<KBObject> ObjectsToUpdateAfterSave { get { return _ObjectsToUpdateAfterSave; } }
		public void ClearObjetsToUpdateAfterSave()
		{
			if (_ObjectsToUpdateAfterSave != null)
				_ObjectsToUpdateAfterSave.Clear();
		}
        
		/// <summary>
		/// OnNotLoaded runs before the Guid is read. The part counts as ignorable when
		/// deserialization found no FormDesignerData element or no GeneratorId attribute, or after
		/// ReleaseObject.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			OnNotLoaded();
			return !(_GeneratormanagerGuid.HasValue);
		}

		/// <summary>
		/// Releases the root and drops the reference, clears the dirty flag after OnObjectReleased,
		/// and detaches the generator last.
		/// </summary>
		public void ReleaseObject()
		{
			if (_RootNode != null)
			{
				_RootNode.Release();
				_RootNode = null;
			}

			OnObjectReleased();
			Dirty = false;

			GeneratorManagerGuid = null;
		}

		/// <summary>
		/// The Guid must be set before the root is created, because the GeneratorManager property
		/// resolves the manager through it.
		/// </summary>
		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			GeneratorManagerGuid = generatorManager.Guid;
			Dirty = true;
			_RootNode = (BaseDesignerRootNode) GeneratorManager.CreateRootNodeInstance(this);
		}

		/// <summary>
		/// Needs an attached generator, because GeneratorManager is null when no Guid is set.
		/// </summary>
		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
		{
			return  GeneratorManager.GetSettingsProperties<TData>(this.Model);
		}

		#endregion

		#region Internal Methods
		/// <summary>
		/// Returns null when no generator is attached or when the attached manager is not the
		/// concrete GeneratorManager type.
		/// </summary>
		internal GeneratorManager GetGeneratorManager()
		{
			return GeneratorManager as GeneratorManager;
		}
		#endregion

		#region Public Properties
		public IGeneratorManager GeneratorManager { 
			get 
			{
				if (GeneratorManagerGuid.HasValue)
					return GeneratorManagers[GeneratorManagerGuid.Value]; 
				return null;
			} 
		}
		/// <summary>
		/// Resolved on every access from the current knowledge base's model for this part's
		/// package, keyed by the GUID of the GeneratorManagers type.
		/// </summary>
		public IGeneratorManagers GeneratorManagers
		{
			get
			{
				return (IGeneratorManagers) KBModel.Find(KnowledgeBase.Current, this.Package.Guid).Managers[typeof(GeneratorManagers).GUID];
			}
		}
		
		#endregion

		#region Events
		public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
		public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;
		
		#endregion

		#region Internal Methods
		/// <summary>
		/// The designer part is saved as a user modification first, so OnMetadataChange handlers
		/// run only after that save.
		/// </summary>
		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			Root.DesignerPart.Save(Modification.User, null);
			if (OnMetadataChange != null)
				OnMetadataChange(this, new OnMetadataChangeArgs(this,operation));
 
		}
		#endregion

		#region IXpathNavigable Members
		/// <summary>
		/// The root is added first and NodesCollection then appends its descendants. Without a root
		/// the result is an empty collection.
		/// </summary>
		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			BaseDesignerNodeCollection nodes = new BaseDesignerNodeCollection();
			if (RootElement != null)
			{
				nodes.Add(RootElement);
				RootElement.NodesCollection(ref nodes, recursive);
			}
			return nodes;
		}
		#endregion		
		#region KBObject Overrides
		public override string Name
		{
			get { return "FormDesignerPart"; }
		}
		#endregion

		#region Public Properties
		public BaseDesignerRootNode RootElement
		{
			get { return _RootNode; }
		}
		#endregion
		#region KBObjectPart Members

		#region Serialization

		/// <summary>
		/// With no generator, the data of an empty document is returned; DeserializeData later
		/// reads that as having no generator.
		/// </summary>
		protected override byte[] SerializeData()
		{
			XmlDocument xmldoc = new XmlDocument();

			if (GeneratorManager == null)
				return xmldoc.GetData();

			XmlElement dataElement = xmldoc.CreateElement("FormDesignerData");

			SerializeDataTo(dataElement,SerializationFormat.Internal);
			xmldoc.AppendChild(dataElement);

			XmlAttribute attr = xmldoc.CreateAttribute("GeneratorId");
				
			attr.Value = GeneratorManager.Guid.ToString("D");
			dataElement.Attributes.Append(attr);

			attr = xmldoc.CreateAttribute("GeneratorVersion");
			// This version is compared with the manager's available version at load time to decide
			// whether adaptation is needed.
			attr.Value = this.GetGeneratorManager().AvailableVersion.ToString();
			dataElement.Attributes.Append(attr);

			return xmldoc.GetData();
		}
		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			if (dataElement != null)
			{
				// The child element is named after the root node's full type name. This step needs
				// _RootNode to be non-null.
				XmlElement formdesignerElement = dataElement.OwnerDocument.CreateElement(_RootNode.GetType().FullName);

				GeneratorManager.LogSerializationFramwork(_RootNode.GetType().FullName);
				_RootNode.ToXml(formdesignerElement, format) ;
				dataElement.AppendChild(formdesignerElement);

				return true;
			}
			return false;
		}

		protected override void DeserializeData(byte[] data)
		{
			XmlElement formDesignerElement; 
			XmlDocument xml;
			XmlAttribute attr;

			xml = new XmlDocument();
			xml.Load(data);            
			formDesignerElement = xml.SelectSingleNode("FormDesignerData") as XmlElement;
			if (formDesignerElement == null)
			{
				GeneratorManagerGuid = null;
				return;
			}

			// The adapter rewrites this separate copy, and the same copy is later passed to
			// AdaptDeserialization.
			XmlDocument adaptedXml = new XmlDocument();
			adaptedXml.AppendChild(adaptedXml.ImportNode(formDesignerElement, true));

			attr = formDesignerElement.GetAttributeNode("GeneratorId");
			if (attr == null)
			{
				GeneratorManagerGuid = null;
				return;
			}
			// Set before the next line, because GetGeneratorManager resolves the manager through
			// this Guid. A malformed value makes the Guid constructor throw.
			GeneratorManagerGuid = new Guid(attr.Value);

            Version actualVersion = this.GetGeneratorManager().AvailableVersion;

            Version serializedVersion;
            attr = formDesignerElement.GetAttributeNode("GeneratorVersion");
            // When the attribute is missing, a fixed default version is assumed, so data written
            // without it is still compared and can be adapted.
            if (attr != null)
                serializedVersion = new Version(attr.Value);
            else
                serializedVersion = new Version("10.8.1.6");

            IFormDesignerVersionAdapter versionAdapter =  this.GetGeneratorManager() as IFormDesignerVersionAdapter;

            // Adaptation happens only when the manager implements the adapter interface and the
            // two versions differ. For example, a serialized version equal to the available
            // version skips both adapter calls.
            if (versionAdapter != null && actualVersion.CompareTo(serializedVersion) != 0)
            {   // There might be different versions and because of that new properties might be added
                // or existing removed.
                versionAdapter.AdaptXmlDocument(adaptedXml, serializedVersion, actualVersion);  
                // The element is selected again from the rewritten copy so that deserialization
                // reads the adapted XML instead of the original.
                formDesignerElement = adaptedXml.SelectSingleNode("FormDesignerData") as XmlElement;
            }

			DeserializeDataFrom(formDesignerElement, GeneratorManager, SerializationFormat.Internal);

            // This second adapter hook runs after the root has been rebuilt and uses the same
            // versions and adapted XML.
            if (versionAdapter != null && actualVersion.CompareTo(serializedVersion) != 0)
                versionAdapter.AdaptDeserialization(this, adaptedXml, serializedVersion, actualVersion, false);
		}
        
        private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			// Only the first child of FormDesignerData is read, which is the element
			// SerializeDataTo appended. A missing or empty element leaves the current root
			// unchanged and returns false.
			if (dataElement != null && dataElement.FirstChild != null)
			{
				// The model object cache stays scoped, with warnings off, for the whole parse.
				using(new ScopedModelObjectCache(CacheOptions.NoWarnings))
				{				
					XmlDocument formDesignerDocument = new XmlDocument();
					// The first child is copied into a document of its own, so it becomes that
					// document's first child.
					formDesignerDocument.AppendChild(formDesignerDocument.ImportNode((XmlElement)dataElement.FirstChild, true));
					XmlElement formDesignerElement = (XmlElement)formDesignerDocument.FirstChild;

					if (formDesignerElement != null)
					{
						List<string> nodesNotParsed = new List<string>();
						List<string> CustomPropNotParsed = new List<string>();

						// A new root from the given manager replaces the current one before
						// FromXml fills it.
						_RootNode = (BaseDesignerRootNode) generatorManager.CreateRootNodeInstance(this); 

						RootElement.FromXml(formDesignerElement, 
							                SerializationFormat.Internal,
							                ref nodesNotParsed, 
							                ref CustomPropNotParsed, 
							                true);
						return true;
					}
				}
			}
			return false;
		}
		#endregion
		#endregion
		
		#region IXPathNavigable Members
		/// <summary>
		/// The navigator walks the tree starting at RootElement; SelectElements and
		/// SelectSingleElement delegate their XPath queries to the navigator's static helpers.
		/// </summary>
		public XPathNavigator CreateNavigator()
		{
		  return new FormDesignerXPathNavigator(RootElement);
		}
		#endregion
		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			return (BaseDesignerNode) FormDesignerXPathNavigator.SelectSingleElement(this, xpath);
		}

	}

}
