/*
 * Holds the form designer part of a knowledge base object. The part is a tree of designer nodes
 * rooted at _RootNode, and it is built and read through the generator manager picked by a stored
 * generator Guid. Saving writes the tree as XML under a FormDesignerData element tagged with the
 * generator id and version. Loading reads that id back, lets the generator's version adapter
 * migrate the XML when the versions differ, and then rebuilds the tree. Metadata changes are
 * raised as an event and passed to the model as an update, and XPath queries run over the node
 * tree.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Cache;
using Artech.Common.Collections;
using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Artech.Udm.Framework.Entity;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
   /// <summary>
   /// Form designer object part definition.
   /// </summary>
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        /// <summary>
        ///Create the object part and initialize the designer manager with the generator manager
        ///identified by the generatorGuid parameter
        /// </summary>
        public FormDesignerPart(KBObject kbObject, Guid generatorGuid)
            : this(kbObject)
        {
            // GeneratorManagers reads the package from Model's environment. SetGeneratorManager
            // both stores the generator id and builds a fresh root node.
            SetGeneratorManager(this.GeneratorManagers.GetGeneratorManager(generatorGuid));
        }

        #region ObjectsToRemove
        /// <summary>
        /// Creates the list on first use and skips an object already present, so each object
        /// appears at most once.
        /// </summary>
        public void AddObjectToRemove(KBObject kBObject)
        {
            if (_ObjectsToRemove == null)
            {
                this._ObjectsToRemove = new BaseCollection<KBObject>();
            }

            if (!this._ObjectsToRemove.Contains(kBObject))
            {
                this._ObjectsToRemove.Add(kBObject);
            }
        }

        /// <summary>
        /// Returns null until the first AddObjectToRemove call, and an empty list after
        /// ClearObjetsToRemove.
        /// </summary>
        public BaseCollection<KBObject> ObjectsToRemove
        {
            get { return this._ObjectsToRemove; }
        }

        public void ClearObjetsToRemove()
        {
            if (_ObjectsToRemove != null)
            {
               _ObjectsToRemove.Clear();
            }
        }
        #endregion

        #region ObjectsToUpdateAfterSave


        /// <summary>
        /// Follows the same pattern as the removal list: the list is created on first use,
        /// duplicates are ignored, and it stays null until the first add.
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
            get { return this._ObjectsToUpdateAfterSave; }
        }

        public void ClearObjetsToUpdateAfterSave()
        {
            if (_ObjectsToUpdateAfterSave != null)
            {
               _ObjectsToUpdateAfterSave.Clear();
            }
        }

        /// <summary>
        /// Raised by OnMetadataChanged, carrying the operation that changed the designer data.
        /// </summary>
        public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
        #endregion

        public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

        /// <summary>
        /// GeneratorManager resolves through this id on every access, so setting it to null also
        /// makes that property null.
        /// </summary>
        internal Guid? GeneratorManagerGuid
        {
            get
            {
                return this._GeneratormanagerGuid;
            }
            set
            {
                this._GeneratormanagerGuid = value;
            }
        }

        /// <summary>
        /// Reports true when no generator id remains after FixMissingGeneratorProperty has run.
        /// </summary>
        public bool ShouldIgnorePart()
        {
            this.FixMissingGeneratorProperty();
            return !this._GeneratormanagerGuid.HasValue;
        }

        /// <summary>
        /// Acts only when a model exists. Clearing the id makes GeneratorManager return null, so a
        /// later SerializeData writes an empty document. The root node is dropped and the model is
        /// switched to UpdateReferences save mode.
        /// </summary>
        public void ReleaseObject()
        {
            if (this.Model != null)
            {
                this.GeneratorManagerGuid = null;
                this.Model.SaveMode = Mode.UpdateReferences;
                if (this._RootNode != null)
                {
                    this._RootNode = null;
                }
            }
        }

        /// <summary>
        /// Replaces any existing tree. The root node is created through the GeneratorManager
        /// property, which now resolves through the newly stored id rather than through the
        /// argument.
        /// </summary>
        public void SetGeneratorManager(IGeneratorManager generatorManager)
        {
            this.GeneratorManagerGuid = generatorManager.GeneratorId;
            this._RootNode = GeneratorManager.CreateRootNode(this);
        }

        /// <summary>
        /// Needs a generator id to be set, because GeneratorManager is null otherwise.
        /// </summary>
        public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
        {
            return GeneratorManager.GetSettingsProperties<TData>(this.Model);
        }

        /// <summary>
        /// Casts to the concrete GeneratorManager, which gives null for any other IGeneratorManager
        /// implementation. The serialize and deserialize paths use it for version lookups.
        /// </summary>
        internal GeneratorManager GetGeneratorManager()
        {
            return this.GeneratorManager as GeneratorManager;
        }

        public IGeneratorManager GeneratorManager
        {
            get
            {
                // The manager is looked up again on each access rather than cached, so a change to
                // GeneratorManagerGuid takes effect at once.
                return this.GeneratorManagerGuid.HasValue ? this.GeneratorManagers.GetGeneratorManager(this.GeneratorManagerGuid.Value) : null;
            }
        }

        public IGeneratorManagers GeneratorManagers
        {
            get
            {
                // The registry is the package registered under Package.Guid in the model's default
                // repository. The as cast gives null if that package does not implement
                // IGeneratorManagers.
                return this.Model.Environment.DefaultRepository.Package(Package.Guid) as IGeneratorManagers;
            }
        }

        /// <summary>
        /// Subscribers are invoked before the model receives the Update notification.
        /// </summary>
        internal void OnMetadataChanged(IFormDesignerOperation operation)
        {
            if (OnMetadataChange != null)
            {
                OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
            }
            this.Model.Notify((int)Modification.Update);
        }

        /// <summary>
        /// The root is added first, and NodesCollection then appends its descendants into the same
        /// list. An empty list is returned when no tree exists.
        /// </summary>
        public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
        {
            BaseDesignerNodeCollection list = new BaseDesignerNodeCollection();
            if (this.RootElement != null)
            {
                list.Add(this.RootElement);
                RootElement.NodesCollection(ref list, recursive);
            }

            return list;
        }

        public override string Name
        {
            get { return "FormDesignerPart"; }
        }

        public BaseDesignerRootNode RootElement
        {
            get { return this._RootNode; }
        }

        /// <summary>
        /// Without a resolvable generator the saved data is an empty document. DeserializeData
        /// finds no FormDesignerData element in it and leaves the part without a generator id.
        /// </summary>
        protected override byte[] SerializeData()
        {
            XmlDocument document = new XmlDocument();
            if (GeneratorManager == null)
            {
                return document.ToByteArray();
            }

            XmlElement dataElement = document.CreateElement("FormDesignerData");
            SerializeDataTo(dataElement, SerializationFormat.Internal);
            document.AppendChild(dataElement);

            // The id uses the hyphenated D format, and DeserializeData parses it back to choose
            // the generator.
            var generatorIdAttribute = document.CreateAttribute("GeneratorId");
            generatorIdAttribute.Value = this.GeneratorManager.GeneratorId.ToString("D");
            dataElement.Attributes.Append(generatorIdAttribute);

            // On load, this stored version is compared with the current generator version to
            // decide whether to migrate.
            var generatorVersionAttribute = document.CreateAttribute("GeneratorVersion");
            generatorVersionAttribute.Value = GetGeneratorManager().GetGeneratorVersion().ToString();
            dataElement.Attributes.Append(generatorVersionAttribute);

            return document.ToByteArray();
        }


        /// <summary>
        /// The tree goes under a child element named after the root node's full type name. The
        /// manager's serialization version is set for that type before ToXml runs. RootElement must
        /// be non-null.
        /// </summary>
        private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
        {
            if (dataElement != null)
            {
                XmlElement rootElement = dataElement.OwnerDocument.CreateElement(this.RootElement.GetType().FullName);
                this.GeneratorManager.SetSerializationVersion(this.RootElement.GetType().FullName);
                this.RootElement.ToXml(rootElement, format);
                dataElement.AppendChild(rootElement);
                return true;
            }
            return false;
        }

        protected override void DeserializeData(byte[] data)
        {
            // Reset first, so data lacking a FormDesignerData element or a GeneratorId attribute
            // leaves the part with no generator id.
            this.GeneratorManagerGuid = null;
            XmlElement dataElement = new XmlDocument().LoadBase(data)["FormDesignerData"];
            if ((dataElement != null) && (dataElement.Attributes["GeneratorId"] != null))
            {
                // The adapter edits a detached copy rather than the loaded document. dataElement
                // is repointed to that copy only when migration actually runs.
                XmlDocument migratedData = new XmlDocument();
                migratedData.AppendChild(migratedData.ImportNode(dataElement, true));
                var generatorIdAttribute = dataElement.Attributes["GeneratorId"];
                this.GeneratorManagerGuid = new Guid(generatorIdAttribute.Value);
                var versionAttribute = dataElement.Attributes["GeneratorVersion"];
                // Data saved without a version attribute is treated as coming from a fixed older
                // version.
                Version formDesignerVerion = versionAttribute != null ? new Version(versionAttribute.Value) : new Version("10.8.1.6");
                Version generatorVersion = (this.GeneratorManager as GeneratorManager).GetGeneratorVersion();
                var versionAdapter = this.GetGeneratorManager().GetFormDesignerVersionAdapter();
                // Migration needs both an adapter and differing versions. For example, data stored
                // as 2.0 and loaded by a generator reporting 2.1 is migrated from 2.0 to 2.1 if an
                // adapter exists. Equal versions, or no adapter, load the stored XML as it is.
                bool migrate = versionAdapter != null && formDesignerVerion != generatorVersion;
                // Migrates data from old versions of form designer
                if (migrate)
                {
                    versionAdapter.Migrate(migratedData, formDesignerVerion, generatorVersion);
                    dataElement = migratedData["FormDesignerData"];
                }
                DeserializeDataFrom(dataElement, this.GeneratorManager, SerializationFormat.Internal);
                if (migrate)
                {
                    // OnMigrationDone runs only after the tree has been rebuilt from the migrated
                    // XML, so the new nodes already exist when it is called.
                    versionAdapter.OnMigrationDone(this, migratedData, formDesignerVerion, generatorVersion, false);
                }
            }
        }

        /// <summary>
        /// Takes the first child element, which SerializeDataTo wrote as the root node's XML, and
        /// reloads it into its own document. It then builds a new root node and fills it from that
        /// XML. Returns true once a tree is built, and false when there is no data element or
        /// child. Model objects read meanwhile go through a scoped cache that is disposed at the
        /// end.
        /// </summary>
        private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
        {
            if (dataElement != null)
            {
                using (ScopedModelObjectCache cache = new ScopedModelObjectCache(Common.Settings.EnvironmentSettings.GetModelCacheOptions(this.Model)))
                {
                    if (dataElement.GetFirstElement() != null)
                    {
                        XmlDocument document = new XmlDocument();
                        document.LoadXml(dataElement.GetFirstElement().OuterXml);
                        XmlElement designerFormData = document.DocumentElement;
                        if (designerFormData != null)
                        {
                            // The log and warning lists are local and are discarded when the
                            // method returns.
                            List<string> log = new List<string>();
                            List<string> warnings = new List<string>();
                            this._RootNode = generatorManager.CreateRootNode(this);
                            RootElement.FromXml(designerFormData, SerializationFormat.Internal, ref log, ref warnings, true);
                            bool hadWarning = true;
                            return hadWarning;
                        }
                    }
                }
            }
            return false;
        }

        public XPathNavigator CreateNavigator()
        {
            // With no tree, the navigator is handed a null root.
            return new FormDesignerXPathNavigator(this.RootElement);
        }

        public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
        {
            return FormDesignerXPathNavigator.SelectElements(this, xpath);
        }

        public BaseDesignerNode SelectSingleElement(string xpath)
        {
            // Returns the first node matching the XPath query, or null when nothing matches.
            return this.SelectElements(xpath).FirstOrDefault();
        }

    }
}
