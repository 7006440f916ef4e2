using System;
using System.Xml;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Runtime.InteropServices;
using Artech.Common.Collections;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {        
        #region OnMetadataChange
        public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
        #endregion

        #region OnBeforeSaveUserMethod
        public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;
        #endregion

		#region ObjectsToRemove

		/// <summary>
		/// Addes a object to be removed when the designer is saved.
		/// </summary>
		/// <param name="kBObject">Object to be removed.</param>
        public void AddObjectToRemove(KBObject kBObject)
		{
			// The list is created on first use. Until then ObjectsToRemove returns null, so
			// callers must check for null.
			if (_ObjectsToRemove == null)
				_ObjectsToRemove = new BaseCollection<KBObject>();

			// Duplicates are skipped, so each object is removed once on save.
			if (!_ObjectsToRemove.Contains(kBObject))
				_ObjectsToRemove.Add(kBObject);
		}

		/// <summary>
		/// Gets the collection of object to be removed.
		/// </summary>
        public BaseCollection<KBObject> ObjectsToRemove
		{
			get { return _ObjectsToRemove; }
		}

		/// <summary>
		/// Clears the collection of object to be removed.
		/// </summary>
        public void ClearObjetsToRemove()
		{
			if (_ObjectsToRemove != null)
				_ObjectsToRemove.Clear();
		}
		#endregion

        #region ObjectsToUpdateAfterSave
        /// <summary>
		/// Addes a object to update after designer is saved.
		/// </summary>
        public void AddObjectToUpdateAfterSave(KBObject kBObject)
        {
            // Created on first use. ObjectsToUpdateAfterSave is null until an object has been
            // added.
            if (_ObjectsToUpdateAfterSave == null)
                _ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();

            if (!_ObjectsToUpdateAfterSave.Contains(kBObject))
                _ObjectsToUpdateAfterSave.Add(kBObject);
        }

        /// <summary>
        /// Gets the collection of object to be updated after save.
        /// </summary>
        public BaseCollection<KBObject> ObjectsToUpdateAfterSave
        {
            get { return _ObjectsToUpdateAfterSave; }
        }

        /// <summary>
        /// Clears the collection of object to be updated after save.
        /// </summary>
        public void ClearObjetsToUpdateAfterSave()
        {
            if (_ObjectsToUpdateAfterSave != null)
                _ObjectsToUpdateAfterSave.Clear();
        }
        #endregion

        #region GeneratorManagerGuid
        internal Guid? GeneratorManagerGuid
        {
            get { return _GeneratormanagerGuid; }
            set { _GeneratormanagerGuid = value; }
        }

        #endregion

        public bool ShouldIgnorePart()
        {
            // A part is ignored only when it has neither an integration provider nor a generator,
            // which is the state left by ReleaseObject or by loading data with no GeneratorId.
            return this.ObjectIntegrationProvider == null && !_GeneratormanagerGuid.HasValue;
        }

		#region ReleaseObject
        /// <summary>
        /// Drops the tree and the generator and marks the part as not to be saved and not opened.
        /// </summary>
        public void ReleaseObject()
        {
            this.ShouldSave = false;
            _RootNode = null;
            GeneratorManagerGuid = null;
            this.Opened = false;
        }
		#endregion

        /// <summary>
        /// Replaces any existing tree with a new empty root for the given generator. The generator
        /// must not be null, because its Guid is read here.
        /// </summary>
        public void SetGeneratorManager(IGeneratorManager generatorManager)
        {
            _RootNode = new BaseDesignerRootNode(generatorManager, this);
            GeneratorManagerGuid = generatorManager.Guid;
            _ModifyWithGenerator = true;
        }
		
		/// <summary>
        /// Returns the settings object associated to the form designer generator.
        /// </summary>
        public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
        {
            return GeneratorManager.GetSettingsProperties<TData>(this.Model);
        }

        /// <summary>
        /// Returns the generator manager casted to its original type.
        /// </summary>
        /// <returns>The generator manager itself saved in the designer.</returns>
        internal GeneratorManager GetGeneratorManager()
        {
            return GeneratorManager as GeneratorManager;
        }

        /// <summary>
        /// Returns the generator manager associated to the form designer.
        /// </summary>
        public IGeneratorManager GeneratorManager
        {
            get
            {
                // GeneratorManager is looked up again from the stored Guid on every access. It
                // returns null when the Guid is unset or when no registered manager matches it.
                if (GeneratorManagerGuid != null)
                {
                    return GeneratorManagers.GetGeneratorManager((Guid)GeneratorManagerGuid);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns the collection of registered generator managers.
        /// </summary>
        public IGeneratorManagers GeneratorManagers
        {
            get
            {
                // The generator managers come from this package in the current model, not from the
                // model the part belongs to.
                return Services.Get<IKBService>().CurrentModel.GetPackage(Package.Guid) as IGeneratorManagers;
            }
        }

        #region OnMetadataChanged
        internal void OnMetadataChanged(IFormDesignerOperation operation)
        {
            if (this.OnMetadataChange != null)
            {
                this.OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
            }
            // LastUpdated is set even when there are no subscribers, so any metadata change marks
            // the part as modified.
            this.LastUpdated = DateTime.Now;
        }
        #endregion

		#region GetNodesCollection
		/// <summary>
        /// Gets the collection of Design Time Views contained in a designer.
		/// </summary>
		/// <param name="recursive">Indicated if sub-views are to be included.</param>
		/// <returns>A collection of views.</returns>
        public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
        {
            BaseDesignerNodeCollection collection = new BaseDesignerNodeCollection();
            // A part without a root node gives an empty collection. Otherwise the root node comes
            // first, followed by its descendants.
            if (RootElement != null)
            {
                collection.Add(RootElement);
                RootElement.NodesCollection(ref collection, recursive);
            }
            return collection;
        }
        #endregion

		#region Name
		/// <summary>
        /// Gets the name of the part. Required by <see cref="KBObjectPart"/>.
		/// </summary>
		/// <value>The name of the part.</value>
        public override string Name
        {
            get { return("FormDesignerPart"); }
        }
		#endregion

		#region RootElement
		/// <summary>
        /// Gets the Root Design Time View which contains all other Design Time Views.
		/// </summary>
		/// <value>The Root Design Time View.</value>
        public BaseDesignerRootNode RootElement
		{
			get { return _RootNode; }
		}
		#endregion

		#region Serialization

		/// <summary>
        /// Serializes a <see cref="FormDesignerPart"/> to XML.
		/// </summary>
		/// <returns>An array of bytes with the generated XML.</returns>
		protected override byte[] SerializeData()
		{
            XmlDocument document = new XmlDocument();            

            XmlElement elFormDesignerData = document.CreateElement("FormDesignerData");

            if (this.GeneratorManager != null)
            {
                XmlAttribute attGeneratorId = (XmlAttribute)document.CreateAttribute("GeneratorId");
                attGeneratorId.Value = this.GeneratorManager.Guid.ToString("D");
                XmlAttribute attGeneratorVersion = (XmlAttribute)document.CreateAttribute("GeneratorVersion");
                attGeneratorVersion.Value = this.GetGeneratorManager().Version.ToString();
                // The root node is written before the two attributes are added, so the root
                // element's child comes first and the attributes are added last. If there is no
                // generator manager, an empty FormDesignerData element is written, and loading it
                // clears the generator again.
                SerializeDataTo(elFormDesignerData, SerializationFormat.Internal);
                elFormDesignerData.Attributes.Append(attGeneratorId);
                elFormDesignerData.Attributes.Append(attGeneratorVersion);
            }
            document.AppendChild(elFormDesignerData);

            return document.Data();
		}

        /// <summary>
        /// Writes the root node as a child element named after its runtime type's full name.
        /// Returns false and writes nothing when there is no root node or no target element.
        /// </summary>
        private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
        {
            XmlElement arrElements = null;
            if (dataElement != null)
            {
                if (this.RootElement != null)
                {
                    arrElements = dataElement.OwnerDocument.CreateElement(this.RootElement.GetType().FullName);
                    this.RootElement.ToXml(arrElements, format); // Serializo el RootElement
                    dataElement.AppendChild(arrElements);
                    return true;
                }
            }
            return false;
        }

		/// <summary>
        /// Deserializes a <see cref="FormDesignerPart"/> from XML.
		/// </summary>
        /// <param name="data">The XML.</param>
        protected override void DeserializeData(byte[] data)
		{
            XmlElement elData = (XmlElement)XmlUtils.LoadXmlDocument(data).SelectSingleNode("FormDesignerData");
            XmlDocument xmlDoc = new XmlDocument();
            // This is a separate deep copy of the saved FormDesignerData element. The migration
            // step gets this copy, together with the tree built from the loaded data.
            xmlDoc.AppendChild(xmlDoc.ImportNode(elData, true));
            // Data saved without a generator has no GeneratorId. The part is then left with no
            // generator and no tree, and ShouldIgnorePart can return true for it.
            if (!elData.HasAttribute("GeneratorId"))
            {
                GeneratorManagerGuid = null;
                return;
            }
            GeneratorManagerGuid = new Guid(elData.GetAttribute("GeneratorId"));
            Version genVer = null, srcVer = new Version("10.8.1.6");
            XmlAttribute genVerAtt = elData.GetAttributeNode("GeneratorVersion");
            srcVer = (genVerAtt != null) ? new Version(genVerAtt.Value) : new Version("10.8.1.6");
            IFormDesignerVersionAdapter adapter = this.GetGeneratorManager() != null ? this.GetGeneratorManager().GetVersionAdapter() as IFormDesignerVersionAdapter : null;
            // The version is read only when a generator manager was found for the saved
            // GeneratorId. If none is registered, it stays null, as the adapter does.
            genVer = this.GetGeneratorManager() != null ? this.GetGeneratorManager().Version : null;

            if (adapter != null && srcVer != genVer)
            {
                // When a migration will run, the tree is built from the copied element, so the
                // node given to the designer and the document given to Migrate belong to the same
                // XmlDocument.
                elData = (XmlElement)xmlDoc.SelectSingleNode("FormDesignerData");                    
            }
            DeserializeDataFrom(elData, this.GeneratorManager, SerializationFormat.Internal);
            // Migration runs only after the tree is built, so the adapter gets both the loaded
            // root node and the raw XML of the older version. When the versions match, no adapter
            // call is made.
            if (adapter != null && srcVer != genVer)
            {
                adapter.Migrate(this, xmlDoc, srcVer, genVer, false);                    
            }
        }

		/// <summary>
		/// Rebuilds the root node from the first child of the data element. An empty element leaves
		/// the current root untouched and returns false. Errors and warnings reported by FromXml
		/// are collected but not used.
		/// </summary>
		private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
            IDisposable cache;
            
            if (ModelObjectsCache != null)
            {
                // Model object lookups made while the tree is built go through a scoped cache
                // synchronized with the global one. The using block accepts a null cache when no
                // model cache is available.
                cache = new ScopedModelObjectCache(CacheOptions.SynchronizeWithGlobal, ModelObjectsCache);
            }
            else
            {
                cache = null;
            }
            
            using (cache)
            {
                if (dataElement != null && dataElement.FirstChild != null)
                {
                    XmlDocument document = new XmlDocument();
                    // The node is imported into its own document so that FromXml sees it as the
                    // document's first child, separate from the document it was loaded from.
                    document.AppendChild(document.ImportNode((XmlElement)dataElement.FirstChild, true));

                    XmlElement arrElements = (XmlElement)document.FirstChild;
                    if (arrElements != null)
                    {
                        this._RootNode = new BaseDesignerRootNode(generatorManager, this);
                        List<string> errors = new List<string>();
                        List<string> warnings = new List<string>();
                        RootElement.FromXml(arrElements, SerializationFormat.Internal, ref errors, ref warnings, true);

                        return true;
                    }
                }
                return false;
            }
		}

		#endregion

		#region XPathNavigator & XQuery

		/// <summary>
		/// Creates a <see cref="FormDesignerXPathNavigator"/> for the designer.
		/// </summary>
		/// <returns>A <see cref="FormDesignerXPathNavigator"/> whitch serves as a cursor of the <see cref="FormDesignerPart" />.</returns>
        public XPathNavigator CreateNavigator()
        {
            // With no root node, the navigator is created over null.
            return new FormDesignerXPathNavigator(this.RootElement);
        }

        /// <summary>
        /// Executes the XPATH string against the FormDesignerPart.
        /// </summary>
        /// <param name="xpath">The xpath string.</param>
        public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
        {
            return FormDesignerXPathNavigator.SelectElements(this, xpath);
        }
        
        /// <summary>
        /// Executes the XPATH string against the FormDesignerPart.
        /// </summary>
        /// <param name="xpath">The xpath string.</param>
        public BaseDesignerNode SelectSingleElement(string xpath)
        {
            return (BaseDesignerNode)FormDesignerXPathNavigator.Select(this, xpath);
        }

		#endregion
    }
}
