/*
 * Holds a form designer model for a KB object as a tree of designer nodes, whose root node is
 * built by a generator manager picked by Guid, and turns that tree into XML bytes and back. The
 * Guid looks up the manager in the language parser of the object's package; with no Guid,
 * GeneratorManager is null, SerializeData writes an empty document and ShouldIgnorePart returns
 * true. On load, the GeneratorId and GeneratorVersion attributes are read, a version adapter may
 * rewrite older data before and after the tree is rebuilt, and DeserializeDataFrom builds the tree
 * inside a model cache scope. Two lists gather objects to remove and to update around saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Xml;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Artech.Common.FileSystem;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using FormDesigner = Jalnora.SELDAZO.ObjectDesigner.UDM.FormDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using System.ComponentModel;
using Artech.Architecture.Common.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Udm.Framework;
using Artech.Architecture.Language.Services;
using Artech.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Observer;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptorAttribute("FormDesigner",
	"Artech.K2B.ObjectDesigner.Resources, Folder",
	Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{

		#region Events

		/// <summary>
		/// Occurs when metadata changed
		/// </summary>
		public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
        /// <summary>
		/// Occurs when before to save the user method code
		/// </summary>
		public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

        #endregion // Events

        /// <summary>
        /// Runs the single-argument constructor first, then looks up the manager for the given Guid
        /// and hands it to SetGeneratorManager, which also builds an initial root node.
        /// </summary>
        public FormDesignerPart(KBObject kbObject, Guid generatorGuid)
            : this(kbObject)
        {
            SetGeneratorManager(this.GeneratorManagers[generatorGuid]);
        }

        /// <summary>
        /// Add a KBObject to remove when save user's objects
        /// </summary>
        /// <param name="kBObject"></param>
        public void AddObjectToRemove(KBObject kBObject)
        {
            // The list is created on the first add, so ObjectsToRemove returns null until then.
            if (this._ObjectsToRemove == null)
                this._ObjectsToRemove = new BaseCollection<KBObject>();

            // The Contains check keeps each object in the list only once.
            if (!this._ObjectsToRemove.Contains(kBObject))
                this._ObjectsToRemove.Add(kBObject);

        }

        /// <summary>
        /// Objects to remove when save user's objects
        /// </summary>
        public BaseCollection<KBObject> ObjectsToRemove { get { return this._ObjectsToRemove; } }

        /// <summary>
        /// Clear objects to remove when save user's objects
        /// </summary>
        public void ClearObjetsToRemove()
        {
            // The null check covers the case where no object was ever added.
            if (this._ObjectsToRemove != null)
                this._ObjectsToRemove.Clear();
        }


        /// <summary>
        /// Add a KBObject to update after save user's object
        /// </summary>
        /// <param name="kBObject"></param>
        public void AddObjectToUpdateAfterSave(KBObject kBObject)
        {
            // Created on the first add, like the remove list; ObjectsToUpdateAfterSave is null
            // until then.
            if (this._ObjectsToUpdateAfterSave == null)
                this._ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();

            // The Contains check keeps each object in the list only once.
            if (!this._ObjectsToUpdateAfterSave.Contains(kBObject))
                this._ObjectsToUpdateAfterSave.Add(kBObject);

        }

        /// <summary>
        /// KBObject to update after save user's object
        /// </summary>
        public BaseCollection<KBObject> ObjectsToUpdateAfterSave { get { return this._ObjectsToUpdateAfterSave; } }

        /// <summary>
        /// Clear objects to update after save user's object
        /// </summary>
        public void ClearObjetsToUpdateAfterSave()
        {
            // The null check covers the case where no object was ever added.
            if (this._ObjectsToUpdateAfterSave != null)
                this._ObjectsToUpdateAfterSave.Clear();
        }

        /// <summary>
        /// Null means no generator is assigned; GeneratorManager then returns null.
        /// </summary>
        internal Guid? GeneratorManagerGuid
        {
            get
            {
                return this._GeneratormanagerGuid;
            }
            set
            {
                this._GeneratormanagerGuid = value;
            }
        }

        /// <summary>
        /// Determines whether the part has design data.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if the part must be ignored in KBObject clone, find usages, advisor and import/export; otherwise, <c>false</c>.
        /// </returns>
        public bool ShouldIgnorePart()
        {
            GeneratorManagerGuid = this.GeneratorManagerGuid;
            // True when no generator Guid is set, for example after ReleaseObject or after loading
            // data without a GeneratorId attribute.
            return !this._GeneratormanagerGuid.HasValue;
        }

        /// <summary>
        /// Drops the root node and the Guid, so GeneratorManager returns null and ShouldIgnorePart
        /// returns true afterwards.
        /// </summary>
        public void ReleaseObject()
        {
            this._RootNode = null;
            this.GeneratorManagerGuid = null;
            this.Invalidate(Mode.Out);
        }

        /// <summary>
        /// Set GeneratorId
        /// </summary>
        /// <param name="generatorManager">Generator manager</param>
        public void SetGeneratorManager(IGeneratorManager generatorManager)
        {
            // The Guid must be stored before the root node is created, because the
            // GeneratorManager property looks the manager up through it.
            this.GeneratorManagerGuid = generatorManager.GetGeneratorId();
            this.Created(true);
            this._RootNode = this.GeneratorManager.InitializeRootElement(this);
        }

        /// <summary>
        /// Get GeneratorSettings from Part
        /// </summary>
        /// <typeparam name="TData"></typeparam>
        /// <returns></returns>
        public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
        {
            // Needs a generator to be set; with no Guid, GeneratorManager is null and the call
            // throws NullReferenceException.
            return this.GeneratorManager.GetSettingsProperties<TData>(this.Model);
        }

        internal Managers.GeneratorManager GetGeneratorManager()
        {
            // The 'as' cast gives null when the manager is not this concrete GeneratorManager
            // type.
            return this.GeneratorManager as Managers.GeneratorManager;
        }


		/// <summary>
		/// Method to fire the OnMetadataChanged event
		/// </summary>
		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
            // Calls Invalidate(Mode.Out) on every change, even when no handler is subscribed; the
            // null check skips raising the event when nobody listens.
            Invalidate(Mode.Out);
            if (this.OnMetadataChange != null)
				this.OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
		}

        /// <summary>
        /// The root comes first in the result, followed by what NodesCollection adds from it; with
        /// no root the collection is empty.
        /// </summary>
        public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
        {
            BaseDesignerNodeCollection nodesCol = new BaseDesignerNodeCollection();

            if (this.RootElement != null)
            {
                nodesCol.Add(this.RootElement);
                this.RootElement.NodesCollection(ref nodesCol, recursive);
            }
            return nodesCol;
        }


        /// <summary>
        /// The part always reports the fixed name "FormDesignerPart", whatever its content.
        /// </summary>
        public override string Name
        {
            get { return "FormDesignerPart"; }
        }

        public IGeneratorManager GeneratorManager
        {
            get
            {
                if (this.GeneratorManagerGuid.HasValue)
                {
                    // The lookup is done anew on each access; no manager is cached on the part.
                    return this.GeneratorManagers[(Guid)this.GeneratorManagerGuid];
                }

                return null;
            }
        }

        public IGeneratorManagers GeneratorManagers
        {
            get
            {
                // Resolved on every access from the language model service with the package Guid;
                // the 'as' cast gives null if the parser is not a Package.
                return Services.Base.GetService<ILanguageModelService>().GetKBLanguageParser(this.Package.Guid) as Package;
            }
        }

		public BaseDesignerRootNode RootElement { get { return this._RootNode; } }

        /// <summary>
        /// With a manager the result looks like &lt;FormDesignerData GeneratorId="..."
        /// GeneratorVersion="..."&gt;&lt;RootNodeTypeFullName&gt;...&lt;/RootNodeTypeFullName&gt;&lt;/FormDesignerData&gt;;
        /// without one an empty document is converted to bytes.
        /// </summary>
        protected override byte[] SerializeData()
        {
            XmlDocument doc = new XmlDocument();

            if (this.GeneratorManager != null)
            {
                XmlElement formDesignerData = doc.CreateElement("FormDesignerData");
                doc.AppendChild(formDesignerData);

                //Serialize GeneratorManager
                XmlAttribute generatorId = doc.CreateAttribute("GeneratorId");
                // Format "D" writes the Guid as 32 hex digits in hyphen-separated groups, which
                // the Guid constructor in DeserializeData parses back.
                generatorId.Value = this.GeneratorManager.GetGeneratorId().ToString("D");
                formDesignerData.Attributes.Append(generatorId);


                XmlAttribute generatorVersion = doc.CreateAttribute("GeneratorVersion");
                // Needs the manager to be the concrete GeneratorManager type; the version written
                // here is compared against the current one on load.
                generatorVersion.Value = this.GetGeneratorManager().Version.ToString();

                formDesignerData.Attributes.Append(generatorVersion);

                SerializeDataTo(formDesignerData, SerializationFormat.Internal);
            }

            return doc.ToByteArray();
        }

        /// <summary>
        /// The model section is named after the root node's runtime type full name, so a different
        /// root type gives a different element name; returns false only when dataElement is null.
        /// </summary>
        private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
        {
            if (dataElement != null)
            {
                XmlElement modelSection = dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
                this.GeneratorManager.SaveVersionAttributes(RootElement.GetType().FullName);

                //Serialize Root Node
                this.RootElement.ToXml(modelSection, format);

                dataElement.AppendChild(modelSection);

                return true;
            }
            return false;
        }



        protected override void DeserializeData(byte[] data)
        {
            // Null or empty data is skipped and leaves the part's current state unchanged.
            if (data != null && data.Length > 0)
            {
                XmlDocument dataDoc = new XmlDocument();
                // The BOM string is put in front of the UTF-8 decoded text before the XML is
                // parsed.
                dataDoc.LoadXml(SharedData.GetBOM() + Encoding.UTF8.GetString(data));
                XmlElement dataElement = (XmlElement)dataDoc.FirstChild.ValidateNamedElement("FormDesignerData");
                if (dataElement != null)
                {
                    // Copies the element into a fresh document whose root is FormDesignerData, so
                    // the version adapter works on that copy and not on the parsed original.
                    dataDoc = new XmlDocument();
                    dataDoc.AppendChild(dataDoc.ImportNode(dataElement, true));

                    // A missing GeneratorId clears the Guid and stops loading, leaving the current
                    // root node in place.
                    if (dataElement.FirstAttribute("GeneratorId") != null)
                    {
                        this.GeneratorManagerGuid = new Guid(((XmlAttribute)dataElement.FirstAttribute("GeneratorId")).Value);

                    }
                    else
                    {
                        this.GeneratorManagerGuid = null;
                        return;
                    }

                    Version currentVersion = (this.GeneratorManager as Managers.GeneratorManager).Version;
                    XmlAttribute versionAttribute = (XmlAttribute)dataElement.FirstAttribute("GeneratorVersion");
                    Version dataVersion = versionAttribute != null ? new Version(versionAttribute.Value) : new Version("10.8.1.6");
                    IFormDesignerVersionAdapter versionAdapter = this.GetGeneratorManager().VersionAdapter;

                    if (versionAdapter != null && dataVersion < currentVersion)
                    {
                        versionAdapter.AdaptBeforeLoad(dataDoc, dataVersion, currentVersion, this.Model);
                        // Re-read from the adapted copy, because the adapter may have replaced the
                        // element. Without adaptation, dataElement stays the element of the
                        // originally parsed document.
                        dataElement = (XmlElement)dataDoc.FirstChild.ValidateNamedElement("FormDesignerData");
                    }

                    DeserializeDataFrom(dataElement, this.GeneratorManager, SerializationFormat.Internal);

                    if (versionAdapter != null && dataVersion < currentVersion)
                    {
                        // Runs after the tree has been rebuilt, so the adapter receives this part
                        // with its new root node together with the adapted document.
                        versionAdapter.AdaptAfterLoad(this, dataDoc, dataVersion, currentVersion, false);
                    }
                }
            }
        }


        /// <summary>
        /// Reads only the first child of dataElement, the model section written by SerializeDataTo.
        /// It copies that child into its own document and builds a new root from the given manager,
        /// replacing the current root, before FromXml fills it. The error lists exist only within
        /// this call.
        /// </summary>
        public bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
        {
            if (dataElement != null && dataElement.FirstChild != null)
            {
                // The cache scope is disposed in the finally block even when FromXml throws.
                var modelCache = new Jalnora.Architecture.Common.Cache.ScopedModelObjectCache(new Jalnora.Architecture.Common.Cache.CacheOptions(this.Model, KB.Cache.BufferingType.Repository));

                try
                {

                    XmlDocument doc = new XmlDocument();
                    doc.AppendChild(doc.ImportNode(dataElement.FirstChild, true));
                    XmlElement metadataElement = (XmlElement)doc.FirstChild;
                    if (metadataElement != null)
                    {

                        List<string> fileErrors = new List<string>();
                        List<string> metadataErrors = new List<string>();
                        this._RootNode = generatorManager.InitializeRootElement(this);
                        RootElement.FromXml(metadataElement, SerializationFormat.Internal, ref fileErrors, ref metadataErrors, true);

                        return true;
                    }
                }
                finally
                {
                    if (modelCache != null)
                    {
                        modelCache.Dispose();
                    }
                }
                
            }
            // Returns false when dataElement is null or has no child; the current root node is
            // then kept.
            return false;
        }

        public XPathNavigator CreateNavigator()
        {
            // The navigator walks the designer node tree starting at the current root element.
            return new FormDesignerXPathNavigator(this.RootElement);
        }

        public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
        {
            // Matching is done by FormDesignerXPathNavigator over this part's node tree.
            return FormDesignerXPathNavigator.SelectElements(this, xpath);
        }

        public BaseDesignerNode SelectSingleElement(string xpath)
        {
            // SingleOrDefault returns null when nothing matches and throws
            // InvalidOperationException when more than one node matches.
            return this.SelectElements(xpath).SingleOrDefault();
        }
	}
}
