/*
 * Binds an object part to a generator manager, which is identified by a stored guid and looked up
 * through the model's package, and holds the node tree that this generator builds. SerializeData
 * saves the tree as XML under a FormDesignerData element that carries the generator's id and
 * version. DeserializeData reads that id back to rebind the generator, lets the generator's
 * version adapter rewrite and patch data saved under another version, and then rebuilds the tree.
 * The part also keeps two lazily created lists of objects for the save process, raises metadata
 * change notifications, and supports XPath selection over its nodes.
 */
using Jalnora.Architecture.Common.Cache;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.IO;
using Jalnora.Common.Helpers.Patterns.MultiScopedSingleton;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ObjectDesigner.FormDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Jalnora.Udm.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner",
    "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder",
    Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        #region Events

        public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;

        #endregion

        #region Objects to remove

        /// <summary>
        /// Creates the collection on first use and skips objects it already holds, so each object
        /// is listed once no matter how often it is added.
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

        /// <summary>
        /// Returns null until AddObjectToRemove has been called at least once, so callers must
        /// check for null before they enumerate it.
        /// </summary>
        public BaseCollection<KBObject> ObjectsToRemove
        {
            get
            {
                return _ObjectsToRemove;
            }
        }

        /// <summary>
        /// Empties the list but keeps the collection, so after a clear the property returns an
        /// empty collection rather than null.
        /// </summary>
        public void ClearObjetsToRemove()
        {
            if (_ObjectsToRemove != null)
            {
                _ObjectsToRemove.Clear();
            }
        }
        #endregion

        #region Objects to be updated after save

        /// <summary>
        /// Uses the same lazy creation and duplicate check as AddObjectToRemove, on a separate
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

        /// <summary>
        /// Returns null until the first AddObjectToUpdateAfterSave call.
        /// </summary>
        public BaseCollection<KBObject> ObjectsToUpdateAfterSave
        {
            get
            {
                return (_ObjectsToUpdateAfterSave);
            }
        }

        public void ClearObjetsToUpdateAfterSave()
        {
            if (_ObjectsToUpdateAfterSave != null)
            {
                _ObjectsToUpdateAfterSave.Clear();
            }
        }

        #endregion


        /// <summary>
        /// The only link to the generator: GeneratorManager resolves this guid on every access, and
        /// a null value means the part is unbound.
        /// </summary>
        internal Guid? GeneratorManagerGuid
        {
            get;
            set;
        }

        /// <summary>
        /// The part is ignored exactly when no generator is bound, for example before
        /// SetGeneratorManager, after ReleaseObject, or after loading data that has no generator
        /// id.
        /// </summary>
        public bool ShouldIgnorePart()
        {
            if (GeneratorManagerGuid != null)
            {
                return false;
            }
            return (true);
        }

        /// <summary>
        /// Clears the dirty flag first, then drops and reinitializes the tree only if one exists,
        /// and finally unbinds the generator.
        /// </summary>
        public void ReleaseObject()
        {
            ResetDirty();
            if (_RootNode != null)
            {
                _RootNode = null;
                PartInitialize(Mode.Default);
            }
            GeneratorManagerGuid = null;
        }

        /// <summary>
        /// Any previous binding is released first, so the old tree is discarded before the new
        /// generator creates a fresh root node for this part.
        /// </summary>
        public void SetGeneratorManager(IGeneratorManager generatorManager)
        {
            if (GeneratorManager != null)
            {
                ReleaseObject();
            }
            GeneratorManagerGuid = generatorManager.Guid;
            _RootNode = generatorManager.CreateRootNode(this);
        }

        /// <summary>
        /// Requires a bound generator, because GeneratorManager is null otherwise; the settings are
        /// resolved for this part's model.
        /// </summary>
        public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
        {
            return GeneratorManager.GetSettingsProperties<TData>(this.Model);
        }

        internal GeneratorManager GetGeneratorManager()
        {
            return GeneratorManager as GeneratorManager;
        }

        /// <summary>
        /// Nothing is cached here: each read looks the guid up again in the package's generator
        /// managers.
        /// </summary>
        public IGeneratorManager GeneratorManager
        {
            get
            {
                if (GeneratorManagerGuid != null)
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
                return Model.GetAssociatedPackage().GetGeneratorManagers();
            }
        }
        /// <summary>
        /// Registers this part in the operation's OperatedParts under the part's Guid, so repeated
        /// notifications from one part within an operation overwrite the entry instead of adding
        /// another; the event is raised even when operation is null.
        /// </summary>
        internal void OnMetadataChanged(IFormDesignerOperation operation)
        {
            if(operation!=null)
            {
                operation.OperatedParts[Guid] = this;
            }
            if (OnMetadataChange != null)
            {
                OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
            }
        }

        #region XPath

        /// <summary>
        /// Returns null when there is no tree; otherwise the root comes first, followed by the
        /// nodes that NodesCollection appends, and recursive controls how deep it goes.
        /// </summary>
        public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
        {
            BaseDesignerNodeCollection result = null;
            if (RootElement != null)
            {
                if (result == null)
                {
                    result = new BaseDesignerNodeCollection();
                }
                result.Add(RootElement);
                RootElement.NodesCollection(ref result, recursive);
            }
            return (result);
        }

        public override string Name
        {
            get { return "FormDesignerPart"; }
        }

        public BaseDesignerRootNode RootElement
        {
            get { return _RootNode; }
        } 
        #endregion

        /// <summary>
        /// The document always serializes as UTF-8 without a BOM. The FormDesignerData element
        /// holds one child, named after the root node's full type name, together with GeneratorId
        /// in "D" guid format and the generator's version.
        /// </summary>
        protected override byte[] SerializeData()
        {
            XmlDocument doc = new XmlDocument();

            if (GeneratorManager != null)
            {
                XmlElement dataElement = doc.CreateElement("FormDesignerData");
                SerializeDataTo(dataElement, SerializationFormat.Internal);
                doc.AppendChild(dataElement);

                XmlAttribute generatorGuid = doc.CreateAttribute("GeneratorId");
                generatorGuid.Value = GeneratorManager.Guid.ToString("D");
                dataElement.Attributes.Append(generatorGuid);
                XmlAttribute generatorVersion = doc.CreateAttribute("GeneratorVersion");
                generatorVersion.Value = GetGeneratorManager().GeneratorVersion.ToString();
                dataElement.Attributes.Append(generatorVersion);
            }
            return doc.GetBytes(TextEncoding.UTF8NoBOM);
        }

        /// <summary>
        /// The element written here is the first child that DeserializeDataFrom later reads back as
        /// the root node.
        /// </summary>
        private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
        {
            if (dataElement != null)
            {
                XmlElement element = dataElement.AddChild(RootElement.GetType().FullName);
                RootElement.ToXml(element, format);
                return true;
            }
            return false;
        }

        protected override void DeserializeData(byte[] data)
        {
            // With no generator, SerializeData writes no FormDesignerData root, and the part is
            // left unbound.
            XmlElement dataElement = data.GetXml(null)["FormDesignerData"];
            if (dataElement == null)
            {
                GeneratorManagerGuid = null;
                return;
            }

            // A standalone copy of the element is made so the version adapter can rewrite it
            // without touching the original data.
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.ImportNode(dataElement, true));
            if (dataElement.GetAttributeValue("GeneratorId") == null)
            {
                GeneratorManagerGuid = null;
                return;
            }
            XmlAttribute generatorGuid = dataElement.GetAttributeNode("GeneratorId");
            GeneratorManagerGuid = new Guid(generatorGuid.Value);

            // The version saved in the data is compared with the version of the generator now
            // bound to the part.
            Version oldVersion = ((GeneratorManager as GeneratorManager)).GeneratorVersion;
            Version newVersion;
            XmlAttribute generatorMinimumVersion = dataElement.GetAttributeNode("GeneratorVersion");

            // Data saved without a GeneratorVersion attribute is treated as if it had been written
            // by version 10.8.1.6.
            newVersion = generatorMinimumVersion != null ? new Version(generatorMinimumVersion.Value) : new Version("10.8.1.6");
            IFormDesignerVersionAdapter adapter = GetGeneratorManager().GetVersionAdapter();
            if (adapter != null)
            {
                if (FormDesignerMetadataPersistence.IsLightOnZApientComparation(newVersion, oldVersion))
                {
                    adapter.OnFormLoadedFromNewerVersionToOldVersion(doc, newVersion, oldVersion);
                    // The adapter may have replaced the element, so it is read again from the
                    // rewritten copy before deserializing.
                    dataElement = doc["FormDesignerData"];
                }
            }
            DeserializeDataFrom(dataElement, GeneratorManager, SerializationFormat.Internal);
            // The adapter takes two passes under the same version test: it rewrites the XML before
            // the tree is built, then receives the loaded part afterwards.
            if (adapter != null)
            {
                if (FormDesignerMetadataPersistence.IsLightOnZApientComparation(newVersion, oldVersion))
                {
                    adapter.OnFormLoadedOldVersion(this, doc, newVersion, oldVersion, false);
                }
            }
        }

        private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
        {
            // All node loading runs inside a model-scoped data cache, which is disposed when the
            // method returns.
            using (new ScopedModelObjectCache(new CacheOptions { CacheKind = Common.ObjectDesigner.FormDesigner.CacheKind.DataCache, Model = Model }))
            {
                if (dataElement != null)
                {
                    // An element with no children holds no saved tree, so the existing root node
                    // is kept and false is returned.
                    if (dataElement.ChildNodes[0] == null)
                    {
                        return false;
                    }
                    else
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.AppendChild(doc.ImportNode(dataElement.ChildNodes[0], true));
                        XmlElement rootNodeElement = (XmlElement)doc.ChildNodes[0];
                        if (rootNodeElement != null)
                        {
                            List<string> guids = new List<string>();
                            List<string> objectGuids = new List<string>();
                            // A new root is always created from the given generator before FromXml
                            // fills it, so any previous tree is replaced.
                            _RootNode = generatorManager.CreateRootNode(this);
                            RootElement.FromXml(rootNodeElement, SerializationFormat.Internal, ref guids, ref objectGuids, true);
                            return (true);
                        }
                    }
                }
                return (false);
            }
        }

		/// <summary>
		/// The navigator works over the current RootElement, which is null when the part is unbound
		/// or has no tree.
		/// </summary>
		public XPathNavigator CreateNavigator()
		{
			return new FormDesignerXPathNavigator(RootElement);
		}

        public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
        {
            return FormDesignerXPathNavigator.SelectElements(this, xpath);
        }

        /// <summary>
        /// Returns the first match in navigator order, or null when the xpath selects nothing.
        /// </summary>
        public BaseDesignerNode SelectSingleElement(string xpath)
        {
            return (BaseDesignerNode)SelectElements(xpath).FirstOrDefault();
        }

        #region Events
        public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;
        #endregion

    }
}
