/*
 * Keeps a designer node tree for a knowledge-base object part and saves it as UTF-8 XML bytes. The
 * part links to a generator manager only through a nullable Guid, and the manager is looked up
 * again through the knowledge base on every access. If the Guid is cleared, the part is detached
 * and ShouldIgnorePart reports true. SerializeData wraps the root node's XML in a FormDesignerData
 * element that carries the generator id and version. DeserializeData reverses this: it restores
 * the Guid and lets the manager adapt XML saved by an older version, both before and after the
 * tree is rebuilt. Two lazily created lists queue objects to remove and to update after a save
 * until they are cleared.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;
#region Artech
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Udm.Framework.Model;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Errors;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using System.Collections.Generic;
using Artech.Udm.Framework;
using Artech.Common.Helpers;
using Artech.Udm.Framework.Impl.Db;
using Jalnora.SELDAZO.Common.UI;
using Artech.Udm.Framework.Impl.Db.Model;
#endregion
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        /// <summary>
        /// Ocurre cuando se cambia la estructura del metadata interno.
        /// </summary>

        public event EventHandler<UDM.OnMetadataChangeArgs> OnMetadataChange;
        
        /// <summary>
        /// Ocurre cuando se guarda un Form Designer
        /// </summary>
        public event EventHandler<Generator.UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

        /// <summary>
        /// The list is created on the first add, so ObjectsToRemove stays null until something is
        /// queued. Contains skips an object that is already queued, so each object appears once.
        /// </summary>
        public void AddObjectToRemove(KBObject kBObject)
        {
            if ((_ObjectsToRemove == null)||(!_ObjectsToRemove.Contains(kBObject)))
            {
                if (_ObjectsToRemove == null)
                    _ObjectsToRemove = new BaseCollection<KBObject>();

                _ObjectsToRemove.Add(kBObject);
            }
        }

        /// <summary>
        /// This returns null until AddObjectToRemove has run once, so callers must handle null.
        /// </summary>
        public BaseCollection<KBObject> ObjectsToRemove
        {
            get
            {
                return _ObjectsToRemove;
            }
        }

        /// <summary>
        /// The list instance is kept. After a clear, the property returns an empty list rather than
        /// null.
        /// </summary>
        public void ClearObjetsToRemove()
        {
            if (_ObjectsToRemove != null)
                _ObjectsToRemove.Clear();
        }

        /// <summary>
        /// This uses the same lazy, duplicate-free pattern as AddObjectToRemove, over a separate
        /// list that is cleared on its own.
        /// </summary>
        public void AddObjectToUpdateAfterSave(KBObject kBObject)
        {
            if ((_ObjectsToUpdateAfterSave == null) || (!_ObjectsToUpdateAfterSave.Contains(kBObject)))
            {
                if (_ObjectsToUpdateAfterSave == null)
                    _ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();

                _ObjectsToUpdateAfterSave.Add(kBObject);
            }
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
                _ObjectsToUpdateAfterSave.Clear();
        }

        /// <summary>
        /// Null means no generator is associated. GeneratorManager, SerializeData and
        /// ShouldIgnorePart all branch on HasValue.
        /// </summary>
        internal Guid? GeneratorManagerGuid
        {
            get
            {
                return _GeneratormanagerGuid;
            }
            set
            {
                _GeneratormanagerGuid = value;
            }
        }
        public bool ShouldIgnorePart()
        {
            // Load runs first so that the Guid reflects the stored data, which DeserializeData
            // sets, before it is tested.
            Load();
            return false == GeneratorManagerGuid.HasValue;
        }

        /// <summary>
        /// The tree and the Guid are dropped before Apply(Delete). Afterwards GeneratorManager
        /// returns null, so SerializeData would produce zero bytes, and both queues are emptied.
        /// </summary>
        public void ReleaseObject()
        {
            _RootNode = null;
            this.GeneratorManagerGuid = null;
            this.Apply(Artech.Common.Mode.Delete);
            ClearObjetsToRemove();
            ClearObjetsToUpdateAfterSave();


        }

        public void SetGeneratorManager(IGeneratorManager generatorManager)
        {
            // The Guid must be stored first, because the GeneratorManager property used below
            // resolves the manager from it.
            GeneratorManagerGuid = generatorManager.GetGuid();
            if (Load())
            {
                // When Load succeeds, a fresh root node built by the manager replaces any tree
                // that was loaded. Otherwise the part is only marked dirty.
                this._RootNode = (Artech.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode)GeneratorManager.CreateRootNode(this);
            }
            else
            {
                this.SetDirty(true);
            }
        }
        /// <summary>
        /// This delegates to the current manager with this part's model, so a generator must
        /// already be associated.
        /// </summary>
        public TData GetSettingsProperties<TData>() where TData : Artech.SELDAZO.ObjectDesigner.UDM.Settings.BaseDesignerNodeSettings
        {
            return GeneratorManager.GetSettingsProperties<TData>(Model);
        }
        /// <summary>
        /// Narrows to the concrete class. It returns null when no manager is associated or when the
        /// manager is a different IGeneratorManager implementation.
        /// </summary>
        internal GeneratorManager GetGeneratorManager()
        {
            return this.GeneratorManager as GeneratorManager;
        }
        /// <summary>
        /// Nothing is cached. Every access resolves the Guid through GeneratorManagers, so changing
        /// GeneratorManagerGuid takes effect at once.
        /// </summary>
        public IGeneratorManager GeneratorManager
        {
            get
            {
                if (GeneratorManagerGuid.HasValue)
                    return this.GeneratorManagers.GetGeneratorManager(this.GeneratorManagerGuid.Value);
                return null;
            }
        }

        public IGeneratorManagers GeneratorManagers
        {
            get
            {
                return this.Model.KnowledgeBase.GetDependencyRoot(Package.Guid) as IGeneratorManagers;
            }
        }
        /// <summary>
        /// The whole tree is marked dirty only when the part loads. OnMetadataChange is raised with
        /// the operation either way.
        /// </summary>
        internal void OnMetadataChanged(Commands.IFormDesignerOperation operation)
        {
            if (this.Load())
                _RootNode.SetDirty(true, null);
            if (OnMetadataChange != null)
                OnMetadataChange(this, new UDM.OnMetadataChangeArgs(this, operation));
        }

        /// <summary>
        /// The root comes first and NodesCollection then appends the other nodes into the same
        /// collection. With no root, the result is an empty collection, never null.
        /// </summary>
        public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
        {
            BaseDesignerNodeCollection nodes = new BaseDesignerNodeCollection();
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

        public UDM.BaseDesignerRootNode RootElement
        {
            get
            {
                return _RootNode;
            }
        }

        protected override byte[] SerializeData()
        {

            XmlDocument xDoc = new XmlDocument();
            XmlAttribute xAtt;
            XmlElement nodeFormDesignerData;
            // Without a generator the document stays empty, OuterXml is an empty string and the
            // result is zero bytes. DeserializeData reads that back as "no generator".
            if (GeneratorManager != null)
            {
                nodeFormDesignerData = xDoc.CreateElement("FormDesignerData");
                SerializeDataTo(nodeFormDesignerData, SerializationFormat.Internal);
                xDoc.AppendChild(nodeFormDesignerData);
                xAtt = (XmlAttribute)nodeFormDesignerData.Attributes.Append(xDoc.CreateAttribute("GeneratorId"));
                // Format "D" writes the Guid as 32 hex digits in hyphenated groups, which the Guid
                // constructor in DeserializeData parses back.
                xAtt.Value = (this.GeneratorManager.GetGuid().ToString("D"));
                xAtt = (XmlAttribute)nodeFormDesignerData.Attributes.Append(xDoc.CreateAttribute("GeneratorVersion"));
                xAtt.Value = GetGeneratorManager().Version.ToString();
            }
            return System.Text.Encoding.UTF8.GetBytes(xDoc.OuterXml);
        }

        /// <summary>
        /// The child element is named after the root node's full type name, so the saved XML
        /// records which root type wrote it. The same name is passed to the manager.
        /// </summary>
        private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
        {
            if (dataElement == null)
                return false;
            // The root node name is registered with the manager only when RootElement is set.
            if (RootElement != null)
            {
                GeneratorManager.SetRootNodeName(RootElement.GetType().FullName);
                XmlElement xmltemp = (XmlElement)dataElement.AppendChild(dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName));
                this.RootElement.ToXml(xmltemp, format);
            }
            return true;
        }

        protected override void DeserializeData(byte[] data)
        {
            XmlDocument xDoc = new XmlDocument();
            XmlDocument source = new XmlDocument();
            string text = System.Text.Encoding.UTF8.GetString(data);
            // Empty data, such as the output of SerializeData with no generator, detaches the part
            // and leaves the tree untouched.
            if (string.IsNullOrEmpty(text))
            {
                GeneratorManagerGuid = null;
                return;
            }
            source.LoadXml(text);
            XmlElement nodeToImport = source["FormDesignerData"];
            // Importing into a fresh document gives the adapter a standalone document whose first
            // child is FormDesignerData.
            xDoc.AppendChild(xDoc.ImportNode(nodeToImport, true));
            XmlElement nodeFormDesignerData = (XmlElement)xDoc.FirstChild;
            if (nodeFormDesignerData.Attributes["GeneratorId"] != null)
            {
                XmlAttribute xAttId = (XmlAttribute)nodeFormDesignerData.Attributes["GeneratorId"];
                GeneratorManagerGuid = new Guid(xAttId.Value);
            }
            else
            {
                GeneratorManagerGuid = null;
                return;
            }
            Version current = (GeneratorManager as GeneratorManager).Version;
            // This default is used only when the saved XML has no GeneratorVersion attribute.
            Version generatorVersion = new Version("10.8.1.6");
            XmlAttribute xAttVersion = (XmlAttribute)nodeFormDesignerData.Attributes["GeneratorVersion"];
            if (xAttVersion != null)
               generatorVersion = new Version(xAttVersion.Value);         

            IFormDesignerVersionAdapter adapter = (IFormDesignerVersionAdapter)GetGeneratorManager();
            if (adapter != null)
            {
                if (generatorVersion < current)
                {
                    adapter.AdaptFormDesignerVersionFrom(xDoc, generatorVersion, current);
                }
                // FirstChild is read again because the adapter may have replaced the document
                // element in xDoc.
                nodeFormDesignerData = (XmlElement)xDoc.FirstChild;
            }
            DeserializeDataFrom(nodeFormDesignerData, this.GeneratorManager, SerializationFormat.Internal);
            if (null != adapter)
            {
                if (generatorVersion < current)
                {
                    // The second pass runs after the tree is rebuilt and receives the part itself,
                    // so it can adjust nodes rather than raw XML.
                    adapter.AdaptFormDesignerVersionTo(this, xDoc, generatorVersion, current, false);
                }
            }
        }
        /// <summary>
        /// Only the first child of FormDesignerData is read, inside a scoped model-object cache.
        /// The loop body runs at most once because of the break, so the result is true only when a
        /// root node was created and filled.
        /// </summary>
        private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
        {
            if (dataElement != null)
            {
                using (var scope = new Artech.Architecture.Common.Cache.ScopedModelObjectCache(Model.KnowledgeBase.GetCacheOptions()))
                {
                    if (dataElement.FirstChild != null)
                    {
                        XmlDocument xd = new XmlDocument();
                        // The child is copied into its own document before FromXml reads it, which
                        // keeps the adapted xDoc separate from the parsed tree.
                        xd.AppendChild(xd.ImportNode((XmlElement)dataElement.FirstChild, true));
                        var firstChild = (XmlElement)xd.FirstChild;
                        List<string> formDesignerErrors = null;
                        List<string> refreshList = null;
                        bool goneRefresh = false;
                        while (firstChild != null)
                        {
                            if (formDesignerErrors == null)
                                formDesignerErrors = new List<string>();
                            if (refreshList == null)
                                refreshList = new List<string>();
                            // A new root node always replaces the current one, so any earlier tree
                            // is discarded.
                            this._RootNode = (BaseDesignerRootNode)generatorManager.CreateRootNode(this);
                            RootElement.FromXml(firstChild, SerializationFormat.Internal, ref formDesignerErrors, ref refreshList, true);
                            goneRefresh = true;
                            break;
                        }
                        return goneRefresh;
                    }
                }
            }
            return false;
        }
        #region ISource Members
        /// <summary>
        /// The navigator walks the designer node tree from RootElement, not the serialized XML, so
        /// XPath sees unsaved changes.
        /// </summary>
        public System.Xml.XPath.XPathNavigator CreateNavigator()
        {
            return new FormDesignerXPathNavigator(RootElement);
        }
        #endregion
        public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
        {
            return FormDesignerXPathNavigator.SelectElements(this, xpath);
        }

        public BaseDesignerNode SelectSingleElement(string xpath)
        {
            // The navigator exposes each designer node through UnderlyingObject, which is cast
            // back to BaseDesignerNode.
            return (BaseDesignerNode)this.CreateNavigator().SelectSingleNode(xpath).UnderlyingObject;
        }
    }
}
