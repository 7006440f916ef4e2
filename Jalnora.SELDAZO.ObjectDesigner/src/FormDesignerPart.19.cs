using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework.Entity;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using System.Xml.XPath;
using Artech.Architecture.Common.Descriptors;
using System.Runtime.InteropServices;
using Artech.Udm.Framework;
using LanviRa.Utils.Primitives;
using System.Reflection;
using Artech.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Artech.Common.Framework.Modeling.Events;



namespace Jalnora.SELDAZO.ObjectDesigner
{
    /// <summary>
    /// Represents the data of the Form Designer of GeneXus for a specific Knowledge base object.
    /// </summary>
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {

        public event EventHandler<OnMetadataChangeEventArgs> OnMetadataChange;

        public event EventHandler<UserMethodCustomizationEventArgs> OnBeforeSaveUserMethod;

        /// <summary>
        /// Initializes a new instance of the <see cref="FormDesignerPart"/> class.
        /// </summary>
        /// <param name="kbObject">KnowledgeBase object.</param>
        /// <param name="generatorGuid">GUID that identifies a generator manager of the Form Designer of GeneXus.</param>
        public FormDesignerPart(KBObject kbObject, Guid generatorGuid)
            : this(kbObject)
        {
            SetGeneratorManager(this.GeneratorManagers.FindGenerator(generatorGuid));
        }

        /// <summary>
        /// Gets or sets the generator manager GUID (if it is defined).
        /// </summary>
        /// <value>
        /// The FormDesignerGenerator manager GUID if it is defined, <c>Null</c> otherwise.
        /// </value>
        internal Guid? GeneratorManagerGuid { get; set; }

        /// <summary>
        /// Add an object to remove
        /// </summary>
        /// <param name="kBObject"></param>
        public void AddObjectToRemove(KBObject kBObject)
        {
            // The list is created on first use, so ObjectsToRemove is null until something is
            // added.
            if (_ObjectsToRemove == null)
                _ObjectsToRemove = new BaseCollection<KBObject>();
            // Adding the same object twice keeps only one entry.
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

        public void ClearObjetsToRemove()
        {
            if (_ObjectsToRemove != null)
            {
                _ObjectsToRemove.Clear();
            }
        }

        /// <summary>
        /// Add an object to update after save
        /// </summary>
        /// <param name="kBObject"></param>
        public void AddObjectToUpdateAfterSave(KBObject kBObject)
        {
            // The list is created on first use, so ObjectsToUpdateAfterSave is null until
            // something is added.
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
            if (_ObjectsToUpdateAfterSave != null)
            {
                _ObjectsToUpdateAfterSave.Clear();
            }
        }
        /// <summary>
        /// Determines whether the current Form Designer Part should ignore or must process.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the current Form Designer Part must be ignored; <c>false</c> otherwise.
        /// </returns>
        public bool ShouldIgnorePart()
        {
            // The generator GUID is only set once the stored data has been read, so the part must
            // be loaded before it is checked.
            EnsureLoaded();

            return !GeneratorManagerGuid.HasValue;
        }

        /// <summary>
        /// This methos releases the current Form Designer Part. All the internal variable are set in null.
        /// Is called when the part is unloaded or when is stored
        /// </summary>
        public void ReleaseObject()
        {
            base.ReleaseObject();

            // After release the tree and generator are gone, and ShouldIgnorePart reloads the part
            // before checking them.
            _RootNode = null;

            GeneratorManagerGuid = null;
        }

        /// <summary>
        /// Sets the generator manager.
        /// </summary>
        /// <param name="generatorManager">A <see cref="IGeneratorManager"/> object.</param>
        public void SetGeneratorManager(IGeneratorManager generatorManager)
        {
            if (generatorManager != null)
            {
                GeneratorManagerGuid = generatorManager.UniqueIdentifier;
                // Setting a generator replaces any existing tree with a new empty root from that
                // generator.
                _RootNode = (BaseDesignerRootNode)generatorManager.CreateRootNode(this);
                LoadRepositoryVersion();
            }
        }

        


        /// <summary>
        /// Get Settings attach to the current FormPart.
        /// </summary>
        /// <typeparam name="TData">A <see cref="BaseDesignerNodeSettings"/> that describes the settings for the current node.</typeparam>
        public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
        {
            return this.GeneratorManager.GetSettingsProperties<TData>(this.Model);
        }

        internal GeneratorManager GetGeneratorManager()
        {
            return this.GeneratorManager as GeneratorManager;
        }

        /// <summary>
        /// Gets the generator manager.
        /// </summary>
        /// <value>
        /// A <see cref="IGeneratorManager"/> object.
        /// </value>
        public IGeneratorManager GeneratorManager
        {
            get
            {
                // Looked up anew on every read rather than cached; only the GUID is kept on the
                // part.
                if (GeneratorManagerGuid != null)
                {
                    return GeneratorManagers?.FindGenerator(GeneratorManagerGuid.Value);
                }
                return null;
            }
        }

        public IGeneratorManagers GeneratorManagers
        {
            get
            {
                // Generators are looked up in the licensed package for the current user each time,
                // so the result can be null when that package is not licensed.
                return KBModel.GetLicensedModules(Model, Model.Environment.UserGuid).FirstOrDefault(m => m.Guid.Equals(FormDesignerVersionManager.KBDO_PACKAGE_GUID)) as Package;
            }
        }


        internal void OnMetadataChanged(IFormDesignerOperation operation)
        {
            if (OnMetadataChange != null)
                OnMetadataChange(this, new OnMetadataChangeEventArgs(this, operation));
            // The model is marked as modified even when no handler is attached to
            // OnMetadataChange.
            Model.LogicalState.SetModified();

        }

        public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
        {
            BaseDesignerNodeCollection toReturn = null;
            // Returns null, not an empty collection, when there is no tree, so callers must check
            // for null.
            if (RootElement != null)
            {
                toReturn = new BaseDesignerNodeCollection();
                // The root itself comes first, followed by the nodes NodesCollection adds below
                // it.
                toReturn.Add(RootElement);
                RootElement.NodesCollection(ref toReturn, recursive);
            }
            return toReturn;
        }

        /// <summary>
        /// Gets the name of the part.
        /// </summary>
        /// <value>
        /// The name of the part.
        /// </value>
        public override string Name
        {
            get { return "FormDesignerPart"; }

        }

        /// <summary>
        /// Gets the root element.
        /// </summary>
        /// <value>
        /// A <see cref="BaseDesignerRootNode"/> object.
        /// </value>
        public BaseDesignerRootNode RootElement
        {
            get
            {
                return _RootNode;
            }
        }

        /// <summary>
        /// Gets the original Xml for the current Form Designer Part. 
        /// </summary>
        /// <returns>
        /// The original Xml in a byte Array array format.
        /// </returns>
        protected override byte[] SerializeData()
        {
            {
                XmlDocument document = new XmlDocument();
                // With no generator, an empty document is saved; on load it has no
                // FormDesignerData element to read.
                if (GeneratorManager != null)
                {
                    XmlElement result = document.CreateElement("FormDesignerData");

                    //Store the type of de RootElement
                    SerializeDataTo(result, SerializationFormat.Internal);

                    document.AppendChild(result);

                    //Saving GeneratorManager GUID
                    XmlAttribute generatorAttribute = document.CreateAttribute("GeneratorId");
                    // Format "D" writes the GUID as 32 hex digits with hyphens, which the Guid
                    // constructor accepts again on load.
                    generatorAttribute.Value = GeneratorManager.UniqueIdentifier.ToString("D");
                    result.Attributes.Append(generatorAttribute);

                    XmlAttribute versionAttribute = document.CreateAttribute("GeneratorVersion");

                    // If the generator is not a GeneratorManager, the version attribute gets a
                    // null value, and loading then treats the layout as made by the baseline
                    // version.
                    versionAttribute.Value = GetGeneratorManager()?.Version.ToString();
                    result.Attributes.Append(versionAttribute);
                }
                return (byte[])document.ToByteArray();
            }
        }

        /// <summary>
        /// Serializes the data to.
        /// </summary>
        /// <param name="dataElement">Data element.</param>
        /// <param name="format">Serialization format.</param>
        private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
        {
            if (dataElement != null)
            {
                //we save the RootElement type...

                XmlElement contenedor = dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
                // Records this type name on the generator as the last root element used.
                GeneratorManager.SetLastRootElement(RootElement.GetType().FullName);


                RootElement.ToXml(contenedor, format);
                dataElement.AppendChild(contenedor);
                return true;

            }
            return false;

        }

        protected override void DeserializeData(Byte[] data)
        {
            XmlDocument sourceDocument = new XmlDocument();
            // With no resolver, external entities and DTDs named in the stored XML are not fetched
            // while it loads.
            sourceDocument.XmlResolver = null;
            using (MemoryStream stream = new MemoryStream(data))
            {
                sourceDocument.Load(stream);
            }
            XmlElement element = (XmlElement)sourceDocument.SelectSingleNode("FormDesignerData");
            if (element == null)
            {
                GeneratorManagerGuid = null;
                return;
            }
            XmlDocument m_Document = new XmlDocument();
            // Work on an imported copy so the upgrade adapter can change the XML without touching
            // the document that was just read from the stored bytes.
            m_Document.AppendChild(m_Document.ImportNode(element, true));
            {
                XmlAttribute generatorIdAttribute = element.Attributes["GeneratorId"];
                if (generatorIdAttribute != null)
                {
                    // A GeneratorId that is not a valid GUID string makes the Guid constructor
                    // throw, so loading fails instead of leaving the part half set.
                    GeneratorManagerGuid = new Guid(generatorIdAttribute.Value);
                }
                else
                {
                    // With no generator recorded, the part keeps no generator and no tree;
                    // ShouldIgnorePart then returns true for it.
                    GeneratorManagerGuid = null;
                    return;
                }

                // This cast assumes the recorded generator is found among the licensed modules and
                // is a GeneratorManager; if not, the property access throws.
                Version repositoryVersion = ((GeneratorManager)this.GeneratorManager).Version;
                XmlAttribute versionAttribute = element.Attributes["GeneratorVersion"];
                // A stored layout with no GeneratorVersion attribute is treated as made by a fixed
                // baseline version, so the upgrade check still runs for it instead of skipping
                // straight to loading.
                Version generatorVersion = (versionAttribute == null) ? new Version("10.8.1.6") : new Version(versionAttribute.Value);
                IFormDesignerVersionAdapter formDesignerVersionAdapter = this.GeneratorManager as IFormDesignerVersionAdapter;

                // The adapter runs twice around loading: first with true on the raw XML copy
                // before the tree is built, then with false after it. The same upgrade condition
                // guards both calls, so either both run or neither does.
                if (formDesignerVersionAdapter != null && FormDesignerVersionManager.RequiresUpgradeVersion(generatorVersion, repositoryVersion))
                {
                    formDesignerVersionAdapter.GetFormLoaderDataAdapter<FormDesignerPart>().DoAfterSerializedFormDataLoaded(
                                                     this,
                                                     m_Document,
                                                     generatorVersion,
                                                     repositoryVersion,
                                                     true);

                    // The adapter may replace or rewrite nodes in m_Document, so the element is
                    // looked up again there; the reference taken from sourceDocument would still
                    // hold the old, unconverted layout.
                    element = (XmlElement)m_Document.SelectSingleNode("FormDesignerData");
                }

                DeserializeDataFrom(element, GeneratorManager, SerializationFormat.Internal);

                if (formDesignerVersionAdapter != null && FormDesignerVersionManager.RequiresUpgradeVersion(generatorVersion, repositoryVersion))
                {
                    formDesignerVersionAdapter.GetFormLoaderDataAdapter<FormDesignerPart>().DoAfterSerializedFormDataLoaded(
                                            this,
                                            m_Document,
                                            generatorVersion,
                                            repositoryVersion,
                                            false);
                }
            }
        }

        /// <summary>
        /// Deserializes the data from.
        /// </summary>
        /// <param name="dataElement">Data element.</param>
        /// <param name="generatorManager">A <see cref="GeneratorManager"/> object.</param>
        /// <param name="format">Serialization format.</param>
        public bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
        {
            // The cache is created only when the part has an object; with none it is null, and the
            // using statement simply skips disposing it.
            using (ScopedModelObjectCache cache = this.KBObject?.Model.GetProvider<ModelObjectCachingWithScope>().CreateScopedCache(
                BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance, CaseSensitivity.Insensitive,
                xpathTypes: ObjectCacheHelper.ALLREE_IMPLEMENTED_PART_INTERFACE_TYPES,
                staticMemberNames: ObjectCacheHelper.STATIC_MEMBER_NAMES))
            {
                if (dataElement != null && dataElement.FirstChild != null)
                {
                    XmlDocument newDatadata = new XmlDocument();
                    // Only the first child of the data element is read, the one named after the
                    // root type, so any other children are ignored.
                    newDatadata.AppendChild(newDatadata.ImportNode(dataElement.FirstChild, true));

                    XmlElement result = newDatadata.FirstChild as XmlElement;
                    if (result != null)
                    {
                        List<string> objectsNotLoaded = new List<string>();
                        bool loaded = true;
                        // A new root from the given generator replaces the current tree before it
                        // is filled from the XML.
                        _RootNode = (BaseDesignerRootNode)generatorManager.CreateRootNode(this);
                        List<string> loadersList = new List<string>();
                        // Always reads in Internal form, whatever format is passed in; the names
                        // of nodes that could not be loaded are gathered but not returned to the
                        // caller.
                        RootElement.FromXml(result, SerializationFormat.Internal, ref objectsNotLoaded, ref loadersList, true);
                        return loaded;
                    }
                }
                return false;
            }
        }
        public XPathNavigator CreateNavigator()
        {
            // XPath queries run over the node tree in memory rather than over saved XML.
            return new FormDesignerXPathNavigator(this.RootElement);
        }


        public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
        {
            return FormDesignerXPathNavigator.SelectElements(this, xpath);
        }


        public BaseDesignerNode SelectSingleElement(string xpath)
        {
            return (BaseDesignerNode)FormDesignerXPathNavigator.SelectSingleElement(this, xpath);
        }
    }
}
