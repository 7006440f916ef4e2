/*
 * Keeps a designer node tree, rooted at _RootNode, for a knowledge-base object part, and binds it
 * to a generator manager that is stored only as a nullable guid and looked up again on each
 * access. SerializeData writes the tree under a FormDesignerData element, tagged with GeneratorId
 * and GeneratorVersion. DeserializeData reads those tags back, runs the version adapter when the
 * stored version is older than the current manager's, and then rebuilds the tree. The part also
 * keeps two lazily created, duplicate-free lists of objects to remove or to update after save,
 * raises an event on metadata changes, and offers XPath queries over the tree.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Artech.Udm.Framework.Entity;
using Artech.Architecture.Common.Cache;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		public event EventHandler<OnMetadataChangeEventArgs> OnMetadataChange;
		public event EventHandler<UserMethodCustomizationEventArgs> OnBeforeSaveUserMethod;

		/// <summary>
		/// Runs the kbObject constructor first, then resolves the manager by guid and builds a new
		/// root with its mandatory children.
		/// </summary>
		public FormDesignerPart(KBObject kbObject, Guid generatorGuid)
			: this(kbObject)
		{
			SetGeneratorManager(this.GeneratorManagers.Get(generatorGuid));
		}

		/// <summary>
		/// The list is created on the first add, and an object already in it is skipped, so each
		/// object appears at most once.
		/// </summary>
		public void AddObjectToRemove(KBObject kBObject)
		{
			if (_ObjectsToRemove == null)
				_ObjectsToRemove = new BaseCollection<KBObject>();

			if (_ObjectsToRemove.Contains(kBObject))
				return;

			_ObjectsToRemove.Add(kBObject);
		}

		/// <summary>
		/// Returns null until AddObjectToRemove has been called once, so callers must check for
		/// null.
		/// </summary>
		public BaseCollection<KBObject> ObjectsToRemove
		{
			get { return _ObjectsToRemove; }
		}

		/// <summary>
		/// Empties the list but keeps the instance, so afterwards the getter returns an empty
		/// collection rather than null.
		/// </summary>
		public void ClearObjetsToRemove()
		{
			if (_ObjectsToRemove != null)
				_ObjectsToRemove.Clear();
		}

		/// <summary>
		/// Same pattern as AddObjectToRemove: the list is created lazily and duplicates are
		/// skipped.
		/// </summary>
		public void AddObjectToUpdateAfterSave(KBObject kBObject)
		{
			if (_ObjectsToUpdateAfterSave == null)
				_ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();

			if (_ObjectsToUpdateAfterSave.Contains(kBObject))
				return;

			_ObjectsToUpdateAfterSave.Add(kBObject);
		}

		public BaseCollection<KBObject> ObjectsToUpdateAfterSave
		{
			get { return _ObjectsToUpdateAfterSave; }
		}

		public void ClearObjetsToUpdateAfterSave()
		{
			if (_ObjectsToUpdateAfterSave != null)
				_ObjectsToUpdateAfterSave.Clear();
		}

		/// <summary>
		/// When this is null, GeneratorManager returns null and SerializeData writes an empty
		/// document.
		/// </summary>
		internal Guid? GeneratorManagerGuid { get; set; }

        /// <summary>
        /// Calls loadPart before reading the guid, and reports the part as ignorable when no guid
        /// is set after loading.
        /// </summary>
        public bool ShouldIgnorePart()
        {
            loadPart(this);
            return !GeneratorManagerGuid.HasValue;
        }
				
		/// <summary>
		/// After this call, both RootElement and GeneratorManager return null.
		/// </summary>
		public void ReleaseObject()
		{
            releaseObject();
			_RootNode = null;
			this.GeneratorManagerGuid = null;
		}

		/// <summary>
		/// The guid must be set first, because the GeneratorManager property resolves through it
		/// and RootFactoryElement and CreateNode both read that property.
		/// </summary>
		public void SetGeneratorManager(IGeneratorManager generatorManager)
        {
            GeneratorManagerGuid = generatorManager.Guid;

            this.IsDirty = true;

			_RootNode = FormDesignerPart.RootFactoryElement(GeneratorManager, this);

            //Adding mandatory childs
            foreach (Interop.ChildDefinitionAttribute child in this._RootNode.GetNoOptionalChilds())
            {
                int number;
				this.GeneratorManager.CreateNode(this._RootNode, child, true, out number);
            }
        }

        public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
		{
			return GeneratorManager.GetSettingsProperties<TData>(Model);
		}

		internal GeneratorManager GetGeneratorManager()
		{
			// The cast yields null when no manager is bound or when the bound one is a different
			// IGeneratorManager implementation.
			return GeneratorManager as GeneratorManager;
		}

		public IGeneratorManager GeneratorManager
		{
			get
			{
				if (GeneratorManagerGuid != null)
				{
					// Looks the manager up in the registry on every access instead of caching the
					// instance.
					return GeneratorManagers.Get(GeneratorManagerGuid.Value);
				}
				return null;
			}
		}

		public IGeneratorManagers GeneratorManagers
		{
			get
			{
				// The registry is a property of the design model's language entry, keyed by the
				// package guid; the as cast yields null if that property has another type.
				return Model.KB.DesignModel.Languages.Get(LanguageDescriptor.LanguageGUID).Properties.Get(Package.Guid) as IGeneratorManagers;
			}
		}

		internal void OnMetadataChanged(Commands.IFormDesignerOperation operation)
		{
			// The part is marked dirty before handlers are notified, so they already see the
			// change pending save.
			this.IsDirty = true;
			if (OnMetadataChange != null)
				OnMetadataChange(this, new OnMetadataChangeEventArgs(this, operation));
		}

		/// <summary>
		/// The result lists the root first, followed by whatever NodesCollection appends; with no
		/// root it is empty, not null.
		/// </summary>
		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			BaseDesignerNodeCollection nodeCollection;
			nodeCollection = new BaseDesignerNodeCollection();
			if (RootElement == null)
				return nodeCollection;
			nodeCollection.Add(RootElement);
			RootElement.NodesCollection(ref nodeCollection, recursive);
			return nodeCollection;
		}

		public override string Name
		{
			get { return "FormDesignerPart"; }
		}

		public BaseDesignerRootNode RootElement
		{
			get
			{
				return _RootNode;
			}
		}

		#region serialization / deserialization

		protected override byte[] SerializeData()
		{
			XmlAttribute guidAttribute;
			XmlElement xmlElement;
			XmlDocument xmlDocument;
			XmlAttribute xmlAttribute;

			xmlDocument = new XmlDocument();

			// An unbound part is saved as an empty document, and DeserializeData turns that back
			// into an unbound part.
			if (GeneratorManager == null)
				return xmlDocument.DataDocumentToBytes();

			xmlElement = (XmlElement)xmlDocument.CreateElement("FormDesignerData");
			SerializeDataTo(xmlElement, SerializationFormat.Internal);
			xmlDocument.AppendChild(xmlElement);

			guidAttribute = xmlDocument.CreateAttribute("GeneratorId");
			// The "D" format writes the guid as hyphenated hex without braces, the same form the
			// Guid string constructor in DeserializeData reads.
			guidAttribute.Value = this.GeneratorManager.Guid.ToString("D");
			xmlElement.Attributes.Append(guidAttribute);

			xmlAttribute = xmlDocument.CreateAttribute("GeneratorVersion");
			xmlAttribute.Value = GetGeneratorManager().Version.ToString();
			xmlElement.Attributes.Append(xmlAttribute);

			return xmlDocument.DataDocumentToBytes();
		}

		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			XmlElement oldElement;
			if (dataElement == null)
				return false;
			// Wraps the root's XML in an element named after the root node's runtime type full
			// name; the method returns false only when the target is null.
			oldElement = (XmlElement)dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
			RootElement.ToXml(oldElement, format);
			dataElement.AppendChild(oldElement);
			return true;
		}

		protected override void DeserializeData(byte[] data)
		{
            XmlElement formDesignerData;

            //get root element
            XmlDocument loadedDocument = XmlDocumentExtensions.LoadFromDataDocumentBytes(data);
            formDesignerData = (XmlElement)loadedDocument.SelectSingleNode("./FormDesignerData");

            // Copies the data into a separate document so that version adapters can rewrite it in
            // place.
            XmlDocument document = new XmlDocument();
            if (formDesignerData != null)
                document.AppendChild(document.ImportNode(formDesignerData, true));

            // When FormDesignerData or its GeneratorId is missing, the guid is cleared and the
            // part stays unbound.
            if (formDesignerData != null && XmlHelper.GetAttribute(formDesignerData, "GeneratorId") != null)
            {
                GeneratorManagerGuid = new Guid(formDesignerData.GetAttribute("GeneratorId"));

                Version generatorManagerVersion = (GeneratorManager as GeneratorManager).Version;

                Version generatorVersion;
                XmlAttribute generatorVersionAtt = formDesignerData.GetAttributeNode("GeneratorVersion");
                // Data without a GeneratorVersion attribute gets a fixed default version, so it is
                // adapted whenever the current manager is newer than that.
                if (generatorVersionAtt != null)
                    generatorVersion = new Version((string)generatorVersionAtt.Value);
                else
                    generatorVersion = new Version("10.8.1.6");

                IFormDesignerVersionAdapter versionAdapter = GetGeneratorManager() as IFormDesignerVersionAdapter;

                // The adapter rewrites the copied document, so FormDesignerData is selected again
                // from it; the metadata update at 247 runs only after the tree has been rebuilt.
                if (versionAdapter != null && generatorVersion < generatorManagerVersion)
                {
                    versionAdapter.AdaptOldVersion(document, generatorVersion, generatorManagerVersion, this.Version);
                    formDesignerData = (XmlElement)document.SelectSingleNode("FormDesignerData");
                }

                DeserializeDataFrom(formDesignerData, this.GeneratorManager, SerializationFormat.Internal);

                if (versionAdapter != null && generatorVersion < generatorManagerVersion)
                    versionAdapter.UpdateMetadataAfterLoad(this, document, generatorVersion, generatorManagerVersion, false);
            }
            else
                GeneratorManagerGuid = null;

		}

		/// <summary>
		/// Inside a scoped model cache, only the first child of dataElement is read, and it must be
		/// an element; it is imported into its own document. Returns true when the tree is rebuilt,
		/// and false for a null element or a non-element first child.
		/// </summary>
		public bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			using (ScopedModelObjectCache cache = new ScopedModelObjectCache(Jalnora.SELDAZO.ObjectDesigner.Managers.GeneratorManager.CacheOptions(this.GeneratorManager)))
			{
				if (dataElement != null && (dataElement.FirstChild is XmlElement))
				{
					XmlDocument doc = new XmlDocument();
					doc.AppendChild(doc.ImportNode(dataElement.FirstChild, true));
					XmlElement elem = (XmlElement)doc.FirstChild;
					if (elem != null)
					{
						bool migrated = true;
						var removedObjects = new List<string>();
						var metaSettingsWarnings = new List<string>();
						// Replaces any existing root with a new one from the given manager before
						// loading the XML into it.
						this._RootNode = FormDesignerPart.RootFactoryElement(generatorManager, this);
						this.RootElement.FromXml(elem, SerializationFormat.Internal, ref removedObjects, ref metaSettingsWarnings, true);
						return migrated;
					}
				}
			}

			return false;
		}

		#endregion

		/// <summary>
		/// Creates an XPath navigator to the Designer structure
		/// </summary>
		/// <returns>The XPath navigator object</returns>
		public XPathNavigator CreateNavigator()
		{
			// Each call wraps the current root in a new navigator.
			return new FormDesignerXPathNavigator(this.RootElement);
		}

		/// <summary>
		/// XPath evaluation is done by FormDesignerXPathNavigator over this part.
		/// </summary>
		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			return FormDesignerXPathNavigator.SelectSingleElement(this, xpath);
		}
	}
}
