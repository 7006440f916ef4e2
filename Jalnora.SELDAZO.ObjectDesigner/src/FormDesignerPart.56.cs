/*
 * Holds a designer node tree for a knowledge-base object part and stores it as UTF-8 XML. A
 * generator manager is kept only as a Guid and is looked up through the model's package on each
 * access. It builds the root node, so SetGeneratorManager or DeserializeData must set that Guid
 * before the root, settings or serialization can be used. On save the tree is written under a
 * FormDesignerData element tagged with the generator's Guid and version. On load, data from an
 * incompatible generator version is adapted before the tree is built and migrated afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Artech.Architecture.Common.Cache;
    using Artech.Architecture.Common.Descriptors;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Services;
    using Artech.Common;
    using Artech.Common.Collections;
    using Jalnora.SELDAZO.Common.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Managers;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
    using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;

    [KBObjectPartDescriptor("FormDesigner",
        "Artech.SELDAZO.ObjectDesigner.Resources, Folder",
        Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, System.Xml.XPath.IXPathNavigable, IOptionalPart, ISource
    {
        /// <summary>
        /// Raised by OnMetadataChanged after the part has been marked dirty, with the operation
        /// that caused the change.
        /// </summary>
        public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;

        public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddObjectToRemove(KBObject kBObject)
        {
            // The list is created on first use, so ObjectsToRemove returns null until an object
            // has been added.
            if (_ObjectsToRemove == null)
            {
                _ObjectsToRemove = new BaseCollection<KBObject>();
            }

            // Adding the same object twice keeps a single entry, as judged by the collection's
            // Contains.
            if (!_ObjectsToRemove.Contains(kBObject))
            {
                _ObjectsToRemove.Add(kBObject);
            }
        }

        public BaseCollection<KBObject> ObjectsToRemove
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // May be null if AddObjectToRemove was never called; callers must check before
                // iterating.
                return _ObjectsToRemove;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearObjetsToRemove()
        {
            // Clears the existing collection rather than dropping it, so a non-null list stays
            // non-null but empty.
            if (_ObjectsToRemove != null)
                _ObjectsToRemove.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddObjectToUpdateAfterSave(KBObject kBObject)
        {
            // Lazily created, with the same de-duplication rule as the objects-to-remove list.
            if (_ObjectsToUpdateAfterSave == null)
            {
                _ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();
            }

            if (!_ObjectsToUpdateAfterSave.Contains(kBObject))
            {
                _ObjectsToUpdateAfterSave.Add(kBObject);
            }
        }

        public BaseCollection<KBObject> ObjectsToUpdateAfterSave
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _ObjectsToUpdateAfterSave;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearObjetsToUpdateAfterSave()
        {
            // A null list is left null; only an existing list is emptied.
            if (_ObjectsToUpdateAfterSave != null)
                _ObjectsToUpdateAfterSave.Clear();
        }

        /// <summary>
        /// The only stored link to the generator: null means no generator is assigned, which makes
        /// GeneratorManager null and SerializeData write no FormDesignerData element.
        /// </summary>
        internal Guid? GeneratorManagerGuid
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _GeneratormanagerGuid;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _GeneratormanagerGuid = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldIgnorePart()
        {
            // User methods are initialized before the check.
            InitializeUserMethods();

            // The part counts as ignorable exactly when no generator Guid is set.
            return !GeneratorManagerGuid.HasValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReleaseObject()
        {
            // User methods are released before the root and generator Guid are cleared. The part
            // is then put back to the not-initialized status, ready to be set up again.
            ReleaseUserMethods();

            _RootNode = null;

            GeneratorManagerGuid = null;
            SetInitialization(PatternPartInitializationStatus.Not);
            UserMethods.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetGeneratorManager(IGeneratorManager generatorManager)
        {
            // The Guid must be set first: the GeneratorManager property used below resolves the
            // manager from this Guid, not from the passed instance.
            GeneratorManagerGuid = generatorManager.Guid;

            SetModified(true);

            // Replaces any existing tree with a fresh root from the generator, discarding the
            // previous nodes.
            _RootNode = (BaseDesignerRootNode)GeneratorManager.CreateDesignerRootElement(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
        {
            // Requires a generator manager; with no Guid set, GeneratorManager is null.
            return GeneratorManager.GetSettingsProperties<TData>(this.Model);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal GeneratorManager GetGeneratorManager()
        {
            // Returns null when the resolved manager is not the concrete GeneratorManager type or
            // no generator is set.
            return GeneratorManager as GeneratorManager;
        }

        public IGeneratorManager GeneratorManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Resolved on every access, so changing GeneratorManagerGuid changes the manager
                // returned without any further call.
                return GeneratorManagerGuid == null ?
                            null
                          : GeneratorManagers.Item(GeneratorManagerGuid.Value);
            }
        }

        public IGeneratorManagers GeneratorManagers
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Loads the package object with Package.Guid from the current model and uses it as
                // the generator registry.
                return (IGeneratorManagers)(KBObject.Get(Services.Get<IKBService>().Model, Package.Guid) as Package);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void OnMetadataChanged(IFormDesignerOperation operation)
        {
            // The entity is flagged modified before listeners run, so handlers see the part as
            // dirty.
            SetDirty(Jalnora.Udm.Framework.Entity.Modification.Modified, null);

            if (OnMetadataChange != null)
            {
                this.OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
        {
            BaseDesignerNodeCollection designerNodeCollection;

            designerNodeCollection = new BaseDesignerNodeCollection();

            // Without a root the result is an empty collection; otherwise the root comes first,
            // followed by what its NodesCollection appends.
            if (RootElement != null)
            {
                designerNodeCollection.Add(RootElement);
                RootElement.NodesCollection(ref designerNodeCollection, recursive);
            }

            return designerNodeCollection;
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
                return _RootNode;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override byte[] SerializeData()
        {
            XmlDocument dataDocument;

            XmlElement dataElement;

            XmlAttribute generatorAtt;

            XmlAttribute generatorVersionAtt;

            dataDocument = new XmlDocument();

            // With no generator the document stays without a root element, so no FormDesignerData
            // is written.
            if (GeneratorManager != null)
            {
                dataElement = dataDocument.CreateElement("FormDesignerData");

                // The tree is serialized before the Guid and version attributes are added;
                // DeserializeData reads these attributes back to pick the generator and decide on
                // version adaptation.
                SerializeDataTo(dataElement, SerializationFormat.Internal);

                dataDocument.AppendChild(dataElement);

                generatorAtt = dataDocument.CreateAttribute("GeneratorId");
                generatorAtt.Value = GeneratorManager.Guid.ToString("D");
                dataElement.Attributes.Append(generatorAtt);
                generatorVersionAtt = dataDocument.CreateAttribute("GeneratorVersion");
                generatorVersionAtt.Value = GetGeneratorManager().GeneratorVersion.ToString();
                dataElement.Attributes.Append(generatorVersionAtt);
            }

            return Encoding.UTF8.GetBytes(dataDocument.OuterXml);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
        {
            if (dataElement != null)
            {
                // The child element is named after the root node's runtime type full name;
                // DeserializeDataFrom reads it back as the first child of FormDesignerData.
                XmlElement rootElement = dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
                GeneratorManager.AddAttributesNamespaceTo(RootElement.GetType().FullName);

                // Requires RootElement and GeneratorManager to be non-null.
                RootElement.ToXml(rootElement, format);
                dataElement.AppendChild(rootElement);

                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void DeserializeData(byte[] data)
        {
            XmlDocument dataDocument;
            XmlElement dataElement;
            XmlAttribute generatorAtt;
            Version version;
            XmlAttribute generatorVersionAtt;
            Version version1;

            XmlDocument sourceDocument = new XmlDocument();
            using (MemoryStream stream = new MemoryStream(data))
            {
                sourceDocument.Load(stream);
            }
            dataElement = sourceDocument["FormDesignerData"];

            dataDocument = new XmlDocument();
            // ImportNode copies the element into a separate document, which the version adapter
            // can then rewrite.
            dataDocument.AppendChild(dataDocument.ImportNode(dataElement, true));

            if (dataElement.Attributes["GeneratorId"] != null)
            {
                generatorAtt = dataElement.GetAttributeNode("GeneratorId");
                GeneratorManagerGuid = new Guid(generatorAtt.Value);
                version = (GeneratorManager as GeneratorManager).GeneratorVersion;

                generatorVersionAtt = dataElement.GetAttributeNode("GeneratorVersion");
                // Data saved without a GeneratorVersion attribute is treated as having the fixed
                // version given here.
                version1 = generatorVersionAtt != null ?
                                    new Version(generatorVersionAtt.Value)
                                  : new Version("10.8.1.6");

                IFormDesignerVersionAdapter formDesignerVersionAdapter = this.GetGeneratorManager().GetFormDesignerVersionAdapter();

                // Adaptation runs only when an adapter exists and the stored version is not
                // compatible with the current generator version.
                if (formDesignerVersionAdapter != null && !FormDesignerVersionAdapter.IsVersionCompatible(version1, version))
                {
                    formDesignerVersionAdapter.UpdateObject(dataDocument, version1, version);
                    // The element is re-read from dataDocument because the adapter changed that
                    // copy, while the earlier dataElement still belongs to sourceDocument.
                    dataElement = dataDocument["FormDesignerData"];
                }

                DeserializeDataFrom(dataElement, GeneratorManager, SerializationFormat.Internal);

                if (formDesignerVersionAdapter != null && !FormDesignerVersionAdapter.IsVersionCompatible(version1, version))
                {
                    // Migration runs after the tree is built, with the same compatibility test,
                    // and receives the part itself along with the adapted document.
                    formDesignerVersionAdapter.TryMigrateToNewVersion(this, dataDocument, version1, version, false);
                }
            }
            else
            {
                // No GeneratorId means no generator, so the existing root node is left untouched
                // and GeneratorManager becomes null.
                GeneratorManagerGuid = null;
            }
            return;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
        {
            // Only the first child of FormDesignerData is read, matching the single root element
            // that SerializeDataTo appends.
            if (dataElement != null && dataElement.FirstChild != null)
            {
                // Model object lookups made while the tree is rebuilt go through a cache scoped to
                // this block.
                using (new ScopedModelObjectCache(CacheOptions.FromModel(Model)))
                {
                    XmlDocument contentDoc = new XmlDocument();
                    contentDoc.AppendChild(contentDoc.ImportNode((XmlElement)dataElement.FirstChild, true));
                    XmlElement rootElement = (XmlElement)contentDoc.FirstChild;

                    if (rootElement != null)
                    {
                        List<string> checkGxIdList = new List<string>();
                        List<string> notRefreshGxIdList = new List<string>();

                        // A new root from the given generator replaces the old tree before FromXml
                        // fills it; the two id lists start empty.
                        _RootNode = (BaseDesignerRootNode)generatorManager.CreateDesignerRootElement(this);
                        RootElement.FromXml(rootElement, SerializationFormat.Internal, ref checkGxIdList, ref notRefreshGxIdList, true);
                        return true;
                    }
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public System.Xml.XPath.XPathNavigator CreateNavigator()
        {
            // The navigator walks the designer node tree starting from RootElement.
            return new FormDesignerXPathNavigator(RootElement);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
        {
            return FormDesignerXPathNavigator.SelectElements(this, xpath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseDesignerNode SelectSingleElement(string xpath)
        {
            // Returns the first node matching the XPath, or null when none match.
            return SelectElements(xpath).FirstOrDefault();
        }
    }
}
