/*
 * Stores, restores and applies a form-designer tree for a panel object, tied to a generator
 * manager that is identified by a Guid. The tree is written as an XML document inside a
 * FormDesignerData element, which carries generator id and version attributes. The same document
 * is produced by SerializeData and by the KMW serializer, and read back by DeserializeData and
 * Import, which run the generator's version adapter when the stored data is older than the
 * plug-in. When the owning object is saved, OnSaveKBObject regenerates variables, form, rules and
 * events into the object's other parts and reports what changed. Control names are tracked between
 * StartCollectControls and EndCollectControls so that event generation can tell renamed, new and
 * deleted controls apart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

using System.Xml;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Cache;
using Artech.Common.Properties.PropertyManager;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common;
using System.Security;
using System.Text.RegularExpressions;
using Artech.Common.Diagnostics;
using LanviRa.Resources;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Location;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Services.Extensions;
using Artech.Common.Extensions;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework.References;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Common.Helpers.Kmw;
using Artech.Common.Extensions.Xml;
using Artech.Udm.Framework.References.SpecificEntityReference;

namespace Jalnora.SELDAZO.ObjectDesigner
{
   
    /// <summary>
    /// FormDesigner part.
    /// </summary>
    [KBObjectPartDescriptor("FormDesigner",
        "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer"),
    Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart
    {
        #region Fields

        /// <summary>
        /// Same value as the Guid attribute on the class, so GetObjects can ask the model for every
        /// entity of this part type by this id.
        /// </summary>
        public static readonly Guid PartGuid = new Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6");

        /// <summary>
        /// Both format arrays hold the same three formats. The part itself writes stored data as
        /// Internal and KMW export data as ImportExport.
        /// </summary>
        public static readonly SerializationFormat[] FORMATS_TO_XML = new SerializationFormat[] { SerializationFormat.Clipboard, SerializationFormat.ImportExport, SerializationFormat.Internal };

        public static readonly SerializationFormat[] FORMATS_FROM_XML = new SerializationFormat[] { SerializationFormat.Clipboard, SerializationFormat.ImportExport, SerializationFormat.Internal };

        /// <summary>
        /// Root of the designer tree. SetGeneratorManager and DeserializeDataFrom set it, and
        /// ReleaseObject clears it. Null means the part has no design, and GetNodesCollection then
        /// returns an empty collection.
        /// </summary>
        private BaseDesignerRootNode _RootNode;

        /// <summary>
        /// Control names from the previous generation, taken from the root at StartCollectControls.
        /// Names that are matched during a run are removed, so the ones left are the deleted
        /// controls. After EndCollectControls it holds the names produced by the current run.
        /// </summary>
        private List<string> _lastControls;
        /// <summary>
        /// Every control name produced by the current generation run, both reused and new. It
        /// becomes _lastControls at the end of the run.
        /// </summary>
        private List<string> _newLastControls;
        /// <summary>
        /// Filled at EndCollectControls with the previous names that were not produced again. Event
        /// generation reads it to drop code for controls that are gone.
        /// </summary>
        private BaseCollection<string> _deleteControls;
        /// <summary>
        /// Names produced in this run that had no matching previous name.
        /// </summary>
        private BaseCollection<string> _newControls;
        /// <summary>
        /// Maps a previous control name to the name produced for it in this run, so event code can
        /// follow a rename.
        /// </summary>
        private Dictionary<string, string> _sameControls;
        /// <summary>
        /// True only between StartCollectControls and EndCollectControls.
        /// BeforeReturnGetControlNameFromId records names only while it is set.
        /// </summary>
        private bool _insideWebFormGenerator;

        #endregion

        #region Events

        /// <summary>
        /// Event raised when the designer metadata changes.
        /// </summary>
        public event EventHandler<Jalnora.SELDAZO.ObjectDesigner.UDM.OnMetadataChangeArgs> OnMetadataChange;

        #region UserMethodCustomization

        /// <summary>
        /// Event raised before a user method is saved, 
        /// Allows the solution factory to modify method's source code.
        /// </summary>
        public event EventHandler<Jalnora.SELDAZO.ObjectDesigner.Generator.UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Null means no generator is attached. ShouldIgnorePart, GeneratorManager and
        /// ShouldUpdateObjectContents all branch on whether it has a value.
        /// </summary>
        internal Guid? GeneratorManagerGuid { get; set; }

            #endregion



            #region Public methods

        /// <summary>
        /// The Guid is filled only when the stored data has been read, so deserialization has to be
        /// forced before the check. A part whose data names no generator is reported as ignorable.
        /// </summary>
        public bool ShouldIgnorePart()
        {
            EnsureDeserialization();
            return !GeneratorManagerGuid.HasValue;
        }

        ///<summary>
        /// Releases the object.
        ///</summary>
        public void ReleaseObject()
        {
            // Drops the tree and the generator link, then resets mode and state. After this the
            // part reads as having no generator, and ShouldIgnorePart returns true.
            _RootNode = null;
            GeneratorManagerGuid = null;
            base.Mode = Mode.Default;
            Reset();
        }


        /// <summary>
        /// Sets the generator manager for this part.
        /// </summary>
        /// <param name="generatorManager">The generator manager.</param>
        public void SetGeneratorManager(IGeneratorManager generatorManager)
        {
            // The Guid must be set first, because the GeneratorManager property resolves the
            // manager through it, and CreateRootNode is called on that resolved manager. Setting
            // Dirty makes the new design count as a change when the object is saved.
            GeneratorManagerGuid = generatorManager.Id;
            Dirty = true;

            _RootNode = (BaseDesignerRootNode)GeneratorManager.CreateRootNode(this);
        }

        /// <summary>
        /// Gets the settings properties of the given type from the generator manager.
        /// </summary>
        /// <returns>The settings properties.</returns>
        public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
        {
            // Settings are resolved against this part's model, so the same generator can return
            // different settings in different models. This throws if no generator is attached.
            return GeneratorManager.GetSettingsProperties<TData>(Model);
        }


        internal GeneratorManager GetGeneratorManager()
        {
            // Returns null when the manager is only an IGeneratorManager and not the concrete
            // GeneratorManager type. Callers in this class use the result without checking it.
            return GeneratorManager as GeneratorManager;
        }

        #endregion

        #region Properties

        public IGeneratorManager GeneratorManager
        {
            get
            {
                
                // Resolved on every access from the Guid, with no caching. It stays null while
                // GeneratorManagerGuid has no value, so checks against null here mean "no
                // generator attached".
                IGeneratorManager generatorManager = null;
                if (GeneratorManagerGuid.HasValue)
                {
                    generatorManager = GeneratorManagers.GetGeneratorManager(GeneratorManagerGuid.Value);
                }
                return generatorManager;
                
            }
        }
        
        public IGeneratorManagers GeneratorManagers
        {
            get
            {
                // Looks up the package through the package manager on each call and asks it for
                // its generator-manager registry.
                return (IGeneratorManagers)(Jalnora.Architecture.Common.Packages.PackageManager.Manager.GetPackage(Package.Guid) as Package).GetIGeneratorsManagers();
            }
        }

        internal void OnMetadataChanged(IFormDesignerOperation operation)
        {
            // The part is marked modified before subscribers are told, so handlers already see the
            // part as changed.
            base.SetModeModified(Jalnora.Udm.Framework.Entity.Modification.Set, null);

            if (this.OnMetadataChange != null)
            {
                this.OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
            }
        }
        
        #endregion

        #region Private methods

        /// <summary>
        /// Gets a nodes collection.
        /// </summary>
        /// <param name="recursive">Recursively</param>
        /// <returns>The node collection.</returns>
        public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
        {
            // The root is added first and its descendants after it, so index 0 is the root.
            // Callers that walk every node use this, including validation, references and name
            // checks.
            BaseDesignerNodeCollection nodesCollection = new BaseDesignerNodeCollection();
            if (RootElement != null)
            {
                nodesCollection.Add(this.RootElement);
                this.RootElement.NodesCollection(ref nodesCollection, recursive);
            }
            return nodesCollection;
        }

        #region AppDefinition

        /// <summary>
        /// Name of the part.
        /// </summary>
        public override string Name
        {
            get { return "FormDesignerPart"; }
        }

        /// <summary>
        /// Gets a reference to the root node of this part.
        /// </summary>
        public BaseDesignerRootNode RootElement
        {
            get
            {
                return _RootNode;
            }
        }

        /// <summary>
        /// Serializes the design.
        /// </summary>
        /// <returns>A byte array.</returns>
        protected override byte[] SerializeData()
        {
            // With no generator attached, no element is appended and the bytes hold an empty
            // document. DeserializeData expects a FormDesignerData element in what it reads back.
            XmlDocument xmlDoc = new XmlDocument();

            XmlElement dataElement = (XmlElement)xmlDoc.CreateElement("FormDesignerData");
            XmlAttribute genIdAttribute = (XmlAttribute)xmlDoc.CreateAttribute("GeneratorId");
            XmlAttribute genVersionAttribute = (XmlAttribute)xmlDoc.CreateAttribute("GeneratorVersion");
            if (this.GeneratorManager != null)
            {
                // The tree is written as a child element of FormDesignerData, named after the root
                // node's full type name.
                SerializeDataTo(dataElement, SerializationFormat.Internal);
                xmlDoc.AppendChild(dataElement);
                // The id is written in "D" format (hyphenated, no braces), which the Guid
                // constructor in DeserializeData and Import accepts.
                genIdAttribute.Value = this.GeneratorManager.Id.ToString("D");
                dataElement.Attributes.Append(genIdAttribute);
                // Records the plug-in version that wrote the data. DeserializeData compares it
                // with the running plug-in to decide whether the version adapter must run.
                genVersionAttribute.Value = this.GetGeneratorManager().GetPlugInVersion().ToString();
                dataElement.Attributes.Append(genVersionAttribute);
            }

            return Jalnora.Common.Helpers.Convert.ToByteArray(xmlDoc);
        }

        /// <summary>
        /// Serializes the design.
        /// </summary>
        /// <param name="dataElement">the dataElement.</param>
        /// <returns>A boolean value.</returns>
        private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
        {
            // A null element writes nothing and returns false. Otherwise RootElement and
            // GeneratorManager must both be set, or the calls below fail.
            if (dataElement != null)
            {
                XmlElement rootNode = (XmlElement)dataElement.OwnerDocument.CreateElement(this.RootElement.GetType().FullName);
                this.GeneratorManager.GetNodeInfo(this.RootElement.GetType().FullName);
                // The format is passed through to the nodes, so the same tree can be written as
                // Internal for storage or as ImportExport for KMW export.
                this.RootElement.ToXml(rootNode, format);
                dataElement.AppendChild(rootNode);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Deserializes the design.
        /// </summary>
        /// <param name="data">A byte array.</param>
        protected override void DeserializeData(byte[] data)
        {
            // Reads the stored bytes back into XML and takes the FormDesignerData element that
            // SerializeData wrote.
            XmlElement dataElement = (XmlElement)Jalnora.Common.Helpers.Convert.ToXmlDocument(data, null).SelectSingleNode("FormDesignerData");
            
            XmlDocument doc;
            XmlAttribute attribute;
            Version dataVersion;
            XmlAttribute versionAttribute;
            Version pluginVersion;
            Jalnora.SELDAZO.ObjectDesigner.Interop.IFormDesignerVersionAdapter versionAdapter;

            doc = new XmlDocument();
            // The element is copied into a document of its own so the version adapter can rewrite
            // it in place. After rewriting, the element has to be selected again.
            doc.AppendChild(doc.ImportNode(dataElement, true));

            if (dataElement.GetAttribute("GeneratorId") != null)
            {

                attribute = (XmlAttribute)dataElement.GetAttributeNode("GeneratorId");

                // The Guid has to be set before the next line, which resolves the generator
                // manager through it.
                this.GeneratorManagerGuid = new Guid(attribute.Value);

                pluginVersion = ((GeneratorManager as GeneratorManager)).GetPlugInVersion();
                versionAttribute = (XmlAttribute)dataElement.GetAttributeNode("GeneratorVersion");
                // Data written without a GeneratorVersion attribute is treated as having a fixed
                // default version. This value is then compared with the plug-in version.
                dataVersion = versionAttribute != null ? new Version(versionAttribute.Value) : new Version("10.8.1.6");
               
                versionAdapter = this.GetGeneratorManager().GetDataVersionAdapter();
                // Conversion runs only when the data is strictly older. For example, data at 1.2
                // and a plug-in at 1.3 runs both adapter steps, while equal versions skip them.
                if (versionAdapter != null && dataVersion < pluginVersion)
                {
                    // The raw XML is rewritten before the tree is built, so the node types only
                    // ever read the current layout.
                    versionAdapter.ConvertBeforeRead(doc, dataVersion, pluginVersion);

                    dataElement = (XmlElement)doc.SelectSingleNode("FormDesignerData");
                }
                // Stored data is always read as Internal here. Import reads the same element
                // layout as ImportExport.
                this.DeserializeDataFrom(dataElement, GeneratorManager, SerializationFormat.Internal);
         
                if (versionAdapter != null && dataVersion < pluginVersion)
                {
                    // The second adapter step runs after the tree exists, so it can adjust nodes.
                    // Its final argument is false here and true when called from Import.
                    versionAdapter.ConvertAfterRead(this, doc, dataVersion, pluginVersion, false);
                }
            }
            else
            {
                this.GeneratorManagerGuid = null;
            }
        }

        private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
        {
            // An element with no child holds no tree. The method then returns false and leaves the
            // current root untouched.
            if (dataElement != null && dataElement.FirstChild != null)
            {
                // Model lookups made while the tree is rebuilt use a scoped cache that excludes
                // this part's own object. The scope ends when the using block exits.
                using (ScopedModelObjectCache cache = new ScopedModelObjectCache(CacheOptions.Exclude(this.KBObject)))
                {
                    XmlDocument doc = new XmlDocument();
                    // Only the first child is read. It is the root-node element that
                    // SerializeDataTo appended, and it is copied into a fresh document before
                    // parsing.
                    doc.AppendChild(doc.ImportNode((XmlElement)dataElement.FirstChild, true));

                    XmlElement rootNode = (XmlElement)doc.FirstChild;

                    if (rootNode != null)
                    {
                        List<string> names = new List<string>();
                        List<string> usedNames = new List<string>();
                        // A new root is created by the generator for this part, and its contents
                        // are filled from the XML. The two lists are passed by reference so
                        // FromXml can gather names as it walks the nodes.
                        this._RootNode = (BaseDesignerRootNode)generatorManager.CreateRootNode(this);
                        // The root node is always read with the Internal format, whatever format
                        // the caller passed in.
                        RootElement.FromXml(rootNode, SerializationFormat.Internal, ref names, ref usedNames, true);

                        return true;
                    }
                }
            }

            return false;
        }

        #endregion

        #endregion


        #region XPath
        /// <summary>
        /// Creates a navigator for xpath to this part.
        /// </summary>
        /// <returns>An XmlNavigator.</returns>
        
        public XPathNavigator CreateNavigator()
        {
            // Navigation starts at the root node, so XPath expressions run over the designer tree
            // and not over the stored XML.
            return new Jalnora.SELDAZO.ObjectDesigner.XPathNavegators.FormDesignerXPathNavigator(this.RootElement);
        }

        /// <summary>
        /// Selects the objects based on the specified xpath.
        /// </summary>
        /// <param name="xpath">The xpath.</param>
        /// <returns>A collection of BaseDesignerNode.</returns>
        public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
        {
            // Evaluates the expression through the designer navigator and returns the matching
            // nodes.
            return ObjectDesigner.XPathNavegators.FormDesignerXPathNavigator.SelectElements(this, xpath);
        }

        /// <summary>
        /// Selects a BaseDesignerNode based on the xpath.
        /// </summary>
        /// <param name="xpath">The xpath.</param>
        /// <returns>A BaseDesignerNode.</returns>
        public BaseDesignerNode SelectSingleElement(string xpath)
        {
            // The result is cast to BaseDesignerNode, so the navigator's single match must be a
            // designer node.
            return (BaseDesignerNode)ObjectDesigner.XPathNavegators.FormDesignerXPathNavigator.SelectSingleElement(this, xpath);
        }

        #endregion

        #region IModelObjectPart Members

        /// <summary>
        /// Validates this part.
        /// </summary>
        /// <param name="output">The output.</param>
        /// <returns>The result of the validation.</returns>
        public override bool ValidateData(OutputMessages output)
        {
            // Base validation runs first. Its result is then combined with the generator's checks
            // and every node's checks.
            bool result = base.ValidateData(output); 

            if (GeneratorManager != null)
            {
                // && short-circuits, so ValidatePart is not called once base validation has
                // failed.
                result = result && GetGeneratorManager().ValidatePart(this);

                foreach (BaseDesignerNode node in GetNodesCollection(true))
                {
                        // &= on bool does not short-circuit, so every node is validated and adds
                        // its messages to output even after a failure.
                        result &= node.ValidateData(output);
                }
            }
            return result;
        }

        #endregion

        #region Private methods

        private string GetResourcePropertyName(Jalnora.SELDAZO.ObjectDesigner.Interop.ResourceDefAttribute att)
        {
            // Builds the model property name that records the version of a resource set, as the
            // manager Guid and the attribute id joined by an underscore. For example, manager Guid
            // g and attribute id "Icons" give "g_Icons".
            return string.Format("{0}_{1}", GeneratorManager.Id.ToString(), att.Id); 
        }

        /// <summary>
        /// Gets the Source Form Panel.
        /// </summary>
        public KBObject SDPanel
        {
            get 
			{
                // Any owner that is not an SDPanel gives null.
                if ((base.KBObject as SDPanel) == null)
                {
                    return null;
                }
                SDPanel sdPanel = (base.KBObject as SDPanel);
                IGxDocument document = null;
                // In the Studio environment, an open editor may hold its own instance of the
                // panel. That instance is returned so changes reach what the user is editing.
                if (Core.Connector.EnvironmentType == Core.EnvironmentType.Studio)
                {
                    if (UIServices.DocumentManager.IsOpenDocument(sdPanel, out document))
                    {
                        sdPanel = document.Object as SDPanel;
                    }
                }
                return sdPanel;
            }
        }

        private static void ImportGeneratorResources(object part) 
        {
            // Resource import is skipped in Upgrade and Generator environments.
            if (Core.Connector.EnvironmentType == Core.EnvironmentType.Upgrade 
                || Core.Connector.EnvironmentType == Core.EnvironmentType.Generator)
            {
                return;
            }

            ((FormDesignerPart)part).GeneratorManager.BeforeImportGeneratorResources((FormDesignerPart)part);
            // Only resource definitions that belong to this part's own generator are considered.
            foreach (ResourceDefAttribute r in (((FormDesignerPart)part).GeneratorManager as IGeneratorManager).GetResourcesDefinitionAttributes()
                .Where(r => r.GeneratorId == ((FormDesignerPart)part).GeneratorManager.Id))
            {
                // The version stored in the model property is compared with the definition's
                // version, and resources are updated only when the stored one is older. For
                // example, a stored 2.0 against a definition at 2.1 triggers
                // UpdateResourceObjects.
                if (new Version(((PropertiesObject)((FormDesignerPart)part).KBObject.Model).GetPropertyValue<string>(((FormDesignerPart)part).GetResourcePropertyName(r))) < r.Version)
                {
                    ((FormDesignerPart)part).GeneratorManager.UpdateResourceObjects(((FormDesignerPart)part).Model, r);
                }
            }
        }

        #region MethodsForOnSaveKBObject

        internal static void OnSaveKBObject(object part, BaseCollection<Guid> importedWebPanels)
        {
            // Import removes a panel's Guid from importedWebPanels when its part carries a Data
            // element. Any Guid still in the set belongs to an imported object whose part had no
            // designer data, so that part is released instead of regenerated.
            if (importedWebPanels != null && importedWebPanels.Contains((((KBObjectPart)part).KBObject).Guid))
            {
                ((FormDesignerPart)part).ReleaseObject();
            }
            else if (ShouldUpdateObjectContents(part))
            {
                // Filled by the authorization check below.
                int expiration;
                string messageKey;

                // Generation runs only if the authorization helper accepts this generator for the
                // model. Otherwise a not-authorized message is shown and nothing is regenerated.
                if (!HelperPol.CheckAuthorization(((FormDesignerPart)part).GeneratorManager.Id, ((KBObjectPart)part).Model, out expiration, out messageKey))
                {
                    HelperPol.ShowNotAuthorizedToUseLanviRa(((FormDesignerPart)part).GeneratorManager, messageKey);
                }
                else
                {
                    // Generator resources are brought up to date before the object's contents are
                    // regenerated.
                    ImportGeneratorResources(part);

                    CommonServices.Output.SelectOutput("General");
                    CommonServices.Output.Show();
                    CommonServices.Output.AddText(string.Format(Messages.ObjectDesignerUpdatingObject, ((KBObjectPart)part).KBObject.QualifiedName.ToString()));
                    // When the part or its properties changed, dynamic-layout generators bump the
                    // root's layout version. This needs the root to be a
                    // BaseDesignerDynamicLayoutRootNode.
                    if (((Jalnora.Udm.Framework.Entity)part).Dirty || ((PropertiesObject)part).DirtyProperties.Count > 0)
                    {
                        if (((FormDesignerPart)part).GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
                            (((FormDesignerPart)part).RootElement as BaseDesignerDynamicLayoutRootNode).IncrementLayoutVersionNumber();
                    }
                    BaseCollection<FormVariable> newVariables;
                    BaseCollection<FormVariable> sameVariables;
                    BaseCollection<FormVariable> deleteVariables;
                    BaseCollection<MethodCode> newMethods;
                    BaseCollection<MethodCode> deleteMethods;
                    BaseCollection<ReplaceMethod> sameMethods;

                    // Regenerates the object. A failed validation inside it throws before the
                    // messages below are shown.
                    UpdateObject(part, out newVariables, out sameVariables, out deleteVariables, out newMethods, out deleteMethods, out sameMethods);
                    ((FormDesignerPart)part).ShowMessages(newVariables, deleteVariables, sameVariables, newMethods, deleteMethods, sameMethods);
                    
                    ((FormDesignerPart)part).ReleaseCollectControls();

                    ((((FormDesignerPart)part).GeneratorManager as GeneratorManager).GeneratorEntryPoint).AfterGenerateObject((FormDesignerPart)part);
                }
            }
        }


        /// <summary>
        /// Runs the generator entry point's after-save hook. It needs a concrete GeneratorManager
        /// and makes no check of its own.
        /// </summary>
        internal static void AfterSaveKBObject(object part)
        {
            ((((FormDesignerPart)part).GeneratorManager as GeneratorManager).GeneratorEntryPoint).AfterSaveObject((FormDesignerPart)part);
        }

        /// <summary>
        /// Returns false when no generator is attached. Returns true when this part or its
        /// properties are dirty. A web panel is also updated when its web form part, or that part's
        /// properties, is dirty. Any other object type returns false.
        /// </summary>
        private static bool ShouldUpdateObjectContents(object part)
        {
            if (((FormDesignerPart)part).GeneratorManagerGuid == null)
                return false;
            if (((FormDesignerPart)part).Dirty)
            {
                return true;
            }
            else if (((PropertiesObject)part).DirtyProperties.Count > 0)
            {
                return true;
            }

            if (!(((KBObjectPart)part).KBObject is WebPanel))
                return false;

            // For a web panel, edits made directly to the web form also count as a reason to
            // regenerate.
            WebFormPart webPart = ((KBObjectPart)part).KBObject.Parts.Get<WebFormPart>();

            if (webPart.Dirty)
            {
                return true;
            }

            return webPart.DirtyProperties.Count > 0;
        }


        #region FormDesignerPart

        /// <summary>
        /// Runs the same regeneration as a save, but discards the change collections and reports
        /// nothing to the output.
        /// </summary>
        public void UpdateObject()
        {
            BaseCollection<FormVariable> newVariables;
            BaseCollection<FormVariable> sameVariables;
            BaseCollection<FormVariable> deleteVariables;
            BaseCollection<MethodCode> newMethods;
            BaseCollection<MethodCode> deleteMethods;
            BaseCollection<ReplaceMethod> sameMethods;

            UpdateObject(this, out newVariables, out sameVariables, out deleteVariables, out newMethods, out deleteMethods, out sameMethods);
        }


        private static void UpdateObject(object part, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, 
            out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, 
            out BaseCollection<ReplaceMethod> sameMethods)
        {
            // The outputs start as null. For an object that is neither a WebPanel nor an SDPanel
            // they stay null, and only the generated-item information is refreshed.
            newVariables = null;
            sameVariables = null;
            deleteVariables = null;
            newMethods = null;
            deleteMethods = null;
            sameMethods = null;

            // Variable names from the previous generation. The panel-specific step replaces them
            // with the current list, which is then stored back on the root.
            List<string> lastVariables = ((FormDesignerPart)part).RootElement.LastGeneratedVariables();
            // Stays null unless a panel step fills it.
            List<string> lastEvents = null;
            if (((KBObjectPart)part).KBObject is WebPanel)
            {
                // WebPanel and SDPanel write their output to different parts, so each has its own
                // save path.
                OnSaveWebPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }
            else if (((KBObjectPart)part).KBObject is SDPanel)
            {
                OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }

            ((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
        }
        #endregion

        #region SaveObject

        /// <summary>
        /// Order matters. Variables are generated first, because event generation needs the same
        /// and deleted variables. The web form is generated before events, because it fills the
        /// control collections that event generation reads.
        /// </summary>
        private static void OnSaveWebPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, 
            out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);
            GenerateWebForm((FormDesignerPart)part);
            GenerateRules((FormDesignerPart)part);

            GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

            // The whole object is validated after generation. On failure the collection state is
            // cleared before the exception, so the next run starts clean.
            OutputMessages outputMessages = new OutputMessages();
            if (((KBObjectPart)part).KBObject.Validate(outputMessages) == false)
            {
                ((FormDesignerPart)part).ReleaseCollectControls();
                throw new ValidationException(string.Format(Messages.FormDesignerValidationError, ((KBObjectPart)part).KBObject.Name), outputMessages);
            }
        }
        
        /// <summary>
        /// Event code is rebuilt from the existing events source, and the change sets are used to
        /// carry renamed variables and controls over and to drop deleted ones. The fragments come
        /// back in order and are written out as the new source.
        /// </summary>
        public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, 
            out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            // Previous event names are passed by reference, and the generator replaces them with
            // the names it generated.
            lastEvents = part.RootElement.LastGeneratedEvents();
            BaseCollection<CodeFragment> fragments;
            Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<EventsPart>().Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out fragments);

            // Subscribers may rewrite the body of each user-visible method before it is saved.
            // Their text replaces the fragment's source.
            if (part.OnBeforeSaveUserMethod != null)
            {
                foreach (Jalnora.SELDAZO.ObjectDesigner.Generator.CodeFragment fragment in fragments)
                {
                    if (fragment is MethodCode)
                    {
                        MethodCode methodCode = (MethodCode)fragment;
                        if (methodCode.MethodDefAttribute != null)
                        {
                            if (methodCode.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
                            {
                                Jalnora.SELDAZO.ObjectDesigner.Generator.UserMethodCustomizationArgs e = new UserMethodCustomizationArgs(methodCode.Name, methodCode.Source, methodCode.Node, methodCode.MethodDefAttribute);                    
                                part.OnBeforeSaveUserMethod(part, e);
                                methodCode.Source = e.Str_Source;
                            }
                        }
                    }
                }
            }

            // Each fragment's text becomes one line-terminated block in the new source, in
            // fragment order.
            StringBuilder sb = new StringBuilder();
            foreach (CodeFragment fragment in fragments)
            {
                sb.AppendLine(fragment.ToString());
            }

            EventsPart eventsPart = part.KBObject.Parts.Get<EventsPart>();
            eventsPart.Source = sb.ToString();
            
            // Signals that the events part's content was replaced.
            eventsPart.OnInvalidate();
        }

        /// <summary>
        /// Keeps the generator's rules inside a named slot of the rules source. If there are rules
        /// and a slot exists, the slot is replaced only when its content differs. If there is no
        /// slot, one is added at the start. If there are no rules, any existing slot is removed.
        /// </summary>
        public static void GenerateRules(FormDesignerPart formDesignerPart)
        {
            string rules = Generator.Generator.GenerateRules(formDesignerPart);
            string slotContent;
            RulesPart part = formDesignerPart.KBObject.Parts.Get<RulesPart>();
            string source = part.Source;
            string generatorRulesSlotName = formDesignerPart.GeneratorManager.GeneratorRulesSlotName;
            if (rules != null)
            {
                if (FixedSlotHelper.HasSlot(generatorRulesSlotName, source))
                {
                    slotContent = FixedSlotHelper.GetSlotContent(generatorRulesSlotName, source);
                    // Leaves the part clean when the generated text is unchanged, so a save does
                    // not mark rules as modified for nothing.
                    if (slotContent != rules)
                    {
                        part.Source = FixedSlotHelper.ReplaceSlot(generatorRulesSlotName, source, rules);
                        part.Dirty = true;
                    }
                }
                else
                {
                    part.Source = FixedSlotHelper.AddSlotAtStart(generatorRulesSlotName, source, rules);
                    part.Dirty = true;
                }
            }
            else
            {
                if (FixedSlotHelper.HasSlot(generatorRulesSlotName, source))
                {
                    part.Source = FixedSlotHelper.RemoveSlot(generatorRulesSlotName, source);
                    part.Dirty = true;
                }
            }
        }

        /// <summary>
        /// The generator fills the three variable sets and updates the list of last generated
        /// names. That list is returned so the caller can store it on the root.
        /// </summary>
        public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
        {
            Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            return lastVariables;
        }

        /// <summary>
        /// Control names are recorded only while the form generator runs, so StartCollectControls
        /// must come before it and EndCollectControls after it.
        /// </summary>
        public static void GenerateWebForm(FormDesignerPart part)
        {
            part.StartCollectControls();
            Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateWebForm(part);
            part.EndCollectControls();
        } 


        #region SaveSDPanel
        
        /// <summary>
        /// Same steps as the web panel path, but the output is an XML detail element fed into the
        /// panel's pattern part, not separate parts.
        /// </summary>
        private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            // Uses the SDPanel property, so in Studio the open editor's instance receives the
            // changes.
            SDPanel sdPanel = ((FormDesignerPart)part).SDPanel as SDPanel;
            Generator.Generator.GenerateVariablesForSDPanel((FormDesignerPart)part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            VariablesPart variablesPart = (VariablesPart)sdPanel.GetPart();

            string layout;
            string stringVariables;
            string conditions;
            StringBuilder sbEvents;
            StringBuilder sb;
            BaseCollection<CodeFragment> fragments;

            // Previous event names are captured before layout generation, just as GenerateEvents
            // does for web panels.
            lastEvents = ((FormDesignerPart)part).RootElement.LastGeneratedEvents();
            ((FormDesignerPart)part).StartCollectControls();
            // The layout is generated inside the control collection window, so event generation
            // below can see renamed and deleted controls.
            layout = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GetLayout();
            ((FormDesignerPart)part).EndCollectControls();

            // The existing event code is read from the panel's virtual events part.
            Generator.Generator.GenerateEvents((FormDesignerPart)part, new VirtualEventsPart(((KBObjectPart)part).KBObject).Source, sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out fragments);

            if (((FormDesignerPart)part).OnBeforeSaveUserMethod != null)
            {
                foreach (CodeFragment fragment in fragments)
                {
                    if (fragment is MethodCode)
                    {
                        MethodCode methodCode = (MethodCode)fragment;
                        if (methodCode.MethodDefAttribute != null && methodCode.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
                        {
                            UserMethodCustomizationArgs e = new UserMethodCustomizationArgs(methodCode.Name, methodCode.Source, methodCode.Node, methodCode.MethodDefAttribute);
                            ((FormDesignerPart)part).OnBeforeSaveUserMethod(part, e);
                            methodCode.Source = e.Str_Source;
                        }
                    }
                }
            }

            sbEvents = new StringBuilder();
            foreach (CodeFragment fragment in fragments)
            {
                sbEvents.AppendLine(fragment.ToString());
            }

            // The variables part is turned into an XML string, which is written below as an
            // escaped attribute value.
            stringVariables = VariableTransformation.ToXml<KMString>(variablesPart);
            conditions = "";

            sb = new StringBuilder();
            // Variables, events, conditions and rules go into attributes, so each value is escaped
            // with SecurityElement.Escape. The layout is inserted unescaped as child content, so
            // it must already be well-formed XML.
            sb.Append("<detail variables=\"");
            sb.Append(SecurityElement.Escape(stringVariables));
            sb.Append("\" events=\"");
            // Event code is indented before it is escaped.
            sb.Append(SecurityElement.Escape(EventCodeIndenter.IndentEventCode(sbEvents.ToString())));
            sb.Append("\" conditions=\"");
            sb.Append(SecurityElement.Escape(conditions));
            sb.Append("\" rules=\"");
            sb.Append(SecurityElement.Escape(sdPanel.Parts.Get<VirtualRulesPart>().Source));
            sb.Append("\">");
            sb.Append(layout);
            sb.Append("</detail>");

            XmlDocument document = new XmlDocument();
            document.LoadXml(sb.ToString());
            // The panel element is rebuilt from the assembled detail in ImportExport format.
            // Invalid XML in the layout makes LoadXml throw first.
            sdPanel.PatternPart.PanelElement.FromXml(document.DocumentElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.ImportExport);
            ((KBObjectPart)part).KBObject.Validate();

            // In Studio, an open editor's layout part is marked dirty so the editor shows the
            // regenerated layout. Only the first matching part is marked.
            if (Core.Connector.EnvironmentType == Core.EnvironmentType.Studio)
            {
                IGxDocument gxDocument;
                if (UIServices.DocumentManager.IsOpenDocument(sdPanel, out gxDocument))
                {
                    foreach (IGxDocumentPart documentPart in gxDocument.GetDocumentParts())
                    {
                        if (documentPart.Part is VirtualLayoutPart)
                        {
                            documentPart.Dirty = true;
                            break;
                        }
                    }
                }
            }

            // Full validation runs last. On failure the collection state is cleared and a
            // ValidationException carries the messages.
            OutputMessages messages = new OutputMessages();
            if (((KBObjectPart)part).KBObject.Validate(messages) == false)
            {
                ((FormDesignerPart)part).ReleaseCollectControls();
                throw new ValidationException(string.Format(Messages.FormDesignerValidationError, ((KBObjectPart)part).KBObject.Name), messages);
            }
        }
        #endregion
        #endregion

        #region Refresh UDM


        /// <summary>
        /// Each node first records which of its properties were used by the generator. Then the
        /// root stores the variable, event and control names from this run, which become the
        /// baseline for the next comparison.
        /// </summary>
        public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
        {

            foreach (BaseDesignerNode node in GetNodesCollection(true))
            {
                node.UpdatePropertiesUsedInGenerator();
            }

            this.RootElement.SetLastGeneratedVariables(lastVariables);
            this.RootElement.SetLastGeneratedEvents(lastEvents);
            // Stores the names gathered during this run, because EndCollectControls replaced
            // _lastControls with them.
            this.RootElement.SetLastGeneratedControls(_lastControls);
        }


        #endregion

        #region Controls



        /// <summary>
        /// Clears the per-run collections. _lastControls is kept, because
        /// UpdateInformationOfGeneratedItems still reads it after this.
        /// </summary>
        private void ReleaseCollectControls()
        {
            _deleteControls = null;
            _newControls = null;
            _newLastControls = null;
            _sameControls = null;
        }

        /// <summary>
        /// Previous names still left in _lastControls were not produced again and become deletions.
        /// For example, with previous [A, B], if the run renames A to A2 and adds C, then
        /// _deleteControls becomes [B] and _lastControls becomes [A2, C].
        /// </summary>
        private void EndCollectControls()
        {
            _insideWebFormGenerator = false;
            // _deleteControls must already exist, so this depends on StartCollectControls having
            // run first.
            _deleteControls.AddRange(_lastControls);
            _lastControls = _newLastControls;
        }

        private bool RuningFormGenerator
        {
            get { return _insideWebFormGenerator; }
        }

        /// <summary>
        /// Resets all collections and loads the previous names from the root before the generator
        /// starts asking for control names.
        /// </summary>
        private void StartCollectControls()
        {
            _deleteControls = new BaseCollection<string>();
            _lastControls = this.RootElement.LastGeneratedControls();
            _insideWebFormGenerator = true;

            _newControls = new BaseCollection<string>();
            _newLastControls = new List<string>();
            _sameControls = new Dictionary<string, string>();
        }

        /// <summary>
        /// Records a control name obtained while the form generator is running.
        /// </summary>
        internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
        {
            // Names are recorded only during a generation run, and only for controls whose
            // visibility type is specified.
            if (RuningFormGenerator && controlDefAtt.ControlVisibilityType != ControlVisibilityType_Enum.NotSpecified)
            {
                // Removing the matched old name keeps it from being treated as deleted, and makes
                // a second request for the same old name count as new.
                if (_lastControls.Contains(oldName))
                {
                    _sameControls[oldName] = newName;
                    _lastControls.Remove(oldName);
                }
                else
                {
                    _newControls.Add(newName);
                }
                _newLastControls.Add(newName);
            }
        }

        /// <summary>
        /// Writes a success line, then one block per non-empty change set. Each block is a count
        /// message followed by the names joined by ", ". For example, variables A, B and C give "A,
        /// B, C". New user events and subroutines also get warnings that point at their position in
        /// the events part.
        /// </summary>
        private void ShowMessages(BaseCollection<FormVariable> newVariables, BaseCollection<FormVariable> deleteVariables, 
            BaseCollection<FormVariable> sameVariables, BaseCollection<MethodCode> newMethods, BaseCollection<MethodCode> deleteMethods, BaseCollection<ReplaceMethod> sameMethods)
        {
            CommonServices.Output.AddLine(Messages.Success);
            StringBuilder stringBuilder1 = new StringBuilder();
            // The first name is appended without a separator and the rest with a leading ", ".
            if (newVariables.Count > 0)
            {
                BaseCollection<FormVariable> aux = newVariables.FindAll(formVariable => true);

                stringBuilder1.Append(newVariables[0].Variable.Name);
            }
            for (int i = 1; i < newVariables.Count; i++)
            {
                stringBuilder1.AppendFormat(", {0}", newVariables[i].Variable.Name);
            }

            StringBuilder stringBuilder2 = new StringBuilder();
            if (deleteVariables.Count > 0)
            {
                stringBuilder2.Append(deleteVariables[0].Variable.Name);
            }
            for (int i = 1; i < deleteVariables.Count; i++)
            {
                stringBuilder2.AppendFormat(", {0}", deleteVariables[i].Variable.Name);
            }

            OutputMessages renameMessages = new OutputMessages();

            // A variable kept under a different name produces a rename warning that shows both the
            // old and the new name.
            foreach (FormVariable sameVariable in sameVariables)
            {
                if (sameVariable.ReplacedFormVariable.Variable.Name != sameVariable.Variable.Name)
                {
                    renameMessages.Add(new OutputError(string.Format(Messages.VariableRenamedLine, sameVariable.ReplacedFormVariable.Variable.Name, sameVariable.Variable.Name), MessageLevel.Warning));
                }
            }
            OutputMessages userMethodsToCustomizeMessages = new OutputMessages();
            // When the object has an events part, warnings carry a position so the user can jump
            // to the new user method. Otherwise they are plain warnings.
            EventsPart kbMainEventsPart = KBObject.Parts.Get<EventsPart>();
            StringBuilder stringBuilder3 = new StringBuilder();
            if (newMethods.Count > 0)
            {
                // The first new method is handled here, and the rest in the loop below, which
                // starts at index 1. Both paths apply the same user-visibility and
                // event-or-subroutine checks.
                if (newMethods[0].MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
                {
                    if (newMethods[0].MethodDefAttribute.MethodType == MethodType_Enum.Event)
                    {
                        if (kbMainEventsPart != null)
                        {
                            userMethodsToCustomizeMessages.Add(new OutputError(String.Format(Messages.FormDesignerNewUserEvent, newMethods[0].Name), MessageLevel.Warning, new IPosition[] { new EventPosition(kbMainEventsPart, newMethods[0].Name) }));
                        }
                        else
                        {
                            userMethodsToCustomizeMessages.Add(new OutputError(String.Format(Messages.FormDesignerNewUserEvent, newMethods[0].Name), MessageLevel.Warning));
                        }
                    }
                    else
                    {
                        if (kbMainEventsPart != null)
                            {
                                userMethodsToCustomizeMessages.Add(new OutputError(String.Format(Messages.FormDesignerNewUserSubroutine, newMethods[0].Name), MessageLevel.Warning, new IPosition[] { new SubroutinePosition(kbMainEventsPart, newMethods[0].Name) }));
                            }
                            else
                            {
                                userMethodsToCustomizeMessages.Add(new OutputError(String.Format(Messages.FormDesignerNewUserSubroutine, newMethods[0].Name), MessageLevel.Warning));
                            }
                    }
                }
                
                stringBuilder3.Append(newMethods[0].Name);
            }
            for (int i = 1; i < newMethods.Count; i++)
            {
                stringBuilder3.AppendFormat(", {0}", newMethods[i].Name);
                if (newMethods[i].MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
                {
                    if (newMethods[i].MethodDefAttribute.MethodType == MethodType_Enum.Event)
                    {
                        if (kbMainEventsPart != null)
                        {
                            userMethodsToCustomizeMessages.Add(new OutputError(String.Format(Messages.FormDesignerNewUserEvent, newMethods[i].Name), MessageLevel.Warning, new IPosition[] { new EventPosition(kbMainEventsPart, newMethods[i].Name) }));
                        }
                        else
                        {
                            userMethodsToCustomizeMessages.Add(new OutputError(String.Format(Messages.FormDesignerNewUserEvent, newMethods[i].Name), MessageLevel.Warning));
                        }
                    }
                    else
                    {
                        if (kbMainEventsPart != null)
                        {
                            userMethodsToCustomizeMessages.Add(new OutputError(String.Format(Messages.FormDesignerNewUserSubroutine, newMethods[i].Name), MessageLevel.Warning, new IPosition[] { new SubroutinePosition(kbMainEventsPart, newMethods[i].Name) }));
                        }
                        else
                        {
                            userMethodsToCustomizeMessages.Add(new OutputError(String.Format(Messages.FormDesignerNewUserSubroutine, newMethods[i].Name), MessageLevel.Warning));
                        }
                    }
                }
            }


            StringBuilder stringBuilder4 = new StringBuilder();
            if (deleteMethods.Count > 0)
            {
                stringBuilder4.Append(deleteMethods[0].Name);
            }
            for (int i = 1; i < deleteMethods.Count; i++)
            {
                stringBuilder4.AppendFormat(", {0}", deleteMethods[i].Name);
            }

            OutputMessages renameMessagesMethod = new OutputMessages();
            foreach (ReplaceMethod sameMethod in sameMethods)
            {

                // Only methods whose name changed are reported. The message includes the old and
                // new names and types.
                if (sameMethod.NewMethod.Name != sameMethod.OldMethod.Name)
                {
                    renameMessagesMethod.Add(new OutputError(string.Format(Messages.MethodRenamedLine, sameMethod.OldMethod.Name, sameMethod.NewMethod.Name, sameMethod.OldMethod.Type, sameMethod.NewMethod.Type), MessageLevel.Warning));
                }
            }

            if (newVariables.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerNewVariables, newVariables.Count), MessageLevel.Warning));
                CommonServices.Output.Add(new OutputError(stringBuilder1.ToString(), MessageLevel.Warning));
                CommonServices.Output.AddLine("");
            }
            if (deleteVariables.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerDeletedVariables, deleteVariables.Count), MessageLevel.Warning));
                CommonServices.Output.Add(new OutputError(stringBuilder2.ToString(), MessageLevel.Warning));
                CommonServices.Output.AddLine("");
            }
            if (renameMessages.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerRenamedVariables, renameMessages.Count), MessageLevel.Warning));
                CommonServices.Output.AddAll(renameMessages, false);
                CommonServices.Output.AddLine("");
            }
            if (newMethods.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerNewMethods, newMethods.Count), MessageLevel.Warning));
                CommonServices.Output.Add(new OutputError(stringBuilder3.ToString(), MessageLevel.Warning));
                CommonServices.Output.AddLine("");
            }
            if (deleteMethods.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerDeletedMethods, deleteMethods.Count), MessageLevel.Warning));
                CommonServices.Output.Add(new OutputError(stringBuilder4.ToString(), MessageLevel.Warning));
                CommonServices.Output.AddLine("");
            }
            if (renameMessagesMethod.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerRenamedMethods, renameMessagesMethod.Count), MessageLevel.Warning));
                CommonServices.Output.AddAll(renameMessagesMethod, false);
                CommonServices.Output.AddLine("");
            }
            if (userMethodsToCustomizeMessages.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerUserMethodsToCustomize, userMethodsToCustomizeMessages.Count), MessageLevel.Warning));
                CommonServices.Output.AddAll(userMethodsToCustomizeMessages, false);
                CommonServices.Output.AddLine("");
            }
        }
        #endregion

        #region Designer

        /// <summary>
        /// Hands the dynamic layout sections update to the generator manager. This throws if no
        /// generator is attached.
        /// </summary>
        public void UpdateDynamicLayoutSections()
        {
            (this.GeneratorManager as IGeneratorManager).UpdateDynamicLayoutSections(this);
        }


        #endregion

        #region CreateInternalName



        /// <summary> 
        /// Determines whether the specified string constitutes a valid internal name.  
        /// </summary> 
        /// <param name="name">The string that is going to be checked for validity</param> 
        /// <returns><c>true</c> if the specified string constitutes a valid internal name; otherwise, <c>false</c>.</returns> 
        internal static bool IsValidInternalName(object name)
        {
            // The argument must be a string, because it is cast before matching.
            return validInternalNameRegexp.IsMatch((string)name);
        }

        /// <summary>
        /// A name must start with a letter and contain only letters, digits and underscores. For
        /// example, "Grid_1" matches, while "1Grid" and "My-Grid" do not.
        /// </summary>
        private static Regex validInternalNameRegexp = new Regex("^[A-Za-z][A-Za-z0-9_]*$");

        /// <summary>
        /// Returns false only when the name is in the disregard list. A null list always gives
        /// true.
        /// </summary>
        internal bool IsValidInternalNameUsedInGenerator(string internalName, List<string> disregard)
        {
            if (disregard != null)
            {
                if (disregard.Contains(internalName))
                {
                    return false;
                }
            }
            return true;
        }

        internal string GetNewInternalName(string candidateName, List<string> disregard)
        {
            if (!IsValidInternalName(candidateName))
            {
                string original = candidateName;
                // Removes the first character if it is not a letter, and every character that is
                // not a letter, digit or underscore. For example, "1My-Name" becomes "MyName", and
                // a warning line reports the change.
                candidateName = Regex.Replace(candidateName, @"^[^a-zA-Z]|[^a-zA-Z0-9_]", "");
                CommonServices.Output.AddWarningLine(string.Format(LanviRa.Resources.Messages.FormDesignerInternalNameNotSupported, original, candidateName));
            }

            string baseName = candidateName;
            int num = 0;
            if (disregard != null)
            {
                // Adds a growing number to the cleaned base name until it no longer matches any
                // disregarded name, ignoring case. For example, with "myname" and "MyName1" taken,
                // "MyName" becomes "MyName2".
                while (disregard.Exists(delegate(string disregardStr)
                {
                    return string.Equals(disregardStr, candidateName, StringComparison.OrdinalIgnoreCase);
                }))
                {
                    candidateName = string.Format("{0}{1}", baseName, ++num);
                }
            }

            return candidateName;

        }

        /// <summary>
        /// The node's own current name is left out of the taken names, so keeping its existing name
        /// does not count as a clash. The result is set silently on the node's attributes.
        /// </summary>
        public void SetNewInternalName(BaseDesignerNode n)
        {
            List<string> internalNames;
            BaseDesignerNodeCollection collection = GetNodesCollection(true);
            internalNames = new List<string>();
            foreach (BaseDesignerNode node in collection)
            {
                if (node != n)
                {
                    internalNames.Add(node.InternalName);
                }
            }
            n.Attributes.SilentSetPropertyValue("InternalName", this.GetNewInternalName(n.CandidateInternalName, internalNames));
        }


        #endregion

        #region FormDesigner

        /// <summary>
        /// Reads a part exported by the KMW serializer. The Data element's text is the
        /// FormDesignerData document, which goes through the same version check and adapter steps
        /// as DeserializeData.
        /// </summary>
        internal static void Import(Object formDesignerPart, Object partNavigator, Object options, BaseCollection<Guid> importedWebPanels)
        {

            if (importedWebPanels != null)
            {
                // A Data child shows that the export carries designer data. The object is then
                // taken off the imported set, so OnSaveKBObject regenerates it instead of
                // releasing it.
                if (((XPathNavigator)partNavigator).SelectChildren("Data", ((XPathNavigator)partNavigator).BaseURI).Count > 0)
                {
                    if (importedWebPanels.Contains(((KBObjectPart)formDesignerPart).KBObject.Guid))
                    {
                        importedWebPanels.Remove(((KBObjectPart)formDesignerPart).KBObject.Guid);
                    }
                }
            }

            // MoveToChild moves the navigator onto the first child element. Its ToString returns
            // that node's string value, which is the CDATA text the serializer wrote.
            if (((XPathNavigator)partNavigator).MoveToChild(System.Xml.XPath.XPathNodeType.Element) && ((XPathNavigator)partNavigator).Name == "Data")
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(partNavigator.ToString());

                XmlElement dataElement = (XmlElement)xmlDoc.SelectSingleNode("FormDesignerData");

                if (dataElement.GetAttribute("GeneratorId") != null)
                {
                    XmlAttribute attribute = dataElement.GetAttributeNode("GeneratorId");
                    ((FormDesignerPart)formDesignerPart).GeneratorManagerGuid = new Guid(attribute.Value);


                    Version pluginVersion = ((((FormDesignerPart)formDesignerPart).GeneratorManager) as GeneratorManager).GetPlugInVersion();
                    XmlAttribute dataVersionAttribute = dataElement.GetAttributeNode("GeneratorVersion");
                    Version dataVersion = dataVersionAttribute != null ? new Version(dataVersionAttribute.Value) : new Version("10.8.1.6");

                    IFormDesignerVersionAdapter versionAdapter = ((FormDesignerPart)formDesignerPart).GetGeneratorManager().GetDataVersionAdapter();
                    if (versionAdapter != null && dataVersion < pluginVersion)
                    {
                        versionAdapter.ConvertBeforeRead(xmlDoc, dataVersion, pluginVersion);
                        dataElement = (XmlElement)xmlDoc.SelectSingleNode("FormDesignerData");
                    }
                    ((FormDesignerPart)formDesignerPart).DeserializeDataFrom(dataElement, ((FormDesignerPart)formDesignerPart).GeneratorManager, SerializationFormat.ImportExport);
                    // The last argument is true here, which tells the adapter that the conversion
                    // comes from an import.
                    if (versionAdapter != null && dataVersion < pluginVersion)
                    {
                        versionAdapter.ConvertAfterRead(((FormDesignerPart)formDesignerPart), xmlDoc, dataVersion, pluginVersion, true);
                    }
                    ((FormDesignerPart)formDesignerPart).Dirty = true;
                }
                else
                {
                    ((FormDesignerPart)formDesignerPart).GeneratorManagerGuid = null;
                }
            }
        }
        #endregion
        #region CrossReferences
        /// <summary>
        /// Includes the root, because GetNodesCollection adds it first.
        /// </summary>
        internal List<string> GetAllInternalNames()
        {
            List<string> internalNames = new List<string>();

            foreach (BaseDesignerNode n in GetNodesCollection(true))
            {
                internalNames.Add(n.InternalName);
            }
            return internalNames;
        }
        
        /// <summary>
        /// Nodes with no generator-used name are skipped, so the list can be shorter than the node
        /// count.
        /// </summary>
        internal List<string> GetAllNamesUsedInGeneraor()
        {
            List<string> internalNames = new List<string>();

            foreach (BaseDesignerNode n in GetNodesCollection(true))
            {
                if ((string.IsNullOrEmpty(n.InternalNameUsedInGenerator) == false))
                {
                    internalNames.Add(n.InternalNameUsedInGenerator);
                }
            }
            return internalNames;
        }

        /// <summary>
        /// Yields each object in the model that has a form-designer part bound to the given
        /// generator. Objects are found through the part's compound key, whose type must equal the
        /// generator's generated object type.
        /// </summary>
        public static IEnumerable<KBObject> GetObjects(Guid genGuid, KBModel model)
        {
            IGeneratorManager generatorManager = (IGeneratorManager)Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
            foreach (Jalnora.Udm.Framework.Entity entity in model.GetEntitiesByType(FormDesignerPart.PartGuid))
            {
                Jalnora.Udm.Framework.EntityKey key = model.GetCompoundKey(entity.Key);
                if (key != null && key.Type == generatorManager.GetGeneratedObjectGuid())
                {
                    KBObject obj;
                    // Web panels load through the generic KBObject lookup. Any other type loads as
                    // an SDPanel by id.
                    if (key.Type == ObjClass.WebPanel)
                    {
                        obj = KBObject.Get(model, key);
                    }
                    else
                    {
                        obj = GarmeLin.WorkWithDevices.Objects.SDPanel.Get(model, key.Id);
                    }

                    if (obj != null)
                    {
                        FormDesignerPart part = obj.Parts.Get<FormDesignerPart>();
                        // The stored generator Guid is checked again, because the object type
                        // alone can match parts that belong to other generators.
                        if (part != null && part.GeneratorManagerGuid.HasValue && part.GeneratorManagerGuid.Value == genGuid)
                        {
                            yield return obj;
                        }
                    }
                }
            }
        }
        #endregion

        #region References

        /// <summary>
        /// Gets the part refrences.
        /// </summary>
        /// <returns>A list of EntityReference</returns>
        public override IEnumerable<EntityReference> GetPartReferences()
        {
            // Starts from the base references and, for web panel generators only, adds the object
            // references that every designer node declares.
            List<EntityReference> references = new List<EntityReference>(base.GetPartReferences());

            if ((this.GeneratorManager != null) && (this.GeneratorManager.GetGeneratedObjectGuid() == ObjClass.WebPanel))
            {
                foreach (BaseDesignerNode n in GetNodesCollection(true))
                {
                    references.AddRange(n.GetKBObjectReferences());
                }
            }
           
            return references;
        }
        #endregion
		#endregion
        #endregion

        #region Serializer/Deserializer

        /// <summary>
        /// KMW serializer class for the Form Designer part.
        /// </summary>
        private class KmwFormDesignerPartSerializer : KmwElementSerializer
        {
            /// <summary>
            /// Serializes the container using the specified writer.
            /// </summary>
            /// <param name="container">The container (in this case a FormDesignerPart.</param>
            /// <param name="property">The property name.</param>
            /// <param name="type">The FormDesignerPart type.</param>
            /// <param name="value">The value.</param>
            /// <param name="writer">The KMW writer.</param>
            /// <param name="options">The KMW element attribute.</param>
            /// <param name="context">The serialization context.</param>
            /// <returns>True if successful, false otherwise.</returns>
            public override bool Serialize(object container, string property, Type type, object value, IKmwWriter writer, KmwElementAttribute options, SerializationContext context)
            {
                // Writes nothing and returns false when no generator is attached. Otherwise the
                // FormDesignerData document goes into a Data element as indented CDATA, which
                // Import reads back.
                if (((FormDesignerPart)container).GeneratorManager != null)
                {
                    writer.WriteStartElement("Data");

                    XmlDocument xmlDoc = new XmlDocument();
                    XmlElement dataElement = (XmlElement)xmlDoc.CreateElement("FormDesignerData");
                    XmlAttribute genIdAttribute = (XmlAttribute)xmlDoc.CreateAttribute("GeneratorId");
                    XmlAttribute genVersionAttribute = (XmlAttribute)xmlDoc.CreateAttribute("GeneratorVersion");

                    ((FormDesignerPart)container).SerializeDataTo(dataElement, FormDesignerPart.SerializationFormat.ImportExport);
                    xmlDoc.AppendChild(dataElement);

                    // The attributes are appended before their values are set. This still works,
                    // because the same attribute objects are updated in place before the document
                    // is saved.
                    dataElement.Attributes.Append(genIdAttribute);
                    dataElement.Attributes.Append(genVersionAttribute);
                    genIdAttribute.Value = ((FormDesignerPart)container).GeneratorManager.Id.ToString("D");
                    genVersionAttribute.Value = ((FormDesignerPart)container).GetGeneratorManager().GetPlugInVersion().ToString();

                    string data;
                    using (StringWriter stringWriter = new StringWriter())
                    {
                        // The document is saved as indented text through a string writer, and that
                        // text becomes the CDATA value.
                        using (XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter))
                        {
                            xmlTextWriter.Formatting = Formatting.Indented;
                            xmlDoc.Save(xmlTextWriter);
                            data = stringWriter.ToString();
                        }
                    }

                    writer.WriteValue(KmwElementType.Cdata, null, data);

                    writer.WriteEndElement();

                    return true;
                }

                return false;
            }

            /// <summary>
            /// A public parameterless constructor lets the serializer be created without arguments.
            /// </summary>
            public KmwFormDesignerPartSerializer()
            {

            }
        }

        #endregion
    }

}
