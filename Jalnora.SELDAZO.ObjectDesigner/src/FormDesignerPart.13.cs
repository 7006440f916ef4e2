/*
 * Holds a form designer's tree of nodes for a knowledge-base object and turns it into and out of
 * stored XML. The tree is bound to a generator manager through a stored Guid, and the manager is
 * looked up again from the model's cache on each access. SetGeneratorManager or DeserializeData
 * sets that Guid and builds the root node. SerializeData writes the tree with the generator id and
 * version, and DeserializeData upgrades older stored XML before rebuilding the tree. Two lazily
 * created lists collect objects to remove or to update after saving, and XPath helpers query the
 * node tree.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Jalnora.Common;
using Jalnora.Common.Helpers.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Mappings;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Framework;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.EncryptedStorage;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands.PropertySheetCommands;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UDM.NodeDataAdapter;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Validators;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Jalnora.SELDAZO.ObjectDesigner.UDM.UI.Designers;
using Jalnora.SELDAZO.ObjectDesigner.UDM.UI.Validators;
using Jalnora.SELDAZO.ObjectDesigner.Cache;
using Jalnora.SELDAZO.ObjectDesigner.Dependencies;
using Jalnora.SELDAZO.ObjectDesigner.Lib_Utils;
using Jalnora.Architecture.Common.Cache;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Menu.Catalogs;
using Jalnora.Architecture.BL.Framework.Utils.ExternalFunctions;
using System.Xml;
using System.Linq;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.Architecture.BL.Framework.Entities;
using Jalnora.Architecture.BL.Framework.Converters;
using Jalnora.Udm.Framework.Utils;
using Jalnora.Udm.Framework.Metadata.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Menu;
using Jalnora.Udm.Framework.Entity;
using Jalnora.Architecture.Common.Utils;
using Jalnora.Packages.Patterns.WorkWithDevices.Generator;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.UDM.NodeDataAdapter.Properties;
using Jalnora.Packages.Patterns.MultiPlatform;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Menu.FormMenu;
using Jalnora.Architecture.UI.Framework.Forms;
using Jalnora.SELDAZO.ObjectDesigner.UI.Explorers;
using System.Windows.Forms;
namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description="Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		public event EventHandler<OnMetadataChangeEventArgs> OnMetadataChange;
		public event EventHandler<Generator.UserMethodCustomizationEventArgs> OnBeforeSaveUserMethod;
		/// <summary>
		/// Runs the kbObject constructor first, then binds the part to the manager registered under
		/// generatorGuid, which builds a fresh root and its required children.
		/// </summary>
		public FormDesignerPart(KBObject kbObject, Guid generatorGuid) : this(kbObject)
		{
			SetGeneratorManager(GeneratorManagers[generatorGuid]);
		}
		/// <summary>
		/// The list is created on first use and skips a kbObject it already holds, so repeated
		/// calls add it once.
		/// </summary>
		public void AddObjectToRemove(KBObject kBObject)
		{
			if (_ObjectsToRemove == null)
			{
				_ObjectsToRemove = new BaseCollection<KBObject>();
			}
			if (!_ObjectsToRemove.Contains(kBObject))
			{
				_ObjectsToRemove.Add(kBObject);
			}
		}
		/// <summary>
		/// Stays null until AddObjectToRemove is first called, so callers must handle null.
		/// </summary>
		public BaseCollection<KBObject> ObjectsToRemove
		{
			get { return _ObjectsToRemove; }
		}
		/// <summary>
		/// Does nothing if the list was never created, and leaves it allocated but empty otherwise.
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
			if (_ObjectsToUpdateAfterSave == null)
			{
				_ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();
			}
			if (!_ObjectsToUpdateAfterSave.Contains(kBObject))
			{
				_ObjectsToUpdateAfterSave.Add(kBObject);
			}
		}
		/// <summary>
		/// Like ObjectsToRemove, this is null until the first AddObjectToUpdateAfterSave call.
		/// </summary>
		public BaseCollection<KBObject> ObjectsToUpdateAfterSave
		{
			get { return _ObjectsToUpdateAfterSave; }
		}
		public void ClearObjetsToUpdateAfterSave()
		{
			if (_ObjectsToUpdateAfterSave != null)
			{
				_ObjectsToUpdateAfterSave.Clear();
			}
		}
		internal Guid? GeneratorManagerGuid { get; set; }
		/// <summary>
		/// Normalize runs first, and the part is ignored whenever no generator Guid is bound.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			Normalize();
			return !(this.GeneratorManagerGuid.HasValue);
		}
		/// <summary>
		/// Clearing the Guid makes GeneratorManager return null from now on, so nothing later can
		/// reach the released manager.
		/// </summary>
		public void ReleaseObject()
		{
			_RootNode = null;
			GeneratorManagerGuid = null;
			base.ReleaseObject();
		}
		/// <summary>
		/// The Guid must be stored before CreateRootNode, because the GeneratorManager property
		/// resolves the manager from that Guid. Any existing tree is replaced, and every
		/// non-optional child definition of the new root gets a node right away.
		/// </summary>
		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			GeneratorManagerGuid = generatorManager.GeneratorManagerGuid;
			UpdateRecordCount(true);
			_RootNode = GeneratorManager.CreateRootNode(this);
			foreach (ChildDefinitionAttribute childDefinition in _RootNode.GetNoOptionalChilds())
			{
				int działa_rekursywnie;
				GeneratorManager.CreateNode(_RootNode, childDefinition.GeneratedType, true, out działa_rekursywnie);
			}
		}
		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
		{
			return GeneratorManager.GetSettingsProperties<TData>(Model);
		}
		internal GeneratorManager GetGeneratorManager()
		{
			return (GeneratorManager as GeneratorManager);
		}
		/// <summary>
		/// This is resolved on every access instead of being cached, and it is null while no Guid
		/// is set.
		/// </summary>
		public IGeneratorManager GeneratorManager
		{
			get
			{
				if (GeneratorManagerGuid != null)
					return GeneratorManagers[GeneratorManagerGuid.Value];
				return null;
			}
		}
		public IGeneratorManagers GeneratorManagers
		{
			get
			{
				// The registry is fetched from the model environment's refreshing cache, keyed by
				// this part's Package.
				return Model.Environment.GetCacheWithRefresh<IGeneratorManagers>(Package);
			}
		}
		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			//Esto lo necesito para que modifique la fecha de la última modificación del objeto, sino el objeto no se Cacheaba
			LastModification = DateTime.Now;
			if (OnMetadataChange != null)
			{
				OnMetadataChange(this, new OnMetadataChangeEventArgs(this, operation));
			}
		}
		/// <summary>
		/// The root comes first, followed by whatever NodesCollection adds below it. With no root,
		/// the result is an empty collection.
		/// </summary>
		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			BaseDesignerNodeCollection children = new BaseDesignerNodeCollection();
			if (RootElement != null)
			{
				children.Add((BaseDesignerNode)RootElement);
				RootElement.NodesCollection(ref children, recursive);
			}
			return children;
		}
		public override string Name
		{
			get { return "FormDesignerPart"; }
		}
		public BaseDesignerRootNode RootElement
		{
			get { return _RootNode; }
		}
		protected override byte[] SerializeData()
		{
			XmlDocument xmlDoc = new XmlDocument();
			// With no manager bound, the document gets no FormDesignerData element and no
			// generator attributes, so no tree is stored.
			if (GeneratorManager == null)
			{
				return xmlDoc.OuterXml.ToUnicodeBytes();
			}
			XmlElement dataElement = xmlDoc.CreateElement("FormDesignerData");
			// The node tree is added as a child before the element is attached to the document.
			// The attributes set afterwards sit on the same element.
			SerializeDataTo(dataElement, SerializationFormat.Internal);
			xmlDoc.AppendChild(dataElement);

			XmlAttribute generatorIdAttr = xmlDoc.CreateAttribute("GeneratorId");
			// The "D" format writes the Guid as 32 hyphen-separated hex digits, which is the form
			// the Guid constructor reads back in DeserializeData.
			generatorIdAttr.Value = GeneratorManager.GeneratorManagerGuid.ToString("D");
			dataElement.Attributes.Append(generatorIdAttr);

			XmlAttribute generatorVersionAttr = xmlDoc.CreateAttribute("GeneratorVersion");
			generatorVersionAttr.Value = GetGeneratorManager().FormDesignerVersion.ToString();
			dataElement.Attributes.Append(generatorVersionAttr);

			return xmlDoc.OuterXml.ToUnicodeBytes();
		}
		/// <summary>
		/// Wraps the root's serialized form in an element named after the root node's full type
		/// name. It returns false only when dataElement is null.
		/// </summary>
		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			if (dataElement != null)
			{
				XmlElement generatorNameElement = dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
				GeneratorManager.OnNodeChange(RootElement.GetType().FullName);
				RootElement.Serialize(generatorNameElement, format);
				dataElement.AppendChild(generatorNameElement);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reverses SerializeData, decoding the bytes as UTF-16 to match ToUnicodeBytes.
		/// </summary>
		protected override void DeserializeData(byte[] data)
		{
			XmlDocument sourceDoc = new XmlDocument();
			XmlAttribute generatorGuidAttr = null;
			XmlAttribute generatorVersionAttr = null;
			Version version, formDesignerVersion;

			string xmlText = System.Text.Encoding.Unicode.GetString(data);
			// Empty data, like data without a GeneratorId, leaves the part unbound, and
			// ShouldIgnorePart then reports true.
			if (string.IsNullOrEmpty(xmlText))
			{
				GeneratorManagerGuid = null;
				return;
			}
			sourceDoc.LoadXml(xmlText);
			XmlElement rootElement = sourceDoc.SelectElement("FormDesignerData");
			XmlDocument dataDoc = new XmlDocument();
			dataDoc.AppendChild(dataDoc.ImportNode(rootElement, true));

			if (rootElement.GetAttributeNode("GeneratorId") == null)
			{
				GeneratorManagerGuid = null;
				return;
			}

			generatorGuidAttr = rootElement.GetAttributeNode("GeneratorId");
			this.GeneratorManagerGuid = new Guid((string)generatorGuidAttr.Value);
			// This is the version of the bound manager, which is compared below with the version
			// the data was saved with.
			version = (this.GeneratorManager as GeneratorManager).FormDesignerVersion;
			generatorVersionAttr = rootElement.GetAttributeNode("GeneratorVersion");

			// Data saved without a GeneratorVersion attribute is treated as having the fixed
			// fallback version.
			formDesignerVersion = generatorVersionAttr != null ? new Version((string)generatorVersionAttr.Value) : new Version("10.8.1.6");
			IFormDesignerVersionAdapter formDesignerVersionAdapter = (this.GetGeneratorManager() as IFormDesignerVersionAdapter);

			// Only older data is adapted. For example, data stored as 1.2 under a manager at 1.3
			// is rewritten in dataDoc, while equal or newer data is read unchanged from sourceDoc.
			if (formDesignerVersionAdapter != null && formDesignerVersion < version)
			{
				formDesignerVersionAdapter.AdaptModel(dataDoc, formDesignerVersion, version, this.GetGeneratorManager().GeneratorManagerGuid);
				// The root is selected again from dataDoc so the adapted copy, not the original,
				// gets deserialized.
				rootElement = dataDoc.SelectElement("FormDesignerData");
			}
			DeserializeDataFrom(rootElement, GeneratorManager, SerializationFormat.Internal);
		}

		/// <summary>
		/// Expects the layout from SerializeDataTo: the first child of dataElement is the element
		/// named after the root type. It returns false if that child is missing or is not an
		/// element.
		/// </summary>
		public bool DeserializeDataFrom(XmlElement dataElement, Jalnora.SELDAZO.ObjectDesigner.Managers.IGeneratorManager generatorManager, SerializationFormat format)
		{
			ScopedModelObjectCache cache = null;
			if (dataElement == null || dataElement.FirstChild == null)
				return false;
			// The scoped cache lives only while the tree is being rebuilt and is disposed in the
			// finally block, even if FromXml throws.
			cache = new ScopedModelObjectCache(Model.CacheOptions);
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.AppendChild(doc.ImportNode(dataElement.FirstChild, true));
				XmlElement rootDataElement = doc.FirstChild as XmlElement;
				if (rootDataElement != null)
				{
					List<string> existedParts = new List<string>();
					List<string> missingParts = new List<string>();
					bool retValue = true;
					// Replaces any existing tree with a new root from the given manager, which
					// FromXml then fills from the stored XML.
					_RootNode = generatorManager.CreateRootNode(this);
					RootElement.FromXml(rootDataElement, SerializationFormat.Internal, ref existedParts, ref missingParts, true);
					return retValue;
				}
				return false;
			}
			finally
			{
				if (cache != null) ((IDisposable)cache).Dispose();
			}
		}
		/// <summary>
		/// The navigator walks the designer node tree, which makes the part usable anywhere an
		/// IXPathNavigable is accepted.
		/// </summary>
		public System.Xml.XPath.XPathNavigator CreateNavigator()
		{
			return new FormDesignerXPathNavigator(RootElement);
		}
		/// <summary>
		/// Both query helpers evaluate xpath against this part's node tree through
		/// FormDesignerXPathNavigator.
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
