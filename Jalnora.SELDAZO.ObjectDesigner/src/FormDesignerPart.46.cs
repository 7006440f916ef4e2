/*
 * Stores a designer node tree for a knowledge-base object, bound to a generator manager that is
 * recorded only as a Guid and looked up through the package on each access. On save, the tree is
 * written under a FormDesignerData element tagged with the generator's Guid and part version. On
 * load, the stored version is compared with the generator's current one, and the version adapter
 * migrates the XML before the tree is rebuilt and again afterwards. Two de-duplicated, lazily
 * created lists track objects to remove and objects to update after save, and XPath queries run
 * over the tree.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Artech.Udm.Framework.Entity;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Packages;
using System.Runtime.InteropServices;
using Jalnora.SELDAZO.ObjectDesigner.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Architecture.Common.Cache;
using Jalnora.SELDAZO.ObjectDesigner.ObjectChanges;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        /// <summary>
        /// Only the Guid is kept; the GeneratorManager property resolves the actual manager from
        /// the package on every read, and a null value means no generator is bound.
        /// </summary>
        private System.Nullable<System.Guid> _GeneratormanagerGuid;
        /// <summary>
        /// Stays null until the first AddObjectToUpdateAfterSave, so readers of
        /// ObjectsToUpdateAfterSave must allow for null.
        /// </summary>
        private BaseCollection<KBObject> _ObjectsToUpdateAfterSave;
        private BaseCollection<KBObject> _ObjectsToRemove;

        /// <summary>
        /// Raised by OnMetadataChanged after the part has already been marked modified.
        /// </summary>
        public event System.EventHandler<Jalnora.SELDAZO.ObjectDesigner.UDM.OnMetadataChangeArgs> OnMetadataChange;
        public event System.EventHandler<Generator.UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

        /// <summary>
        /// Adding an object that is already listed does nothing, so repeated calls leave one entry;
        /// the collection is created on the first add.
        /// </summary>
        public void AddObjectToRemove(KBObject kBObject)
        {
            var IsContains = ((this.ObjectsToRemove != null) && (this.ObjectsToRemove.Contains(kBObject)));
            if (!IsContains)
            {
                if ((ObjectsToRemove == null))
                {
                    _ObjectsToRemove = new BaseCollection<KBObject>();
                }
                _ObjectsToRemove.Add(kBObject);
            }
        }

        public BaseCollection<KBObject> ObjectsToRemove
        {
            get { return _ObjectsToRemove; }
        }

        /// <summary>
        /// Empties the collection but keeps the instance, so ObjectsToRemove stays non-null after a
        /// clear; does nothing when nothing was ever added.
        /// </summary>
        public void ClearObjetsToRemove()
        {
            if ((_ObjectsToRemove != null))
            {
                _ObjectsToRemove.Clear();
            }
        }

        public void AddObjectToUpdateAfterSave(KBObject kBObject)
        {
            var IsContains = ((ObjectsToUpdateAfterSave != null) && (ObjectsToUpdateAfterSave.Contains(kBObject)));
            if (!IsContains)
            {
                if ((ObjectsToUpdateAfterSave == null))
                {
                    _ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();
                }
                _ObjectsToUpdateAfterSave.Add(kBObject);
            }
        }

        public BaseCollection<KBObject> ObjectsToUpdateAfterSave
        {
            get { return _ObjectsToUpdateAfterSave; }
        }

        public void ClearObjetsToUpdateAfterSave()
        {
            if ((_ObjectsToUpdateAfterSave != null))
            {
                _ObjectsToUpdateAfterSave.Clear();
            }
        }

        internal System.Nullable<System.Guid> GeneratorManagerGuid
        {
            get { return _GeneratormanagerGuid; }
            set { _GeneratormanagerGuid = value; }
        }

        /// <summary>
        /// ReloadRootNodeIfNeeded runs before the Guid is read, so the answer reflects the part's
        /// current data; the part is ignored whenever no generator is bound.
        /// </summary>
        public bool ShouldIgnorePart()
        {
            ReloadRootNodeIfNeeded(this);
            return !_GeneratormanagerGuid.HasValue;
        }

        /// <summary>
        /// Drops the data, the tree and the generator binding, then marks the part unmodified so
        /// that releasing it does not count as a pending change.
        /// </summary>
        public void ReleaseObject()
        {
            ReleaseData();
            _RootNode = null;
            GeneratorManagerGuid = null;
            SetMode(Jalnora.Common.Mode.Released);
            SetUnmodified();
        }

        /// <summary>
        /// The Guid must be set first because the GeneratorManager property used on the last line
        /// resolves the manager from it; the new root node replaces any existing tree.
        /// </summary>
        public void SetGeneratorManager(IGeneratorManager generatorManager)
        {
            GeneratorManagerGuid = generatorManager.Guid;
            OnPartChanged(true);
            _RootNode = (BaseDesignerRootNode)GeneratorManager.CreateNewRootNode(this);
        }

        /// <summary>
        /// Requires a bound generator, since GeneratorManager is null otherwise.
        /// </summary>
        public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
        {
            return GeneratorManager.GetSettingsProperties<TData>(this.Model);
        }

        /// <summary>
        /// Returns null if the bound manager is not the concrete GeneratorManager type, or if none
        /// is bound.
        /// </summary>
        internal GeneratorManager GetGeneratorManager()
        {
            return GeneratorManager as GeneratorManager;
        }

        public IGeneratorManager GeneratorManager
        {
            get
            {
                if (GeneratorManagerGuid.HasValue)
                {
                    return (IGeneratorManager)GeneratorManagers[GeneratorManagerGuid.Value];
                }

                return null;
            }
        }

        /// <summary>
        /// The package is fetched from PackageManager by this part's package Guid on every access;
        /// nothing is cached here.
        /// </summary>
        public IGeneratorManagers GeneratorManagers
        {
            get
            {
                Package package = PackageManager.Instance.GetPackage(Package.Guid) as Package;
                return package.GeneratorManagers;
            }
        }

        /// <summary>
        /// The modification notice goes out before subscribers see the event, so handlers already
        /// find the part marked Modified.
        /// </summary>
        internal void OnMetadataChanged(Commands.IFormDesignerOperation operation)
        {
            NotifyChange(Modification.Modified, null);
            if ((OnMetadataChange != null))
            {
                OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
            }
        }

        /// <summary>
        /// The root comes first, followed by whatever NodesCollection appends; with no root the
        /// result is empty.
        /// </summary>
        public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
        {
            BaseDesignerNodeCollection restults = new BaseDesignerNodeCollection();
            if ((this.RootElement != null))
            {
                restults.Add(this.RootElement);
                this.RootElement.NodesCollection(ref restults, recursive);
            }
            return restults;
        }


        public override String Name
        {
            get
            {
                return "FormDesignerPart";
            }
        }

        BaseDesignerRootNode _RootNode;
        public BaseDesignerRootNode RootElement
        {
            get { return _RootNode; }
        }


        /// <summary>
        /// With no generator bound, the document stays empty and no FormDesignerData element or
        /// attributes are written.
        /// </summary>
        protected override byte[] SerializeData()
        {
            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
            if ((GeneratorManager != null))
            {
                XmlElement root = (XmlElement)document.CreateElement("FormDesignerData");
                SerializeDataTo(root, SerializationFormat.Internal);
                document.AppendChild(root);
                // The Guid is written in "D" form (hyphenated digits), which the Guid constructor
                // in DeserializeData parses back.
                XmlAttribute generatorId = (XmlAttribute)document.CreateAttribute("GeneratorId");
                generatorId.Value = GeneratorManager.Guid.ToString("D");
                root.Attributes.Append(generatorId);
                // The generator's current part version is stored so that a later load can tell
                // whether migration is needed.
                XmlAttribute generatorVersion = (XmlAttribute)document.CreateAttribute("GeneratorVersion");
                generatorVersion.Value = GetGeneratorManager().GetFormDesignerPartVersion().ToString();
                root.Attributes.Append(generatorVersion);
            }
            return SerializeUtils.CreateByteFromXMLDocument(document);
        }

        private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
        {
            if ((dataElement != null))
            {
                // The child element is named after the root node's runtime type, and it is the
                // only child that DeserializeDataFrom reads back.
                XmlElement rootXml = (XmlElement)dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
                GeneratorManager.RemoveAttributesToSerializeIfEmpty(RootElement.GetType().FullName);
                RootElement.ToXml(rootXml, format);
                dataElement.AppendChild(rootXml);
                return true;
            }
            return false;
        }

        protected override void DeserializeData(byte[] data)
        {
            // The element is copied into a standalone document so the version adapter can rewrite
            // it without touching the source bytes.
            XmlElement element = (XmlElement)SerializeUtils.CreateXMLDocumentElementFromByte(data, null).SelectSingleNode("FormDesignerData");
            XmlDocument document = new XmlDocument();
            document.AppendChild(document.ImportNode(element, true));
            XmlAttribute generatorId = element.GetAttributeNode("GeneratorId");
            XmlAttribute generatorVersion = element.GetAttributeNode("GeneratorVersion");
            if ((generatorId != null))
            {
                GeneratorManagerGuid = new System.Guid(generatorId.Value);
                //Changed to support old versions in which the GeneratorVersion was't specified
                Version pendingToMigrateVersion = new Version("10.8.1.6");
                if (generatorVersion != null)
                {
                    pendingToMigrateVersion = new Version(generatorVersion.Value);
                }

                Version version = this.GetGeneratorManager().GetFormDesignerPartVersion();
                IFormDesignerVersionAdapter versionAdapter = GetGeneratorManager().VersionAdapter;
                bool isSerializationMigration = ((versionAdapter != null)
                                                 && (pendingToMigrateVersion < version));
                if (isSerializationMigration)
                {
                    versionAdapter.MigrationBeforeDeserialization(document, pendingToMigrateVersion, version);
                    // The element is re-selected from the migrated copy, because the adapter may
                    // have replaced the nodes that the old reference points to.
                    element = (XmlElement)document.SelectSingleNode("FormDesignerData");
                }

                DeserializeDataFrom(element, GeneratorManager, SerializationFormat.Internal);

                if ((isSerializationMigration))
                {
                    // The after-step gets the rebuilt part as well as the migrated document.
                    versionAdapter.MigrationAfterDeserialization(this, document, pendingToMigrateVersion, version, false);
                }
            }
            else
            {
                // No generator id means no generator binding, so GeneratorManager returns null
                // afterwards.
                GeneratorManagerGuid = null;
            }
        }

        /// <summary>
        /// Returns false and leaves the current tree as it is when the data element is missing or
        /// has no child.
        /// </summary>
        private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
        {
            if ((dataElement != null))
            {
                if ((dataElement.FirstChild != null))
                {
                    // The scoped model object cache lasts only while FromXml rebuilds the tree.
                    using (ScopedModelObjectCache ScopeCache = new ScopedModelObjectCache(CacheOptions.Create(this.GetCacheInKBObjectScope())))
                    {
                        System.Collections.Generic.List<string> errors;
                        System.Collections.Generic.List<string> warnings;
                        XmlDocument document = new XmlDocument();
                        // Only the first child is read, which matches the single root element that
                        // SerializeDataTo writes.
                        document.AppendChild(document.ImportNode((XmlElement)dataElement.FirstChild, true));
                        XmlElement rootXml = (XmlElement)document.FirstChild;
                        if (rootXml != null)
                        {
                            errors = new System.Collections.Generic.List<string>();
                            warnings = new System.Collections.Generic.List<string>();
                            // A fresh root node from the supplied manager replaces the previous
                            // tree before it is filled from XML.
                            _RootNode = (BaseDesignerRootNode)generatorManager.CreateNewRootNode(this);
                            RootElement.FromXml(rootXml, SerializationFormat.Internal, ref errors, ref warnings, true);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public System.Xml.XPath.XPathNavigator CreateNavigator()
        {
            // The navigator is built over the current RootElement each call, so it follows
            // whichever tree the part holds at that moment.
            return new FormDesignerXPathNavigator(RootElement);
        }

        public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
        {
            return FormDesignerXPathNavigator.SelectElements(this, xpath);
        }

        /// <summary>
        /// The result is cast to BaseDesignerNode, so the XPath is expected to match designer
        /// nodes.
        /// </summary>
        public BaseDesignerNode SelectSingleElement(string xpath)
        {
            return (BaseDesignerNode)FormDesignerXPathNavigator.SelectSingleElement(this, xpath);
        }
    }
}
