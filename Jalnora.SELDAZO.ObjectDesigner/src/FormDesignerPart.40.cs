/*
 * Keeps a form designer's tree of nodes as part of a knowledge-base object, tied to one generator
 * manager through a stored generator id. SerializeData writes the root node's XML inside a
 * FormDesignerData element tagged with the generator id and version. DeserializeData reads that id
 * back, upgrades older XML through the manager's version adapter, and rebuilds the root from the
 * result. The generator id is the shared state: GeneratorManager, the root node and both
 * serialization paths all depend on it being set. Two lazily created lists collect objects to
 * remove and objects to update after a save.
 */
using System;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.InteropServices;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Reflection;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Cache;
using Artech.Common.Compression;
using Artech.Common.Collections;
using Artech.Architecture.BL.Framework;
using Artech.Architecture.BL.Framework.DefinitionProviders;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Artech.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Udm.Framework.Entity;
namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description="Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;

		public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

		/// <summary>
		/// Creates the list on first use and skips objects already present, so adding the same
		/// object twice keeps one entry.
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
		/// Stays null until the first AddObjectToRemove; clearing empties the list but keeps the
		/// instance.
		/// </summary>
		public BaseCollection<KBObject> ObjectsToRemove => _ObjectsToRemove;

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
		/// Stays null until the first AddObjectToUpdateAfterSave, like ObjectsToRemove.
		/// </summary>
		public BaseCollection<KBObject> ObjectsToUpdateAfterSave => _ObjectsToUpdateAfterSave;

		public void ClearObjetsToUpdateAfterSave()
		{
			if (_ObjectsToUpdateAfterSave != null)
			{
				_ObjectsToUpdateAfterSave.Clear();
			}
		}

		internal Guid? GeneratorManagerGuid
		{
			get
			{
				return _GeneratormanagerGuid;
			}
			set
			{
				_GeneratormanagerGuid = value;
			}
		}

		public bool ShouldIgnorePart()
		{
			ReloadGeneratorManagerInformation();
			// The part counts as ignorable when no generator id remains after the reload.
			return !_GeneratormanagerGuid.HasValue;
		}

		public void ReleaseObject()
		{
			// With the id cleared, GeneratorManager returns null, so the in-memory serialization
			// below writes a document with no FormDesignerData element.
			_RootNode = null;
			GeneratorManagerGuid = null;
			base.Serialize(Mode.Memory);
			Restore();
		}

		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			// The id must be set first, because GeneratorManager resolves the manager through it
			// when the root node is created.
			GeneratorManagerGuid = generatorManager.GeneratorId;
			_RootNode = GeneratorManager.CreateRootNode(this);
			_ToForceIgnore = true;
		}

		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
		{
			return GeneratorManager.GetSettingsProperties<TData>(base.Model);
		}

		internal GeneratorManager GetGeneratorManager()
		{
			return GeneratorManager as GeneratorManager;
		}

		public IGeneratorManager GeneratorManager
		{
			get
			{
				if (GeneratorManagerGuid.HasValue)
				{
					// Looks the manager up by id in the package taken from the cache.
					return GeneratorManagers[GeneratorManagerGuid.Value];
				}
				return null;
			}
		}

		/// <summary>
		/// The `as` cast yields null when the cached object is not a Package.
		/// </summary>
		public IGeneratorManagers GeneratorManagers => Services.Cache.Get<KBObject>(Package.Guid) as Package;

		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			// The part is marked dirty before listeners are told, so handlers already see it as
			// modified.
			base.SetDirty(Modification.Content, null);
			if (this.OnMetadataChange != null)
			{
				this.OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
			}
		}

		/// <summary>
		/// Puts the root first and then its descendants, deep or one level as `recursive` asks;
		/// gives an empty collection when there is no root.
		/// </summary>
		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			BaseDesignerNodeCollection nodes = new BaseDesignerNodeCollection();
			if (RootElement != null)
			{
				nodes.Add(RootElement);
				RootElement.NodesCollection(ref nodes, recursive);
			}
			return nodes;
		}

		public override string Name => "FormDesignerPart";

		public BaseDesignerRootNode RootElement => _RootNode;

		protected override byte[] SerializeData()
		{
			XmlDocument xml = new XmlDocument();
			// Without a generator manager the stored bytes hold an empty XML document, which
			// DeserializeData reads back as no generator id.
			if (GeneratorManager != null)
			{
				XmlElement formDesignerDataElement = xml.CreateElement("FormDesignerData");
				SerializeDataTo(formDesignerDataElement, FormDesignerPart.SerializationFormat.Internal);
				xml.AppendChild(formDesignerDataElement);
				XmlAttribute formDesignerId = xml.CreateAttribute("GeneratorId");
				// The "D" format writes the id as 32 hex digits in hyphenated groups, which the
				// Guid constructor in DeserializeData parses back.
				formDesignerId.Value = GeneratorManager.GeneratorId.ToString("D");
				formDesignerDataElement.Attributes.Append(formDesignerId);
				XmlAttribute formDesignerVersion = xml.CreateAttribute("GeneratorVersion");
				formDesignerVersion.Value = GetGeneratorManager().Version.ToString();
				formDesignerDataElement.Attributes.Append(formDesignerVersion);
			}
			return xml.ToByteArray();
		}

		private bool SerializeDataTo(XmlElement dataElement, FormDesignerPart.SerializationFormat format)
		{
			if (dataElement != null)
			{
				// Relies on RootElement being set whenever a manager exists; the element is named
				// after the root's runtime type full name.
				XmlElement nodeElement = dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
				RootElement.ToXml(nodeElement, format);
				dataElement.AppendChild(nodeElement);
				return true;
			}
			return false;
		}

		protected override void DeserializeData(byte[] data)
		{
			XmlElement formDesignerDataElement = (XmlElement)XmlHelper.FromByteArray(data, null).SelectSingleNode("FormDesignerData");
			if (formDesignerDataElement == null)
			{
				GeneratorManagerGuid = null;
				return;
			}
			// Works on a copy in its own document so the version adapter can rewrite the XML
			// without touching the loaded data.
			XmlDocument tmp = new XmlDocument();
			tmp.AppendChild(tmp.ImportNode(formDesignerDataElement, true));
			if (formDesignerDataElement.GetAttributeNode("GeneratorId") == null)
			{
				GeneratorManagerGuid = null;
				return;
			}
			XmlAttribute formDesignerId = formDesignerDataElement.GetAttributeNode("GeneratorId");
			GeneratorManagerGuid = new Guid(formDesignerId.Value);
			Version currentVersion = (GeneratorManager as GeneratorManager).Version;
			XmlAttribute formDesignerVersion = formDesignerDataElement.GetAttributeNode("GeneratorVersion");
			// A fixed fallback version stands in when the stored data has no GeneratorVersion
			// attribute.
			Version upgradedFromVersion = (formDesignerVersion != null) ? new Version(formDesignerVersion.Value) : new Version("10.8.1.6");
			IFormDesignerVersionAdapter formDesignerVersionAdapter = GetGeneratorManager().GetVersionAdapter();
			// Upgrading runs only when the versions differ; with stored 1.2 and current 1.3 both
			// upgrade steps run, and with equal versions both are skipped.
			if (formDesignerVersionAdapter != null && upgradedFromVersion != currentVersion)
			{
				formDesignerVersionAdapter.UpgradeXml(tmp, upgradedFromVersion, currentVersion);
				// Reselects the element from the upgraded copy, since the original element does
				// not carry the adapter's changes.
				formDesignerDataElement = (XmlElement)tmp.SelectSingleNode("FormDesignerData");
			}
			DeserializeDataFrom(formDesignerDataElement, GeneratorManager, FormDesignerPart.SerializationFormat.Internal);
			if (formDesignerVersionAdapter != null && upgradedFromVersion != currentVersion)
			{
				// Data-level upgrades run after the tree is rebuilt because they act on the part's
				// live nodes.
				formDesignerVersionAdapter.UpgradeData(this, tmp, upgradedFromVersion, currentVersion, false);
			}
		}

		private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, FormDesignerPart.SerializationFormat format)
		{
			// Only the first child, the serialized root node, is read; an element without children
			// leaves the root unchanged and returns false.
			if (dataElement == null || dataElement.FirstChild == null)
			{
				return false;
			}
			// The model object cache stays open for the whole rebuild so lookups made while
			// reading nodes go through it.
			using (new ScopedModelObjectCache(CacheOptions.GetDeepestEntitiesCacheOptions(base.Model)))
			{
				XmlDocument nodeContainer = new XmlDocument();
				nodeContainer.AppendChild(nodeContainer.ImportNode((XmlElement)dataElement.FirstChild, true));
				XmlElement nodeElement = (XmlElement)nodeContainer.FirstChild;
				if (nodeElement != null)
				{
					List<string> oldProps = new List<string>();
					List<string> newProps = new List<string>();
					// A fresh root from the manager replaces any earlier tree before it is filled
					// from XML; the old and new property lists are not used afterwards.
					_RootNode = generatorManager.CreateRootNode(this);
					RootElement.FromXml(nodeElement, FormDesignerPart.SerializationFormat.Internal, ref oldProps, ref newProps, true);
					return true;
				}
			}
			return false;
		}

		public XPathNavigator CreateNavigator()
		{
			// XPath queries run over the designer node tree, starting at the root.
			return new FormDesignerXPathNavigator(RootElement);
		}

		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			return FormDesignerXPathNavigator.SelectSingleElement(this, xpath) as BaseDesignerNode;
		}
	}
}
