/*
 * Stores a designer node tree for a web panel or SD panel object and rebuilds that object's
 * variables, form or layout, rules and events from the tree. A part is bound to a generator
 * manager only through GeneratorManagerGuid, and almost every path checks that binding first.
 * Internal saves and import/export both write a FormDesignerData element carrying GeneratorId and
 * GeneratorVersion, and both readers run the generator's version adapter when the stored data is
 * older than the plugin. On save, OnSaveKBObject decides whether to regenerate, and the
 * type-specific save routines then run the generators in a fixed order. Afterwards the lists of
 * last generated variables, events and controls are written back to the root node, and a summary
 * of added, deleted and renamed items goes to the output window. The control-collection fields are
 * shared by StartCollectControls, BeforeReturnGetControlNameFromId and EndCollectControls, and
 * they are only valid between the start and end calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Packages;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Architecture.Common.Utilities;
using System.Xml.XPath;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Properties.Categories;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Artech.Common;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Kmw;
using System.IO;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Common.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Properties;
using Artech.Core;
using Artech.Architecture.Common.Location;
using Artech.Architecture.Common.Cache;
using System.Text.RegularExpressions;
using Artech.Architecture.Language;
using Artech.Architecture.Language.SourceCodeContext;
using LanviRa.Resources;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Architecture.Common.Descriptors;
using Artech.Udm.Framework.References;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    /// <summary>
    /// Designer part.
    /// 
    /// This part holds the serialization of the Designer.
    /// </summary>
    //CONFIGURATION: new KBPart Common Information
    [System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    
    //CONFIGURATION: new KBPart Serialization 
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, Jalnora.Architecture.Common.Objects.IOptionalPart
    {
        #region Events on parts

        /// <summary>
        /// Notify event to the generator plugin whenever a metadata change occurs
        /// </summary>
        //CONFIGURATION: new KBPart Events
        public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;

        //CONFIGURATION: new KBPart Events
        public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

        #endregion

        /// <summary>
        /// Null means the part is not bound to any generator. ShouldIgnorePart, the
        /// GeneratorManager lookup, serialization and regeneration all branch on this value.
        /// </summary>
        internal Guid? GeneratorManagerGuid
        {
            get { return _GeneratormanagerGuid; }
            set { _GeneratormanagerGuid = value; }
        }

        /// <summary>
        /// PartGuid repeats the Guid attribute on the class, and GetObjects uses it to find every
        /// entity of this part type. The regex accepts a letter followed by letters, digits or
        /// underscores. For example, "Btn_1" matches, while "1Btn" and "Btn-1" do not.
        /// </summary>
        static FormDesignerPart()
        {
            PartGuid = new Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6");
            FORMATS_TO_XML = new SerializationFormat[] { SerializationFormat.Clipboard, SerializationFormat.ImportExport, SerializationFormat.Internal };
            FORMATS_FROM_XML = new SerializationFormat[] { SerializationFormat.Clipboard, SerializationFormat.ImportExport, SerializationFormat.Internal };
            validInternalNameRegexp = new Regex("^[A-Za-z][A-Za-z0-9_]*$");
        }

        //CONFIGURATION: new KBPart Ignore 
        public bool ShouldIgnorePart()
        {
            // Loads the stored data first, so the check sees the persisted binding and not a value
            // that has not been loaded yet.
            this.EnsureDeserialization();
            return (GeneratorManagerGuid == null);
        }

        /// <summary>
        /// Releases the instance corresponding to this part, forcing the generator manager reference to null
        /// </summary>
        public void ReleaseObject()
        {
            // Once the guid is cleared, GeneratorManager returns null and SerializeData writes an
            // empty document. DeserializeData will then read the part back as unbound, and
            // ShouldIgnorePart will return true.
            this.GeneratorManagerGuid = null;
            //We need to dirty the part to ensure serialization and call to ReleaseObject
            this.Mode = Jalnora.Common.Mode.External;
            //Reset dirty properties so the part is not saved next time
            this.Reset();
            // With no root node, GetNodesCollection returns an empty collection and
            // CreateNavigator gets a null root.
            _RootNode = null;
        }

        //CONFIGURATION: new KBPart Load
        public void SetGeneratorManager(IGeneratorManager generatorManager)
        {
            // The guid must be set before the next lines run, because the GeneratorManager
            // property used to create the root node resolves the manager from this guid. Marking
            // the part dirty makes it persist the new binding.
            this.GeneratorManagerGuid = generatorManager.Id;
            this.Dirty = true;
            _RootNode = GeneratorManager.CreateRootNode(this);
        }

        public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
        {
            // Requires a bound generator manager, because the call goes through the
            // GeneratorManager property. The part's Model scopes the settings.
            return GeneratorManager.GetSettingsProperties<TData>(this.Model);
        }

        internal GeneratorManager GetGeneratorManager()
        {
            // The as-cast gives null when no manager is bound or when the bound one is a different
            // IGeneratorManager implementation.
            return this.GeneratorManager as GeneratorManager;
        }

        public IGeneratorManager GeneratorManager
        {
            //CONFIGURATION: new KBPart Utility 
            get
            {
                // The manager is resolved through the package's registry on every access and is
                // not cached here.
                if (GeneratorManagerGuid.HasValue)
                {
                    return GeneratorManagers.GetGeneratorManager(GeneratorManagerGuid.Value);
                }
                return null;
            }
        }

        /// <summary>
        /// Finds the package by its Guid through PackageManager and asks it for the generator
        /// managers registry.
        /// </summary>
        public IGeneratorManagers GeneratorManagers
        {
            //CONFIGURATION: new KBPart Utility 
            get { return (PackageManager.Manager.GetPackage(Package.Guid) as Package).GetIGeneratorsManagers(); }
        }

        /// <summary>
        /// Metodo Interno que Recibe La Notificacion de cambios en la estructura global y propaga el evento
        /// </summary>
        /// <param name="operation">Describes the operation made to the metadata</param>
        internal void OnMetadataChanged(IFormDesignerOperation operation)
        {
            // Marks the part modified before notifying listeners, so the change is recorded even
            // when nobody subscribes.
            this.SetModeModified((Jalnora.Udm.Framework.Entity.Modification)1, null);
            // The event is raised only when at least one handler is attached.
            if (this.OnMetadataChange != null)
            {
                this.OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
            }
        }

        //CONFIGURATION: new KBPart Utility
        public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
        {
            // Puts the root first and then lets it append its descendants, recursively when
            // requested. The result is empty when there is no root.
            BaseDesignerNodeCollection nodes = new BaseDesignerNodeCollection();
            if (RootElement != null)
            {
                nodes.Add(RootElement);
                RootElement.NodesCollection(ref nodes, recursive);
            }

            return nodes;
        }

        //CONFIGURATION: new KBPart Utility
        public override string Name
        {
            // A fixed name, the same for every instance.
            get { return "FormDesignerPart"; }
        }

        public BaseDesignerRootNode RootElement
        {
            get { return _RootNode; }
        }

        //CONFIGURATION: new KBPart Serialization 
        protected override byte[] SerializeData()
        {
            // When no generator is bound, the XmlDocument stays empty. DeserializeData then finds
            // no FormDesignerData element and leaves the part unbound.
            XmlDocument xmlDocument = new XmlDocument();

            if (GeneratorManager != null)
            {
                XmlElement elementData = xmlDocument.CreateElement("FormDesignerData");
                // The node tree is written as the only child of FormDesignerData.
                // DeserializeDataFrom relies on this when it reads FirstChild.
                this.SerializeDataTo(elementData, SerializationFormat.Internal);
                xmlDocument.AppendChild(elementData);

                XmlAttribute typeAttr = xmlDocument.CreateAttribute("GeneratorId");
                // The "D" format writes the guid as 32 hyphen-separated hex digits.
                // DeserializeData parses it back with new Guid.
                typeAttr.Value = this.GeneratorManager.Id.ToString("D");
                elementData.Attributes.Append(typeAttr);

                XmlAttribute typeVersion = xmlDocument.CreateAttribute("GeneratorVersion");
                // Records the plugin version at save time. On load, this value is compared with
                // the current plugin version to decide whether conversion is needed.
                typeVersion.Value = this.GetGeneratorManager().GetPlugInVersion().ToString();
                elementData.Attributes.Append(typeVersion);
            }

            return Jalnora.Common.Helpers.Convert.ToByteArray(xmlDocument);
        }

        private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
        {
            if (dataElement != null)
            {
                // The child element is named after the root node's full CLR type name, so
                // different root types produce different element names.
                XmlElement rootElement = dataElement.OwnerDocument.CreateElement(this.RootElement.GetType().FullName);
                GeneratorManager.GetNodeInfo(this.RootElement.GetType().FullName);
                RootElement.ToXml(rootElement, format);
                dataElement.AppendChild(rootElement);
                return true;
            }
            else
            {
                // Returns false only when no target element is supplied, and nothing is written in
                // that case.
                return false;
            }
        }

        //CONFIGURATION: new KBPart Deserialization 
        protected override void DeserializeData(byte[] data)
        {
            // Null when the stored bytes contain no FormDesignerData element, for example when the
            // part was saved unbound.
            XmlElement internalElement = (XmlElement)Jalnora.Common.Helpers.Convert.ToXmlDocument(data, null).SelectSingleNode("FormDesignerData");

            // The data is imported into a separate document so the version adapter can rewrite
            // that copy without touching the loaded bytes.
            XmlDocument xmlDocument = new XmlDocument();
            if (internalElement != null)
                xmlDocument.AppendChild(xmlDocument.ImportNode(internalElement, true));

            // Data without a GeneratorId, or with no element at all, takes the else branch and
            // leaves the part unbound.
            if (internalElement != null && internalElement.GetAttributeNode("GeneratorId") != null)
            {
                XmlAttribute typeAttr = internalElement.GetAttributeNode("GeneratorId");
                // The guid is assigned before the next line because the GeneratorManager property
                // resolves the manager from it.
                GeneratorManagerGuid = new Guid(typeAttr.Value);
                Version pluginVersion = ((GeneratorManager)GeneratorManager).GetPlugInVersion();
                XmlAttribute genVersion = internalElement.GetAttributeNode("GeneratorVersion");
                Version dataVersion = genVersion != null ? new Version(genVersion.Value) :
                                                           new Version("10.8.1.6");

                IFormDesignerVersionAdapter generatorAdapter = GetGeneratorManager().GetDataVersionAdapter();
                if (generatorAdapter != null)
                {
                    if (dataVersion < pluginVersion)
                    {
                        generatorAdapter.ConvertBeforeRead(xmlDocument, dataVersion, pluginVersion);
                        // The element is selected again because ConvertBeforeRead may have
                        // replaced or rewritten FormDesignerData in the copied document.
                        internalElement = (XmlElement)xmlDocument.SelectSingleNode("FormDesignerData");
                    }
                }

                // Builds a new node tree from the first child of the selected element, using the
                // internal serialization format.
                DeserializeDataFrom(internalElement, GeneratorManager, SerializationFormat.Internal);

                if (generatorAdapter != null)
                {
                    if (dataVersion < pluginVersion)
                    {
                        // This second pass runs on the node tree that has just been built. It
                        // passes false here, whereas Import passes true for the same step.
                        generatorAdapter.ConvertAfterRead(this, xmlDocument, dataVersion, pluginVersion, false);
                    }
                }
            }
            else
            {
                GeneratorManagerGuid = null;
            }
        }

        /// <summary>
        /// Returns true only when a new root node was built. A null element or an element with no
        /// children leaves RootElement unchanged.
        /// </summary>
        private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
        {
            if (dataElement != null && dataElement.FirstChild != null)
            {
                // A model object cache that excludes this part's own KB object stays active while
                // the tree is read.
                using (new ScopedModelObjectCache(CacheOptions.Exclude(this.KBObject)))
                {
                    XmlDocument document = new XmlDocument();
                    // The root node reads a detached copy of the first child, cast to XmlElement,
                    // so a non-element first child fails here.
                    document.AppendChild(document.ImportNode((XmlElement)dataElement.FirstChild, true));
                    XmlElement rootElement = (XmlElement)document.FirstChild;
                    if (rootElement != null)
                    {
                        List<String> rootAttributeNames = new List<String>();
                        List<String> rootElementNames = new List<String>();
                        // A new root replaces any previous tree, so nodes created earlier are no
                        // longer reachable through RootElement.
                        _RootNode = generatorManager.CreateRootNode(this);
                        // Both name lists start empty and are passed by reference. Nothing in this
                        // method reads them afterwards.
                        this.RootElement.FromXml(rootElement, format, ref rootAttributeNames, ref rootElementNames, true);
                        return true;
                    }
                }
            }
            return false;
        }

        //Public Methods 
        #region IXPathNavigable Members

        //CONFIGURATION: new KBPart Utility 
        public XPathNavigator CreateNavigator()
        {
            // Navigates the node tree and not the raw XML, so XPath queries see designer nodes.
            return new FormDesignerXPathNavigator(RootElement);
        }

        //CONFIGURATION: new KBPart XPath
        public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
        {
            // Runs the query through the navigator's static helper and returns the matching
            // designer nodes.
            return FormDesignerXPathNavigator.SelectElements(this, xpath);
        }

        //CONFIGURATION: new KBPart XPath
        public BaseDesignerNode SelectSingleElement(string xpath)
        {
            // Same as SelectElements, but returns a single node.
            return FormDesignerXPathNavigator.SelectSingleElement(this, xpath);
        }

        #endregion

        string GetResourcePropertyName(ResourceDefAttribute att)
        {
            // Builds a model property key of the form "<generator Id>_<attribute Id>", with the
            // guid in its default hyphenated form.
            return string.Format(@"{0}_{1}", this.GeneratorManager.Id, att.Id);
        }

        //CONFIGURATION: new KBPart Import / Export
        public override bool ValidateData(OutputMessages output)
        {
            // Despite its name, the local error carries a success flag: true means valid.
            // ValidatePart runs only when the base check passed.
            bool error = base.ValidateData(output);
            if (GeneratorManager != null)
            {
                if (error)
                {
                    error = GetGeneratorManager().ValidatePart(this);
                }

                foreach (BaseDesignerNode node in this.GetNodesCollection(true))
                {
                    // The &= operator does not short-circuit, so every node is validated and
                    // reports to output even after a failure. For example, base true, ValidatePart
                    // false and all nodes true gives false.
                    error &= node.ValidateData(output);
                }
            }

            return error;
        }

        //CONFIGURATION: new KBPart Properties
        public KBObject SDPanel
        {
            get
            {
                // Null when the owning object is not an SDPanel.
                GarmeLin.WorkWithDevices.Objects.SDPanel sdPanel = KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;
                if (sdPanel == null)
                    return null;

                // In the user interface, if the panel is open in an editor, that document's object
                // is returned instead. The as-cast gives null if that object is not an SDPanel.
                if (Connector.EnvironmentType == EnvironmentType.UserInterface)
                {
                    IGxDocument document;
                    if (Jalnora.Architecture.UI.Framework.Services.UIServices.DocumentManager.IsOpenDocument(sdPanel, out document))
                        sdPanel = document.Object as GarmeLin.WorkWithDevices.Objects.SDPanel;
                }
                return sdPanel;
            }
        }

        /// <summary>
        /// Does nothing in Intellisense and background environments. Otherwise it updates resource
        /// objects whose stored version is older than the version declared by a resource attribute
        /// of this generator.
        /// </summary>
        private static void ImportGeneratorResources(object part)
        {
            FormDesignerPart lPartRef;
            lPartRef = (FormDesignerPart)part;
            if (Connector.EnvironmentType == EnvironmentType.Intellisense || Connector.EnvironmentType == EnvironmentType.BackGround)
                return;

            // The "before" hook runs once, even when no resource attribute matches this generator.
            lPartRef.GeneratorManager.BeforeImportGeneratorResources(lPartRef);
            foreach (ResourceDefAttribute att in
              lPartRef.GeneratorManager.GetResourcesDefinitionAttributes().Where(r => r.GeneratorId == lPartRef.GeneratorManager.Id))
            {
                //solo lo importo si la version del generator en el model es menor a la 
                //que quiero importar
                if (new Version(((Jalnora.Common.Properties.PropertiesObject)lPartRef.KBObject.Model).GetPropertyValue<string>(lPartRef.GetResourcePropertyName(att)))
                    < att.Version)
                {
                    // For example, a stored value of "1.0" against an attribute version of 1.2
                    // triggers the update. Equal or newer stored versions are skipped.
                    lPartRef.GeneratorManager.UpdateResourceObjects(lPartRef.Model, att);
                }
            }
        }

        #region GenerateObject

        //CONFIGURATION: new KBPart Save
        public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
        {
            // if the part was imported in the middle of a WAR import, we only have the window element, so no OnSaveObject should be called, and we release the generator manager
            if (importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
            {
                // Import removes the object's guid from importedWebPanels when the part came with
                // Data. A guid still in the set therefore means the part has no designer data, so
                // the binding is dropped and nothing is generated.
                part.ReleaseObject();
                return;
            }
            // Regeneration is skipped when ShouldUpdateObjectContents finds nothing changed or
            // finds no generator bound.
            if (ShouldUpdateObjectContents(part))
            {
                GenerateObjectContent(part);
            }
        }

        public static void GenerateObjectContent(FormDesignerPart part)
        {
            int errorNumber;
            string errorCode;
            // The authorization check comes first. On failure, a message is shown and the method
            // returns before any resource import or object change.
            if (!HelperPol.CheckAuthorization(part.GeneratorManager.Id, (KBModel)part.Model, out errorNumber, out errorCode))
            {
                HelperPol.ShowNotAuthorizedToUseLanviRa(part.GeneratorManager, errorCode);
                return;
            }

            // Resources are brought up to date before the generators run.
            ImportGeneratorResources(part);
            CommonServices.Output.SelectOutput("General");
            CommonServices.Output.Show();
            CommonServices.Output.AddText(string.Format(LanviRa.Resources.Messages.ObjectDesignerUpdatingObject, ((KBObject)part.KBObject).QualifiedName.ToString()));

            // The layout version is bumped only when the designer part itself changed, and only
            // for dynamic-layout generators. The root is expected to be a
            // BaseDesignerDynamicLayoutRootNode.
            if (part.Dirty || part.DirtyProperties.Count > 0)
            {
                if (part.GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
                {
                    BaseDesignerDynamicLayoutRootNode lRoot = part.RootElement as BaseDesignerDynamicLayoutRootNode;
                    lRoot.IncrementLayoutVersionNumber();
                }
            }

            BaseCollection<FormVariable> newVariables, sameVariables, deleteVariables;
            BaseCollection<MethodCode> newMethods, deleteMethods;
            BaseCollection<ReplaceMethod> sameMethods;

            // Dispatches on the object type and fills the six change lists that the output summary
            // uses.
            UpdateObject(part, out newVariables,
                               out sameVariables,
                               out deleteVariables,
                               out newMethods,
                               out deleteMethods,
                               out sameMethods);

            part.ShowMessages(newVariables, deleteVariables,
                              sameVariables,
                              newMethods, deleteMethods,
                              sameMethods);

            // The collection fields are cleared only after ShowMessages, and the generator's
            // AfterGenerateObject hook runs last.
            part.ReleaseCollectControls();
            ((GeneratorManager)part.GeneratorManager).GeneratorEntryPoint.AfterGenerateObject(part);
        }

        /// <summary>
        /// Casts to the concrete GeneratorManager to reach its entry point, and forwards the part
        /// to the after-save hook.
        /// </summary>
        internal static void AfterSaveKBObject(object part)
        {
            ((GeneratorManager)((FormDesignerPart)part).GeneratorManager).GeneratorEntryPoint.AfterSaveObject((FormDesignerPart)part);
        }

        /// <summary>
        /// Checks run in order: no guid gives false; a dirty part or dirty properties give true; an
        /// object that is not a WebPanel gives false; a web panel whose WebFormPart is dirty or has
        /// dirty properties gives true. For example, an SD panel with a clean designer part is not
        /// regenerated, but a web panel whose form was edited directly is.
        /// </summary>
        static bool ShouldUpdateObjectContents(object part)
        {
            Guid? generatorGuid = ((FormDesignerPart)part).GeneratorManagerGuid;

            if (!generatorGuid.HasValue)
                return false;

            if (((FormDesignerPart)part).Dirty)
                return true;

            if (((FormDesignerPart)part).DirtyProperties.Count > 0)
                return true;

            if (!(((FormDesignerPart)part).KBObject is Jalnora.Genexus.Common.Objects.WebPanel))
                return false;

            WebFormPart webFormPart = ((FormDesignerPart)part).KBObject.Parts.Get<WebFormPart>();
            if (webFormPart.Dirty)
                return true;

            return webFormPart.DirtyProperties.Count > 0;
        }


        /// <summary>
        /// Regenerates and records the generated items, but drops the change lists and shows no
        /// summary.
        /// </summary>
        public void UpdateObject()
        {
            BaseCollection<FormVariable> newVariables, sameVariables, deleteVariables;
            BaseCollection<MethodCode> newMethods, deleteMethods;
            BaseCollection<ReplaceMethod> sameMethods;

            FormDesignerPart.UpdateObject(this, out newVariables, out sameVariables,
                                    out deleteVariables, out newMethods,
                                    out deleteMethods, out sameMethods);
        }

        private static void UpdateObject(object part,
                                        out BaseCollection<FormVariable> newVariables,
                                        out BaseCollection<FormVariable> sameVariables,
                                        out BaseCollection<FormVariable> deleteVariables,
                                        out BaseCollection<MethodCode> newMethods,
                                        out BaseCollection<MethodCode> deleteMethods,
                                        out BaseCollection<ReplaceMethod> sameMethods)
        {
            // Every out parameter starts as null, because for an object that is neither a WebPanel
            // nor an SDPanel neither branch assigns them.
            newVariables = null;
            sameVariables = null;
            deleteVariables = null;
            newMethods = null;
            deleteMethods = null;
            sameMethods = null;

            // The previous variable names are read from the root node and passed by ref so each
            // generator can replace them. The updated list is stored back below.
            List<string> lastVariables = ((FormDesignerPart)part).RootElement.LastGeneratedVariables();
            List<string> lastEvents = null;

            if (((FormDesignerPart)part).KBObject is Jalnora.Genexus.Common.Objects.WebPanel)
                FormDesignerPart.OnSaveWebPanel(part, ref lastVariables, out newVariables,
                                out deleteVariables, out sameVariables,
                                out newMethods, out deleteMethods,
                                out sameMethods, out lastEvents);
            else if (((FormDesignerPart)part).KBObject is GarmeLin.WorkWithDevices.Objects.SDPanel)
                FormDesignerPart.OnSaveSDPanel(part, ref lastVariables, out newVariables,
                    out deleteVariables, out sameVariables,
                    out newMethods, out deleteMethods,
                    out sameMethods, out lastEvents);

            //CRC: 63707
            ((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
        }

        /// <summary>
        /// The steps must run in this order. Variables come first because GenerateEvents uses their
        /// delete and same lists. GenerateWebForm fills _sameControls and _deleteControls, which
        /// GenerateEvents reads next.
        /// </summary>
        static void OnSaveWebPanel(object part, ref List<string> lastVariables,
                                        out BaseCollection<FormVariable> newVariables,
                                        out BaseCollection<FormVariable> deleteVariables,
                                        out BaseCollection<FormVariable> sameVariables,
                                        out BaseCollection<MethodCode> newMethods,
                                        out BaseCollection<MethodCode> deleteMethods,
                                        out BaseCollection<ReplaceMethod> sameMethods,
                                        out List<string> lastEvents)
        {
            // Returns the updated list of last generated variables and fills the new, delete and
            // same lists.
            lastVariables = FormDesignerPart.GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables,
                                                out deleteVariables, out sameVariables);

            // Generates the form inside a control-collection bracket.
            FormDesignerPart.GenerateWebForm((FormDesignerPart)part);

            // Updates the generated slot in the rules part.
            FormDesignerPart.GenerateRules((FormDesignerPart)part);

            // Rebuilds the events source and reports method changes and the updated list of last
            // events.
            FormDesignerPart.GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods,
                                out deleteMethods, out sameMethods, out lastEvents);

            // Collects the messages from validating the whole object after generation.
            OutputMessages output = new OutputMessages();

            // If validation fails, the collection fields are released and the save is aborted with
            // a ValidationException that carries the object name and the messages.
            if (!((Jalnora.Architecture.Common.Objects.KBObject)((FormDesignerPart)part).KBObject).Validate(output))
            {
                ((FormDesignerPart)part).ReleaseCollectControls();

                throw new ValidationException(string.Format(LanviRa.Resources.Messages.FormDesignerValidationError, ((FormDesignerPart)part).KBObject.Name), output);
            }
        }

        public static void GenerateEvents(FormDesignerPart part,
                                    BaseCollection<FormVariable> deleteVariables,
                                    BaseCollection<FormVariable> sameVariables,
                                    out BaseCollection<MethodCode> newMethods,
                                    out BaseCollection<MethodCode> deleteMethods,
                                    out BaseCollection<ReplaceMethod> sameMethods,
                                    out List<string> lastEvents)
        {
            // Starts from the events recorded after the previous generation. The generator updates
            // this list through the ref argument.
            lastEvents = part.RootElement.LastGeneratedEvents();

            BaseCollection<CodeFragment> codeFragments;

            // The existing events source is passed in so that current code can be matched against
            // the generated methods. _sameControls and _deleteControls must already hold the
            // results of the last form generation.
            Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<EventsPart>().Source,
                                                     sameVariables, deleteVariables,
                                                     part._sameControls, part._deleteControls,
                                                     out newMethods, out deleteMethods,
                                                     out sameMethods,
                                                     ref lastEvents,
                                                     out codeFragments);


            //CRC: 66058
            if (part.OnBeforeSaveUserMethod != null)
            {
                // Only methods with a MethodDefAttribute of User visibility are offered to
                // handlers. Whatever source a handler leaves in Str_Source replaces the generated
                // source.
                foreach (CodeFragment fragment in codeFragments)
                {
                    if (fragment is MethodCode)
                    {
                        MethodCode methodCode = (MethodCode)fragment;
                        if (methodCode.MethodDefAttribute != null &&
                            methodCode.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
                        {
                            UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(methodCode.Name, methodCode.Source, methodCode.Node, methodCode.MethodDefAttribute);
                            part.OnBeforeSaveUserMethod(part, args);
                            methodCode.Source = args.Str_Source;
                        }
                    }
                }
            }


            // Each fragment's text goes on its own line, and the result replaces the whole events
            // source, followed by OnInvalidate.
            StringBuilder stb = new StringBuilder();
            foreach (CodeFragment fragment in codeFragments)
            {
                stb.AppendLine(fragment.ToString());
            }
            EventsPart eventsPart = part.KBObject.Parts.Get<EventsPart>();
            eventsPart.Source = stb.ToString();
            eventsPart.OnInvalidate();
        }

        public static void GenerateRules(FormDesignerPart formDesignerPart)
        {
            // A null result means the generator has no rules for this object.
            string rulesToGenerate = (string)Generator.Generator.GenerateRules(formDesignerPart);
            Jalnora.Genexus.Common.Parts.RulesPart rulesPart = formDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.RulesPart>();
            string generatedSlot = rulesPart.Source;
            string fixedSlot = (string)formDesignerPart.GeneratorManager.GeneratorRulesSlotName;

            if (rulesToGenerate != null)
            {
                // When the slot exists, it is rewritten only if its content differs, so unchanged
                // rules do not mark the rules part dirty.
                if (FixedSlotHelper.HasSlot(fixedSlot, generatedSlot))
                {
                    if (FixedSlotHelper.GetSlotContent(fixedSlot, generatedSlot) != rulesToGenerate)
                    {
                        rulesPart.Source = FixedSlotHelper.ReplaceSlot(fixedSlot, generatedSlot, rulesToGenerate);
                        rulesPart.Dirty = true;
                    }
                }
                else
                {
                    // A missing slot is inserted at the start of the current rules source.
                    rulesPart.Source = FixedSlotHelper.AddSlotAtStart(fixedSlot, generatedSlot, rulesToGenerate);
                    rulesPart.Dirty = true;
                }
            }
            else if (FixedSlotHelper.HasSlot(fixedSlot, generatedSlot))
            {
                rulesPart.Source = FixedSlotHelper.RemoveSlot(fixedSlot, generatedSlot);
                rulesPart.Dirty = true;
            }
        }

        /// <summary>
        /// Wraps the web panel variable generator. Note that the callee takes sameVariables before
        /// deleteVariables, the reverse of this method's parameter order.
        /// </summary>
        public static List<string> GenerateVariables(FormDesignerPart part,
                                        List<string> lastVariables,
                                        out BaseCollection<FormVariable> newVariables,
                                        out BaseCollection<FormVariable> deleteVariables,
                                        out BaseCollection<FormVariable> sameVariables)
        {
            Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateVariablesForWebPanel(part,
                                                                                       out newVariables,
                                                                                       out sameVariables,
                                                                                       out deleteVariables,
                                                                                       ref lastVariables);

            // The list returned is the one the generator updated through ref.
            return lastVariables;
        }

        /// <summary>
        /// Brackets form generation with the control collection, so every control name looked up
        /// during generation is classified as new, same or deleted.
        /// </summary>
        public static void GenerateWebForm(FormDesignerPart part)
        {
            part.StartCollectControls();

            Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateWebForm(part);

            part.EndCollectControls();
        }


        static void OnSaveSDPanel(object part, ref List<string> lastVariables,
                                        out BaseCollection<FormVariable> newVariables,
                                        out BaseCollection<FormVariable> deleteVariables,
                                        out BaseCollection<FormVariable> sameVariables,
                                        out BaseCollection<MethodCode> newMethods,
                                        out BaseCollection<MethodCode> deleteMethods,
                                        out BaseCollection<ReplaceMethod> sameMethods,
                                        out List<string> lastEvents)
        {
            BaseCollection<CodeFragment> codeFragments;
            // May be the open editor's instance, as described for the SDPanel property.
            GarmeLin.WorkWithDevices.Objects.SDPanel sdPanel = ((FormDesignerPart)part).SDPanel as GarmeLin.WorkWithDevices.Objects.SDPanel;

            Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateVariablesForSDPanel((FormDesignerPart)part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

            // The cast expects GetPart to return the panel's VariablesPart.
            VariablesPart sdPanelVariablesPart = (VariablesPart)sdPanel.GetPart();
            // Starts from the events recorded after the previous generation.
            lastEvents = ((FormDesignerPart)part).RootElement.LastGeneratedEvents();

            ((FormDesignerPart)part).StartCollectControls();
            // The layout is built inside the control-collection bracket, so control renames and
            // deletions are known before the events are generated.
            string layout = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GetLayout();
            ((FormDesignerPart)part).EndCollectControls();

            // The current events come from a VirtualEventsPart built over the object, not from an
            // EventsPart.
            Generator.Generator.GenerateEvents((FormDesignerPart)part, new GarmeLin.WorkWithDevices.Parts.VirtualEventsPart(((FormDesignerPart)part).KBObject).Source,
                                         sameVariables, deleteVariables,
                                         ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls,
                                         out newMethods, out deleteMethods,
                                         out sameMethods,
                                         ref lastEvents,
                                         out codeFragments);

            // The same user-method customization hook used for web panels. A handler may replace
            // each User-visibility method's source.
            if (((FormDesignerPart)part).OnBeforeSaveUserMethod != null)
            {
                foreach (CodeFragment fragment in codeFragments)
                {
                    if (fragment is MethodCode)
                    {
                        MethodCode methodCode = (MethodCode)fragment;
                        if (methodCode.MethodDefAttribute != null &&
                            methodCode.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
                        {
                            UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(methodCode.Name, methodCode.Source, methodCode.Node, methodCode.MethodDefAttribute);
                            ((FormDesignerPart)part).OnBeforeSaveUserMethod(part, args);
                            methodCode.Source = args.Str_Source;
                        }
                    }
                }
            }

            StringBuilder events = new StringBuilder();
            foreach (CodeFragment item in codeFragments)
            {
                events.AppendLine(item.ToString());
            }

            // The panel's variables are serialized to an XML string that is embedded in an
            // attribute below.
            string vars = Jalnora.Genexus.Common.VariableTransformation.ToXml<Jalnora.Common.Properties.KMString>(sdPanelVariablesPart);
            string conditions = "";

            // Builds a detail element whose variables, events, conditions and rules attributes are
            // escaped with SecurityElement.Escape, which turns &, <, >, quotes and apostrophes
            // into entities. The layout is appended raw as child content, so it must be
            // well-formed XML or LoadXml throws.
            StringBuilder eventsStringBuilder = new StringBuilder();
            eventsStringBuilder.Append("<detail variables=\"");
            eventsStringBuilder.Append(System.Security.SecurityElement.Escape(vars));
            eventsStringBuilder.Append("\" events=\"");
            // The events are indented before they are escaped.
            eventsStringBuilder.Append(System.Security.SecurityElement.Escape(Jalnora.SELDAZO.Common.Helpers.EventCodeIndenter.IndentEventCode(events.ToString())));
            eventsStringBuilder.Append("\" conditions=\"");
            eventsStringBuilder.Append(System.Security.SecurityElement.Escape(conditions));
            eventsStringBuilder.Append("\" rules=\"");
            // The rules are copied unchanged from the panel's VirtualRulesPart.
            eventsStringBuilder.Append(System.Security.SecurityElement.Escape(sdPanel.Parts.Get<GarmeLin.WorkWithDevices.Parts.VirtualRulesPart>().Source));
            eventsStringBuilder.Append("\">");
            eventsStringBuilder.Append(layout);
            eventsStringBuilder.Append("</detail>");

            XmlDocument doc = new XmlDocument();
            // Parses the assembled element so it can be loaded into the panel element.
            doc.LoadXml(eventsStringBuilder.ToString());

            //Saving Web Panel Definition (Layout)
            sdPanel.PatternPart.PanelElement.FromXml(doc.DocumentElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.ImportExport);
            ((FormDesignerPart)part).KBObject.Validate();

            // In the user interface, the first VirtualLayoutPart of an open editor is marked
            // dirty, and the loop then stops.
            if (Connector.EnvironmentType == EnvironmentType.UserInterface)
            {
                IGxDocument document;
                if (Jalnora.Architecture.UI.Framework.Services.UIServices.DocumentManager.IsOpenDocument(sdPanel, out document))
                {
                    foreach (IGxDocumentPart part1 in document.GetDocumentParts())
                    {
                        if (part1.Part is GarmeLin.WorkWithDevices.Parts.VirtualLayoutPart)
                        {
                            part1.Dirty = true;
                            break;
                        }
                    }
                }
            }

            // Same validation as for web panels: release the collected controls, then throw with
            // the object name and the messages.
            OutputMessages output = new OutputMessages();

            if (!((Jalnora.Architecture.Common.Objects.KBObject)((FormDesignerPart)part).KBObject).Validate(output))
            {
                ((FormDesignerPart)part).ReleaseCollectControls();
                throw new ValidationException(string.Format(LanviRa.Resources.Messages.FormDesignerValidationError, ((FormDesignerPart)part).KBObject.Name), output);
            }
        }
        #endregion

        /// <summary>
        /// Each node first records the properties the generator used. The root then stores the
        /// three lists that the next generation compares against.
        /// </summary>
        public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
        {
            foreach (BaseDesignerNode node in GetNodesCollection(true))
            {
                node.UpdatePropertiesUsedInGenerator();
            }
            RootElement.SetLastGeneratedVariables(lastVariables);
            RootElement.SetLastGeneratedEvents(lastEvents);
            // After EndCollectControls, _lastControls already holds the names seen in this
            // generation.
            RootElement.SetLastGeneratedControls(_lastControls);
        }

        /// <summary>
        /// Leaves _lastControls as it is, so UpdateInformationOfGeneratedItems can store it.
        /// </summary>
        private void ReleaseCollectControls()
        {
            _newControls = null;
            _deleteControls = null;
            _sameControls = null;
            _newLastControls = null;
        }

        /// <summary>
        /// Names still in _lastControls were not matched during generation, so they become
        /// deletions. For example, last [A, B], a lookup of A renamed to A2 and a new C give same
        /// {A→A2}, new [C] and delete [B], and the list kept for next time is [A2, C].
        /// </summary>
        private void EndCollectControls()
        {
            _insideWebFormGenerator = false;
            _deleteControls.AddRange(_lastControls);
            _lastControls = _newLastControls;
        }

        private bool RuningFormGenerator
        {
            get { return _insideWebFormGenerator; }
        }

        /// <summary>
        /// Must be called before generation. Before that, the collection fields are null or left
        /// over from an earlier run, and BeforeReturnGetControlNameFromId would use them.
        /// </summary>
        private void StartCollectControls()
        {
            _insideWebFormGenerator = true;
            _newControls = new BaseCollection<string>();
            _deleteControls = new BaseCollection<string>();
            _sameControls = new Dictionary<string, string>();
            // The baseline is the control list stored on the root by the previous generation.
            _lastControls = RootElement.LastGeneratedControls();
            _newLastControls = new List<string>();
        }

        /// <summary>
        /// Called while control names are being resolved. It does nothing outside a generation
        /// bracket or for controls with Internal visibility, so those controls never appear in any
        /// list.
        /// </summary>
        internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
        {
            if (!RuningFormGenerator)
                return;

            if (controlDefAtt.ControlVisibilityType == ControlVisibilityType_Enum.Internal)
                return;

            // A match moves the old name out of the baseline and records its new name. Any other
            // name counts as new. Either way, the new name goes into the list kept for next time.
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

        private void ShowMessages(BaseCollection<FormVariable> newVariables,
                                  BaseCollection<FormVariable> deleteVariables,
                                  BaseCollection<FormVariable> sameVariables,
                                  BaseCollection<MethodCode> newMethods,
                                  BaseCollection<MethodCode> deleteMethods,
                                  BaseCollection<ReplaceMethod> sameMethods)
        {
            // One fixed message level is used for every line of the summary.
            const MessageLevel level = (MessageLevel)3;

            CommonServices.Output.AddLine(LanviRa.Resources.Messages.Success);

            // Names are joined with ", ". For example, new variables a and b give "a, b".
            StringBuilder newVariableNames = new StringBuilder();
            for (int index = 0; index < newVariables.Count; index++)
            {
                if (index > 0)
                    newVariableNames.Append(", ");
                newVariableNames.Append(newVariables[index].Variable.Name);
            }

            StringBuilder deletedVariableNames = new StringBuilder();
            for (int index = 0; index < deleteVariables.Count; index++)
            {
                if (index > 0)
                    deletedVariableNames.Append(", ");
                deletedVariableNames.Append(deleteVariables[index].Variable.Name);
            }

            OutputMessages renamedVariables = new OutputMessages();
            // A variable appears as renamed only when its replaced variable had a different name.
            foreach (FormVariable formVariable in sameVariables)
            {
                if (formVariable.ReplacedFormVariable.Variable.Name != formVariable.Variable.Name)
                {
                    renamedVariables.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableRenamedLine, formVariable.ReplacedFormVariable.Variable.Name, formVariable.Variable.Name), level));
                }
            }

            OutputMessages userMethods = new OutputMessages();
            EventsPart eventsPart = KBObject.Parts.Get<EventsPart>();
            StringBuilder newMethodNames = new StringBuilder();
            for (int index = 0; index < newMethods.Count; index++)
            {
                MethodCode newMethod = newMethods[index];
                if (index > 0)
                    newMethodNames.Append(", ");
                newMethodNames.Append(newMethod.Name);

                // User-visibility methods also get a separate customization message. Events link
                // to an EventPosition and other methods to a SubroutinePosition in the events
                // part, or carry no position when there is no events part.
                if (newMethod.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
                {
                    bool isEvent = newMethod.MethodDefAttribute.MethodType == MethodType_Enum.Event;
                    string text = string.Format(isEvent ? LanviRa.Resources.Messages.FormDesignerNewUserEvent : LanviRa.Resources.Messages.FormDesignerNewUserSubroutine, newMethod.Name);
                    if (eventsPart != null)
                    {
                        Jalnora.Common.Location.IPosition position = isEvent
                            ? (Jalnora.Common.Location.IPosition)new Jalnora.Genexus.Common.Location.EventPosition(eventsPart, newMethod.Name)
                            : new Jalnora.Common.Location.SubroutinePosition(eventsPart, newMethod.Name);
                        userMethods.Add(new OutputError(text, level, new Jalnora.Common.Location.IPosition[] { position }));
                    }
                    else
                    {
                        userMethods.Add(new OutputError(text, level));
                    }
                }
            }

            StringBuilder deletedMethodNames = new StringBuilder();
            for (int index = 0; index < deleteMethods.Count; index++)
            {
                if (index > 0)
                    deletedMethodNames.Append(", ");
                deletedMethodNames.Append(deleteMethods[index].Name);
            }

            OutputMessages renamedMethods = new OutputMessages();
            // A method counts as renamed only when the new and old names differ. The message also
            // shows both methods' types.
            foreach (ReplaceMethod replaceMethod in sameMethods)
            {
                if (replaceMethod.NewMethod.Name != replaceMethod.OldMethod.Name)
                {
                    renamedMethods.Add(new OutputError(string.Format(LanviRa.Resources.Messages.MethodRenamedLine, replaceMethod.OldMethod.Name, replaceMethod.NewMethod.Name, replaceMethod.OldMethod.Type, replaceMethod.NewMethod.Type), level));
                }
            }

            // Sections are printed in a fixed order, and only when not empty: new, deleted and
            // renamed variables, then new, deleted and renamed methods, then user methods. Each
            // section has a count line, its details and a blank line.
            if (newVariables.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewVariables, newVariables.Count), level));
                CommonServices.Output.Add(new OutputError(newVariableNames.ToString(), level));
                CommonServices.Output.AddLine("");
            }
            if (deleteVariables.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerDeletedVariables, deleteVariables.Count), level));
                CommonServices.Output.Add(new OutputError(deletedVariableNames.ToString(), level));
                CommonServices.Output.AddLine("");
            }
            if (renamedVariables.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerRenamedVariables, renamedVariables.Count), level));
                CommonServices.Output.AddAll(renamedVariables, false);
                CommonServices.Output.AddLine("");
            }
            if (newMethods.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewMethods, newMethods.Count), level));
                CommonServices.Output.Add(new OutputError(newMethodNames.ToString(), level));
                CommonServices.Output.AddLine("");
            }
            if (deleteMethods.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerDeletedMethods, deleteMethods.Count), level));
                CommonServices.Output.Add(new OutputError(deletedMethodNames.ToString(), level));
                CommonServices.Output.AddLine("");
            }
            if (renamedMethods.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerRenamedMethods, renamedMethods.Count), level));
                CommonServices.Output.AddAll(renamedMethods, false);
                CommonServices.Output.AddLine("");
            }
            if (userMethods.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerUserMethodsToCustomize, userMethods.Count), level));
                CommonServices.Output.AddAll(userMethods, false);
                CommonServices.Output.AddLine("");
            }
        }

        public void UpdateDynamicLayoutSections()
        {
            // Delegates to the bound generator manager and requires one to be bound.
            GeneratorManager.UpdateDynamicLayoutSections(this);
        }

        internal static bool IsValidInternalName(object name)
        {
            // Casts the argument to string, so any other type throws InvalidCastException.
            return validInternalNameRegexp.IsMatch((string)name);
        }

        internal bool IsValidInternalNameUsedInGenerator(string internalName, List<string> disregard)
        {
            // Returns false only when the name appears in disregard, using an exact,
            // case-sensitive comparison. A null list gives true.
            if (disregard != null && disregard.Contains(internalName))
            {
                return false;
            }
            return true;
        }

        internal string GetNewInternalName(string candidateName, List<string> disregard)
        {
            if (!IsValidInternalName(candidateName))
            {
                string originalName = candidateName;
                // Removes a leading non-letter and every character that is not a letter, digit or
                // underscore, and a warning shows both names. For example, "1st-Button" becomes
                // "stButton".
                candidateName = Regex.Replace(candidateName, "^[^a-zA-Z]|[^a-zA-Z0-9_]", "");
                CommonServices.Output.AddWarningLine(string.Format(LanviRa.Resources.Messages.FormDesignerInternalNameNotSupported, originalName, candidateName));
            }

            string baseName = candidateName;
            int suffix = 0;
            if (disregard != null)
            {
                // The comparison ignores case, and the number is appended to the cleaned base
                // name. For example, "Button" with existing ["button", "Button1"] tries "Button1"
                // and then returns "Button2".
                while (disregard.Exists(disregardStr => string.Equals(disregardStr, candidateName, StringComparison.OrdinalIgnoreCase)))
                {
                    suffix++;
                    candidateName = string.Format("{0}{1}", baseName, suffix);
                }
            }
            return candidateName;
        }

        public void SetNewInternalName(BaseDesignerNode n)
        {
            // Collects every other node's internal name, compared by reference, so the node's own
            // current name does not force a suffix.
            List<string> otherNames = new List<string>();
            foreach (BaseDesignerNode node in GetNodesCollection(true))
            {
                if (node != n)
                {
                    otherNames.Add(node.InternalName);
                }
            }
            // The new name is built from the node's candidate name and written with
            // SilentSetPropertyValue.
            n.Attributes.SilentSetPropertyValue("InternalName", GetNewInternalName(n.CandidateInternalName, otherNames));
        }

        internal static void Import(object formDesignerPart, object partNavigator, object options, BaseCollection<Guid> importedWebPanels)
        {
            XPathNavigator navigator = (XPathNavigator)partNavigator;
            FormDesignerPart part = (FormDesignerPart)formDesignerPart;

            // When the imported part carries Data, its object is removed from importedWebPanels,
            // so OnSaveKBObject will not release it later.
            if (navigator.SelectChildren("Data", navigator.BaseURI).Count > 0 && importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
            {
                importedWebPanels.Remove(part.KBObject.Guid);
            }

            // Only the first element child is checked, and it must be named Data. Otherwise the
            // part is left exactly as it was.
            if (navigator.MoveToChild(XPathNodeType.Element) && navigator.Name == "Data")
            {
                XmlDocument xmlDocument = new XmlDocument();
                // With no XmlResolver, loading does not fetch external resources such as DTDs.
                xmlDocument.XmlResolver = null;
                // The Data element's string value is expected to be the FormDesignerData document
                // text.
                xmlDocument.LoadXml(navigator.ToString());
                XmlElement internalElement = (XmlElement)xmlDocument.SelectSingleNode("FormDesignerData");

                if (internalElement.GetAttributeNode("GeneratorId") != null)
                {
                    XmlAttribute typeAttr = internalElement.GetAttributeNode("GeneratorId");
                    part.GeneratorManagerGuid = new Guid(typeAttr.Value);
                    Version pluginVersion = part.GetGeneratorManager().GetPlugInVersion();
                    XmlAttribute genVersion = internalElement.GetAttributeNode("GeneratorVersion");
                    // Uses the same default version and conversion rules as DeserializeData.
                    Version dataVersion = genVersion != null ? new Version(genVersion.Value) : new Version("10.8.1.6");

                    IFormDesignerVersionAdapter generatorAdapter = part.GetGeneratorManager().GetDataVersionAdapter();
                    if (generatorAdapter != null && dataVersion < pluginVersion)
                    {
                        generatorAdapter.ConvertBeforeRead(xmlDocument, dataVersion, pluginVersion);
                        internalElement = (XmlElement)xmlDocument.SelectSingleNode("FormDesignerData");
                    }

                    // Reads the tree with the import/export format, which is the format the
                    // serializer writes.
                    part.DeserializeDataFrom(internalElement, part.GeneratorManager, SerializationFormat.ImportExport);

                    if (generatorAdapter != null && dataVersion < pluginVersion)
                    {
                        // The same post-read conversion as internal loading, but with true as the
                        // final argument.
                        generatorAdapter.ConvertAfterRead(part, xmlDocument, dataVersion, pluginVersion, true);
                    }
                    // Marking the part dirty makes ShouldUpdateObjectContents return true, so the
                    // object is regenerated when it is saved.
                    part.Dirty = true;
                    return;
                }

                // Data without a GeneratorId leaves the part unbound.
                part.GeneratorManagerGuid = null;
            }
        }

        internal List<string> GetAllInternalNames()
        {
            // Includes the root and keeps repeated names as they are.
            List<string> names = new List<string>();
            foreach (BaseDesignerNode node in GetNodesCollection(true))
            {
                names.Add(node.InternalName);
            }
            return names;
        }

        internal List<string> GetAllNamesUsedInGeneraor()
        {
            List<string> names = new List<string>();
            foreach (BaseDesignerNode node in GetNodesCollection(true))
            {
                // Leaves out nodes whose InternalNameUsedInGenerator is null or empty.
                if (!string.IsNullOrEmpty(node.InternalNameUsedInGenerator))
                {
                    names.Add(node.InternalNameUsedInGenerator);
                }
            }
            return names;
        }

        /// <summary>
        /// An iterator, so the manager lookup and the scan run only when the result is enumerated,
        /// and they run again on each enumeration.
        /// </summary>
        public static IEnumerable<KBObject> GetObjects(Guid genGuid, KBModel model)
        {
            IGeneratorManager generatorManager = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
            foreach (Jalnora.Udm.Framework.Entity entity in ((Jalnora.Udm.Framework.Model)model).GetEntitiesByType(FormDesignerPart.PartGuid))
            {
                // The compound key identifies the object that owns the part. Only objects of the
                // type this generator produces are considered.
                Jalnora.Udm.Framework.EntityKey key = ((Jalnora.Udm.Framework.Model)model).GetCompoundKey(entity.Key);
                if (key != null && key.Type == generatorManager.GetGeneratedObjectGuid())
                {
                    Jalnora.Architecture.Common.Objects.KBObject kbObject;
                    // Web panels load through the generic KBObject.Get. Any other type loads as an
                    // SDPanel by Id.
                    if (key.Type == ObjClass.WebPanel)
                        kbObject = Jalnora.Architecture.Common.Objects.KBObject.Get(model, key);
                    else
                        kbObject = GarmeLin.WorkWithDevices.Objects.SDPanel.Get(model, key.Id);

                    if (kbObject != null)
                    {
                        FormDesignerPart part = kbObject.Parts.Get<FormDesignerPart>();
                        // An object is yielded only when its designer part is bound to exactly the
                        // requested generator.
                        if (part != null && part.GeneratorManagerGuid.HasValue && part.GeneratorManagerGuid.Value == genGuid)
                        {
                            yield return kbObject;
                        }
                    }
                }
            }
        }

        public override IEnumerable<EntityReference> GetPartReferences()
        {
            List<EntityReference> references = new List<EntityReference>(base.GetPartReferences());
            // Node references to other KB objects are added only when the generator produces web
            // panels. Otherwise only the base references are returned.
            if (GeneratorManager != null && GeneratorManager.GetGeneratedObjectGuid() == ObjClass.WebPanel)
            {
                foreach (BaseDesignerNode node in GetNodesCollection(true))
                {
                    references.AddRange(node.GetKBObjectReferences());
                }
            }
            return references;
        }
    }

    partial class FormDesignerPart
    {
        /// <summary>
        /// Writes the part's Data element for import/export. Import reads this element back.
        /// </summary>
        private class KmwFormDesignerPartSerializer : KmwElementSerializer
        {
            #region IPartSerializer Members

            public override bool Serialize(object container, string property, Type type, object value, IKmwWriter writer, KmwElementAttribute options, SerializationContext context)
            {
                FormDesignerPart part = (FormDesignerPart)container;

                // Returning false with nothing written leaves an unbound part without Data. Import
                // then takes no action for it.
                if (part.GeneratorManager == null)
                {
                    return false;
                }

                writer.WriteStartElement("Data");

                XmlDocument doc = new XmlDocument();
                XmlElement elementData = doc.CreateElement("FormDesignerData");
                // Uses the import/export format, where SerializeData uses the internal one.
                part.SerializeDataTo(elementData, SerializationFormat.ImportExport);
                doc.AppendChild(elementData);

                XmlAttribute typeAttr = doc.CreateAttribute("GeneratorId");
                // The same two attributes that SerializeData writes, so Import and DeserializeData
                // share their version handling.
                typeAttr.Value = part.GeneratorManager.Id.ToString("D");
                elementData.Attributes.Append(typeAttr);

                XmlAttribute typeVersion = doc.CreateAttribute("GeneratorVersion");
                typeVersion.Value = part.GetGeneratorManager().GetPlugInVersion().ToString();
                elementData.Attributes.Append(typeVersion);

                string dataString = string.Empty;

                // The document is serialized to an indented string, and the string is written as
                // one value.
                using (StringWriter sw = new StringWriter())
                using (XmlTextWriter xtw = new XmlTextWriter(sw))
                {
                    xtw.Formatting = Formatting.Indented;
                    doc.Save(xtw);
                    dataString = sw.ToString();
                }

                // The value is written with a null name as an attribute-type value, between the
                // Data start and end elements.
                writer.WriteValue(KmwElementType.Attribute, null, dataString);
                writer.WriteEndElement();

                return true;
            }

            #endregion
        }
    }
}
