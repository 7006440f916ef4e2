/*
 * Keeps the designer data of a knowledge base object as a tree of designer nodes under
 * RootElement, bound to a generator manager through a stored Guid. That Guid is the shared state:
 * GeneratorManager looks it up again on every access, so SetGeneratorManager, DeserializeData and
 * ReleaseObject decide which manager and tree are active. Saving writes the tree as XML under a
 * FormDesignerData element tagged with the generator id and version. Loading rebuilds the root
 * node from that XML and lets the manager adapt data saved by an older version. The part also
 * tracks objects to remove or update after save, supports XPath selection over nodes and notifies
 * listeners of metadata changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Widgets;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.UI.Framework.Guide;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Data;
using Jalnora.SELDAZO.Common.WWForm;
using Artech.Common.Helpers.Structure;
using Artech.Common;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.Common.Settings;
using Artech.Architecture.BL.Framework.DependencyAnalysis;
using Artech.Packages.Patterns.Entities;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
        /// <summary>
        /// Raised by OnMetadataChanged, after the part has been marked as modified.
        /// </summary>
        public event EventHandler<UDM.OnMetadataChangeEventArgs> OnMetadataChange;
        public event EventHandler<Generator.UserMethodCustomizationEventArgs> OnBeforeSaveUserMethod;

		/// <summary>
		/// The generator is chosen by Guid from the package's registered managers, and its root
		/// node and required children are built at once.
		/// </summary>
		public FormDesignerPart(KBObject kbObject, Guid generatorGuid)
			: this(kbObject)
		{
            this.SetGeneratorManager(this.GeneratorManagers.LookupByKey(generatorGuid));
		}

        /// <summary>
        /// The list is created on first use, and an object already present is not added again, so
        /// repeated calls keep one entry.
        /// </summary>
        public void AddObjectToRemove(KBObject kBObject)
        {
            if (_ObjectsToRemove == null)
                _ObjectsToRemove = new BaseCollection<KBObject>();

            if (!_ObjectsToRemove.Contains(kBObject))
                _ObjectsToRemove.Add(kBObject);
        }

        /// <summary>
        /// Null until AddObjectToRemove is first called, so callers must handle null.
        /// </summary>
        public BaseCollection<KBObject> ObjectsToRemove
        {
            get
            {
                return _ObjectsToRemove;
            }
        }

        /// <summary>
        /// Does nothing if no object was ever added.
        /// </summary>
        public void ClearObjetsToRemove()
        {
            if (_ObjectsToRemove != null)
                _ObjectsToRemove.Clear();
        }

        public void AddObjectToUpdateAfterSave(KBObject kBObject)
        {
            if (_ObjectsToUpdateAfterSave == null)
                _ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();

            if (!_ObjectsToUpdateAfterSave.Contains(kBObject))
                _ObjectsToUpdateAfterSave.Add(kBObject);
        }

        /// <summary>
        /// Like ObjectsToRemove, this stays null until the first add.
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
                _ObjectsToUpdateAfterSave.Clear();
        }

        /// <summary>
        /// An empty value means the part has no generator; GeneratorManager then returns null and
        /// SerializeData writes an empty document.
        /// </summary>
        internal Guid? GeneratorManagerGuid { get; set; }

        public bool ShouldIgnorePart()
        {
            //Se llama a get por si aun no se llamo, para que se carguen las propiedades y se instancie la raiz
            Model.Properties.Get();

            // The part is ignored exactly when no generator is bound.
            return !this.GeneratorManagerGuid.HasValue;
        }

		public void ReleaseObject()
		{
            // This must run before GeneratorManagerGuid is cleared, because the GeneratorManager
            // property resolves through that Guid.
            if (GeneratorManager != null)
            {
                //Liberar recursos
                GeneratorManager.ReleaseObject(this);
            }
            _RootNode = null;

            GeneratorManagerGuid = null;

            //Vuelvo atras los nodos para que no generen dependencias hacia otros objetos
			Model.SetAttribute(this, WWFormDefinition.MODE_ATTRIBUTE, (int)Jalnora.Common.Mode.Edit);
		}

        /// <summary>
        /// The Guid is assigned first, because the next line reads GeneratorManager, which looks
        /// the manager up by this Guid.
        /// </summary>
        public void SetGeneratorManager(IGeneratorManager generatorManager)
        {
            this.GeneratorManagerGuid = generatorManager.Guid;

            _RootNode = (BaseDesignerRootNode)GeneratorManager.CreateNode(this);

            //Cargo childs necesarios
            foreach (ChildDefinitionAttribute childAttribute in this._RootNode.GetNoOptionalChilds())
            {
                int errorCode;
                // Each non-optional child named by the new root is created at once; the error code
                // returned here is not checked.
                GeneratorManager.CreateNode(_RootNode, childAttribute.ChildData, true, out errorCode);
            }
        }

        public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
        {
            return GeneratorManager.GetSettingsProperties<TData>(this.Model);
        }

        /// <summary>
        /// With no generator bound, the empty XmlDocument is returned, and DeserializeData later
        /// reads that as an empty part.
        /// </summary>
        protected override byte[] SerializeData()
        {
            XmlDocument document = new XmlDocument();

            if (this.GeneratorManager == null)
                return document.GetData();

            XmlElement rootElement = document.CreateElement("FormDesignerData");
            SerializeDataTo(rootElement, FormDesignerPart.SerializationFormat.Internal);
            document.AppendChild(rootElement);

            XmlAttribute generatorGuid = document.CreateAttribute("GeneratorId");
            // Format "D" writes the Guid as 32 hex digits in hyphen-separated groups, which new
            // Guid parses back in DeserializeData.
            generatorGuid.Value = this.GeneratorManager.Guid.ToString("D");
            rootElement.Attributes.Append(generatorGuid);

            XmlAttribute generatorVersion = document.CreateAttribute("GeneratorVersion");
            generatorVersion.Value = this.GetGeneratorManager().Version.ToString();
            rootElement.Attributes.Append(generatorVersion);

            return document.GetData();
        }

        /// <summary>
        /// Returns false only when dataElement is null; otherwise one child element, named after
        /// the root node's runtime type, is appended.
        /// </summary>
        private bool SerializeDataTo(XmlElement dataElement, FormDesignerPart.SerializationFormat format)
        {
            if (dataElement == null)
                return false;

            XmlElement rootNodeContent = dataElement.OwnerDocument.CreateElement(this.RootElement.GetType().FullName);

            this.RootElement.ToXml(rootNodeContent, format);
            // The generator releases the object right after the tree has been written to XML.
            this.GeneratorManager.ReleaseObject(this);
            dataElement.AppendChild(rootNodeContent);
            return true;
        }

        protected override void DeserializeData(byte[] data)
        {
            XmlDocument document = new XmlDocument();
            // Empty data leaves the document empty, so the lookup below finds nothing and the part
            // loads as empty.
            if (data.Length > 0)
                document.Load(new MemoryStream(data));
            
            XmlElement xmlDataElement = (XmlElement)document.SelectSingleNode("FormDesignerData");
            XmlAttribute generatorGuid = xmlDataElement == null ? null : (XmlAttribute)xmlDataElement.Attributes["GeneratorId"];
            
            if (generatorGuid == null)
            {
                //part vacia
                GeneratorManagerGuid = null;
                return;
            }

            XmlAttribute attributesCount = (XmlAttribute)xmlDataElement.Attributes["GeneratorVersion"];
            // Data saved without a GeneratorVersion attribute is treated as the fixed version
            // given here, so it can still be adapted.
            Version dataVersion = attributesCount == null ? new Version(10,8,1,6) : new Version(attributesCount.Value);

            // Setting the Guid here makes GeneratorManager resolve to the stored generator for the
            // rest of this method.
            GeneratorManagerGuid = new Guid(generatorGuid.Value);
            var currentVersion = this.GeneratorManager as GeneratorManager != null ? (GeneratorManager as GeneratorManager).Version : null;

            var versionAdapter = GeneratorManager as IFormDesignerVersionAdapter;

            this.DeserializeDataFrom((XmlElement)xmlDataElement, GeneratorManager, FormDesignerPart.SerializationFormat.Internal);

            // Adaptation runs after the tree is loaded and only when the stored version is older;
            // for example, data at 1.0 read by a manager at 2.0 is adapted, while equal versions
            // are left as they are. When the current version is null, Version comparison yields
            // false and nothing is adapted.
            if (versionAdapter != null && dataVersion < currentVersion)
                versionAdapter.AdaptVersionDefinition(this, document, dataVersion, currentVersion, false);
        }

        /// <summary>
        /// Uses the manager passed in, not the part's own property, to create the new root node.
        /// </summary>
        public bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, FormDesignerPart.SerializationFormat format)
        {
            if (dataElement == null || dataElement.FirstChild == null)
                return false;

            using (ScopedModelObjectCache cache = new ScopedModelObjectCache(this.Model.Cache.Options))
            {
                XmlDocument objectDocument = new XmlDocument();
                // Only the first child of dataElement is imported, which is the element that
                // SerializeDataTo wrote; it becomes the root of a separate document.
                objectDocument.AppendChild(objectDocument.ImportNode(dataElement.FirstChild, true));
                XmlElement formDesignerNode = (XmlElement)objectDocument.FirstChild;
                if (formDesignerNode == null)
                    return false;

                List<string> errors = new List<string>();
                List<string> unproccesedNodes = new List<string>();
                // Any existing tree is replaced with a fresh root before FromXml fills it.
                this._RootNode = (BaseDesignerRootNode)generatorManager.CreateNode(this);
                this.RootElement.FromXml(formDesignerNode, FormDesignerPart.SerializationFormat.Internal,
                                                                                        ref errors, 
                                                                                        ref unproccesedNodes, fromDeserealize:true);
                return true;
            }
        }

        public XPathNavigator CreateNavigator()
        {
            return new FormDesignerXPathNavigator(this.RootElement);
        }

        public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
        {
            return FormDesignerXPathNavigator.SelectElements(this, xpath);
        }

        public BaseDesignerNode SelectSingleElement(string xpath)
        {
            // Returns null when nothing matches; SingleOrDefault throws if the XPath matches more
            // than one node.
            return (BaseDesignerNode)this.SelectElements(xpath).SingleOrDefault();
        }

        internal GeneratorManager GetGeneratorManager()
        {
            return this.GeneratorManager as GeneratorManager;
        }

        /// <summary>
        /// Resolved again on each access rather than cached, so it follows any change to
        /// GeneratorManagerGuid.
        /// </summary>
        public IGeneratorManager GeneratorManager
        {
            get
            {
                if (GeneratorManagerGuid.HasValue)
                    return this.GeneratorManagers.LookupByKey(GeneratorManagerGuid.Value);
                else
                    return null;
            }
        }

        public IGeneratorManagers GeneratorManagers
        {
            get
            {
                // The manager collection comes from the KB service cache and is keyed by the Guid
                // of this part's package.
                return KBManager.GetDesignChecker(this.Model).GetLanguage().Context.GetService<IKBService>().Cache.Get<IGeneratorManagers>(this.Package.Guid) as IGeneratorManagers;
            }
        }

        internal void OnMetadataChanged(IFormDesignerOperation operation)
        {
            //Marco a la parte como modificada, y notifico el cambio
            this.Model.MarkAsModified(this, Jalnora.Udm.Framework.Entity.Modification.Content);

            if (OnMetadataChange == null) return;

            OnMetadataChange(this, new UDM.OnMetadataChangeEventArgs(this, operation));
        }

        #region Navigator
        /// <summary>
        /// The root comes first, followed by the nodes that NodesCollection appends; with no root,
        /// an empty collection is returned.
        /// </summary>
        public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
        {
            BaseDesignerNodeCollection nodes = new BaseDesignerNodeCollection();

            if (RootElement == null)
                return nodes;

            nodes.Add(RootElement);
            RootElement.NodesCollection(ref nodes, recursive);

            return nodes;
        }
        #endregion

		#region Properties

        public override string Name
        {
            get
            {
                return "FormDesignerPart";
            }
        }

        /// <summary>
        /// Hides the base RootElement and exposes the designer tree, which is null after
        /// ReleaseObject or before a generator is set.
        /// </summary>
        public new BaseDesignerRootNode RootElement
        {
            get
            {
                return _RootNode;
            }
        }

		#endregion

        #region Enums

        /// <summary>
        /// Internal is the format used in this file for saving and loading part data.
        /// </summary>
        public enum SerializationFormat
        {
            Internal,
            External,
            SDT
        }

        #endregion
    }

}
