/*
 * Keeps a KB object's form designer tree as a part tied to one generator manager, which it looks
 * up by guid in the current KB's package model. SetGeneratorManager or deserialization sets that
 * guid and builds the root node, and every read of GeneratorManager resolves the guid again, so a
 * part with no guid is ignorable and serializes to an empty document. Serialization wraps the root
 * node's XML in a FormDesignerData element tagged with the generator's guid and version.
 * Deserialization reads them back, runs a version adapter when the data is older than the manager,
 * and rebuilds the tree. Two deduplicated lists collect objects to remove and objects to update
 * after saving, and XPath queries run over the node tree.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.XPath;
using Artech.Common.Collections;

using Artech.Common.Helpers.Validation;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Actions;

using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Services;

using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Properties;
using Artech.Udm.Framework.Entity;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Artech.Common.Helpers.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;


namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")] public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        /// <summary>
        /// Raised by OnMetadataChanged before the part raises its own modified event.
        /// </summary>
        public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
        public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

        /// <summary>
        /// Chains to the single-argument constructor, then binds the manager found for
        /// generatorGuid, which sets the guid, creates a fresh root node and marks the part dirty.
        /// </summary>
        public FormDesignerPart(KBObject kbObject, Guid generatorGuid) : this (kbObject )
        {
            SetGeneratorManager(GeneratorManagers[generatorGuid]);
        }

        /// <summary>
        /// Created on the first add, so ObjectsToRemove returns null until something has been
        /// added.
        /// </summary>
        BaseCollection<KBObject> _ObjectsToRemove;
        public void AddObjectToRemove(KBObject kBObject)
        {
            if (_ObjectsToRemove == null)
                _ObjectsToRemove = new BaseCollection<KBObject>();
            // The Contains check keeps each object once, so adding the same object twice leaves a
            // single entry.
            if (!_ObjectsToRemove.Contains(kBObject))
                _ObjectsToRemove.Add(kBObject);
        }

        public BaseCollection<KBObject> ObjectsToRemove
        {
            get
            {
                return _ObjectsToRemove;
            }
        }

        /// <summary>
        /// The null-conditional call makes clearing before any add a no-op, and after a clear the
        /// list stays allocated but empty.
        /// </summary>
        public void ClearObjetsToRemove()
        {
            _ObjectsToRemove?.Clear();
        }

        /// <summary>
        /// Follows the same lazy, deduplicated pattern as the removal list, and its getter also
        /// returns null until the first add.
        /// </summary>
        BaseCollection<KBObject> _ObjectsToUpdateAfterSave;
        public void AddObjectToUpdateAfterSave(KBObject kBObject)
        {
            if (_ObjectsToUpdateAfterSave == null)
                _ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();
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
            _ObjectsToUpdateAfterSave?.Clear();
        }

        /// <summary>
        /// Null means no generator is bound; GeneratorManager, ShouldIgnorePart and SerializeData
        /// all depend on this.
        /// </summary>
        internal Guid? GeneratorManagerGuid
        {
            get;
            set;
        }

        public bool ShouldIgnorePart()
        {
            // LoadValidPart runs first so that the guid reflects loaded data before it is tested.
            this.LoadValidPart();
            return !GeneratorManagerGuid.HasValue;
        }

        /// <summary>
        /// Clears in view-only mode and drops both the tree and the guid, so afterwards
        /// GeneratorManager and RootElement return null.
        /// </summary>
        public void ReleaseObject()
        {
            this.Clear(Mode.ViewOnly);
            _RootNode = null;
            GeneratorManagerGuid = null;
        }


        public void SetGeneratorManager(IGeneratorManager generatorManager)
        {
            GeneratorManagerGuid = generatorManager.GuidKey;
            // Any existing tree is replaced by the new manager's empty root node, not converted.
            _RootNode = generatorManager.CreateRootNode(this) as BaseDesignerRootNode;
            this.SetDirty(true);
        }



        /// <summary>
        /// Obtiene la configuración de la pantalla para el generador asociado a ella.
        /// </summary>
        /// <typeparam name="TData">Tipo de la información de configuración.</typeparam>
        public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
        {
            // With no generator bound, GeneratorManager is null and this call throws
            // NullReferenceException.
            return this.GeneratorManager.GetSettingsProperties<TData>(this.Model);
        }

        internal GeneratorManager GetGeneratorManager()
        {
            // The as cast yields null when the bound manager is some other IGeneratorManager
            // implementation.
            return this.GeneratorManager as GeneratorManager;
        }

        public IGeneratorManager GeneratorManager
        {
            get
            {
                // Resolved on every read instead of cached, so a change to the guid switches
                // managers at once.
                if (GeneratorManagerGuid.HasValue)
                    return this.GeneratorManagers[GeneratorManagerGuid.Value];
                return null;
            }
        }

        public IGeneratorManagers GeneratorManagers
        {
            get
            {
                return KBModel.Get(KB.CurrentKB, Package.Guid) as IGeneratorManagers;
            }
        }

        internal void OnMetadataChanged(IFormDesignerOperation operation)
        {
            // Subscribers are told first, and then the part raises its modified event with both
            // flags so that dependents see a structure change.
            if (OnMetadataChange != null)
                OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));

            // Notificamos el cambio de estado para poder gatillar la regeneración.
            this.RaiseModifiedEventOnPartChanged(Modification.PropertiesChanged | Modification.StructureChanged, null);
        }

        /// <summary>
        /// Returns null rather than an empty collection when there is no root; otherwise the root
        /// comes first, followed by what NodesCollection adds, which descends further only when
        /// recursive is true.
        /// </summary>
        public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
        {
            BaseDesignerNodeCollection elements = null;
            if (this.RootElement != null)
            {
                elements = new BaseDesignerNodeCollection();
                elements.Add(this.RootElement);
                this.RootElement.NodesCollection(ref elements, recursive);
            }
            return elements;
        }

        public override string Name
        {
            get
            {
                return "FormDesignerPart";
            }
        }

        BaseDesignerRootNode _RootNode;
        public BaseDesignerRootNode RootElement
        {
            get
            {
                return _RootNode;
            }
        }

        #region Serializacion de datos

        protected override byte[] SerializeData()
        {
            XmlDocument document = new XmlDocument();
            // With no generator bound, the document stays empty but is still converted to bytes;
            // DeserializeData then finds no FormDesignerData and leaves the part unbound.
            if (GeneratorManager != null)
            {
                XmlElement dataElement = document.CreateElement("FormDesignerData");
                SerializeDataTo(dataElement, SerializationFormat.Internal);
                document.AppendChild(dataElement);
                XmlAttribute generatorIdAttribute = document.CreateAttribute("GeneratorId");
                generatorIdAttribute.Value = this.GeneratorManager.GuidKey.ToString("D");
                dataElement.Attributes.Append(generatorIdAttribute);
                XmlAttribute generatorVersionAttribute = document.CreateAttribute("GeneratorVersion");
                // On load, this stored version is compared with the manager's current version to
                // decide whether conversion is needed.
                generatorVersionAttribute.Value = GetGeneratorManager().ManagerVersion.ToString();
                dataElement.Attributes.Append(generatorVersionAttribute);
            }
            return document.XmlToByteArray();
        }

        /// <summary>
        /// Serialización del contenido del root node
        /// </summary>
        private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
        {
            // Returns false for a null element. The root node's full type name becomes the element
            // name, and the manager is told that name before the node writes itself; RootElement
            // must not be null here.
            if (dataElement != null)
            {                
                XmlElement rootElement = dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
                this.GeneratorManager.SetFirstMetadataSerialization(RootElement.GetType().FullName);
                this.RootElement.ToXml(rootElement, format);
                dataElement.AppendChild(rootElement);
                return true;
            }
            return false;
        }

        protected override void DeserializeData(byte[] data)
        {
            // If the FormDesignerData element or its GeneratorId attribute is missing, the guid is
            // cleared and the method returns without touching _RootNode.
            XmlElement dataElement = (XmlElement)data.ByteArrayToXml(null).SelectSingleNode("FormDesignerData");
            if (dataElement == null)
            {
                GeneratorManagerGuid = null;
                return;
            }
            XmlDocument metadataDocument = new XmlDocument();
            // Copies the data into a standalone document so the adapter can rewrite it without
            // changing the loaded bytes' document.
            metadataDocument.AppendChild(metadataDocument.ImportNode(dataElement, true));
            if (dataElement.Attributes["GeneratorId"] == null)
            {
                GeneratorManagerGuid = null;
                return;
            }
            XmlAttribute generatorIdAttribute = dataElement.Attributes["GeneratorId"];
            // new Guid throws FormatException when the attribute is not a valid guid string.
            GeneratorManagerGuid = new Guid(generatorIdAttribute.Value);
            Version dataGeneratorVersion, generatorVersion;
            // The cast requires the concrete GeneratorManager type; any other type gives null, and
            // reading ManagerVersion on it throws.
            generatorVersion = (GeneratorManager as GeneratorManager).ManagerVersion;
            XmlAttribute generatorVersionAttribute = dataElement.Attributes["GeneratorVersion"];
            // Data written without a version attribute is treated as the fixed default version.
            dataGeneratorVersion = (generatorVersionAttribute != null) ? new Version(generatorVersionAttribute.Value) : new Version("10.8.1.6");
            IFormDesignerVersionAdapter formDesignerVersionAdapter = GetGeneratorManager() as IFormDesignerVersionAdapter;
            // For example, data saved at 1.2 under a manager at 1.3 is converted, while equal or
            // newer data passes through unchanged; the element is selected again because
            // conversion can replace it.
            if (formDesignerVersionAdapter != null && dataGeneratorVersion < generatorVersion)
            {
                formDesignerVersionAdapter.ConvertMetadataDocument(metadataDocument, dataGeneratorVersion, generatorVersion, this.KBObject);
                dataElement = (XmlElement)metadataDocument.SelectSingleNode("FormDesignerData");
            }
            DeserializeDataFrom(dataElement, GeneratorManager, SerializationFormat.Internal);
            // A second adapter pass runs on the part itself once the tree exists, under the same
            // older-data condition.
            if (formDesignerVersionAdapter != null && dataGeneratorVersion < generatorVersion)
                formDesignerVersionAdapter.ConvertMetadataTo(this, metadataDocument, dataGeneratorVersion, generatorVersion, false);
        }




        /// <summary>
        /// Reads only the first child of dataElement, which SerializeDataTo writes as the root node
        /// element. It returns false and keeps the current tree for a null or childless element,
        /// and it builds the root from the supplied manager, not from this part's GeneratorManager.
        /// </summary>
        public bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
        {
            bool success = false;
            if (dataElement != null && dataElement.FirstChild != null)
            {
                // The model object cache lasts only for this rebuild and is disposed when the
                // using block ends.
                using (ScopedModelObjectCache cache = new ScopedModelObjectCache(this.Model.AsCacheOptions()))
                {
                    XmlDocument document = new XmlDocument();
                    document.AppendChild(document.ImportNode((XmlElement)dataElement.FirstChild, true));
                    XmlElement rootElement = (XmlElement)document.FirstChild;
                    if (rootElement != null)
                    {
                        List<string> errorsCollector = new List<string>();
                        List<string> warningsCollector = new List<string>();
                        // The new root replaces the previous tree before its content is read, so a
                        // failure inside FromXml leaves a partly filled tree.
                        this._RootNode = (BaseDesignerRootNode)generatorManager.CreateRootNode(this);
                        RootElement.FromXml(rootElement, SerializationFormat.Internal, ref errorsCollector,ref warningsCollector,true);
                        success = true;
                    }
                }
            }
            return success;
        }

        #endregion

        #region XPATH
        /// <summary>
        /// The navigator wraps whatever RootElement holds at the time of the call, including null
        /// on an unbound part.
        /// </summary>
        public XPathNavigator CreateNavigator()
        {
            return new FormDesignerXPathNavigator(RootElement);
        }

        public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
        {
            return FormDesignerXPathNavigator.SelectElements(this, xpath);
        }

        public BaseDesignerNode SelectSingleElement(string xpath)
        {
            // The as cast returns null both when nothing matches and when the match is not a
            // BaseDesignerNode.
            return FormDesignerXPathNavigator.SelectSingleElement(this, xpath) as BaseDesignerNode;
        }

        #endregion

    }
}
