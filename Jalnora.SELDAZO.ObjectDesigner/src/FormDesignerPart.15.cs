/*
 * Holds a form designer's tree of nodes as a part of a knowledge base object, and stores it as XML
 * tied to the generator that built it. The part keeps only the generator manager's guid; each read
 * of GeneratorManager looks the manager up again in the model's package, so most members depend on
 * that guid being set. Setting a manager builds a fresh root node with its mandatory children.
 * Saving writes the root tree under a FormDesignerData element stamped with the generator id and
 * version. Loading reads them back, runs the generator's version adapter when the stored version
 * is older, and rebuilds the root. Two lists without duplicates queue objects to remove or update
 * after a save, and XPath queries run through a navigator over the root node.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using Artech.Common.Diagnostics;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Helpers;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Log;
using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Framework.Commands;

using Artech.Udm.Framework;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Primitives;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Conditions;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Refactoring;

using Jalnora.SELDAZO.ObjectDesigner.Managers;

using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.Common.Diagnostics;
using LanviRa.Resources;
using LanviRa.Cache;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Cache;
using Jalnora.SELDAZO.ObjectDesigner.Provider;
using Jalnora.SELDAZO.ObjectDesigner.ModelerAdapter;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Metadata;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nexus;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using CLR_Helpers = Artech.Common.Helpers.Strings;
using Jalnora.SELDAZO.ObjectDesigner.XML;
using Jalnora.SELDAZO.ObjectDesigner.Versions;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Jalnora.Architecture.Common.Descriptors.KBObjectPartDescriptor("FormDesigner", typeof(Jalnora.SELDAZO.ObjectDesigner.Resources), Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
		#region Public Events

			/// <summary>
			/// Event that is called when the metadata changes
			/// </summary>
			public event EventHandler<OnMetadataChangeEventArgs>	OnMetadataChange;

			public event EventHandler<UserMethodCustomizationEventArgs> OnBeforeSaveUserMethod;

		#endregion
		
		#region Contructor

            /// <summary>
			/// Initilize a new instance of the FormDesignerPart class
			/// </summary>
			/// <param name="kbObject">The knowledge base object that owns the part</param>
			/// <param name="generatorGuid">Guid of the generator</param>
			[System.Diagnostics.DebuggerNonUserCode]
			public FormDesignerPart(KBObject kbObject, Guid generatorGuid) : this ( kbObject )
			{
				// Resolves the manager through the package's indexer by guid, then hands it to
				// SetGeneratorManager, which records the guid and builds the initial node tree.
				SetGeneratorManager( GeneratorManagers[generatorGuid]);
			}


        #endregion

        #region Properties

        #region public method

        /// <summary>
        /// Agrega un objeto a ser borrado despues de guardar
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public void AddObjectToRemove(KBObject kBObject)
        {
            // The list is created on first use, so the Contains check runs only on an existing
            // list. Adding the same object twice leaves a single entry.
            if (ObjectsToRemove == null)
            {
                // Writes the backing field directly because the property has only a getter.
                _ObjectsToRemove = new BaseCollection<KBObject>();
            }
            else if (ObjectsToRemove.Contains(kBObject))
            {
                return;
            }
            
            _ObjectsToRemove.Add(kBObject);
        }

        /// <summary>
        /// Lista de objetos a borrar
        /// </summary>
        public BaseCollection<KBObject> ObjectsToRemove
        {
            // Returns null until the first AddObjectToRemove call, so callers must check for null
            // before iterating.
            [System.Diagnostics.DebuggerNonUserCode]
            get { return _ObjectsToRemove; }
        }

        /// <summary>
        /// Clear the object to remove
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public void ClearObjetsToRemove()
        {
            // Clearing keeps the list instance, so after a first add the property stays non-null.
            if (_ObjectsToRemove != null)
            {
                _ObjectsToRemove.Clear();
            }
        }

        /// <summary>
        /// Agrega un objeto a ser grabado despues de guardar
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public void AddObjectToUpdateAfterSave(KBObject kBObject)
        {
            // Uses the same lazy creation and duplicate guard as AddObjectToRemove, on a separate
            // list.
            if (ObjectsToUpdateAfterSave == null)
            {
                _ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();
            }
            else if (ObjectsToUpdateAfterSave.Contains(kBObject))
            {
                return;
            }

            _ObjectsToUpdateAfterSave.Add(kBObject);
        }

        /// <summary>
        /// Lista de objetos a grabar despues de guardar
        /// </summary>
        public BaseCollection<KBObject> ObjectsToUpdateAfterSave
        {
            // Null until AddObjectToUpdateAfterSave is first called.
            [System.Diagnostics.DebuggerNonUserCode]
            get { return _ObjectsToUpdateAfterSave; }
        }
        
        /// <summary>
        /// Clear the object after save
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public void ClearObjetsToUpdateAfterSave()
        {
            if (_ObjectsToUpdateAfterSave != null)
            {
                _ObjectsToUpdateAfterSave.Clear();
            }
        }
        

        #endregion

		#region GeneratorManagerGuid
		/// <summary>
		/// Property si el guid del managers del generador
		/// </summary>
		internal Guid? GeneratorManagerGuid { get; set; }

        /// <summary>
        /// True means no generator is attached, which DeserializeData produces when the stored XML
        /// lacks a FormDesignerData element or a GeneratorId attribute.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public bool ShouldIgnorePart()
        {
            // Loads the part first so the answer reflects the stored data and not an unloaded
            // part.
            this.EnsurePartLoaded();
            return !GeneratorManagerGuid.HasValue;
        }
        #endregion

		#region ReleaseObject
		/// <summary>
		/// Property partes del objeto a ser liberadas
		/// </summary>
		public void ReleaseObject()
		{
			// SaveData runs while the root node and generator guid are still set; the state is
			// torn down only after that.
			SaveData();
			_RootNode = null;
			GeneratorManagerGuid = null;
			// Marks the part unloaded after the root and guid are dropped, and before ReleaseData.
			SetMode(Mode.Unloaded);
			ReleaseData();
		}
		#endregion // ReleaseObject

		#region SetGeneratorManager
		/// <summary>
		/// Method set the value of the generator guid
		/// </summary>
		/// <param name="generatorManager">The generatorManager</param>
		[System.Diagnostics.DebuggerNonUserCode]
		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			// A null argument leaves any earlier guid in place, so the root below is built by
			// whichever manager that guid resolves to.
			if( generatorManager != null)
			{
				GeneratorManagerGuid = generatorManager.GeneratorGuid;
			}

			// Marked dirty before the tree is rebuilt, because replacing the root discards the
			// previous nodes.
			Dirty = true;

			// GeneratorManager is resolved from the guid just set, so this line depends on the
			// assignment above it.
			_RootNode = ( BaseDesignerRootNode) GeneratorManager.CreateRootNode(this);
			
			// Se agregan los hijos que no son opcionales
			foreach ( ChildDefinitionAttribute ChildDefinition in _RootNode.GetNoOptionalChilds())
			{
				int ErrorCode;
				// Each mandatory child is created at once, so a newly set designer starts with
				// every required node present.
				GeneratorManager.CreateNode(_RootNode, ChildDefinition, true, out ErrorCode);
			}
		}
		#endregion // SetGeneratorManager

		#region GetSettingsProperties
		/// <summary>
		/// Method used to obtain settings
		/// </summary>
		/// <typeparam name="TData">type of the title</typeparam>
		[System.Diagnostics.DebuggerNonUserCode]
		public TData GetSettingsProperties<TData>()  where TData : BaseDesignerNodeSettings
		{
			// Settings are looked up per model, so two parts in the same model get settings from
			// the same source.
			return GeneratorManager.GetSettingsProperties<TData>(this.Model);
		}
		#endregion // GetSettingsProperties<TData>()

		#region GetGeneratorManager
		[System.Diagnostics.DebuggerNonUserCode]
		internal GeneratorManager GetGeneratorManager()
		{
			// Returns null when the resolved manager is not the concrete GeneratorManager type, or
			// when no guid is set.
			return this.GeneratorManager as GeneratorManager;
		}
		#endregion // GetGeneratorManager

		#region GeneratorManager
		public IGeneratorManager GeneratorManager
		{
			[System.Diagnostics.DebuggerNonUserCode]
			get
			{
				// Without a guid there is nothing to look up, and callers such as SerializeData
				// treat null as "no generator".
				if ( GeneratorManagerGuid.HasValue)
				{
					return GeneratorManagers[GeneratorManagerGuid.Value];
				}
				
				return null;
			}
		}
		#endregion // GeneratorManager

		#region GeneratorManagers
		/// <summary>
		/// Managers de los generadores
		/// </summary>
		public IGeneratorManagers GeneratorManagers
		{
			[System.Diagnostics.DebuggerNonUserCode]
			get
			{
				// Fetches the package object from this part's model on every access; the as-cast
				// yields null when the fetched object is not a Package.
				return KBObject.Get(this.Model, Package.Guid) as Package;
			}
		}
		#endregion // GeneratorManagers

		#region OnMetadataChanged
		/// <summary>
		/// OnMetadataChanged property
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			// The part is marked modified before subscribers run, so handlers already see it
			// dirty.
			MarkDirty(Modification.Operation.MODIFIED, null);

			if( OnMetadataChange != null)
			{
				this.OnMetadataChange(this, new OnMetadataChangeEventArgs(this, operation));
			}
		}
		#endregion // OnMetadataChanged

		#region Method
		/// <summary>
		/// Get all the returns a array of
		/// </summary>
		/// <returns></returns>
		[System.Diagnostics.DebuggerNonUserCode]
		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			// With no root node the result is an empty collection, not null.
			BaseDesignerNodeCollection ReturnValue = new BaseDesignerNodeCollection();

			if ( RootElement != null)
			{
				// The root comes first, and NodesCollection then appends its descendants, only
				// direct children or the whole subtree depending on recursive.
				ReturnValue.Add(RootElement);
				RootElement.NodesCollection(ref ReturnValue, recursive);
			}

			return ReturnValue;
		}
		#endregion // GetNodesCollection(bool recursive)

		#region Name
		[System.Diagnostics.DebuggerNonUserCode]
		public override string Name
		{
			get
			{
				return "FormDesignerPart";
			}
		}
		#endregion // Name

		#region RootElement
		/// <summary>
		/// Property que expone el nodo Root
		/// </summary>
		public BaseDesignerRootNode	RootElement
		{
			[System.Diagnostics.DebuggerNonUserCode]
			get	{	return _RootNode;	}
		}
		#endregion
		#endregion // Properties

		#region Serialize Methods

		#region SerializeData

		/// <summary>
		/// Serializes the data.
		/// </summary>
		/// <returns></returns>
		[DebuggerHidden]
		protected override byte[] SerializeData()
		{
			// With no generator the document stays empty, and that empty document is what gets
			// converted to bytes.
			XmlDocument Document = new XmlDocument();
			XmlElement Element;
			XmlAttribute Attribute;


			if( GeneratorManager != null)
			{
                Element = Document.CreateElement("FormDesignerData");

                // Element was created by Document, so its OwnerDocument is already set even though
                // it is appended only afterwards.
                SerializeDataTo(Element, SerializationFormat.Internal);

                Document.AppendChild(Element);
				
				Attribute = Document.CreateAttribute("GeneratorId");
				// The "D" format writes the guid as 32 hex digits in hyphen-separated groups,
				// which is the form new Guid(string) reads back in DeserializeData.
				Attribute.Value = GeneratorManager.GeneratorGuid.ToString("D");
				Element.Attributes.Append(Attribute);

				Attribute = Document.CreateAttribute("GeneratorVersion");
				// The version stored here is compared on load against the manager's current
				// version to decide whether adaptation is needed.
				Attribute.Value = this.GetGeneratorManager().GeneratorVersion.ToString();
				Element.Attributes.Append(Attribute);
			}
			
			return XmlDocToBytes(Document);
		}
		#endregion // SerializeData

		#region SerializeDataTo
		/// <summary>
		/// Method used to serialize the part
		/// </summary>
		/// <param name="dataElement">Element where it will be used</param>
		/// <param name="format">The output format</param>
		[DebuggerHidden]
		bool SerializeDataTo(XmlElement	dataElement, SerializationFormat format)
		{
			XmlElement	ChildElement;

			if( dataElement != null)
			{
				// El Xml es el root del primer metadata
				ChildElement = dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);

                // The element is named after the root node's full runtime type name, and the
                // manager is told that name before the tree writes itself.
                GeneratorManager.PreSerializeDataTo(RootElement.GetType().FullName);

				RootElement.ToXml( ChildElement, format);
				dataElement.AppendChild( ChildElement);
			}

			// Reports only whether a target element was given; ToXml's own outcome is not
			// reflected.
			return dataElement != null;
		}
		#endregion // SerializeDataTo

		#endregion // Serialize

		#region Deserialize Methods

		#region DeserializeData
		/// <summary>
		/// Deserializes the data.
		/// </summary>
		/// <param name="data">The data.</param>
		[DebuggerHidden]
		protected override void DeserializeData(byte[] data)
		{
			XmlElement Element;
			XmlDocument Document;
			XmlAttribute GuidAttribute;
			Version ObjectVersion;
			XmlAttribute VersionAttribute;
			Version GeneratorVersion;
			IFormDesignerVersionAdapter generatorVersionAdapter;

			// The path is relative to the document, so it matches only when FormDesignerData is
			// the root element.
			Element = (XmlElement)XmlDocFromBytes(data).SelectSingleNode("FormDesignerData");

			if (Element == null)
			{
				// Missing data leaves the part without a generator, which ShouldIgnorePart then
				// reports as true.
				GeneratorManagerGuid = null;
				return;
			}

			Document = new XmlDocument();
			// A deep copy lets the adapter rewrite XML in its own document instead of in the one
			// parsed from the bytes.
			Document.AppendChild(Document.ImportNode(Element, true));

			if (Element.Attributes["GeneratorId"] == null)
			{
				GeneratorManagerGuid = null;
				return;
			}

			GuidAttribute = (XmlAttribute)Element.Attributes["GeneratorId"];

			// From here on GeneratorManager and GetGeneratorManager resolve through this guid, so
			// it must be set before the version lookup below.
			GeneratorManagerGuid = new Guid(GuidAttribute.Value);

			ObjectVersion = GetGeneratorManager().GeneratorVersion;

            VersionAttribute = (XmlAttribute)Element.Attributes["GeneratorVersion"];
            // When the attribute is absent, a fixed fallback version is used as the stored
            // version.
            GeneratorVersion = VersionAttribute == null? new Version("10.8.1.6"):new Version(VersionAttribute.Value);
			
			generatorVersionAdapter = GetGeneratorManager() as IFormDesignerVersionAdapter;
			// Adaptation runs only when the manager is an adapter and its current version is
			// newer. For example, stored 1.2 and current 1.3 adapt; equal versions, or a newer
			// stored version, load the XML unchanged.
			if(generatorVersionAdapter != null && ObjectVersion > GeneratorVersion)
			{
				generatorVersionAdapter.Adapt(Document, GeneratorVersion, ObjectVersion, this.KBObject);
				// Re-selects from the adapted copy so that loading reads the rewritten XML instead
				// of the original element.
				Element = (XmlElement)Document.SelectSingleNode("FormDesignerData");
			}

			// The root tree is rebuilt before the adapter's second pass, which receives this part
			// together with the adapted document.
			DeserializeDataFrom(Element, GeneratorManager, SerializationFormat.Internal);

			if(generatorVersionAdapter != null && ObjectVersion > GeneratorVersion)
			{
				generatorVersionAdapter.Deserialize(this, Document, GeneratorVersion, ObjectVersion, false);
			}
		}
		#endregion // DeserializeData

		#region DeserializeDataFrom
		/// <summary>
		/// Function used to load the designer from xml
		/// </summary>
		/// <param name="dataElement">Element holding the data</param>
		/// <param name="format">The input data format</param>
		/// <param name="generatorManager">GeneratorManager of the form</param>
		[DebuggerHidden]
		public bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
		    bool deserializeSuccess = false;

		    // Data without a first child counts as a failed load, and the current root is left
		    // untouched.
		    if (dataElement == null || dataElement.FirstChild == null)
		    {
		        return false;
		    }

		    // The load runs inside a scoped model object cache built from the model's cache
		    // options, and the cache is disposed when loading ends.
		    using (ScopedModelObjectCache cache = new ScopedModelObjectCache(KBModel.GetModel(this.KBObject.Model).GetCacheOptions()))
		    {
                XmlDocument doc = new XmlDocument();
                // Only the first child of the data element, the serialized root node, is imported
                // into a fresh document.
                doc.AppendChild(doc.ImportNode((XmlElement)dataElement.FirstChild, true));
                XmlElement ChildElement = (XmlElement)doc.FirstChild;

                if (ChildElement != null)
                {
                    List<string> ErrorSource = new List<string>();
                    List<string> PersistentKeys = new List<string>();
                    // The new root comes from the manager passed in, not from this part's own
                    // GeneratorManager, and it replaces any existing root.
                    _RootNode = (BaseDesignerRootNode)generatorManager.CreateRootNode(this);
                    this.RootElement.FromXml(ChildElement, SerializationFormat.Internal, ref ErrorSource, ref PersistentKeys, true);
                    // Success is reported once FromXml returns; the error and key lists it fills
                    // are not inspected here.
                    deserializeSuccess = true;
                }
            }
		    return deserializeSuccess;
		}
		#endregion // DeserializeDataFrom

		#endregion // Deserialize Methods

		#region XPath

		#region CreateNavigator
		/// <summary>
		/// GetNavigator of the form designer
		/// </summary>
		[DebuggerHidden]
		public XPathNavigator CreateNavigator()
		{
			// The navigator wraps the current root, so a later root replacement is not seen by
			// navigators created earlier.
			return new FormDesignerXPathNavigator(RootElement);
		}
		#endregion // CreateNavigator

		#region Method
		/// <summary>
		/// Method get the objects that matches a specific XPath
		/// </summary>
		[DebuggerHidden]
		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			// Evaluates the expression against this part and returns the designer nodes that
			// match.
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}
		#endregion // SelectElements

		#endregion // XPath

	}
}
