/*
 * Holds a designer node tree whose root is created by a generator manager, which is picked by the
 * guid stored in GeneratorManagerGuid. SerializeData writes the root's XML inside a
 * FormDesignerData element tagged with the manager guid and serializer version. DeserializeData
 * reads these back, lets the manager's version adapter upgrade older data, and rebuilds the tree.
 * The part also keeps two lazily created lists of objects to remove and to update after save, and
 * raises OnMetadataChange when an operation alters the model. It offers XPath selection over the
 * node tree as well. When the guid is null, GeneratorManager returns null and serialization writes
 * an empty document.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.XPath;
using Artech.Common.Collections;
using Artech.Common.Framework.Diff;
using Artech.Common.Framework.SearchAndReplace;
using Artech.Common.Framework.Versioning.Contribution;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Objects;
using Artech.Common.Helpers.Resolutions;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Util;
using Artech.Common.Xml;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Xml = System.Xml;
using Artech.Udm.Framework.Expressions;
using System.Linq;
using GarmeLin.WorkWithDevices;
using Artech.Architecture.Common.Cache;
using Artech.Common;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Properties.CategoryInspector;
using System.Drawing.Design;
using Artech.Common.ServiceProvider;
using Artech.Common.Extensibility;
using Artech.Common.Exceptions;
using KBWizards;
using System.Runtime.InteropServices;
using Artech.Architecture.LINQ;
using System.IO;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework.Scopes;
using Artech.Udm.Framework.References;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.HubTCPChannel;
using Artech.Common.UI;
using Artech.Packages.Patterns;
using Artech.Udm.Framework.Expressions.Visitors;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using ART = Artech.Architecture.Common.Objects;
using Artech.Udm.Framework.LINQ;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GX.SELDAZO.ObjectDesigner.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.LanviRa.Localization;
using Artech.LanviRa.Logging;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Jalnora.SELDAZO.ObjectDesigner.Error;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0B6C8A65-E172-4196-A2B6-ABD64EBD96D6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {        
        /// <summary>
        /// Raised by OnMetadataChanged with the part and the operation that caused the change.
        /// </summary>
        public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
        public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

        /// <summary>
        /// Creates the collection on first use and skips objects it already contains, so each
        /// object is listed at most once.
        /// </summary>
        public void AddObjectToRemove(KBObject kBObject)
        {
            if (_ObjectsToRemove == null)
                _ObjectsToRemove = new BaseCollection<KBObject>();

            if (!_ObjectsToRemove.Contains(kBObject))
                _ObjectsToRemove.Add(kBObject);
        }

        /// <summary>
        /// Null until AddObjectToRemove has run at least once, so callers must handle null.
        /// </summary>
        public BaseCollection<KBObject> ObjectsToRemove
        {
            get
            {
                return _ObjectsToRemove;
            }
        }

        /// <summary>
        /// Empties the list but keeps the instance, so once created the property no longer returns
        /// null.
        /// </summary>
        public void ClearObjetsToRemove()
        {
            if (_ObjectsToRemove != null)
            {
                _ObjectsToRemove.Clear();
            }
        }

        /// <summary>
        /// Same lazy creation and duplicate check as AddObjectToRemove, applied to the after-save
        /// list.
        /// </summary>
        public void AddObjectToUpdateAfterSave(KBObject kBObject)
        {
            if (_ObjectsToUpdateAfterSave == null)
                _ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();

            if (!_ObjectsToUpdateAfterSave.Contains(kBObject))
                _ObjectsToUpdateAfterSave.Add(kBObject);
        }

        /// <summary>
        /// Null until AddObjectToUpdateAfterSave has run at least once.
        /// </summary>
        public BaseCollection<KBObject> ObjectsToUpdateAfterSave
        {
            get
            {
                return _ObjectsToUpdateAfterSave;
            }
        }
        public void ClearObjetsToUpdateAfterSave()
        {
            if (_ObjectsToUpdateAfterSave != null)
            {
                _ObjectsToUpdateAfterSave.Clear();
            }
        }

        /// <summary>
        /// Generator unique guid in current Knowledge base.
        /// </summary>
        internal Guid? GeneratorManagerGuid { get; set; }

        /// <summary>
        /// The result depends only on whether a guid is set, for example after ReleaseObject or
        /// after loading data without a GeneratorId attribute.
        /// </summary>
        public bool ShouldIgnorePart()
        {
            this.GetGeneratorManager();
            return !GeneratorManagerGuid.HasValue;
        }

        /// <summary>
        /// Clearing the guid makes GeneratorManager return null, and dropping the root leaves
        /// RootElement null until a manager is set or data is loaded again.
        /// </summary>
        public void ReleaseObject()
        {
            GeneratorManagerGuid = null;
            this.SetModified(Jalnora.Common.Mode.Reset);
            _RootNode = null;
            Managers.GeneratorManager.ClearRelatedInfo(this);
        }

        /// <summary>
        /// Sets the generator manager
        /// </summary>
        /// <param name="generatorManager">Generator manager to be set</param>
        public void SetGeneratorManager(IGeneratorManager generatorManager)
        {
            // The part is marked modified before the manager is switched.
            this.SetModified(true);

            GeneratorManagerGuid = generatorManager.Guid;
            // Must come after the guid assignment, because the GeneratorManager property resolves
            // the manager through GeneratorManagerGuid; the existing tree is replaced by a fresh
            // root.
            _RootNode = (BaseDesignerRootNode)GeneratorManager.GetRootNode(this);
        }

        /// <summary>
        /// Delegates to the current manager, so a manager must be set first; with a null guid the
        /// call dereferences null.
        /// </summary>
        public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
        {
            return GeneratorManager.GetSettingsProperties<TData>(this.Model);
        }
       
        /// <summary>
        /// Returns null when no manager is set or when the manager is not the concrete
        /// GeneratorManager type.
        /// </summary>
        internal GeneratorManager GetGeneratorManager()
        {
            return this.GeneratorManager as GeneratorManager;
        }

        /// <summary>
        /// <see cref="IGeneratorManager"/> associated to this object
        /// </summary>
        public IGeneratorManager GeneratorManager
        {
            get
            {
                // Looks the guid up in the package's manager collection on every access.
                if (this.GeneratorManagerGuid != null)
                    return this.GeneratorManagers[this.GeneratorManagerGuid.Value];
                return null;
            }
        }

        /// <summary>
        /// Generator managers, collection of <see cref="IGeneratorManager"/>
        /// </summary>
        public IGeneratorManagers GeneratorManagers
        {
            get
            {
                // Resolved anew on each access through IGeneratorManagerSetupService, for the
                // package found in the design model by Package.Guid.
                return Services.Base.GetService<IGeneratorManagerSetupService>().GetManagers(this.KB.DesignModel.GetPackage(Package.Guid) as Package);
            }
        }

        /// <summary>
        /// Executes all tasks needed to be processed when the metadata has changed
        /// </summary>
        /// <param name="operation">Object containing the operation that triggered the change</param>
        internal void OnMetadataChanged(IFormDesignerOperation operation)
        {
            // The origin is only marked modified when a model exists, but subscribers are notified
            // either way.
            if (this.Model != null)
            {
                this.Origin.SetModified(Modification.Absolute);
            }
            if (this.OnMetadataChange != null)
            {
                this.OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
            }           
        }

        /// <summary>
        /// Retrieve a list of all parts in the designer model
        /// </summary>
        /// <param name="recursive">True if childs elements are wanted</param>
        /// <returns>FormDesignerParts in a list</returns>
        public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
        {
            // Descendants are gathered first and the root is appended last; with no root the
            // collection stays empty.
            BaseDesignerNodeCollection partsCollection = new BaseDesignerNodeCollection();

            if (this.RootElement != null)
            {
                this.RootElement.NodesCollection(ref partsCollection, recursive);

                // Add Root
				partsCollection.Add(this.RootElement);
            }
            return partsCollection;
        }

        /// <summary>
        /// Friendly name.
        /// </summary>
        public override string Name
        {
            get
            {
                return "FormDesignerPart";
            }
        }

        /// <summary>
        /// Root element, begin of the designer model hierarchy
        /// </summary>
        public BaseDesignerRootNode RootElement => _RootNode;

        /// <summary>
        /// With a manager the output has the form FormDesignerData with GeneratorId and
        /// GeneratorVersion attributes, wrapping one element named after the root node's full type
        /// name. Without a manager the document stays empty, and its OuterXml encodes to zero
        /// bytes.
        /// </summary>
        protected override byte[] SerializeData()
        {
            Xml.XmlDocument document = new Xml.XmlDocument();

            if (this.GeneratorManager != null)
            {
                Xml.XmlElement dataElement = document.CreateElement("FormDesignerData");
                SerializeDataTo(dataElement, SerializationFormat.Internal);
                document.AppendChild(dataElement);

                Xml.XmlAttribute generatorId = document.CreateAttribute("GeneratorId");
                // The "D" format gives hyphenated hex digits, which DeserializeData parses back
                // with new Guid(string).
                generatorId.Value = this.GeneratorManager.Guid.ToString("D");
                dataElement.Attributes.Append(generatorId);

                Xml.XmlAttribute generatorVersion = document.CreateAttribute("GeneratorVersion");
                // This is the manager's SerializerVersion, which DeserializeData compares against
                // the current version to decide whether adaptation is needed.
                generatorVersion.Value = this.GetGeneratorManager().SerializerVersion.ToString();
                dataElement.Attributes.Append(generatorVersion);
            }

            return Encoding.UTF8.GetBytes(document.OuterXml);
        }

        /// <summary>
        /// Serialize metadata to xml
        /// </summary>
        /// <param name="format">serialization format, internal, external or model</param>
        /// <returns>if serialization it's ok</returns>
        private bool SerializeDataTo(Xml.XmlElement dataElement ,SerializationFormat format)
        {
            if (dataElement != null)
            {
                // Assumes RootElement is set; the child element's name records the root node's
                // concrete type.
                Xml.XmlElement sourceElement = dataElement.OwnerDocument.CreateElement(this.RootElement.GetType().FullName);
                this.RootElement.ToXml(sourceElement, format);
                dataElement.AppendChild(sourceElement);
                return true;
            }
            else
            {
                return false;
            }
        }

        protected override void DeserializeData(byte[] data)
        {
            Xml.XmlDocument sourceDocument = new Xml.XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities.
            sourceDocument.XmlResolver = null;
            // Null or empty data, such as the zero-byte output written without a manager, leaves
            // the part without a generator manager.
            if (data == null || data.Length == 0)
            {
                this.GeneratorManagerGuid = null;
                return;
            }
            using (MemoryStream memoryStream = new MemoryStream(data))
            {
                sourceDocument.Load(memoryStream);
            }
            // SerializeData writes an empty document when there is no generator manager, so the
            // part is then loaded without a generator manager.
            Xml.XmlElement dataElement = (Xml.XmlElement)sourceDocument.SelectSingleNode("FormDesignerData");
            if (dataElement == null)
            {
                this.GeneratorManagerGuid = null;
                return;
            }

            // A separate copy is what the version adapter rewrites; dataElement still points to
            // the original unless adaptation runs and re-selects it from the copy.
            Xml.XmlDocument document = new Xml.XmlDocument();
            document.AppendChild(document.ImportNode(dataElement, true));

            Xml.XmlAttribute GeneratorIdAttribute = (Xml.XmlAttribute)dataElement.Attributes.GetNamedItem("GeneratorId");
            if (GeneratorIdAttribute != null) 
            {
                // The guid is set first so that GetGeneratorManager can resolve the manager whose
                // SerializerVersion is used for comparison.
                this.GeneratorManagerGuid = new Guid(GeneratorIdAttribute.Value);
                Version currentVersion = this.GetGeneratorManager().SerializerVersion;

                Xml.XmlAttribute GeneratorVersionAttribute;
                Version generatorVersion;
                if ( (GeneratorVersionAttribute = (Xml.XmlAttribute)dataElement.Attributes.GetNamedItem("GeneratorVersion")) != null)
                    generatorVersion = new Version(GeneratorVersionAttribute.Value.ToString());
                else
                     generatorVersion = new Version("10.8.1.6");

                IFormDesignerVersionAdapter versionAdapter = this.GetGeneratorManager().GetFormDesignerVersionAdapter() as IFormDesignerVersionAdapter;
                // Adapt the stored data of an older release before loading it
                if (versionAdapter != null && generatorVersion < currentVersion)
                {
                    versionAdapter.AdaptFormDesignerToVersion(document, generatorVersion, currentVersion);
                    dataElement = (Xml.XmlElement)document.SelectSingleNode("FormDesignerData");
                }

                DeserializeDataFrom(dataElement, this.GeneratorManager, SerializationFormat.Internal);

                // This second pass runs on the rebuilt tree, after DeserializeDataFrom has set
                // _RootNode.
                if (versionAdapter != null && generatorVersion < currentVersion)
                    versionAdapter.AdaptFormDesignerToVersion(this, document, generatorVersion, currentVersion, false);
            }
            else
            {
                this.GeneratorManagerGuid = null;
            }
        }       

        /// <summary>
        /// Loads the designer model from its xml representation
        /// </summary>
        /// <param name="format">File format</param>
        /// <returns>if deserialization it's ok</returns>
        private bool DeserializeDataFrom(Xml.XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
        {
            // Only the first child of FormDesignerData is read, and it must be the root node's
            // element; an element with no children yields false and leaves the tree unchanged.
            if (dataElement != null && dataElement.FirstChild != null)
            {
                // The scoped cache, configured for this part, is disposed when loading ends,
                // including on exceptions.
                using (ScopedModelObjectCache scopedCache = new ScopedModelObjectCache(this.Services.Services.Get<ICacheConfigurationsService>().GetCacheOptions(this)))
                {
                    Xml.XmlDocument document = new Xml.XmlDocument();
                    Xml.XmlElement dataElement2 = (Xml.XmlElement)dataElement.FirstChild;
                    // The root's element is imported into its own document, so serializedData is
                    // that document's first child.
                    document.AppendChild(document.ImportNode(dataElement2, true));
                    Xml.XmlElement serializedData = (Xml.XmlElement)document.FirstChild;

                    List<string> errorsList = new List<string>();
                    List<string> warningsList = new List<string>();

                    bool result = false;
                    if (serializedData != null)
                    {
                        // The manager supplies a new root that replaces any existing tree, and
                        // FromXml fills it in, collecting errors and warnings into the two lists.
                        this._RootNode = (BaseDesignerRootNode)generatorManager.GetRootNode(this);
                        this._RootNode.FromXml(serializedData, SerializationFormat.Internal, ref errorsList, ref warningsList, true);
                        result = true;
                    }

                    return result;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Creates the <see cref="FormDesignerXPathNavigator"/> for this <see cref="FormDesignerPart"/>
        /// </summary>
        /// <returns>the navigator for this part</returns>
        public Xml.XPath.XPathNavigator CreateNavigator()
        {
            // The navigator wraps the current root, which is null when no manager or data has been
            // loaded.
            return new FormDesignerXPathNavigator(this.RootElement);
        }

        /// <summary>
        /// Returns the collection of elements in this form designer part that match the xpath selector
        /// </summary>
        /// <param name="xpath">xpath selector</param>
        /// <returns>the collection of elements</returns>
        public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
        {
            // Matching is delegated to FormDesignerXPathNavigator over this part's tree.
            return FormDesignerXPathNavigator.SelectElements(this, xpath);
        }

        /// <summary>
        /// Returns the single element in this form designer part that matches the xpath selector
        /// </summary>
        /// <param name="xpath">xpath selector</param>
        /// <returns>the element</returns>
        public BaseDesignerNode SelectSingleElement(string xpath)
        {
            // The navigator's result is cast to BaseDesignerNode.
            return (BaseDesignerNode)FormDesignerXPathNavigator.SelectSingleElement(this, xpath);
        }
    }

}
