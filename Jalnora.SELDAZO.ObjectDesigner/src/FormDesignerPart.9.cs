/*
 * Holds a form designer's node tree for a knowledge-base object and ties it to one generator
 * manager, which is identified by a nullable GUID. Either SetGeneratorManager or DeserializeData
 * stores that GUID. GeneratorManager then resolves it through the package's GeneratorManagers on
 * every access, and that manager builds the root node tree. SerializeData writes the tree under a
 * FormDesignerData element tagged with the generator's id and version. DeserializeData reads these
 * back and, when the saved version is older, passes the XML and then the loaded part through the
 * manager's version adapter. Two lazily created object lists and XPath lookups over RootElement
 * complete the part's state.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Util;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Entity;
namespace Jalnora.SELDAZO.ObjectDesigner
{

    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer"), Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {

        /// <summary>
        /// Raised by OnMetadataChanged after the part has been marked dirty for XPath, carrying the
        /// operation that changed the metadata.
        /// </summary>
        public event EventHandler<OnMetadataChangeEventArgs> OnMetadataChange;

        public event EventHandler<UserMethodCustomizationEventArgs> OnBeforeSaveUserMethod;

        /// <summary>
        /// Chains to the single-argument constructor, looks up the manager for generatorGuid, then
        /// lets SetGeneratorManager build a fresh node tree for it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FormDesignerPart(KBObject kbObject, Guid generatorGuid): this(kbObject)
        {
            this.SetGeneratorManager(generatorManager: (IGeneratorManager)this.GeneratorManagers[generatorGuid]);
        }

        /// <summary>
        /// Creates the list on first use and adds only objects not already present, so adding the
        /// same object twice leaves a count of one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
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

        /// <summary>
        /// when this object is deleted, this objectsToRemove will be deleted too 
        /// </summary>
        public BaseCollection<KBObject> ObjectsToRemove
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Stays null until AddObjectToRemove has run at least once, so callers must handle
                // null.
                return _ObjectsToRemove;
            }
        }

        /// <summary>
        /// Empties the list but keeps the instance; does nothing when the list was never created.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearObjetsToRemove()
        {
            BaseCollection<KBObject> collection = this._ObjectsToRemove;
            if (collection == null)
            {
                return;
            }
            collection.Clear();
        }

        /// <summary>
        /// Same lazy, duplicate-free pattern as AddObjectToRemove, but for a separate list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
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

        /// <summary>
        /// these objects will be updated and exported to xpz in order to reflect new metadata in workwith images at runtime
        /// </summary>
        public BaseCollection<KBObject> ObjectsToUpdateAfterSave
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Null until AddObjectToUpdateAfterSave has been called.
                return _ObjectsToUpdateAfterSave;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearObjetsToUpdateAfterSave()
        {
            BaseCollection<KBObject> collection = this._ObjectsToUpdateAfterSave;
            if (collection == null)
            {
                return;
            }
            collection.Clear();
        }

        /// <summary>
        /// Null means no generator manager is assigned: GeneratorManager then returns null and
        /// ShouldIgnorePart returns true.
        /// </summary>
        internal Guid? GeneratorManagerGuid
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return attrGeneratorManagerGuid;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                attrGeneratorManagerGuid = value;
            }
        }

        /// <summary>
        /// Calls InitGeneratorManagerGuid before testing, then reports the part as ignorable when
        /// GeneratorManagerGuid is still null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldIgnorePart()
        {
            this.InitGeneratorManagerGuid();
            return !this.GeneratorManagerGuid.HasValue;
        }

        /// <summary>
        /// Returns the part to an unassigned state. Both lists are emptied but kept, the tree is
        /// dropped, the part is marked dirty and the GUID is cleared. After this, SerializeData
        /// writes only an empty document.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReleaseObject()
        {
            this.ClearObjetsToRemove();
            this.ClearObjetsToUpdateAfterSave();
            this._RootNode = null;
            this.SetDirty(true);
            this.GeneratorManagerGuid = default(Guid?);
        }

        /// <summary>
        /// The GUID must be stored first, because the GeneratorManager property used on the next
        /// lines resolves the manager from it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetGeneratorManager(IGeneratorManager generatorManager)
        {
            this.GeneratorManagerGuid = new Guid?(generatorManager.GetGeneratorGuid());
            this.SetDirty(true);
            // Replaces any existing tree; previous nodes are discarded rather than merged.
            this._RootNode = (BaseDesignerRootNode)this.GeneratorManager.CreateRootNode(formDesigner: this);
            // Every non-optional child definition of the new root gets a node immediately, so a
            // freshly assigned part never lacks its required children.
            IEnumerator<ChildDefinitionAttribute> childs = this._RootNode.GetNoOptionalChilds().GetEnumerator();
            try
            {
                while (childs.MoveNext())
                {
                    ChildDefinitionAttribute child = childs.Current;
                    int num;
                    // The count of added descendants is not used here.
                    this.GeneratorManager.CreateNode(root: this._RootNode, child: child, allowCallGenerator: true, nrOfDescendantsAdded: out num);
                }
            }
            finally
            {
                // The enumerator is disposed even when CreateNode throws.
                if (childs != null)
                {
                    childs.Dispose();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TData GetSettingsProperties<TData>() where TData: BaseDesignerNodeSettings
        {
            // Requires an assigned generator manager and reads the settings from this part's
            // model.
            return this.GeneratorManager.GetSettingsProperties<TData>(base.Model);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Jalnora.SELDAZO.ObjectDesigner.Managers.GeneratorManager GetGeneratorManager()
        {
            // Yields null when no manager is assigned or when it is not the concrete
            // GeneratorManager type.
            return this.GeneratorManager as Jalnora.SELDAZO.ObjectDesigner.Managers.GeneratorManager;
        }

        public IGeneratorManager GeneratorManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Not cached: each access looks the manager up again, so a change to
                // GeneratorManagerGuid takes effect at once.
                if (GeneratorManagerGuid.HasValue)
                {
                    return (IGeneratorManager)this.GeneratorManagers[GeneratorManagerGuid.Value];
                }
                return null;
            }
        }

        public IGeneratorManagers GeneratorManagers
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Fetched on every access from the package registered under Package.Guid in the
                // model's environment.
                return (IGeneratorManagers)(this.Model.Environment.GetPackage(Package.Guid) as Package).GeneratorManagers;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void OnMetadataChanged(Jalnora.SELDAZO.ObjectDesigner.Commands.IFormDesignerOperation operation)
        {
            // Marks the part dirty before notifying, so handlers already see the modified state.
            // The handler is copied to a local so an unsubscribe between the check and the call
            // cannot cause a null invocation.
            this.SetDirty(Modification.XPath, null);
            EventHandler<OnMetadataChangeEventArgs> eventHandler = this.OnMetadataChange;
            if (eventHandler == null)
            {
                return;
            }
            eventHandler(this, new OnMetadataChangeEventArgs(this, operation));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
        {
            // Returns the root first, followed by whatever NodesCollection adds; the result is
            // empty when there is no tree.
            BaseDesignerNodeCollection baseDesignerNodeCollection = new BaseDesignerNodeCollection();
            if (RootElement != null)
            {
                baseDesignerNodeCollection.Add(item: this.RootElement);
                RootElement.NodesCollection(nodesCollection: ref baseDesignerNodeCollection, recursive: recursive);
            }
            return baseDesignerNodeCollection;
        }

        public override string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return "FormDesignerPart";
            }
        }

        public BaseDesignerRootNode RootElement
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._RootNode;
            }
        }

        #region XML Serialization/Deserialization
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override byte[] SerializeData()
        {
            XmlDocument xmlDocument = new XmlDocument();
            // Without a manager there is no id or version to record, so the bytes of an empty
            // document are returned.
            if (this.GeneratorManager == null)
            {
                return (byte[])xmlDocument.XmlToByteArray();
            }
            XmlElement xmlElement = (XmlElement)xmlDocument.CreateElement("FormDesignerData");
            // The tree is written before the attributes are added. The attributes are added to the
            // same element either way.
            this.SerializeDataTo(dataElement: xmlElement, format: FormDesignerPart.SerializationFormat.Internal);
            xmlDocument.AppendChild(xmlElement);
            XmlAttribute attribute = xmlDocument.CreateAttribute("GeneratorId");
            // The "D" format is the hyphenated form, which the Guid constructor in DeserializeData
            // parses back.
            attribute.Value = this.GeneratorManager.GetGeneratorGuid().ToString("D");
            xmlElement.Attributes.Append(attribute);
            XmlAttribute xmlAttribute = xmlDocument.CreateAttribute("GeneratorVersion");
            xmlAttribute.Value = this.GetGeneratorManager().Version.ToString();
            xmlElement.Attributes.Append(xmlAttribute);
            return (byte[])xmlDocument.XmlToByteArray();
        }

        /// <summary>
        /// Returns true if data has been serialized properly.
        /// </summary>
        /// <param name="dataElement"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SerializeDataTo(XmlElement dataElement, FormDesignerPart.SerializationFormat format)
        {
            // Wraps the root's XML in an element named after the root's runtime type full name.
            // The result is false only when dataElement is null.
            if (dataElement != null)
            {
                XmlElement xmlElement = (XmlElement)dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
                this.RootElement.ToXml(parent: xmlElement, format: format);
                dataElement.AppendChild(xmlElement);
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void DeserializeData(byte[] data)
        {
            // The loaded element is copied into a standalone document, so an upgrade can rewrite
            // the copy rather than the loaded data.
            XmlElement xmlElement = (XmlElement)data.XmlToXmlDocument().SelectSingleNode("FormDesignerData");
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.AppendChild(xmlDocument.ImportNode(xmlElement, true));
            // With no GeneratorId the GUID is cleared and the existing tree is left untouched.
            if (xmlElement.Attributes["GeneratorId"] == null)
            {
                GeneratorManagerGuid = default(Guid?);
                return;
            }
            XmlAttribute attribute = xmlElement.Attributes["GeneratorId"];
            // The GUID is set before the next line, because GeneratorManager resolves the manager
            // from it.
            GeneratorManagerGuid = new Guid?(new Guid(attribute.Value));
            Version currentVersion = (this.GeneratorManager as Jalnora.SELDAZO.ObjectDesigner.Managers.GeneratorManager).Version;
            XmlAttribute xmlAttribute = xmlElement.Attributes["GeneratorVersion"];
            // A missing GeneratorVersion falls back to a fixed default version, which then counts
            // as the saved version in the comparisons below.
            Version version = (xmlAttribute != null)
                ? new Version(xmlAttribute.Value)
                : new Version("10.8.1.6");
            IFormDesignerVersionAdapter versionAdapter = (IFormDesignerVersionAdapter)this.GetGeneratorManager().GetUdmVersionAdapter();
            // With a saved version of 1.0 and a current version of 2.0, UpgradeXml rewrites the
            // copy and xmlElement is re-read from it. When the saved version is equal or newer,
            // the original element is used unchanged.
            if (versionAdapter != null && version < currentVersion)
            {
                versionAdapter.UpgradeXml(xmlDocument, version, currentVersion, this.GetSettingsProperties<BaseFormDesignerSettings>());
                xmlElement = (XmlElement)xmlDocument.SelectSingleNode("FormDesignerData");
            }
            this.DeserializeDataFrom(xmlElement, this.GeneratorManager, FormDesignerPart.SerializationFormat.Internal);
            if (versionAdapter == null)
            {
                return;
            }
            // UpgradePart runs only after the tree has been rebuilt, and under the same
            // older-version condition as the XML upgrade.
            if (version < currentVersion)
            {
                versionAdapter.UpgradePart(this, xmlDocument, version, currentVersion, false);
            }
        }

        /// <summary>
        /// Returns true if data has been deserialized properly.
        /// </summary>
        /// <param name="dataElement"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, FormDesignerPart.SerializationFormat format)
        {
            bool result = false;
            // Only the first child is read, which is the type-named element that SerializeDataTo
            // writes. A null or childless element yields false and leaves the existing tree in
            // place.
            if (dataElement == null || dataElement.FirstChild == null)
            {
                return false;
            }
            // The scoped cache stays active for the whole rebuild and is disposed in the finally
            // block, even if FromXml throws.
            ScopedModelObjectCache scopedModelObjectCache = new ScopedModelObjectCache(CacheOptions.Create(this.Model));
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.AppendChild(xmlDocument.ImportNode((XmlElement)dataElement.FirstChild, true));
                XmlElement xmlElement = (XmlElement)xmlDocument.FirstChild;
                if (xmlElement == null)
                {
                    return false;
                }
                List<string> linkGuids = new List<string>();
                List<string> instancedObjectGuids = new List<string>();
                // The previous tree is replaced by an empty root from the given manager before it
                // is filled. With bContinueOnError true, node errors do not stop the load.
                this._RootNode = (BaseDesignerRootNode)generatorManager.CreateRootNode(formDesigner: this);
                this.RootElement.FromXml(xmlElement: xmlElement, format: format, linkGuids: ref linkGuids, instancedObjectGuids: ref instancedObjectGuids, bContinueOnError: true);
                result = true;
            }
            finally
            {
                if (scopedModelObjectCache != null)
                {
                    scopedModelObjectCache.Dispose();
                }
            }
            return result;
        }
        #endregion

        #region XPath Navigator Implementation

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XPathNavigator CreateNavigator()
        {
            // Each call wraps the RootElement that is current at the time of the call.
            XPathNavigator result = new FormDesignerXPathNavigator(rootNode: RootElement);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
        {
            // Delegates to the navigator's static helper, passing this part as the model.
            IBaseCollection<BaseDesignerNode> result = FormDesignerXPathNavigator.SelectElements(model: this, xpath: xpath);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseDesignerNode SelectSingleElement(string xpath)
        {
            BaseDesignerNode result = (BaseDesignerNode)FormDesignerXPathNavigator.SelectSingleElement(model: this, xpath: xpath);
            return result;
        }

        #endregion

    }
}
