/*
 * Keeps a form designer's node tree for a knowledge-base object and stores it as XML tagged with
 * the identity and version of the generator that owns it. A generator GUID picks a generator
 * manager from the package's registry. That manager builds the root node, supplies settings and,
 * on load, can migrate older data through its version adapter before and after the tree is
 * rebuilt. Two separate lists, each holding an object at most once, collect objects to remove and
 * objects to update after save, for callers to act on. XPath navigation and selection run over the
 * same root node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

using Jalnora.Architecture.Common.Cache;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.Strings;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Common;
using Jalnora.Common.Util;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using vili=Jalnora.Udm.Framework.Entity;
using System.Runtime.InteropServices;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0B6C8A65-E172-4196-A2B6-ABD64EBD96D6")]
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		public event EventHandler<OnMetadataChangeEventArgs> OnMetadataChange;
		public event EventHandler<Generator.UserMethodCustomizationEventArgs> OnBeforeSaveUserMethod;

        /// <summary>
        /// Chains to the single-argument constructor, then looks up the manager by GUID and builds
        /// the root node with its mandatory children.
        /// </summary>
        public FormDesignerPart(KBObject kbObject, Guid generatorGuid)
            : this(kbObject)
        {
            SetGeneratorManager(GeneratorManagers[generatorGuid]);
        }

        /// <summary>
        /// The list is created on first use, so ObjectsToRemove stays null until this runs. An
        /// object already present by Contains is skipped, so each object is queued at most once.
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
        /// Null if nothing was ever added.
        /// </summary>
        public BaseCollection<KBObject> ObjectsToRemove
        {
            get { return _ObjectsToRemove; }
        }

        /// <summary>
        /// Empties the list but keeps it, and does nothing when the list was never created.
        /// </summary>
        public void ClearObjetsToRemove()
        {
            if (this._ObjectsToRemove != null)
            {
                this._ObjectsToRemove.Clear();
            }
        }

        /// <summary>
        /// Same on-first-use creation and duplicate check as AddObjectToRemove, but for a separate
        /// list.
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
            get { return _ObjectsToUpdateAfterSave; }
        }

        public void ClearObjetsToUpdateAfterSave()
        {
            if (this._ObjectsToUpdateAfterSave != null)
            {
                this._ObjectsToUpdateAfterSave.Clear();
            }
        }
        
        /// <summary>
        /// Null means no generator is attached. GeneratorManager then returns null and
        /// SerializeData writes an empty document.
        /// </summary>
        internal Guid? GeneratorManagerGuid { get; set; }

		/// <summary>
		/// Reloads the GUID from the root node first, so the answer reflects the current tree. A
		/// part left without a generator GUID is reported as one to ignore.
		/// </summary>
		public bool ShouldIgnorePart()
		{
            LoadGeneratorGuidFromRootNode(this);
            return !GeneratorManagerGuid.HasValue;
		}


		/// <summary>
		/// After the base release, disposes the tree and clears the GUID so GeneratorManager yields
		/// null, then switches the model to release mode.
		/// </summary>
		public void ReleaseObject()
		{
			base.ReleaseObject();

			if (_RootNode != null)
			{
                _RootNode.DisposeNode();
				_RootNode = null;
			}

			this.GeneratorManagerGuid = null;
            base.Model.Mode = Mode.Release;
		}

        /// <summary>
        /// The GUID must be set first, because GeneratorManager resolves through it when fetching
        /// the root node and creating children.
        /// </summary>
        public void SetGeneratorManager(IGeneratorManager generatorManager)
        {
            this.GeneratorManagerGuid = ((GeneratorManager)generatorManager).GetGeneratorGuid();
            _RootNode = (BaseDesignerRootNode)GeneratorManager.GetRootNode(this);

            // Each non-optional child definition gets a node built from default values, so a fresh
            // part starts with its required children.
            foreach (ChildDefinitionAttribute childDef in _RootNode.GetNoOptionalChilds())
			{
				int index;
				GeneratorManager.CreateNode(_RootNode, createDefaultValues(childDef), true, out index);
			}
        }



		public TData GetSettingsProperties<TData>() where TData : Jalnora.SELDAZO.ObjectDesigner.UDM.Settings.BaseDesignerNodeSettings
		{
            return GeneratorManager.GetSettingsProperties<TData>(this.Model);
        }

        internal GeneratorManager GetGeneratorManager()
        {
            return this.GeneratorManager as GeneratorManager;
        }

		/// <summary>
		/// Resolved again from the GUID on every access against the package's registry, and null
		/// when no GUID is set.
		/// </summary>
		public IGeneratorManager GeneratorManager
		{
			get
			{
                if (this.GeneratorManagerGuid != null)
					return this.GeneratorManagers[this.GeneratorManagerGuid.Value];
				return null;
			}
		}
        /// <summary>
        /// Taken on each call from the package of the repository's current transaction engine.
        /// </summary>
        public IGeneratorManagers GeneratorManagers
        {
            get
            {
                Package p = this.Repository.GetTransaction().Engine.GetPackage(Package.Guid) as Package;
                return (IGeneratorManagers)p.GeneratorManagers;
            }
        }

		/// <summary>
		/// Marks the model modified first, then raises OnMetadataChange with the operation if any
		/// handler is attached.
		/// </summary>
		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
            this.OnMetadataChanged(vili.Modification.Modified, null);
            if (this.OnMetadataChange != null)
                this.OnMetadataChange(this, new OnMetadataChangeEventArgs(this, operation));
		}

        /// <summary>
        /// Holds the root first, then the nodes gathered by NodesCollection, following the
        /// recursive flag. The list is empty when there is no root.
        /// </summary>
        public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
        {
            BaseDesignerNodeCollection list = new BaseDesignerNodeCollection();
            if (RootElement != null)
            {
                list.Add(RootElement);
                RootElement.NodesCollection(ref list, recursive);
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
			get { return _RootNode; }
		}

		/// <summary>
		/// Without a generator the document stays empty and only that is encoded. Otherwise the
		/// output is a FormDesignerData element with GeneratorId and GeneratorVersion attributes,
		/// wrapping an element named after the root node's type.
		/// </summary>
		protected override byte[] SerializeData()
		{
			XmlDocument doc = new XmlDocument();
			if (this.GeneratorManager != null)
			{
				XmlElement xmlPartData = doc.CreateElement("FormDesignerData");
				XmlAttribute attr;

				attr = doc.CreateAttribute("GeneratorId");
				// The "D" format writes 32 hex digits in hyphen-separated groups, without braces.
				attr.Value = this.GeneratorManagerGuid.Value.ToString("D");
				xmlPartData.Attributes.Append(attr);
				attr = doc.CreateAttribute("GeneratorVersion");
				attr.Value = this.GetGeneratorManager().Version.ToString();
				xmlPartData.Attributes.Append(attr);
				this.SerializeDataTo(xmlPartData, SerializationFormat.Internal);
				doc.AppendChild(xmlPartData);
			}

			return doc.Encode();
		}

		/// <summary>
		/// The element is named after the root node's runtime type full name. The manager is told
		/// that name through InitRootElement before the tree writes itself into the element.
		/// Returns false only for a null target.
		/// </summary>
		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
            if (dataElement != null)
			{
                XmlElement rootNode = (XmlElement)dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
                this.GeneratorManager.InitRootElement(RootElement.GetType().FullName);
                dataElement.AppendChild(rootNode);

                RootElement.SerializeXmlTo(rootNode, format);
				
				return true;
			}
			return false;
		}
        #region Serialization / Deserialization
        protected override void DeserializeData(byte[] data)
		{
            // A missing FormDesignerData element, or one without GeneratorId, leaves the part
            // without a generator and stops here.
            XmlElement dataElem = 
                (XmlElement)new XmlDocument().Decode(data).SelectSingleNode("FormDesignerData");
            if (dataElem == null)
            {
                this.GeneratorManagerGuid = null;
                return;
            }
			

            // The copy in its own document is what the migration adapter receives.
            XmlDocument xmlPartData = new XmlDocument();
            xmlPartData.AppendChild(xmlPartData.ImportNode(dataElem, true));

            if (dataElem.GetAttributeNode("GeneratorId") == null)
            {
                this.GeneratorManagerGuid = null;
                return;
            }
            
            XmlAttribute attrID = dataElem.GetAttributeNode("GeneratorId");
			this.GeneratorManagerGuid = new Guid(attrID.Value);

            XmlAttribute attrVersion = dataElem.GetAttributeNode("GeneratorVersion");
            // Data written without a version attribute is treated as this fixed version.
            Version ver = attrVersion != null ? new Version(attrVersion.Value) : new Version("10.8.1.6");

			IFormDesignerVersionAdapter migration = (IFormDesignerVersionAdapter)this.GetGeneratorManager().VersionAdapter;
            Version m_ver = this.GetGeneratorManager().Version;

            // Migration runs only when the stored version is older than the manager's. dataElem is
            // then selected again from the copy, so deserialization reads the migrated data.
            if (migration != null && ver < m_ver)
            {
                migration.MigratePartData(xmlPartData, ver, m_ver, this.IsDefault);
                dataElem = (XmlElement)xmlPartData.SelectSingleNode("FormDesignerData");
            }

            this.DeserializeDataFrom(dataElem, this.GeneratorManager, SerializationFormat.Internal);

            // With the same condition, the adapter gets a second pass once the tree has been
            // rebuilt from the data.
            if (migration != null && ver < m_ver)
            {
                migration.NewVersionPartLoading(this, xmlPartData, ver, m_ver, false);
            }
		}

		/// <summary>
		/// Only the first child of dataElement is read, as the serialized root node, and false is
		/// returned when it is absent. A new root node from the given manager replaces the old tree
		/// and is filled from the XML inside a scoped model object cache that is disposed on exit.
		/// Both ignore lists start empty.
		/// </summary>
		public bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
            if (dataElement == null || dataElement.FirstChild == null)
                return false;

            using (ScopedModelObjectCache modelObjectCache = new ScopedModelObjectCache(this.Model.CacheOptions))
			{
                XmlDocument dataDocument = new XmlDocument();
                dataDocument.AppendChild(dataDocument.ImportNode((XmlElement)dataElement.FirstChild, true));
                XmlElement rootElem = (XmlElement)dataDocument.FirstChild;

                if (rootElem != null)
                {
                    _RootNode = (BaseDesignerRootNode)generatorManager.GetRootNode(this);

                    List<string> childrenToIgnore = new List<string>();
                    List<string> propertiesToIgnore = new List<string>();
                    RootElement.FromXml(rootElem, SerializationFormat.Internal, ref childrenToIgnore, ref propertiesToIgnore, true);
                    return true;
                }
			}
			return false;
		}
		#endregion

		/// <summary>
		/// Builds a new navigator starting at the current root node on each call.
		/// </summary>
		public XPathNavigator CreateNavigator()
		{
			FormDesignerXPathNavigator nav = new FormDesignerXPathNavigator(this.RootElement);
			return (XPathNavigator)nav;
		}

		/// <summary>
		/// Runs the XPath over this part's tree through the navigator's static helper.
		/// </summary>
		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			return (BaseDesignerNode)FormDesignerXPathNavigator.SelectSingleNode(this, xpath);
		}
	}
}
