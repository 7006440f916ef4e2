/*
 * Keeps a tree of designer nodes for a KB object part, rooted in a node built by a generator
 * manager that the part finds through a stored Guid. Saving writes the root node as XML under a
 * FormDesignerData element tagged with the generator Guid and version. Loading reads the Guid
 * back, lets the manager upgrade XML from an older version, then rebuilds the root node. Without a
 * Guid, GeneratorManager is null, saving writes a document with no element, and ShouldIgnorePart
 * reports true. The part also keeps two lazily created lists of objects to remove or to update
 * after save, and exposes the node tree to XPath queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Common.Helpers;
using Jalnora.Architecture.Common.Cache;
using Jalnora.Architecture.Common.Packages;
using System.Runtime.InteropServices;

using Jalnora.Common.Helpers.PackageExplorer;
using Jalnora.Architecture.Common.Helpers.Properties;

using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers.Errors;

using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.ObjectDesigner.UDM.Elements;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Jalnora.SELDAZO.ObjectDesigner.Errors;

using Jalnora.SELDAZO.ObjectDesigner.Errors.Handlers;
using Jalnora.Common.Collections;
using Jalnora.Common.State;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using System.ComponentModel;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Errors;
using static Jalnora.SELDAZO.Common.Errors.FormDesignerError;
using Jalnora.Common.Structure;
using Jalnora.SELDAZO.ObjectDesigner.LogManagement.Helpers;
using Jalnora.Common;
using LanviRa.Utils;
using Jalnora.Common.Helpers.Refactor;
using System.Reflection;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [System.Runtime.InteropServices.GuidAttribute("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    [KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        /// <summary>
        /// Called when metadata changed
        /// </summary>
        public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;

        /// <summary>
        /// Called before save the user methods custom text
        /// </summary>
        public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

        /// <summary>
        /// Chains to the one-argument constructor, then resolves the manager by Guid through the
        /// system package and installs it, which also marks the part modified and builds a fresh
        /// root node.
        /// </summary>
        public FormDesignerPart(KBObject kbObject, Guid generatorGuid)
            : this(kbObject)
        {
            SetGeneratorManager(GeneratorManagers.GetGeneratorManager(generatorGuid));
        }

        /// <summary>
        /// Mark the object to be removed.
        /// <see cref="ClearObjetsToRemove"/>
        /// </summary>
        /// <param name="kBObject"></param>
        public void AddObjectToRemove(KBObject kBObject)
        {
            // The list is created on first add, so ObjectsToRemove returns null until something
            // has been marked; readers of the property must allow for null.
            if (_ObjectsToRemove == null)
            {
                _ObjectsToRemove = new BaseCollection<KBObject>();
            }

            // Marking the same object twice leaves a single entry.
            if (!(_ObjectsToRemove.Contains(kBObject)))
            {
                _ObjectsToRemove.Add(kBObject);
            }
        }

        /// <summary>
        /// Objects marked to be removed
        /// </summary>
        public BaseCollection<KBObject> ObjectsToRemove
        {
            get { return _ObjectsToRemove; }
        }

        /// <summary>
        /// Reset Objects marked as to Remove
        /// </summary>
        public void ClearObjetsToRemove()
        {
            // Before any add this does nothing. Afterwards the list is emptied but kept, so the
            // property then returns an empty collection rather than null.
            if (_ObjectsToRemove != null)
            {
                _ObjectsToRemove.Clear();
            }
        }

        /// <summary>
        /// Mark the object to be updated after save. This feature allows to update
        /// objects after they were saved.
        /// <see cref="ClearObjetsToUpdateAfterSave"/>
        /// </summary>
        /// <param name="kBObject"></param>
        public void AddObjectToUpdateAfterSave(KBObject kBObject)
        {
            // Same lazy creation and duplicate rule as the removal list; ObjectsToUpdateAfterSave
            // stays null until the first add.
            if (_ObjectsToUpdateAfterSave == null)
            {
                _ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();
            }

            if (!(_ObjectsToUpdateAfterSave.Contains(kBObject)))
            {
                _ObjectsToUpdateAfterSave.Add(kBObject);
            }
        }

        /// <summary>
        /// Objects to update after save
        /// </summary>
        public BaseCollection<KBObject> ObjectsToUpdateAfterSave
        {
            get { return _ObjectsToUpdateAfterSave; }
        }

        /// <summary>
        /// Reset Objects marked to be update after save.
        /// </summary>
        public void ClearObjetsToUpdateAfterSave()
        {
            if (_ObjectsToUpdateAfterSave != null)
            {
                _ObjectsToUpdateAfterSave.Clear();
            }
        }


        /// <summary>
        /// The Guid is the part's only stored link to its generator; GeneratorManager resolves it
        /// on every read instead of holding the manager.
        /// </summary>
        internal Guid? GeneratorManagerGuid
        {
            get { return this._GeneratormanagerGuid; }
            set { this._GeneratormanagerGuid = value; }
        }
        public bool ShouldIgnorePart()
        {
            // True when no generator Guid is set, for example after ReleaseObject or after loading
            // data without a GeneratorId attribute.
            return !_GeneratormanagerGuid.HasValue;
        }

        /// <summary>
        /// Releases the part: clears the root node, the generator manager and the error list.
        /// </summary>
        public void ReleaseObject()
        {
            // The error list is cleared only when an error handler manager exists for this part.
            ErrorHandlerManager errorHandlerManager = GetErrorHandlerManager(this);

            _RootNode = null;
            GeneratorManagerGuid = null;
            if (errorHandlerManager != null)
            {
                ClearErrorList(this);
            }
        }

        public void SetGeneratorManager(IGeneratorManager generatorManager)
        {
            // The Guid must be set before the root node is created, because the next lines go
            // through the GeneratorManager property, which resolves the manager from
            // GeneratorManagers by this Guid rather than using the argument directly.
            GeneratorManagerGuid = generatorManager.Guid;
            SetModified(true);
            _RootNode = GeneratorManager.CreateRootNode(this);
        }

        public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
        {            
            // Needs a generator Guid, since GeneratorManager is null without one.
            return GeneratorManager.GetSettingsProperties<TData>(base.Model);
        }

        internal GeneratorManager GetGeneratorManager()
        {
            // Yields null when no Guid is set or when the resolved manager is not the concrete
            // GeneratorManager type.
            return GeneratorManager as GeneratorManager;
        }

        public IGeneratorManager GeneratorManager
        {
            get
            {
                if (GeneratorManagerGuid.HasValue)
                    return GeneratorManagers.GetGeneratorManager(GeneratorManagerGuid.Value);

                return null;
            }
        }
        public IGeneratorManagers GeneratorManagers
        {
            get
            {
                // Looked up through the system package on each access.
                return (GetSystemPackage() as Package).GetGeneratorManagers();
            }
        }

        /// <summary>
        /// Called when the form designer metadata has changed
        /// </summary>
        /// <param name="operation">Operation that trigered the change</param>
        internal void OnMetadataChanged(IFormDesignerOperation operation)
        {            
            // The part is marked modified before subscribers run, so handlers already see it as
            // modified.
            SetModified(true);
            if (OnMetadataChange != null)
            {
                OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
            }
        }

        public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
        {
            // With no root node the result is empty. Otherwise the root comes first, if it is a
            // BaseDesignerNode, followed by whatever NodesCollection appends; the recursive flag
            // is passed through to decide how deep it goes.
            BaseDesignerNodeCollection resultado = new BaseDesignerNodeCollection();
            if (RootElement != null)
            {
                BaseDesignerNode child = RootElement as BaseDesignerNode;
                if (child != null)
                {
                    resultado.Add(child);
                }
                RootElement.NodesCollection(ref resultado, recursive);
            }
            return resultado;
        }

        public override string Name
        {
            get { return "FormDesignerPart"; }
        }

        /// <summary>
        /// Returns the Root Node of the Form Designer.
        /// </summary>
        public BaseDesignerRootNode RootElement
        {
            get { return _RootNode; }
        }

        protected override byte[] SerializeData()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement element = null;
            XmlAttribute generatorVersion = null;
            XmlAttribute generatorId = null;

            // With no generator manager nothing is added, so the saved bytes hold a document
            // without any element and loading later finds no FormDesignerData.
            if (GeneratorManager != null)
            {
                element = doc.CreateElement("FormDesignerData");
                // The root node XML becomes the first child of FormDesignerData, which is where
                // DeserializeDataFrom looks for it.
                this.SerializeDataTo(element, SerializationFormat.Internal);
                doc.AppendChild(element);

                // Save Generator Id
                generatorId = doc.CreateAttribute("GeneratorId");
                // Format "D" writes the Guid as hyphen-separated hex groups, which DeserializeData
                // parses back with new Guid.
                generatorId.InnerText = this.GeneratorManager.Guid.ToString("D");
                element.Attributes.Append(generatorId);

                // Save Generator Version
                generatorVersion = doc.CreateAttribute( "GeneratorVersion");
                // The version comes by reflection from a static field named VERSION on the
                // concrete manager type. On load, the same field is compared with this stored
                // value to decide whether the XML needs conversion.
                generatorVersion.InnerText = ((Version)GetGeneratorManager().GetType().GetField("VERSION").GetValue(null)).ToString();
                element.Attributes.Append(generatorVersion);
            }
            
            string data = doc.OuterXml;
            return data.As<byte[]>();
        }

        /// <summary>
        /// Appends the root node, serialized in the given format, to the data element.
        /// </summary>
        /// <param name="dataElement"></param>
        /// <returns>False if there is no data element</returns>
        private bool SerializeDataTo(System.Xml.XmlElement dataElement, SerializationFormat format)
        {
            XmlElement element = null;
                    
            if (dataElement != null)
            {
                // The child element is named after the root node's full type name, so RootElement
                // must be set whenever a data element is passed.
                element = dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
                RootElement.ToXml(element, format);
                dataElement.AppendChild(element);
                return true;
            }

            return false;
        }

        protected override void DeserializeData(byte[] data)
        {
            XmlDocument doc = null;
            
            #region Read Metadata
            // The bytes are parsed and the FormDesignerData element taken. When it is absent, the
            // Guid and root node are left unchanged.
            XmlElement element = data.As<XmlDocument>(null).As<XmlElement>("FormDesignerData");
            if (element != null)
            {
                doc = new XmlDocument();
                // Imported into a separate document so the version converter can rewrite it and
                // FormDesignerData can be re-read from the converted copy.
                doc.AppendChild(doc.ImportNode(element, true));

                XmlAttribute guid = element.As<XmlAttribute>("GeneratorId");
                // Data saved without a generator gets its Guid cleared and stops here, leaving the
                // part to be ignored and the existing root node untouched.
                if (element.As<XmlAttribute>("GeneratorId") != null)
                {
                    this.GeneratorManagerGuid = new Guid(guid.InnerXml);
                }
                else
                {
                    this.GeneratorManagerGuid = null;
                    return;
                }
                Version generatorManagerVersion = (Version)GetGeneratorManager()
                                                                .GetType().GetField("VERSION").GetValue(null);
                XmlAttribute generatorVersionXml = element.As<XmlAttribute>("GeneratorVersion");
                // Data without a GeneratorVersion attribute is treated as a fixed baseline
                // version, so it is converted whenever the current manager reports a higher one.
                Version generatorVersion = generatorVersionXml != null ? new Version(generatorVersionXml.InnerXml) :
                                                                              new Version("10.8.1.6");
                // The concrete manager also serves as the version adapter; the explicit cast
                // throws if it does not implement the interface.
                IFormDesignerVersionAdapter versionConverter = (IFormDesignerVersionAdapter)GetGeneratorManager();

                #region Convert
                // Example: stored version 1.0 and manager version 2.0 means the XML is converted
                // in place and FormDesignerData is read again from the converted document. An
                // equal or newer stored version skips conversion.
                if (versionConverter != null && generatorVersion < generatorManagerVersion)
                {
                    versionConverter.ConvertXmlTo(doc, generatorVersion, generatorManagerVersion, null);
                    element = doc.As<XmlElement>("FormDesignerData");
                }
                #endregion

                #region Deserialize
                // Builds the root node from the possibly converted element; the Internal format
                // matches what SerializeData writes.
                DeserializeDataFrom(element, GeneratorManager, SerializationFormat.Internal);
                if (versionConverter != null && generatorVersion < generatorManagerVersion)
                { 
                    // Under the same version condition, the adapter gets a second pass once the
                    // root node exists, this time with the part itself and the converted document.
                    versionConverter.DeserializeXmlForHost(this, doc, generatorVersion, generatorManagerVersion, false);
                }
                #endregion
            }
            #endregion
        }        

        public bool DeserializeDataFrom(System.Xml.XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
        {
            ScopedModelObjectCache cache = null;
            try
            {
                // Expects the root node XML as the first child of the data element, as
                // SerializeDataTo writes it. An empty element returns false and keeps the current
                // root node.
                if (dataElement != null && dataElement.FirstChild != null)
                {
                    XmlDocument doc = new XmlDocument();
                    // The cast throws if the first child is not an element, such as text or a
                    // comment.
                    doc.AppendChild(doc.ImportNode((XmlElement)dataElement.FirstChild, true));
                    XmlElement rootChild = (XmlElement)doc.FirstChild;
                    if (rootChild == null)
                    {
                        return false;
                    }
                    List<string> messages = new List<string>();
                    List<string> errorsKeysList = new List<string>();

                    // Any previous root node is replaced by a fresh one from the given manager,
                    // which need not be the one the part's Guid refers to.
                    _RootNode = generatorManager.CreateRootNode(this);

                    // FromXml fills the message and error-key lists, which live only for this
                    // call.
                    RootElement.FromXml(rootChild, SerializationFormat.Internal, ref messages, ref errorsKeysList, true);

                    return true;

                }
                return false;
            }
            finally
            {
                if (cache != null)
                    cache.Dispose();
                
            }
        }



        public System.Xml.XPath.XPathNavigator CreateNavigator()
        {
            // The navigator starts at the current root node, so XPath queries see the designer
            // node tree rather than the serialized XML.
            return new FormDesignerXPathNavigator(RootElement);
        }
        public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
        {
            return FormDesignerXPathNavigator.SelectElements(this, xpath);
        }
        public BaseDesignerNode SelectSingleElement(string xpath)
        {
            // The single match is cast to BaseDesignerNode, and the cast throws if the matched
            // object is of another type.
            return (BaseDesignerNode)FormDesignerXPathNavigator.SelectSingleElement(this, xpath);
        }
    }
}
