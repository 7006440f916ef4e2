/*
 * Keeps a form designer's node tree together with the generator manager that builds it, and stores
 * the tree as XML. The manager is referenced only by a GUID and is looked up again on every
 * access, so the GUID has to be set before settings, serialization or root creation can reach a
 * manager. SetGeneratorManager or DeserializeData sets the GUID, and ReleaseObject clears it. On
 * save, the root node is written under a FormDesignerData element tagged with the generator's id
 * and version. On load, a version adapter can rewrite older XML before the tree is rebuilt. The
 * part also keeps two de-duplicated object lists for the save process, raises a metadata change
 * event, and answers XPath queries over the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Framework;
using System.Runtime.InteropServices;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Collections.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Customizations;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Log;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6") ]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
        public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;
        #region Private Attributes

        /// <summary>
        /// The collection is created on the first add, and Contains stops duplicates, so adding the
        /// same object twice leaves one entry.
        /// </summary>
        public void AddObjectToRemove(KBObject kBObject)
        {
            if (_ObjectsToRemove == null)
                _ObjectsToRemove = new BaseCollection<KBObject>();
            if (!_ObjectsToRemove.Contains(kBObject))
            { _ObjectsToRemove.Add(kBObject); }
        }

        /// <summary>
        /// Returns the field as it is, so it can be null when nothing has been added yet, because
        /// AddObjectToRemove creates the collection lazily.
        /// </summary>
        public BaseCollection<KBObject> ObjectsToRemove { get { return this._ObjectsToRemove; } }

        /// <summary>
        /// Empties the existing collection rather than replacing it, so references already taken
        /// from ObjectsToRemove see it become empty. It does nothing if the collection was never
        /// created.
        /// </summary>
        public void ClearObjetsToRemove()
        {
            if (_ObjectsToRemove != null)
                _ObjectsToRemove.Clear();
        }

        /// <summary>
        /// Works like AddObjectToRemove, with lazy creation and duplicates skipped, but for the
        /// update-after-save list.
        /// </summary>
        public void AddObjectToUpdateAfterSave(KBObject kBObject)
        {
            if (_ObjectsToUpdateAfterSave == null)
                _ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();
            if (!_ObjectsToUpdateAfterSave.Contains(kBObject))
                _ObjectsToUpdateAfterSave.Add(kBObject);
        }

        public BaseCollection<KBObject> ObjectsToUpdateAfterSave { get { return this._ObjectsToUpdateAfterSave; } }

        public void ClearObjetsToUpdateAfterSave()
        {
            if (_ObjectsToUpdateAfterSave != null)
                _ObjectsToUpdateAfterSave.Clear();
        }

        #endregion // Private Attributes
        internal Guid? GeneratorManagerGuid
        {
            get
            {
                return this._GeneratormanagerGuid;
            }
            set
            {
                _GeneratormanagerGuid = value;
            }
        }

        /// <summary>
        /// FixGeneratorManager runs first, so the answer reflects any change it makes to the GUID.
        /// True means no generator GUID is left and the part has no manager to work with.
        /// </summary>
        public bool ShouldIgnorePart()
        {
            FixGeneratorManager();
            return !_GeneratormanagerGuid.HasValue;
        }

        /// <summary>
        /// Drops the tree and the generator link together. Afterwards GeneratorManager returns null
        /// and SerializeData writes an empty document.
        /// </summary>
        public void ReleaseObject()
        {
            _RootNode = null;
            GeneratorManagerGuid = null;
            SetFormDesignerMode(Mode.Lazy);
        }

        /// <summary>
        /// The GUID is assigned first, so Normalize and CreateRootNode resolve the new manager
        /// through the GeneratorManager property. Any earlier tree is replaced by a fresh root.
        /// </summary>
        public void SetGeneratorManager(IGeneratorManager generatorManager)
        {
            GeneratorManagerGuid = generatorManager.Guid;
            Normalize(true);
            _RootNode = GeneratorManager.CreateRootNode(this);
        }
        /// <summary>
        /// Needs a generator GUID to be set, because GeneratorManager is null otherwise and the
        /// call would then throw.
        /// </summary>
        public TData GetSettingsProperties<TData>() where TData: BaseDesignerNodeSettings
        {
            return GeneratorManager.GetSettingsProperties<TData> (Model);
        }
        /// <summary>
        /// The as cast gives null when the resolved manager is some other IGeneratorManager
        /// implementation.
        /// </summary>
        internal GeneratorManager GetGeneratorManager()
        {
            return GeneratorManager as GeneratorManager;
        }
        /// <summary>
        /// Resolved on each read from the GUID through the package of the active knowledge base, so
        /// a change of GUID takes effect right away. It is null when no GUID is set.
        /// </summary>
        public IGeneratorManager GeneratorManager
        {
            get
            {
                if (GeneratorManagerGuid.HasValue)
                {
                    return this.GeneratorManagers.GetGeneratorManagerByGuid(GeneratorManagerGuid.Value) as IGeneratorManager;
                }
                return null;
            }
        }

        public IGeneratorManagers GeneratorManagers
        {
            get
            {
                return (Knowledgebase.Active.GetRoot(Package.Guid) as Package).GetGeneratorManagers();
            }
        }

        /// <summary>
        /// The timestamp is updated before the event fires, so handlers already see the part as
        /// modified.
        /// </summary>
        internal void OnMetadataChanged(IFormDesignerOperation operation)
        {
            UpdateLastUpdateTimestamp(Modification.New);
            if(OnMetadataChange!=null)
                OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
        }

        /// <summary>
        /// The root comes first, then the descendants that NodesCollection appends, with recursive
        /// passed through. With no root the collection is empty.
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

        public override string Name
        {
            get
            {
                return "FormDesignerPart";
            }
        }

        public BaseDesignerRootNode RootElement
        {
            get { return this._RootNode; }
        }

        /// <summary>
        /// With no manager the document stays empty. Otherwise the result is one FormDesignerData
        /// element holding a single child, named after the root node type, plus GeneratorId and
        /// GeneratorVersion attributes.
        /// </summary>
        protected override byte[] SerializeData()
        {
            XmlDocument partDoc = new XmlDocument();
            XmlElement dataElement = null;

            if (GeneratorManager != null)
            {
                #region Internal
                {
                    dataElement = partDoc.CreateElement("FormDesignerData");
                    {
                        SerializeDataTo(dataElement, SerializationFormat.Internal);
                    }
                    partDoc.AppendChild(dataElement);
                }
                #endregion // Internal

                XmlAttribute generatorIdAttr = partDoc.CreateAttribute("GeneratorId");
                // The "D" format writes the GUID as 32 hex digits with hyphens, which
                // DeserializeData reads back with new Guid.
                generatorIdAttr.Value = GeneratorManager.Guid.ToString("D");
                dataElement.Attributes.Append(generatorIdAttr);
                XmlAttribute generatorVersionAttr = partDoc.CreateAttribute("GeneratorVersion");
                generatorVersionAttr.Value = GetGeneratorManager().Version.ToString();
                dataElement.Attributes.Append(generatorVersionAttr);
            }
            return GetXmlBytes(partDoc);

        }
        /// <summary>
        /// The child element is named after the root node's runtime type, but DeserializeDataFrom
        /// reads the first child whatever its name. RootElement must not be null here.
        /// </summary>
        private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
        {

            if (dataElement == null)
                return false;
            XmlElement element;
            element = dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
            RootElement.WriteToXml(element, format);
            dataElement.AppendChild(element);
            return true;
        }

        protected override void DeserializeData(byte[] data)
        {
            XmlElement dataElement;
            XmlDocument partDoc;
            XmlAttribute generatorIdAttr;
            XmlAttribute generatorVersionAttr;
            Version generatorVersion;
            Version generatorManagerVersion;
            Interop.IFormDesignerVersionAdapter formDesignerVersionAdapter;

            // The data is cast to XmlElement directly, so bytes without a top-level
            // FormDesignerData element give a null dataElement, read as having no generator.
            dataElement = (XmlElement)LoadXmlDocument(data, null).SelectSingleNode("FormDesignerData");
            // The element is copied into its own document so the version adapter can rewrite it
            // without touching the loaded data.
            partDoc = new XmlDocument();
            if (dataElement != null)
                partDoc.AppendChild(partDoc.ImportNode(dataElement, true));
            if (dataElement != null && dataElement.GetAttributeNode("GeneratorId") != null)
            {
                generatorIdAttr = dataElement.GetAttributeNode("GeneratorId");
                // new Guid throws FormatException if the stored text is not a valid GUID.
                GeneratorManagerGuid = new Guid(generatorIdAttr.Value);
                generatorManagerVersion = GetGeneratorManager().Version;
                generatorVersionAttr = dataElement.GetAttributeNode("GeneratorVersion");
                // When the version attribute is missing, a fixed default version is assumed. The
                // data is then upgraded if that default differs from the manager's version.
                generatorVersion = generatorVersionAttr != null ? new Version(generatorVersionAttr.Value) : new Version("10.8.1.6");
                formDesignerVersionAdapter = GetGeneratorManager().GetVersionAdapter();
                // The upgrade runs only when an adapter exists and the versions differ. For
                // example, stored 1.0 against manager 1.1 runs the adapter, and dataElement is
                // re-selected so the rewritten copy is the one read.
                if (formDesignerVersionAdapter != null && generatorVersion != generatorManagerVersion)
                {
                    formDesignerVersionAdapter.UpdateFormDesignerMetadataIfNeeded(partDoc, generatorVersion, generatorManagerVersion);
                    dataElement = (XmlElement)partDoc.SelectSingleNode("FormDesignerData");
                }

                #region Internal XML
                DeserializeDataFrom(dataElement, GeneratorManager, SerializationFormat.Internal);
                #endregion

                // Runs after the tree is rebuilt, so the adapter can adjust this part's GUID and
                // customization status against the final tree.
                if (formDesignerVersionAdapter != null && generatorVersion != generatorManagerVersion)
                {
                    formDesignerVersionAdapter.UpdatePartGuidAndCustomizationStatus(this, partDoc, generatorVersion, generatorManagerVersion, false);
                }
            }
            else
            {
                // Data with no element or no GeneratorId clears the GUID, which is what
                // ShouldIgnorePart checks. The existing root node is left untouched.
                GeneratorManagerGuid = null;
            }
        }

        /// <summary>
        /// Returns false without changing the tree when there is no element or it has no child. The
        /// scoped cache covers only the read and is disposed in finally, even when FromXml throws.
        /// </summary>
        private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
        {
            ScopedModelObjectCache scopedCache = null;
            try
            {
                if (dataElement == null || dataElement.FirstChild == null)
                    return false;
                scopedCache = new ScopedModelObjectCache(this.Model.Cache.CreateNewOptions());

                XmlDocument partDoc = new XmlDocument();
                // Only the first child is used. It is imported into a separate document so the
                // tree is read from a standalone element.
                partDoc.AppendChild(partDoc.ImportNode((XmlElement)dataElement.FirstChild, true));

                var methodDoc = (XmlElement)partDoc.FirstChild;
                if (methodDoc == null)
                    return false;
                List<string> reloadFromINTotalGuids = new List<string>();
                List<string> reloadFromINIndividualsGuid = new List<string>();
                // A fresh root from the given manager replaces any earlier tree before FromXml
                // fills it.
                _RootNode = generatorManager.CreateRootNode(this);
                RootElement.FromXml(methodDoc, SerializationFormat.Internal, ref reloadFromINTotalGuids, ref reloadFromINIndividualsGuid, true);
                return true;
            }
            finally
            {
                if (scopedCache != null)
                    scopedCache.Dispose();
            }
     
        }
        #region Implementation of IXPathNavigable
        public XPathNavigator CreateNavigator()
        {
            return new Jalnora.SELDAZO.ObjectDesigner.XPathNavegators.FormDesignerXPathNavigator(this.RootElement);
        }
        #endregion

        public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
        {
            return Jalnora.SELDAZO.ObjectDesigner.XPathNavegators.FormDesignerXPathNavigator.SelectElements(this, xpath);

        }
        /// <summary>
        /// Gives the first node that matches, or null when SelectElements finds none.
        /// </summary>
        public BaseDesignerNode SelectSingleElement(string xpath)
        {
            return (BaseDesignerNode)SelectElements(xpath).FirstOrDefault();

        }
    }
}
