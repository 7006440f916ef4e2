/*
 * Keeps a form designer's node tree for a KB object and ties it to a generator manager through a
 * stored GUID. Saving writes the root node's XML inside a FormDesignerData element, with
 * GeneratorId and GeneratorVersion attributes. Loading reads that GUID back to find the manager,
 * and if the stored version is older it has the manager's version adapter convert the XML before
 * the root node is rebuilt and again afterwards. The manager is looked up from the GUID on every
 * access, so clearing the GUID detaches the part from its generator. Two lazily created
 * collections track objects to remove and objects to update after save, and XPath queries run over
 * the node tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Packages.Patterns;
using Artech.Architecture.Common.Types;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Common.Collections;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Common.Helpers.Structure;
using System.Xml.XPath;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.IO;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.BL.Management.SourceAndTargetFiles;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Artech.Architecture.Common.Packages;
using LanviRa.Resources;
using Artech.Common;
using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Descriptors;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")] 
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {	
        /// <summary>
        /// Raised by OnMetadataChanged only after the part has been touched as modified, and
        /// carries the operation that caused the change.
        /// </summary>
        public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
        public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;
        
        /// <summary>
        /// The collection is created on the first add, and an object already present is skipped, so
        /// each object is listed once by the collection's own equality.
        /// </summary>
        public void AddObjectToRemove(KBObject kBObject)
        {
            if (_ObjectsToRemove == null)
                _ObjectsToRemove = new BaseCollection<KBObject>();

            if (!_ObjectsToRemove.Contains(kBObject))
                _ObjectsToRemove.Add(kBObject);
        }

        /// <summary>
        /// Stays null until the first AddObjectToRemove call, so callers must handle null.
        /// </summary>
        public BaseCollection<KBObject> ObjectsToRemove
        {
            get { return _ObjectsToRemove; }
        }

        /// <summary>
        /// Empties the existing collection but keeps the instance; a collection that was never
        /// created stays null.
        /// </summary>
        public void ClearObjetsToRemove()
        {
            if (_ObjectsToRemove != null)
            {
                _ObjectsToRemove.Clear();
            }
        }

        public void AddObjectToUpdateAfterSave(KBObject kBObject)
        {
            if (_ObjectsToUpdateAfterSave == null)
                _ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();

            if (!_ObjectsToUpdateAfterSave.Contains(kBObject))
                _ObjectsToUpdateAfterSave.Add(kBObject);
        }

        /// <summary>
        /// Stays null until the first AddObjectToUpdateAfterSave call.
        /// </summary>
        public BaseCollection<KBObject> ObjectsToUpdateAfterSave
        {
            get { return _ObjectsToUpdateAfterSave; }
        }

        public void ClearObjetsToUpdateAfterSave()
        {
            if (_ObjectsToUpdateAfterSave != null)
            {
                _ObjectsToUpdateAfterSave.Clear();
            }
        }

        /// <summary>
        /// This is the part's only link to its generator. Null makes GeneratorManager return null
        /// and ShouldIgnorePart return true.
        /// </summary>
        internal Guid? GeneratorManagerGuid { get; set; }
        
        /// <summary>
        /// UpdateGeneratorIfNeeded runs first so the answer reflects the generator state after any
        /// update; the part is ignored when no GUID remains.
        /// </summary>
        public bool ShouldIgnorePart()
        {
            UpdateGeneratorIfNeeded();
            return !GeneratorManagerGuid.HasValue;
        }

        /// <summary>
        /// Releases and drops the root node and clears the GUID, then reattaches through the
        /// SetGeneratorManager overload that takes Mode.Edit.
        /// </summary>
        public void ReleaseObject()
        {
            if (RootElement != null)
                RootElement.Release();

            _RootNode = null;
            GeneratorManagerGuid = null;
            SetGeneratorManager(Mode.Edit);
        }

        /// <summary>
        /// Replaces the root node with the instance the manager returns for this part and records
        /// the manager's GUID. CreateRootNodeIfNeeded is called right away only in the GX developer
        /// context.
        /// </summary>
        public void SetGeneratorManager(IGeneratorManager generatorManager)
        {
            _RootNode = (BaseDesignerRootNode)generatorManager.GetRootNodeClassType(this);
            GeneratorManagerGuid = generatorManager.Guid;
            if (KBModel.IsGXDeveloperContext)
            {
                CreateRootNodeIfNeeded(); ;
            }
        }

        /// <summary>
        /// Delegates to the current manager with this part's model, so a GUID must be set;
        /// otherwise GeneratorManager is null.
        /// </summary>
        public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
        {
            return this.GeneratorManager.GetSettingsProperties<TData>(this.Model);
        }

        /// <summary>
        /// Yields null when there is no manager or when the manager is not the concrete
        /// GeneratorManager class.
        /// </summary>
        internal GeneratorManager GetGeneratorManager()
        {
            return this.GeneratorManager as GeneratorManager;
        }

        public IGeneratorManager GeneratorManager
        {
            get
            {
                if (GeneratorManagerGuid.HasValue)
                {
                    return GeneratorManagers.GetGeneratorManager(GeneratorManagerGuid.Value);
                }
                return null;
            }
        }

        /// <summary>
        /// Takes the generator collection for this part's package, cast to Package, from the model
        /// extension of the environment's model.
        /// </summary>
        public IGeneratorManagers GeneratorManagers
        {
            get
            {
                return KBModel.GetModelExtension<IGeneratorManagersExtension>(this.Model.Environment.Model).GetPackageGenerators(this.Package as Package);
            }
        }

        internal void OnMetadataChanged(IFormDesignerOperation operation)
        {
            // The content is marked modified before subscribers run, so handlers see a part
            // already flagged as changed.
            Touch(Jalnora.Udm.Framework.Entity.Modification.Content, null);

            if (OnMetadataChange != null)
            {
                OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
            }
        }

        /// <summary>
        /// The root comes first and its descendants are appended after it, one level or all levels
        /// as recursive says. The result is empty when there is no root.
        /// </summary>
        public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
        {
            BaseDesignerNodeCollection result = new BaseDesignerNodeCollection();
            if (RootElement != null)
            {
                result.Add(RootElement);
                RootElement.NodesCollection(ref result, recursive);
            }
            return result;
        }

        public override string Name
        {
            get { return "FormDesignerPart"; }
        }

        public BaseDesignerRootNode RootElement
        {
            get { return _RootNode; }
        }

        /// <summary>
        /// Without a generator manager nothing is appended, so the stored bytes hold no
        /// FormDesignerData element and no GeneratorId.
        /// </summary>
        protected override byte[] SerializeData()
        {
            XmlDocument document = new XmlDocument();
            if (this.GeneratorManager != null)
            {
                XmlElement formDesignerData = document.AppendElement("FormDesignerData");
                SerializeDataTo(formDesignerData, SerializationFormat.Internal);
                document.AppendChild(formDesignerData);
                XmlAttribute xmlAttribute = document.AppendAttribute("GeneratorId");
                // The "D" format writes the hyphenated 32-digit GUID, which new Guid parses again
                // in DeserializeData.
                xmlAttribute.Value = this.GeneratorManager.Guid.ToString("D");
                formDesignerData.Attributes.Append(xmlAttribute);
                XmlAttribute xmlAttribute2 = document.AppendAttribute("GeneratorVersion");
                // This is the version that DeserializeData later compares against the current one
                // to decide whether to convert.
                xmlAttribute2.Value = GetGeneratorManager().GetVersionOnFileSave().ToString();
                formDesignerData.Attributes.Append(xmlAttribute2);
            }

            return document.ToByteArray();
        }

        /// <summary>
        /// Wraps the root node's XML in an element named after the root node's full type name, and
        /// asks the manager to generate designer metadata for that type first. Returns false only
        /// when dataElement is null.
        /// </summary>
        private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
        {
            if (dataElement != null)
            {                
                XmlElement rootElement = dataElement.OwnerDocument.AppendElement(RootElement.GetType().FullName);
                GeneratorManager.GenerateMetadataForDesigner(RootElement.GetType().FullName);
                RootElement.ToXml(rootElement, format);
                dataElement.AppendChild(rootElement);
                return true;
            }

            return false;
        }

        protected override void DeserializeData(byte[] data)
        {
            XmlDocument xmlDocument = new XmlDocument();
			XmlElement formDesignerData = xmlDocument.GetDocumentElement(data).GetFirstChildElement("FormDesignerData");
            // The element is copied into its own document so the version adapter can rewrite it
            // without touching the document parsed from data.
            XmlDocument targetDocument = new XmlDocument();
            if (formDesignerData != null)
                targetDocument.AppendChild(targetDocument.ImportNode(formDesignerData, true));

            // With no element or no GeneratorId, the part is left without a generator and no root
            // node is built.
            if (formDesignerData == null || formDesignerData.GetAttributeNode("GeneratorId") == null)
            {
                GeneratorManagerGuid = null;
                return;
            }

            GeneratorManagerGuid = new Guid(formDesignerData.GetAttributeNode("GeneratorId").GetValue());
            Version currentVersion = GetGeneratorManager().GetVersionOnFileSave();
            XmlAttribute generatorVersion = formDesignerData.GetAttributeNode("GeneratorVersion");
            // A missing GeneratorVersion falls back to a fixed version. For example, a stored 1.0
            // against a current 2.0 triggers conversion, while an equal or newer version is read
            // as is.
            Version version = (generatorVersion != null) ? new Version(generatorVersion.GetValue()) : new Version("10.8.1.6");
            IFormDesignerVersionAdapter formDesignerVersionAdapter = (IFormDesignerVersionAdapter)(GetGeneratorManager());

            if ((formDesignerVersionAdapter != null) && (version < currentVersion))
            {
                formDesignerVersionAdapter.ConvertDocument(targetDocument, version, currentVersion);
                // The element is fetched again because the conversion may have replaced it in
                // targetDocument.
                formDesignerData = targetDocument.GetFirstChildElement("FormDesignerData");
            }

            this.DeserializeDataFrom(formDesignerData, GeneratorManager, SerializationFormat.Internal);

            if ((formDesignerVersionAdapter != null) && (version < currentVersion))
            {
                // This legacy step runs after the root node exists and receives the same versions,
                // so it can adjust the rebuilt tree.
                formDesignerVersionAdapter.LegacyDeserializeData(this, targetDocument, version, currentVersion, false);
            }
        }

        /// <summary>
        /// Returns false when there is no element or it has no child element; otherwise the first
        /// child holds the root node's XML.
        /// </summary>
        private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
        {           
            if (dataElement == null || dataElement.GetFirstChildElement() == null)
                return false;

            // A cache-on-read scope covers the model object lookups made while FromXml rebuilds
            // the nodes.
            using (new ScopedModelObjectCache(new CacheOptions(this.Model, CacheOptions.CachingType.CacheOnRead)))
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.AppendChild(xmlDocument.ImportNode(dataElement.GetFirstChildElement(), true));
                XmlElement rootElement = xmlDocument.GetFirstChildElement();
                if (rootElement != null)
                {
                    List<string> propertiesToIgnore = new List<string>();
                    List<string> inlinedPropertiesToIgnore = new List<string>();
                    // A new root node replaces any earlier one before FromXml fills it, and the
                    // ignore lists it returns are not used afterwards.
                    _RootNode = (BaseDesignerRootNode)generatorManager.GetRootNodeClassType(this);
                    RootElement.FromXml(rootElement, SerializationFormat.Internal, ref propertiesToIgnore, ref inlinedPropertiesToIgnore, true);
                    return true;
                }
            }

            return false;
        }

        public XPathNavigator CreateNavigator()
        {
            // The navigator walks the live node tree, so queries reflect in-memory changes that
            // have not been saved.
            return new FormDesignerXPathNavigator(RootElement);
        }

        public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
        {
            return FormDesignerXPathNavigator.SelectElements(this, xpath);
        }

        public BaseDesignerNode SelectSingleElement(string xpath)
        {
            // Returns the first match in the order SelectElements produces, or null when nothing
            // matches.
            return SelectElements(xpath).FirstOrDefault();
        }
    }
}
