/*
 * Keeps a tree of designer nodes for a knowledge-base object part and turns it into XML bytes and
 * back, tied to one generator manager that is identified by a Guid. Saving writes a
 * FormDesignerData element that holds the root node's XML plus the generator's Guid and version.
 * Loading reads the Guid back, finds the manager through the loaded package and lets its version
 * adapter upgrade XML saved at another version. It then rebuilds the root node from that XML. The
 * Guid is the shared state: the GeneratorManager property, ShouldIgnorePart and both serialization
 * paths depend on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.XPath;

using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Entity;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Cache;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
		public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

		/// <summary>
		/// The list is created on first use, and Contains stops an object from being added twice.
		/// </summary>
		public void AddObjectToRemove(KBObject kbObject)
		{
			if (_ObjectsToRemove == null)
				_ObjectsToRemove = new BaseCollection<KBObject>();
			if (!_ObjectsToRemove.Contains(kbObject))
				_ObjectsToRemove.Add(kbObject);
		}
		/// <summary>
		/// This is null until AddObjectToRemove has run at least once, so callers must check for
		/// null; clearing empties the list but keeps it.
		/// </summary>
		public BaseCollection<KBObject> ObjectsToRemove
		{
			get { return _ObjectsToRemove; }
		}
		public void ClearObjetsToRemove()
		{
			if (_ObjectsToRemove != null)
				_ObjectsToRemove.Clear();
		}
		public void AddObjectToUpdateAfterSave(KBObject kbObject)
		{
			if (_ObjectsToUpdateAfterSave == null)
				_ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();
			if (!_ObjectsToUpdateAfterSave.Contains(kbObject))
				_ObjectsToUpdateAfterSave.Add(kbObject);
		}
		/// <summary>
		/// Like ObjectsToRemove, this stays null until the first AddObjectToUpdateAfterSave call.
		/// </summary>
		public BaseCollection<KBObject> ObjectsToUpdateAfterSave
		{
			get { return _ObjectsToUpdateAfterSave; }
		}
		public void ClearObjetsToUpdateAfterSave()
		{
			if (_ObjectsToUpdateAfterSave != null)
				_ObjectsToUpdateAfterSave.Clear();
		}

		internal Guid? GeneratorManagerGuid
		{
			get { return _GeneratormanagerGuid; }
			set { _GeneratormanagerGuid = value; }
		}
		public bool ShouldIgnorePart()
		{
			// The data is loaded first so that the answer reflects the GeneratorId that
			// DeserializeData read.
			ensureDataLoaded();
			return !this._GeneratormanagerGuid.HasValue;
		}

		public void ReleaseObject()
		{
			GeneratorManagerGuid = null;
			_RootNode = null;
			// A loaded part that is not already being purged or deleted is switched to Delete
			// mode.
			if (ObjectMode != BaseType.Mode.Purge && ObjectMode != Mode.Delete && IsLoaded)
			{
				ObjectMode = Mode.Delete;
			}
		}

		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			// The Guid must be set before CreateRoot, because GeneratorManager resolves the
			// manager through it. Any existing root and its nodes are replaced.
			GeneratorManagerGuid = generatorManager.Guid;
			this.SetModified(true);
			_RootNode = GeneratorManager.CreateRoot(this);
		}

		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
		{
			return GeneratorManager.GetSettingsProperties<TData>(Model);
		}

		internal GeneratorManager GetGeneratorManager()
		{
			return GeneratorManager as GeneratorManager;
		}

		public IGeneratorManager GeneratorManager
		{
			// The manager is looked up again on every read and is null when no Guid is set.
			get
			{
				if (GeneratorManagerGuid.HasValue)
					return this.GeneratorManagers.GetGeneratorManager(this.GeneratorManagerGuid.Value);
				return null;
			}
		}

		public IGeneratorManagers GeneratorManagers
		{
			get
			{
				// If the object found for the package Guid is not a Package, the cast gives null.
				return Engine.GetDesignTimeEnvironment().FindFullyLoaded(Package.Guid) as Package;
			}
		}

		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			// The part is marked as updated before the event fires, so handlers already see it as
			// modified.
			this.SetModified(Modification.Update, null);
			if (OnMetadataChange != null)
			{
				OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
			}
		}

		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			// The root comes first, followed by what NodesCollection adds; with no root the
			// collection is empty.
			BaseDesignerNodeCollection coll = new BaseDesignerNodeCollection();
			if (RootElement != null)
			{
				coll.Add(RootElement);
				RootElement.NodesCollection(ref coll, recursive);
			}
			return coll;
		}
		public override string Name
		{
			get
			{
				return "FormDesignerPart";
			}
		}

		public BaseDesignerRootNode RootElement
		{
			get { return _RootNode; }
		}

		protected override byte[] SerializeData()
		{
			XmlDocument document = new XmlDocument();
			// With no generator the document stays empty, and DeserializeData reads that back as a
			// part with no generator.
			if (GeneratorManager != null)
			{
				XmlElement dataElement = document.CreateElement("FormDesignerData");
				this.SerializeDataTo(dataElement, SerializationFormat.Internal);
				document.AppendChild(dataElement);

				XmlAttribute generatorIDAttr = (XmlAttribute)document.CreateAttribute("GeneratorId");
				generatorIDAttr.AppendValue(this.GeneratorManager.Guid.ToString("D"));
				dataElement.SetAttributeNode(generatorIDAttr);

				XmlAttribute generatorVersion = (XmlAttribute)document.CreateAttribute("GeneratorVersion");
				generatorVersion.AppendValue(this.GetGeneratorManager().Version.ToString());
				dataElement.SetAttributeNode(generatorVersion);
			}

			return document.ToBytes();
		}
		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			if (dataElement != null)
			{
				// The child element is named after the root node's full type name, and
				// EnsureAssembly is given the same name. The method returns false only when
				// dataElement is null.
				XmlElement rootElement = dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
				this.GeneratorManager.EnsureAssembly(RootElement.GetType().FullName);
				this.RootElement.ToXml(rootElement, format);
				dataElement.AppendChild(rootElement);
				return true;
			}
			return false;
		}
		protected override void DeserializeData(byte[] data)
		{
			// A part saved with no generator has no FormDesignerData element (or one with no
			// GeneratorId), so it loads with no generator and ShouldIgnorePart returns true.
			XmlElement dataElement = data.ToXml().GetSingleElement("FormDesignerData");
			if (dataElement == null)
			{
				GeneratorManagerGuid = null;
				return;
			}
			// The element is copied into its own document so the version adapter can rewrite the
			// copy; after an upgrade, dataElement is fetched again from that copy.
			XmlDocument document = new XmlDocument();
			document.AppendChild(document.ImportNode(dataElement, true));
			if (dataElement.GetSingleAttribute("GeneratorId") == null)
			{
				GeneratorManagerGuid = null;
				return;
			}
			XmlAttribute generatorIDAttr = (XmlAttribute)dataElement.GetSingleAttribute("GeneratorId");
			// The Guid is set here first because GetGeneratorManager resolves the manager through
			// it.
			GeneratorManagerGuid = new Guid(generatorIDAttr.InnerText);
			Version generatorVersion = GetGeneratorManager().Version;
			var generatorVersionAttr = (XmlAttribute)dataElement.GetSingleAttribute("GeneratorVersion");
			Version partMetadataVersion = null;
			// Data saved without a GeneratorVersion attribute is given a fixed baseline version,
			// so the adapter upgrades it from there.
			if (generatorVersionAttr == null)
				partMetadataVersion = new Version("10.8.1.6");
			else
				partMetadataVersion = new Version(generatorVersionAttr.InnerText);

			var versionAdapter = GetGeneratorManager().GetVersionAdapter();
			// Adaptation runs only when there is an adapter and the versions differ. For example,
			// a part saved at 1.0 and loaded by a 1.1 generator has its XML upgraded before any
			// node is built, while a part saved at 1.1 is used as stored.
			if (versionAdapter != null && partMetadataVersion != generatorVersion)
			{
				versionAdapter.LatestMetadataVersion(document, partMetadataVersion, generatorVersion);
				dataElement = (XmlElement)document.GetSingleElement("FormDesignerData");
			}

			this.DeserializeDataFrom(dataElement, this.GeneratorManager, SerializationFormat.Internal);
			// After the tree has been built from the upgraded XML, the adapter applies the same
			// version change to the part itself.
			if (versionAdapter != null && partMetadataVersion != generatorVersion)
				versionAdapter.ChangeMetadataVersionToPackage(this, document, partMetadataVersion, generatorVersion, false);
		}
		private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			if (dataElement != null)
			{
				// Only the first child element is used, and it is copied into a new document. The
				// scoped model cache lives only while the tree is being read.
				if (dataElement.GetSingleElement() != null)
				{
					using (ScopedModelObjectCache cache = new ScopedModelObjectCache(Model.CacheOptions))
					{
						XmlDocument doc = new XmlDocument();
						doc.AppendChild(doc.ImportNode((XmlElement)dataElement.GetSingleElement(), true));
						XmlElement rootElement = (XmlElement)doc.GetSingleElement();
						if (rootElement != null)
						{
							// The visited-node lists start empty on every load and are passed by
							// reference through the whole FromXml walk.
							List<String> visitedNodes = new List<String>();
							List<String> visitedNodesExcluded = new List<String>();
							// A fresh root replaces any earlier tree before it is filled from XML.
							_RootNode = generatorManager.CreateRoot(this);
							RootElement.FromXml(rootElement, SerializationFormat.Internal, ref visitedNodes, ref visitedNodesExcluded, true);
							return true;
						}
					}
				}
			}
			return false;
		}

		public XPathNavigator CreateNavigator()
		{
			// The navigator walks the designer node tree from RootElement.
			return new FormDesignerXPathNavigator(RootElement);
		}

		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			// This returns null when the XPath matches no node.
			return this.SelectElements(xpath).FirstOrDefault();
		}
	}
}
