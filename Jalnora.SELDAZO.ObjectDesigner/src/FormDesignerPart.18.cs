/*
 * Keeps a designer node tree for a KB object and saves it to and loads it from XML. The tree's
 * root node comes from a generator manager, found by GUID through the package's
 * IGeneratorManagers. GeneratorManagerGuid is the shared state: while it is null, GeneratorManager
 * returns null, ShouldIgnorePart returns true and SerializeData writes an empty document. Loading
 * reads the GUID and the saved generator version, lets the version interop upgrade older data
 * before the root node is rebuilt, and then syncs virtual nodes. The part also keeps two lists of
 * KB objects, with no duplicates, for removal and for update after save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.IO;
using Artech.Common.WorkWithPlatform;
using Artech.Common.Xml;
using Artech.Genexus.Common.Objects;

using LanviRa.StructuresUtility;

using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Artech.Common.Collections;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings.Builder;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes.Metadata;
using Jalnora.SELDAZO.Common.Model;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, 
										IXPathNavigable,
										IOptionalPart,
										ISource
	{
		public event EventHandler<OnMetadataChangeEventArgs> OnMetadataChange;
		public event EventHandler<UserMethodCustomizationEventArgs> OnBeforeSaveUserMethod;

		public FormDesignerPart(KBObject kbObject, Guid generatorGuid):
			this(kbObject)
		{
			// Runs after the chained single-argument constructor, so the part is already bound to
			// its KB object when GeneratorManagers resolves the manager.
			SetGeneratorManager(GeneratorManagers.GetGeneratorManager(generatorGuid));
		}

		/// <summary>
		/// The list is created on first use, and a KB object that is already in it is not added
		/// again.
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
		/// Returns null until AddObjectToRemove has been called once; after a clear it is an empty
		/// collection.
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

		public void AddObjectToUpdateAfterSave(KBObject kBObject)
		{
			if (_ObjectsToUpdateAfterSave == null)
				_ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();

			if (_ObjectsToUpdateAfterSave.Contains(kBObject))
				return;

			_ObjectsToUpdateAfterSave.Add(kBObject);
		}
		/// <summary>
		/// Returns null until AddObjectToUpdateAfterSave has been called once.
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


		internal Guid? GeneratorManagerGuid{ get; set;}

		/// <summary>
		/// Calls Load first so the GUID reflects the stored data; data with no FormDesignerData
		/// element or no GeneratorId attribute leaves it null.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			Load();

			return !GeneratorManagerGuid.HasValue;
		}

		/// <summary>
		/// Clearing the GUID and root node before reloading means GeneratorManager returns null
		/// until a load sets the GUID again.
		/// </summary>
		public void ReleaseObject()
		{
			GeneratorManagerGuid = null;
			_RootNode = default(BaseDesignerRootNode);
			Load(Mode.ReleaseData);
			EnsureLoaded();

		}

		/// <summary>
		/// Loading first means stored data is read before the new GUID and a freshly created root
		/// node replace it, so existing nodes are dropped.
		/// </summary>
		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			Load();
			GeneratorManagerGuid = generatorManager.AssertNotNull().GUID;
			_RootNode = (BaseDesignerRootNode)this.GeneratorManager.CreateRootNode(this);
		}

		/// <summary>
		/// Needs a generator manager; with no GUID set, GeneratorManager is null and this call
		/// throws NullReferenceException.
		/// </summary>
		public TData GetSettingsProperties<TData>()
            where TData : BaseDesignerNodeSettings
		{
			return this.GeneratorManager.GetSettingsProperties<TData>(Model);
		}

		/// <summary>
		/// Returns null when the manager is not the concrete GeneratorManager type.
		/// </summary>
		internal GeneratorManager GetGeneratorManager()
		{
			return this.GeneratorManager as GeneratorManager;
		}
		/// <summary>
		/// Resolved again from the GUID on every access rather than cached.
		/// </summary>
		public IGeneratorManager GeneratorManager
		{
            get
            {
                return GeneratorManagerGuid.HasValue 
                                    ? GeneratorManagers.GetGeneratorManager(GeneratorManagerGuid.Value)
									: null;
			}
		}

		public IGeneratorManagers GeneratorManagers
		{
			get { return (Patterns as Package).AssertNotNull().Packages.FindPackage<IGeneratorManagers>(); }
		}

		#region OnMetadataChange Event

		internal void OnMetadataChanged(Commands.IFormDesignerOperation operation)
		{
			// The model is marked as modified before subscribers are notified, so handlers already
			// see it as changed.
			Model.Modified = Udm.Framework.Entity.Modification.Logical;

			if (OnMetadataChange != null)
				OnMetadataChange(this, new OnMetadataChangeEventArgs(this, operation));
		}
		#endregion OnMetadataChange Event

		#region Node management
		/// <summary>
		/// The root comes first and its descendants follow; with no root the collection is empty.
		/// </summary>
		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			BaseDesignerNodeCollection nodeCollection = new BaseDesignerNodeCollection();

			if (RootElement != null)
			{
				nodeCollection.Add(RootElement);
				RootElement.NodesCollection(ref nodeCollection, recursive);
			}

			return nodeCollection;
		}


		#endregion Node management

		public override string Name { get { return "FormDesignerPart"; } }

		public BaseDesignerRootNode RootElement { get { return _RootNode; } }

		#region Serialization
		protected override byte[] SerializeData()
		{
			XmlDocument xmlDocument = new XmlDocument();

			// With no generator manager the blob holds an empty document, which DeserializeData
			// reads back as a null GUID.
			if (GeneratorManager == null) return xmlDocument.ToBlob();

			XmlElement formDesignerDataElement = (XmlElement)xmlDocument.CreateElement("FormDesignerData");
			SerializeDataTo(formDesignerDataElement, SerializationFormat.Internal);
			xmlDocument.AppendChild(formDesignerDataElement);

			XmlAttribute generatorIdAttr = (XmlAttribute)xmlDocument.CreateAttribute("GeneratorId");
			generatorIdAttr.Value = GeneratorManager.GUID.ToString("D");
			formDesignerDataElement.Attributes.Append(generatorIdAttr);

			XmlAttribute generatorVersionAttr = (XmlAttribute)xmlDocument.CreateAttribute("GeneratorVersion");
			generatorVersionAttr.Value = GetGeneratorManager().Version.ToString();
			formDesignerDataElement.Attributes.Append(generatorVersionAttr);

			return xmlDocument.ToBlob();
		}

		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			if (dataElement == null) return false;

			// Needs a non-null RootElement. This element must be the only child, because
			// DeserializeDataFrom reads just FirstChild.
			XmlElement nodeDataXmlElement = dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
			dataElement.AppendChild(nodeDataXmlElement);
			RootElement.ToXml(nodeDataXmlElement, format);

			return true;
		}

		protected override void DeserializeData(byte[] data)
		{
			// Searches only the document's top-level elements for FormDesignerData.
			XmlElement formDesignerDataElement = XMLUtil.LoadXml(data).ChildNodes.OfType<XmlElement>().Where(o => o.Name == "FormDesignerData").FirstOrDefault();
			if (formDesignerDataElement == null)
			{
				GeneratorManagerGuid = null;
				return;
			}

			// The copy is the document the upgrade may rewrite. Without an upgrade, the original
			// element is used from then on.
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.AppendChild(xmlDocument.ImportNode(formDesignerDataElement, true));

			XmlAttribute generatorIdAttr = formDesignerDataElement.Attributes["GeneratorId"];
			if (generatorIdAttr == null)
			{
				GeneratorManagerGuid = null;
				return;
			}

			// A GeneratorId value that is not a valid GUID makes the Guid constructor throw
			// FormatException.
			GeneratorManagerGuid = new Guid(generatorIdAttr.Value);
			Version generatorVersion = (GeneratorManager as GeneratorManager).Version;

			Version dataGeneratorVersion;
			XmlAttribute generatorVersionAttr = formDesignerDataElement.Attributes["GeneratorVersion"];
			// Data with no version attribute is taken as the fixed version in this branch, so it
			// is upgraded whenever the current generator is newer.
			if (generatorVersionAttr == null) //Framework 10.8.1.6 Case.
			{
				dataGeneratorVersion = new Version("10.8.1.6");
			}
			else
			{
				dataGeneratorVersion = new Version((string)generatorVersionAttr.Value);
			}

			var formDesignerVersionInterop = GetGeneratorManager().GetFormDesignerVersionInterop();
			// Upgrades only when an interop exists and the data is older; data with an equal or
			// newer version loads unchanged.
			if (formDesignerVersionInterop != null && dataGeneratorVersion < generatorVersion)
			{
				formDesignerVersionInterop.UpgradeDesignerData(xmlDocument, dataGeneratorVersion, generatorVersion, KBObject);
				// Searches the upgraded copy again, because the upgrade may have replaced the
				// element.
				formDesignerDataElement = xmlDocument.ChildNodes.OfType<XmlElement>().Where(o => o.Name == "FormDesignerData").FirstOrDefault();
			}

			DeserializeDataFrom(formDesignerDataElement, GeneratorManager, SerializationFormat.Internal);

			// Runs after DeserializeDataFrom because the sync works on the rebuilt root node,
			// under the same condition as the upgrade.
			if (formDesignerVersionInterop != null && dataGeneratorVersion < generatorVersion)
			{
				formDesignerVersionInterop.SyncDesignerVirtualNodesPre(
												this,
												xmlDocument,
												dataGeneratorVersion,
												generatorVersion,
												false);
			}
		}

		/// <summary>
		/// Returns false and keeps the current root when the element is null or has no child.
		/// Otherwise it replaces the root with a new tree built by the given manager.
		/// </summary>
		public bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			if (dataElement != null && dataElement.FirstChild != null)
			{
				using (ScopedModelObjectCache cache = new ScopedModelObjectCache(this.GetKnowledgeBase().GetService<ICacheContext>().Options))
				{
					XmlDocument doc = new XmlDocument();
					// Only the first child, the element written by SerializeDataTo, is copied into
					// its own document.
					doc.AppendChild(doc.ImportNode((XmlElement)dataElement.FirstChild, true));
					XmlElement editionNode = (XmlElement)doc.FirstChild;

					if (editionNode != null)
					{
						List<String> errors;
						List<String> errorList;

						errors = new List<String>();
						errorList = new List<String>();

						// A fresh root from the generator manager is filled by FromXml inside the
						// cache scope.
						_RootNode = (BaseDesignerRootNode)generatorManager.CreateRootNode(this);
						RootElement.FromXml(editionNode, format, ref errors, ref errorList, true);

						return true;
					}
				}
			}
			return false;
		}

		#endregion Serialization

		
		#region ISource Members

		public XPathNavigator CreateNavigator()
		{
			// The navigator walks the current root node tree.
			return new FormDesignerXPathNavigator(RootElement);
		}

		#region IXPathNavigable Members

		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			// Evaluates the XPath on a new navigator and returns the first matching node as a
			// designer node.
			return CreateNavigator().SelectSingleNode(xpath).As<BaseDesignerNode>();
		}
		#endregion
		#endregion
	}
}
