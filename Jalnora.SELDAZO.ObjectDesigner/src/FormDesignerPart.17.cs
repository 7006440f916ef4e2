/*
 * Keeps a form designer's node tree for a KB object and turns it to and from XML stored as the
 * part's data. The generator manager is held only as GeneratorManagerGuid, and the
 * GeneratorManager property resolves it through the module's GeneratorManagers registry on each
 * access. SetGeneratorManager or DeserializeData set that guid and then allocate the root node.
 * SerializeData writes the root under a FormDesignerData element tagged with the generator id and
 * version, and DeserializeData reads it back, running the version adapter before and after the
 * nodes are built. Two lazily created, duplicate-free collections gather KB objects for the
 * caller, and XPath queries run over the node tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using Artech.Common;
using Artech.Genexus.Common.Parts.UIModel;
using Artech.Architecture.Common.Framework.Import;
using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language.Services.Indexer;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework;
using Artech.Common.Collections;
using Artech.Common.Helpers.Transactions;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Framework.Resources;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Common.Util;
using Artech.Common.Xml;
using Artech.Common;
using Artech.Packages.Patterns;

using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UI.Editor;
using Jalnora.SELDAZO.ObjectDesigner.Util;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UI.Controls;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Jalnora.SELDAZO.ObjectDesigner.Designers.FormStandard;
using Jalnora.SELDAZO.ObjectDesigner.Designers.FormStandard.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Designers.FormStandard.Util;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.Settings;
using Jalnora.SELDAZO.Common.Compatibility;
using Jalnora.SELDAZO.Common.Compatibility.Model;

using Artech.Udm.Framework;
using Artech.Udm.Framework.Entity;
using Artech.Udm.Framework.Operations;

using Entity = Artech.Udm.Framework.Entity;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Beauty;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.SettingsManageable;
using Jalnora.SELDAZO.Common.Settings.FontSettingsPart;
using Jalnora.SELDAZO.Common.Settings.GeneralSettingsPart;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Designers.FormStandard.UI.Designer.UserMethods;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Entities;
using LanviRa.ResourceUtils;
using Jalnora.SELDAZO.Common.Framework.UI;
using Artech.Udm.Framework.Reflection;
namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{		
		#region Events
		public event EventHandler<OnMetadataChangeEventArgs> OnMetadataChange;
		public event EventHandler<UserMethodCustomizationEventArgs> OnBeforeSaveUserMethod;
		#endregion

		#region Constructor

		/// <summary>
		/// Resolves the manager through GeneratorManagers, which reads Model and Package, so the
		/// lookup has to run after the chained constructor.
		/// </summary>
		public FormDesignerPart(KBObject kbObject, Guid generatorGuid) : this(kbObject)
		{
			SetGeneratorManager(GeneratorManagers[generatorGuid]);
		}

		#endregion

		#region Public methods

		public void AddObjectToRemove(KBObject kBObject)
		{
			// The collection is created on the first add, so ObjectsToRemove returns null until
			// then; adding the same object twice keeps one entry, as decided by Contains.
			if (_ObjectsToRemove == null)
				_ObjectsToRemove = new BaseCollection<KBObject>();
			
			if (!_ObjectsToRemove.Contains(kBObject))
				_ObjectsToRemove.Add(kBObject);
		}

		/// <summary>
		/// Null until the first AddObjectToRemove call, so callers must check for null.
		/// </summary>
		public BaseCollection<KBObject> ObjectsToRemove
		{
			get
			{
				return _ObjectsToRemove;
			}
		}

		/// <summary>
		/// Empties the collection but keeps it, so ObjectsToRemove then returns an empty collection
		/// rather than null.
		/// </summary>
		public void ClearObjetsToRemove()
		{
			if (_ObjectsToRemove != null)
			{
				_ObjectsToRemove.Clear();
			}
		}

		public void AddObjectToUpdateAfterSave(KBObject kBObject)
		{
			// Works like AddObjectToRemove: the collection is created on first use and duplicates
			// are skipped.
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

		/// <summary>
		/// Keeps the collection, so ObjectsToUpdateAfterSave returns an empty collection
		/// afterwards, not null.
		/// </summary>
		public void ClearObjetsToUpdateAfterSave()
		{
			if (_ObjectsToUpdateAfterSave != null)
			{
				_ObjectsToUpdateAfterSave.Clear();
			}
		}

		/// <summary>
		/// Stores the form generator manager guid.
		/// </summary>
		internal Guid? GeneratorManagerGuid { get; set; }

		/// <summary>
		/// Defines if the part should be ignored when opening the designer.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			// The guid is set while loading, so loading must come first; data with no GeneratorId
			// attribute leaves it null and the part is then ignored.
			EnsureIsLoaded();
			return !GeneratorManagerGuid.HasValue;
		}

		public void ReleaseObject()
		{
			Clear();
            // Decides whether the root node itself is disposed along with its children.
            bool includeRoot = Designers.FormStandard.Util.PatternUtils.IsWinformWeb(Model);
			if (Framework.Upgrades.UpgradeTo177825.LayoutPreviewFinished(Model))			
				if (RootElement != null)
					RootElement.DisposeAllElements(includeRoot);
			// After this, RootElement and GeneratorManager both return null until a manager is set
			// again.
			_RootNode = null;
			this.GeneratorManagerGuid = null;
		}

		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			// The guid must be set before the allocation, because AllocateNodeObject is reached
			// through the GeneratorManager property, which resolves this guid.
			this.GeneratorManagerGuid = generatorManager.GeneratorManagerGuid;
			IsLoaded = true;
			_RootNode = GeneratorManager.AllocateNodeObject(this);
		}

        public TData GetSettingsProperties<TData>() where TData: BaseDesignerNodeSettings
		{
			return GeneratorManager.GetSettingsProperties<TData>(this.Model);
		}

		/// <summary>
		/// Returns null when no guid is set or when the registered manager is not the concrete
		/// GeneratorManager type.
		/// </summary>
		internal GeneratorManager GetGeneratorManager()
		{
			return GeneratorManager as GeneratorManager;
		}

		public IGeneratorManager GeneratorManager
		{
			get
			{
				// Not cached, so the result always follows the current GeneratorManagerGuid.
				if (GeneratorManagerGuid.HasValue)
				{
					return GeneratorManagers[GeneratorManagerGuid.Value];
				}

				return null;
			}
		}

		public IGeneratorManagers GeneratorManagers
		{
			get
			{
				// The registry is per module, found from the package this part belongs to.
				return ObjectDesigner.GeneratorManagers.GetInstance(this.Model.Environment.GetModuleForPackage(this.Package.Guid)) as IGeneratorManagers;
			}
		}

		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
            // The part modification is reported as a save before OnMetadataChange is raised, so
            // part listeners run first.
            this.FirePartModification(new PartModification(PartModification.PartModificationType.Saved, null));
			if (OnMetadataChange != null)
			{
				OnMetadataChange(this, new OnMetadataChangeEventArgs(this, operation));
			}
		}

	
		#endregion

		#region IUDMBasedPart implementation

		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			// The root comes first, followed by its descendants as NodesCollection adds them; the
			// collection is empty when there is no root.
			BaseDesignerNodeCollection nodes = new BaseDesignerNodeCollection();
			if (RootElement != null)
			{
				nodes.Add(RootElement);
				RootElement.NodesCollection(ref nodes, recursive);
			}
			return nodes;
		}
		#endregion

		#region BaseElementPart implementation
		public override string Name
		{
			get 
			{
				return "FormDesignerPart"; 
			}
		}

		public BaseDesignerRootNode RootElement
		{
			get
			{
				return this._RootNode;
			}
		}

		#endregion

		#region ModelPart implementation
		protected override byte[] SerializeData()
		{
			XmlDocument dataDoc = new XmlDocument();
			// With no manager nothing is written and no GeneratorId is stored, so loading this
			// data later leaves the guid null.
			if (GeneratorManager != null)
			{
				XmlElement dataElement = dataDoc.CreateElement("FormDesignerData");
                SerializeDataTo(dataElement, SerializationFormat.Internal);
				dataDoc.AppendChild(dataElement);
				XmlAttribute attId = dataDoc.CreateAttribute("GeneratorId");
				// The D format is the hyphenated form that DeserializeData parses back with new
				// Guid.
				attId.Value = GeneratorManager.GeneratorManagerGuid.ToString("D");
				dataElement.Attributes.Append(attId);
				XmlAttribute attVer = dataDoc.CreateAttribute("GeneratorVersion");
				// Stored so DeserializeData can compare it with the manager's current version and
				// upgrade older data.
				attVer.Value = GetGeneratorManager().Version.ToString();
				dataElement.Attributes.Append(attVer);
			}
			return dataDoc.OuterXml.ToByteArray();
		}

		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			if (dataElement != null)
			{
				// The child element is named after the root node's full type name;
				// DeserializeDataFrom takes the first child whatever its name.
				XmlElement rootElement = dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
				// A failed serialize is only reported to the manager, and the element is still
				// appended and true is returned.
				if (!GeneratorManager.Serialize(RootElement, rootElement, format))
					GeneratorManager.OnSerializationError(RootElement.GetType().FullName);
				dataElement.AppendChild(rootElement);
				return true;
			}
			return false;
		}

		protected override void DeserializeData(byte[] data)
		{
			XmlDocument sourceDocument = new XmlDocument().AppendXml(data, null);
			XmlElement rootElement = (XmlElement)sourceDocument.GetElement("FormDesignerData");
			// The element is copied into its own document, so the version adapter can rewrite it
			// without touching the source document.
			XmlDocument dataDocument = new XmlDocument();
			dataDocument.AppendChild(dataDocument.ImportNode(rootElement, true));
			if (rootElement.GetAttributeNode("GeneratorId") == null)
			{
				this.GeneratorManagerGuid = null;
				return;
			}
			XmlAttribute attId = rootElement.GetAttributeNode("GeneratorId");
			this.GeneratorManagerGuid = new Guid(attId.Value);
			Version currentVersion = (GeneratorManager as GeneratorManager).Version;
			XmlAttribute attVer = rootElement.GetAttributeNode("GeneratorVersion");
			// Data without a GeneratorVersion attribute is treated as that fixed version.
			Version dataVersion = (attVer != null) ? new Version(attVer.Value) : new Version("10.8.1.6");
			IFormDesignerVersionAdapter versionAdapter = GetGeneratorManager().FormDesignerVersionAdapter;
			// The XML upgrade runs before the nodes are built, and the element is read again
			// afterwards because the adapter may have replaced it.
			if ((versionAdapter != null) && !dataVersion.Equals(currentVersion))
			{
				versionAdapter.Upgrade(dataDocument, dataVersion, currentVersion, Model);
				rootElement = (XmlElement)dataDocument.GetElement("FormDesignerData");
			}
			DeserializeDataFrom(rootElement, GeneratorManager, SerializationFormat.Internal);
			// The second Upgrade call runs after deserializing, so it works on the built part
			// together with the upgraded document.
			if (versionAdapter != null && ! dataVersion.Equals(currentVersion))
			{
				versionAdapter.Upgrade(this, dataDocument, dataVersion, currentVersion, false);
			}
		}

		public bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			// Returns false for a null element or one without children, and leaves the current
			// root in place.
			if (dataElement == null || dataElement.FirstChild == null)
				return false;

            ScopedModelObjectCache cache = null;
			try
			{
				XmlDocument document = new XmlDocument();
				// Only the first child is read; it holds the root node written by SerializeDataTo.
				document.AppendChild(document.ImportNode((XmlElement)dataElement.FirstChild, true));
				XmlElement element = (XmlElement)document.FirstChild;
				if (element == null)
					return false;

				List<string> nodesWithErrors = new List<string>();
				List<string> attsWithErrors = new List<string>();
				// A fresh root replaces any existing one before being filled from XML.
				_RootNode = generatorManager.AllocateNodeObject(this);
				RootElement.FromXml(element, SerializationFormat.Internal, ref nodesWithErrors, ref attsWithErrors, true);
				return true;
			}
			finally
			{
				if (cache != null)
				{
					CachedDesignModel.RemoveDesignCache(cache);
				}
			}
        }
		#endregion

		#region IXPathNavigable implementation
		/// <summary>
		/// Method for Xpath navigator support.
		/// </summary>
		public System.Xml.XPath.XPathNavigator CreateNavigator()
		{
			// The navigator walks the node tree starting from RootElement.
			return new FormDesignerXPathNavigator(RootElement);
		}
		#endregion
		#region XPath selection

		/// <summary>
		/// Selects multiple element by XPath expression.
		/// </summary>
		/// <param name="xpath">XPath string expression</param>
		/// <returns>Result collection</returns>
		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		/// <summary>
		/// Selects single element by XPath (it retrieves only the first one)
		/// </summary>
		/// <param name="xpath">XPath expression (required)</param>
		/// <returns>Result element</returns>
		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			// Null when nothing matches the expression.
			return SelectElements(xpath).FirstOrDefault();
		}
		#endregion
	}
}
