/*
 * Holds a form designer's node tree for a knowledge-base object part and ties it to a generator
 * manager that is stored only as a Guid and looked up in the package's generator registry on each
 * access. SetGeneratorManager or DeserializeData must run before RootElement is usable, since both
 * build the root node from the resolved manager, and ReleaseObject clears both. SerializeData
 * writes the root under a FormDesignerData element stamped with the generator's Guid and version.
 * DeserializeData reads these back, rebuilds the tree, and passes the document to the manager's
 * version adapter when the stored version is older. Metadata changes mark the part dirty and raise
 * OnMetadataChange, and two lists created on first use collect objects to delete and to update
 * around a save.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.Logger;
using Jalnora.Architecture.Language;

using Jalnora.Architecture.Common.Cache;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Udm.Framework.Entity;

using LanviRa.Utils;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Visitors;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Collections.Generic;

using Jalnora.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common.UI;
using Jalnora.SELDAZO.ObjectDesigner.ModelExtensions;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [Jalnora.Architecture.Common.Descriptors.KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description="Designer")]
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : Jalnora.Architecture.Common.Objects.KBObjectPart, System.Xml.XPath.IXPathNavigable, Jalnora.Architecture.Common.Objects.IOptionalPart, Jalnora.Architecture.Common.Objects.ISource
	{
		#region Privates
		/// <summary>
		/// Root of the designer tree; null until SetGeneratorManager or a successful
		/// DeserializeDataFrom builds it, and set back to null by ReleaseObject.
		/// </summary>
		private Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode _RootNode = null;		
		#endregion

		#region Events
		public event EventHandler<Jalnora.SELDAZO.ObjectDesigner.UDM.OnMetadataChangeArgs> OnMetadataChange;		
		public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;
		#endregion

		#region Methods - Collections
		/// <summary>
		/// Creates the list on first use and skips objects that Contains already finds, so each
		/// object is queued once; ObjectsToRemove returns null until the first add.
		/// </summary>
		public void AddObjectToRemove(Jalnora.Architecture.Common.Objects.KBObject kBObject)
		{
			if (_ObjectsToRemove == null)
				_ObjectsToRemove = new BaseCollection<KBObject>();

			if (!_ObjectsToRemove.Contains(kBObject))
				_ObjectsToRemove.Add(kBObject);
		}
        public BaseCollection<KBObject> ObjectsToRemove
		{
			get { return _ObjectsToRemove; }
		}
		/// <summary>
		/// Clearing keeps the list instance, so after a first add the property returns an empty
		/// list rather than null.
		/// </summary>
		public void ClearObjetsToRemove()
		{
			if (_ObjectsToRemove != null)
				_ObjectsToRemove.Clear();
		}

        /// <summary>
        /// Same rules as AddObjectToRemove: the list is created on first use, duplicates are
        /// skipped, and the property is null until the first add.
        /// </summary>
        public void AddObjectToUpdateAfterSave(Jalnora.Architecture.Common.Objects.KBObject kBObject)
        {
            if (_ObjectsToUpdateAfterSave == null)
                _ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();

            if (!_ObjectsToUpdateAfterSave.Contains(kBObject))
                _ObjectsToUpdateAfterSave.Add(kBObject);
        }
        public BaseCollection<KBObject> ObjectsToUpdateAfterSave
        {
            get { return _ObjectsToUpdateAfterSave; }
        }
        public void ClearObjetsToUpdateAfterSave()
        {
            if (_ObjectsToUpdateAfterSave != null)
                _ObjectsToUpdateAfterSave.Clear();
        }
		#endregion		

		#region Properties
		/// <summary>
		/// Only the Guid is kept; GeneratorManager resolves it on every access, so null here means
		/// the part has no generator.
		/// </summary>
		internal Guid? GeneratorManagerGuid { get; set; }

		/// <summary>
		/// True when no generator is assigned, as after ReleaseObject or after loading data without
		/// a GeneratorId.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			var model = Model;
			return !this.GeneratorManagerGuid.HasValue;
		}
		#endregion 

		#region Methods
		public void ReleaseObject()
		{
			_RootNode = null;
			this.GeneratorManagerGuid = null;
		}

		/// <summary>
		/// The Guid must be set first because GeneratorManager resolves through it; the change
		/// notification fires before the new root replaces the old one.
		/// </summary>
		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			this.GeneratorManagerGuid = generatorManager.Guid;

			this.OnMetadataChanged(null);
			_RootNode = (BaseDesignerRootNode)GeneratorManager.CreateNewRootDesignerElement(this);
		}

		public TData GetSettingsProperties<TData>() where TData : Jalnora.SELDAZO.ObjectDesigner.UDM.Settings.BaseDesignerNodeSettings
		{
			IGeneratorManager generator = this.GeneratorManager;
			return generator.GetSettingsProperties<TData>(Model);
		}

        internal GeneratorManager GetGeneratorManager()
        {
            return GeneratorManager as GeneratorManager;
        }

		/// <summary>
		/// Returns null when no Guid is set; GetGeneratorManager casts this same result to the
		/// concrete type and yields null for any other implementation.
		/// </summary>
		public IGeneratorManager GeneratorManager
		{
			get
			{					
                if (this.GeneratorManagerGuid != null)
				{
					return GeneratorManagers.GetGenerator(this.GeneratorManagerGuid.Value);
				}
				return null;
			}
		}

		/// <summary>
		/// Fetches the Package object from the repository by its Guid on each access and reads its
		/// registry.
		/// </summary>
		public IGeneratorManagers GeneratorManagers
		{
			get { return ((Package)this.Repository.GetKBObject(Package.Guid)).GeneratorManagers;}
		}

		/// <summary>
		/// Marks the part updated before notifying, so handlers already see it dirty; operation may
		/// be null, as SetGeneratorManager passes.
		/// </summary>
		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{			
			this.SetDirty(Modification.Updated, null);
			if (OnMetadataChange!=null)
				this.OnMetadataChange(this, new UDM.OnMetadataChangeArgs(this, operation));
		}
		
		#region Public Bases UDM
		/// <summary>
		/// The root comes first, followed by whatever NodesCollection adds; with no root the result
		/// is an empty list, not null.
		/// </summary>
		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			BaseDesignerNodeCollection nodes = new BaseDesignerNodeCollection();
			if (RootElement != null)
			{
				nodes.Add(this.RootElement);
				this.RootElement.NodesCollection(ref nodes, recursive);
			}
			return nodes;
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
			get { return _RootNode; }
		}
		#endregion
		#endregion
		#region Serialization
		/// <summary>
		/// Without a generator manager no FormDesignerData element is written, which
		/// DeserializeData reads back as a part with no generator. Otherwise the root element
		/// carries GeneratorId and GeneratorVersion attributes and wraps one child named after the
		/// root node's full type name.
		/// </summary>
		protected override byte[] SerializeData()
		{			
			XmlDocument doc = new XmlDocument();

			if (this.GeneratorManager != null)
			{
				XmlElement root = (XmlElement)doc.CreateElement("FormDesignerData");

				SerializeDataTo(root, FormDesignerPart.SerializationFormat.Internal);

				doc.AppendChild(root);

				XmlAttribute generatorId = (XmlAttribute)doc.CreateAttribute("GeneratorId");
				// Format D writes hyphens and no braces, a form that new Guid(string) in
				// DeserializeData parses back.
				generatorId.Value = this.GeneratorManager.Guid.ToString("D");					
				root.Attributes.Append(generatorId);

				XmlAttribute generatorManagerVersion = (XmlAttribute)doc.CreateAttribute("GeneratorVersion");
				generatorManagerVersion.Value = this.GetGeneratorManager().Version.ToString();
				root.Attributes.Append(generatorManagerVersion);
			}

			return Encoding.Unicode.GetBytes(doc.InnerXml);
		}

		/// <summary>
		/// Requires RootElement to be set; returns false only when the target element is null.
		/// </summary>
		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			if (dataElement != null)
			{				
				XmlElement designerElement = (XmlElement)dataElement.OwnerDocument.CreateElement(this.RootElement.GetType().FullName);
				this.RootElement.ManagerSerialize(designerElement, format);
				dataElement.AppendChild(designerElement);

				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// If the buffer has no FormDesignerData element or no GeneratorId attribute, the part is
		/// left without a generator and the existing root is not replaced.
		/// </summary>
		protected override void DeserializeData(byte[] data)
		{
			XmlElement root = (XmlElement)KB.CreateFromBuffer(data, null).SelectSingleNode("FormDesignerData");
			if (root == null)
			{
				this.GeneratorManagerGuid = null;
				return;
			}
			// This imported copy is the document later handed to the version adapter.
			XmlDocument doc = new XmlDocument();
			doc.AppendChild((XmlElement)doc.ImportNode(root, true));
			if (root.Attributes["GeneratorId"] == null)
			{
				this.GeneratorManagerGuid = null;
				return;
			}
            XmlAttribute generatorId = root.GetAttributeNode("GeneratorId");
            this.GeneratorManagerGuid = new Guid(generatorId.Value);
		    // Resolves the manager from the Guid just read; the code expects the registry to
		    // return the concrete GeneratorManager type for it.
		    Version latestVersion = (this.GeneratorManager as GeneratorManager).Version;
			XmlAttribute generatorVersionAttrib = root.GetAttributeNode("GeneratorVersion");
			Version generatorManagerVersion;
			if (generatorVersionAttrib != null)
			{
				generatorManagerVersion = new Version(generatorVersionAttrib.Value);
			}
			else
			{
				//ASSUMPTION (DYNAMIC RELEASE): All generator managers are at version 10.8.1.6 now
				generatorManagerVersion = new Version("10.8.1.6");
			}
			IFormDesignerVersionAdapter adapter = GetGeneratorManager() as IFormDesignerVersionAdapter;

			if ((adapter != null) && generatorManagerVersion < latestVersion)
			{
				root = (XmlElement)doc.SelectSingleNode("FormDesignerData");
			}
			this.DeserializeDataFrom(root, this.GeneratorManager, FormDesignerPart.SerializationFormat.Internal);

			if ((adapter != null) && generatorManagerVersion < latestVersion)
			{
				adapter.AdaptFormInfo(this, doc, generatorManagerVersion, latestVersion, false);
			}
		}

		/// <summary>
		/// Reads only the first child of the data element, which is the element SerializeDataTo
		/// wrote, and copies it into its own document before FromXml. The lists of missing
		/// renderers and patterns are filled but not returned. False means nothing was loaded and
		/// the previous root stays.
		/// </summary>
		private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			if (dataElement != null && dataElement.FirstChild != null)
			{
				//Create cache for KBObject & LiveModel. This reduces memory usage by avoiding duplicated Strongly Typed Model instances
				using (ScopedModelObjectCache scope = new ScopedModelObjectCache(this.Repository.CacheOptions))
				{
					XmlDocument doc = new XmlDocument();
					doc.AppendChild(doc.ImportNode(dataElement.FirstChild, true));
					XmlElement readElement = (XmlElement)doc.FirstChild;
					if (readElement != null)
					{
						List<string> missingRenderers = new List<string>();
						List<string> missingPatterns = new List<string>();
						_RootNode = (BaseDesignerRootNode)generatorManager.CreateNewRootDesignerElement(this);
						this.RootElement.FromXml(readElement, FormDesignerPart.SerializationFormat.Internal, ref missingRenderers, ref missingPatterns, true);
						return true;
					}
				}
			}
            return false;
		}		
		#endregion
		#region XPathNavigator

		/// <summary>
		/// Walks the designer node tree starting at RootElement rather than XML text.
		/// </summary>
		public XPathNavigator CreateNavigator()
		{
			return new Jalnora.SELDAZO.ObjectDesigner.XPathNavegators.FormDesignerXPathNavigator(this.RootElement);
		}		
		
		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{			
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}
		/// <summary>
		/// Returns the first match from SelectElements, or null when nothing matches.
		/// </summary>
		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			foreach (BaseDesignerNode node in this.SelectElements(xpath))
				return node;
			return null;
		}
		#endregion
	}
}
