/*
 * Stores a designer node tree for a knowledge-base object and persists it as XML inside the
 * object. A generator manager, identified only by a stored Guid and looked up among the package's
 * managers, creates the root node and supplies settings, version and version adapter.
 * SerializeData writes a FormDesignerData element carrying the manager's Guid and version.
 * DeserializeData reads that element back, upgrading older data through the manager's adapter
 * before and after rebuilding the tree. Two lists also collect related objects to remove or update
 * around a save, and XPath helpers query the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Cache;
using Artech.Common;
using Artech.Common.Framework.Commands;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Entity;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.BL.Framework.Services;
using Artech.Architecture.BL.Framework.Objects;
using Artech.Common.Properties;
using Artech.Architecture.Language.Services;
using Artech.Architecture.UI.Framework.File;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.SolutionExplorer;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.References;
using Artech.Architecture.Common.Categories;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using GarmeLin.Base.DataTypes.Controls;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings.Properties;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Designers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		#region Events
		public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
		public event EventHandler<Generator.UserMethodCustomizationArgs> OnBeforeSaveUserMethod;
		#endregion

		#region Custom objects to remove when update object

		/// <summary>
		/// The collection is created lazily on first add, and Contains skips duplicates, so each
		/// object is listed at most once.
		/// </summary>
		public void AddObjectToRemove(KBObject kBObject)
		{
			if (_ObjectsToRemove == null)
				_ObjectsToRemove = new BaseCollection<KBObject>();

			if (!_ObjectsToRemove.Contains(kBObject))
				_ObjectsToRemove.Add(kBObject);
		}

		/// <summary>
		/// Returns null until AddObjectToRemove has run at least once, so callers must check for
		/// null.
		/// </summary>
		public BaseCollection<KBObject> ObjectsToRemove
		{
			get { return _ObjectsToRemove; }
		}

		/// <summary>
		/// Empties the collection but keeps it, so after the first add the property never returns
		/// null again.
		/// </summary>
		public void ClearObjetsToRemove()
		{
			if (_ObjectsToRemove != null)
				_ObjectsToRemove.Clear();
		}

		/// <summary>
		/// Follows the same lazy creation and duplicate check as the removal list.
		/// </summary>
		public void AddObjectToUpdateAfterSave(KBObject kBObject)
		{
			if (_ObjectsToUpdateAfterSave == null)
				_ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();

			if (!_ObjectsToUpdateAfterSave.Contains(kBObject))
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
		#endregion
		/// <summary>
		/// This is the part's only link to its manager: GeneratorManager and ShouldIgnorePart both
		/// derive from it. It is set by SetGeneratorManager or DeserializeData and cleared by
		/// ReleaseObject.
		/// </summary>
		internal Guid? GeneratorManagerGuid{get; set;}

		#region Ciclo de Vida ISource / IOptionalPart

		/// <summary>
		/// The part is ignored whenever no manager is attached, for example after ReleaseObject or
		/// after loading data without a GeneratorId attribute.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			return !GeneratorManagerGuid.HasValue;
		}

		/// <summary>
		/// The root node and Guid are cleared only after Source, Save, CopyOrChange and ReleaseData
		/// have run, so those steps still see the attached manager and tree.
		/// </summary>
		public void ReleaseObject()
		{
			Source();
			Save();
			CopyOrChange(Mode.Remove);
			ReleaseData();
			_RootNode = null;
			GeneratorManagerGuid = null;
		}

		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			// The Guid must be set before CreateDesigner is called, because the GeneratorManager
			// property resolves the manager through it.
			GeneratorManagerGuid = generatorManager.GetGuid();
			//creo el nodo raíz.
			_RootNode = (BaseDesignerRootNode) GeneratorManager.CreateDesigner(this);
			Source();
		}
		
		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
		{
			// If no manager is attached, GeneratorManager is null and this call throws
			// NullReferenceException.
			return GeneratorManager.GetSettingsProperties<TData>(this.Model);
		}

		internal GeneratorManager GetGeneratorManager()
		{
			// The as cast yields null when no manager is attached or when it is not the concrete
			// GeneratorManager type.
			return GeneratorManager as GeneratorManager;
		}

		public IGeneratorManager GeneratorManager
		{
			get
			{
				if (GeneratorManagerGuid.HasValue)
					return GeneratorManagers[GeneratorManagerGuid.Value];
				return null;
			}
		}

		public IGeneratorManagers GeneratorManagers
		{
			get
			{
				// The managers are looked up afresh from this part's package Guid on every access.
				return Services.Designers.GetGeneratorManagers(Package.Guid) as IGeneratorManagers;
			}
		}
		#endregion

		#region Métodos internos
		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			MarkModelToSourcePending();
			// The delegate is copied to a local before the null check, so an unsubscribe between
			// the check and the call cannot cause a null invocation.
			EventHandler<OnMetadataChangeArgs> localEvent = OnMetadataChange;
			if (localEvent != null)
			{
				localEvent(this, new OnMetadataChangeArgs(this, operation));
			}
		}

		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			// The root comes first, followed by whatever NodesCollection appends; with no root the
			// list is empty.
			BaseDesignerNodeCollection list = new BaseDesignerNodeCollection();
			if (RootElement != null)
			{
				list.Add(RootElement);
				RootElement.NodesCollection(ref list, recursive);
			}
			return list;
		}
		#endregion
		#region KBObject methods overrides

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
				return _RootNode;
			}
		}

		#region Serialize/Deserialize

		protected override byte[] SerializeData()
		{
			XmlDocument doc = new XmlDocument(); 
			XmlElement formDesignerData;
			XmlAttribute attrGeneratorId,attrGeneratorVersion;

			// With no manager attached the document stays empty, and only that empty XML is
			// returned.
			if (GeneratorManager != null)
			{
				formDesignerData = doc.CreateElement("FormDesignerData");
				SerializeDataTo(formDesignerData, SerializationFormat.Internal);
				doc.AppendChild(formDesignerData);
				attrGeneratorId = doc.CreateAttribute("GeneratorId");
				attrGeneratorId.Value = GeneratorManager.GetGuid().ToString("D");
				formDesignerData.Attributes.Append(attrGeneratorId);
				attrGeneratorVersion = doc.CreateAttribute("GeneratorVersion");
				attrGeneratorVersion.Value = GetGeneratorManager().GetVersion().ToString();
				formDesignerData.Attributes.Append(attrGeneratorVersion);
			}
			return doc.XMLToByteArray();
		}

		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			XmlElement formDesignerVersionElement;
			if (dataElement != null)
			{
				// A child element named after the root node's runtime type full name is reused if
				// present, otherwise created. A null RootElement throws here.
				formDesignerVersionElement = (XmlElement)dataElement.SelectSingleNode(RootElement.GetType().FullName);
				if (formDesignerVersionElement == null)
				{
					formDesignerVersionElement = dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
					dataElement.AppendChild(formDesignerVersionElement);
				}
				RootElement.ToXml(formDesignerVersionElement, format);
				return true;
			}
			return false;
		}

		protected override void DeserializeData(byte[] data)
		{
			XmlDocument document;
			XmlElement formDesignerData;
			XmlAttribute attrGeneratorVersion,node;
			Version generatorVersion, formDesignerVersion;
			IFormDesignerVersionAdapter versionAdapter;

			// Null data is read as an empty document, so formDesignerData is null and nothing
			// below runs, leaving the state unchanged.
			if (data == null)
				formDesignerData = ((XmlElement)(new XmlDocument()).SelectSingleNode("FormDesignerData"));
			else
				formDesignerData = ((XmlElement)(data.ToXML()).SelectSingleNode("FormDesignerData"));

			if (formDesignerData != null)
			{
				// The element is copied into a standalone document so the adapter can rewrite it
				// without touching the parsed input.
				document = new XmlDocument();
				document.AppendChild(document.ImportNode(formDesignerData, true));
				if (formDesignerData.GetAttributeNode("GeneratorId") == null)
				{
					// With no GeneratorId, only the Guid is cleared; any existing root node is
					// kept.
					GeneratorManagerGuid = null;
				}
				else
				{
					node = formDesignerData.GetAttributeNode("GeneratorId");
					GeneratorManagerGuid = new Guid(node.Value);
					generatorVersion = GetGeneratorManager().GetVersion();
					attrGeneratorVersion = formDesignerData.GetAttributeNode("GeneratorVersion");
					//Agrego esta opción porque legacy nunca se guardaba el número de versión.
					formDesignerVersion = new Version(attrGeneratorVersion == null ? "10.8.1.6" : attrGeneratorVersion.Value);
					versionAdapter = GetGeneratorManager().GetVersionAdapter();
					//Chequeo si la versión en la cual se guardo el form es inferior a la actual: Upgrade.
					if (versionAdapter != null && formDesignerVersion < generatorVersion)
					{
						versionAdapter.Upgrade(document, formDesignerVersion, generatorVersion);
						formDesignerData = (XmlElement)document.SelectSingleNode("FormDesignerData");
					}
					// GeneratorManager is non-null here only if the Guid is found among the
					// package's managers.
					DeserializeDataFrom(formDesignerData, GeneratorManager, SerializationFormat.Internal);
					if (versionAdapter != null && formDesignerVersion < generatorVersion)
					{
						// AutoUpgrade runs after the tree is rebuilt and receives the part itself,
						// so it works on the deserialized nodes rather than raw XML.
						versionAdapter.AutoUpgrade(this, document, formDesignerVersion, generatorVersion, false);
					}
				}
			}
		}

		private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			if(dataElement != null)
			{
				// Only the first child is read, which matches the single type-named element that
				// SerializeDataTo writes. Without it the method returns false and the root node is
				// unchanged.
				if (dataElement.FirstChild != null)
				{
					// Tree construction happens inside a scoped model object cache, and the cache
					// is disposed when the using block ends.
					using (ScopedModelObjectCache objectCache = new ScopedModelObjectCache(new CacheOptions(Designers.Cache)))
					{
						XmlDocument document = new XmlDocument();
						document.AppendChild(document.ImportNode((XmlElement)dataElement.FirstChild, true));
						XmlElement nodeElement = (XmlElement)document.FirstChild;
						if (nodeElement != null)
						{
							//Creo el nodo raíz y pido deserializar los nodos.
							_RootNode = (BaseDesignerRootNode) generatorManager.CreateDesigner(this);
							//Cargo los nodos con lo que se guardo.
							List<string> listSDTs = new List<string>();
							List<string> listEnums = new List<string>();
							// The SDT and enum name lists filled by FromXml are local here and are
							// not used after the call.
							RootElement.FromXml(nodeElement, format, ref listSDTs, ref listEnums, true);
							return true;
						}
					}
				}
			}

			return false;
		}
		#endregion //Serialize / Deserialize
		public XPathNavigator CreateNavigator()
		{
			// The navigator wraps the current root element, which may be null before any manager
			// or data is loaded.
			return new Jalnora.SELDAZO.ObjectDesigner.XPathNavegators.FormDesignerXPathNavigator(this.RootElement);
		}
		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return Jalnora.SELDAZO.ObjectDesigner.XPathNavegators.FormDesignerXPathNavigator.SelectElements(this, xpath);
		}
		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			// Returns the first match in the order the navigator yields, or null when nothing
			// matches.
			return (BaseDesignerNode)Jalnora.SELDAZO.ObjectDesigner.XPathNavegators.FormDesignerXPathNavigator.SelectElements(this, xpath).FirstOrDefault();
		}
		#endregion
	}
}
