/*
 * Keeps a designer node tree for a knowledge-base object, tied to a generator manager identified
 * only by a stored Guid, and persists it as UTF-8 XML. The Guid is the central state:
 * GeneratorManager resolves it through the package on every access, ShouldIgnorePart and
 * serialization treat a null Guid as "no designer", and SetGeneratorManager must run before the
 * root node exists. Loading reads the Guid and saved version from the XML, lets the manager's
 * version adapter rewrite the XML and then the rebuilt part, and replaces the root node with a
 * freshly created default filled from the XML. The part also collects distinct objects to remove
 * or update after saving, and exposes XPath queries over the tree.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Wrappers;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Jalnora.SELDAZO.ObjectDesigner.Sessions;
using Artech.Common.Helpers.Object;
using Artech.Common;
using Artech.Udm.Framework.Entity;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Architecture.BL.Framework.Services;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
		public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

		/// <summary>
		/// Null means no generator is bound, so GeneratorManager returns null and ShouldIgnorePart
		/// returns true.
		/// </summary>
		internal Guid? GeneratorManagerGuid
		{
			get { return _GeneratormanagerGuid; }
			set { _GeneratormanagerGuid = value; }
		}

		#region constructors
		/// <summary>
		/// Chains to the single-argument constructor, then binds the generator, which also replaces
		/// any root node with the generator's default one.
		/// </summary>
		public FormDesignerPart(KBObject kbObject, Guid generatorGuid)
			: this(kbObject)
		{
			this.SetGeneratorManager(GeneratorManagers.Get(generatorGuid));
		}
		#endregion
		#region API

		/// <summary>
		/// Created on first use; Contains keeps each object in the list only once.
		/// </summary>
		public void AddObjectToRemove(KBObject kBObject)
		{
			if (_ObjectsToRemove == null)
				_ObjectsToRemove = new BaseCollection<KBObject>();
			if (!_ObjectsToRemove.Contains(kBObject))
				_ObjectsToRemove.Add(kBObject);
		}

		/// <summary>
		/// Returns null until an object has been added; the Clear methods empty the list but keep
		/// it.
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

		public bool ShouldIgnorePart()
		{
			return ((this.GeneratorManagerGuid.HasValue == false));
		}

		/// <summary>
		/// After this GeneratorManager returns null, and SerializeData writes an empty document
		/// until a generator is set again.
		/// </summary>
		public void ReleaseObject()
		{
			_RootNode = null;
			GeneratorManagerGuid = null;
			ChangeState(Mode.SEALED);
			Reset();
		}

		/// <summary>
		/// The Guid must be stored first, because CreateDefaultRootNode is reached through the
		/// GeneratorManager property, which resolves that Guid. Any existing tree is discarded.
		/// </summary>
		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			GeneratorManagerGuid = generatorManager.Guid;
			_Modified = true;
			_RootNode = (BaseDesignerRootNode)GeneratorManager.CreateDefaultRootNode(this);
		}

		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
		{
			return GeneratorManager.GetSettingsProperties<TData>(this.Model);
		}

		/// <summary>
		/// Yields null when the resolved manager is not the concrete GeneratorManager type;
		/// SerializeData and DeserializeData dereference it directly.
		/// </summary>
		internal GeneratorManager GetGeneratorManager()
		{
			return this.GeneratorManager as GeneratorManager;
		}

		public IGeneratorManager GeneratorManager
		{
			get
			{
				// Not cached: each access looks the manager up again through the package found in
				// the KB.
				if (this.GeneratorManagerGuid != null)
				{
					return GeneratorManagers.Get((Guid)this.GeneratorManagerGuid);
				}
				return null;
			}
		}

		public IGeneratorManagers GeneratorManagers
		{
			get { return (IGeneratorManagers)(this.KB.FindObject(Package.Guid) as Package); }
		}

		/// <summary>
		/// Saves before raising the event, so handlers observe the stored state.
		/// </summary>
		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			SaveIfNeed(Modification.Save, null);
			if (OnMetadataChange != null)
			{
				OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
			}
		}

		/// <summary>
		/// Root comes first, then the nodes the root adds itself; with no root the result is an
		/// empty collection.
		/// </summary>
		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			BaseDesignerNodeCollection list = new BaseDesignerNodeCollection();
			if (this.RootElement != null)
			{
				list.Add(this.RootElement);
				this.RootElement.NodesCollection(ref list, recursive);
			}

			return list;
		}

		#endregion

		#region Properties

		public override string Name
		{
			get { return "FormDesignerPart"; }
		}

		public BaseDesignerRootNode RootElement
		{
			get { return _RootNode; }
		}
		#endregion
		#region Serialization / Deserialization 

		/// <summary>
		/// With no generator the document stays empty, so the bytes are empty; DeserializeData then
		/// skips loading and leaves the Guid null.
		/// </summary>
		protected override byte[] SerializeData()
		{
			XmlDocument doc = new XmlDocument();

			if (GeneratorManager != null)
			{
				XmlElement formElement = doc.CreateElement("FormDesignerData");
				SerializeDataTo(formElement, SerializationFormat.Internal);
				doc.AppendChild(formElement);

				// GeneratorId and GeneratorVersion let DeserializeData pick the manager and decide
				// whether the stored data needs adapting.
				XmlAttribute attrGeneratorId = doc.CreateAttribute("GeneratorId");
				attrGeneratorId.Value = this.GeneratorManager.Guid.ToString("D");
				formElement.Attributes.Append(attrGeneratorId);

				XmlAttribute attrGeneratorVersion = doc.CreateAttribute("GeneratorVersion");
				attrGeneratorVersion.Value = this.GetGeneratorManager().Version.ToString();
				formElement.Attributes.Append(attrGeneratorVersion);
			}

			return Encoding.UTF8.GetBytes(doc.OuterXml);
		}

		/// <summary>
		/// The child element is named after the root node's runtime type. The manager's modify
		/// state for that type is cleaned before the tree is written. Returns false only for a null
		/// element and needs a non-null RootElement.
		/// </summary>
		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			if (dataElement != null)
			{
				XmlElement rootElement;
				rootElement = dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);

				this.GeneratorManager.CleanModifyStateForType(RootElement.GetType().FullName);
				RootElement.ToXml(rootElement, format);
				dataElement.AppendChild(rootElement);

				return true;
			}
			return false;
		}

		protected override void DeserializeData(byte[] data)
		{
			XmlElement designerElement;
			XmlAttribute attrGeneratorId = null;
			XmlAttribute attrGeneratorVersion = null;

			XmlDocument dataDoc = new XmlDocument();
			string xml = Encoding.UTF8.GetString(data);
			if (!string.IsNullOrEmpty(xml))
				dataDoc.LoadXml(xml);
			// Missing data or a missing GeneratorId leaves the part unbound instead of failing.
			designerElement = (XmlElement)dataDoc.SelectSingleNode("FormDesignerData");
			if (designerElement == null)
			{
				GeneratorManagerGuid = null;
				return;
			}

			// A separate copy gives the adapter its own document to rewrite. The element is
			// selected again from that copy only when adaptation ran.
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.ImportNode(designerElement, true));

			if (designerElement.GetAttributeNode("GeneratorId") == null)
			{
				GeneratorManagerGuid = null;
				return;
			}

			attrGeneratorId = designerElement.GetAttributeNode("GeneratorId");
			GeneratorManagerGuid = new Guid(attrGeneratorId.Value);
			Version generatorVersion = this.GetGeneratorManager().Version;

			attrGeneratorVersion = designerElement.GetAttributeNode("GeneratorVersion");
			// Data saved without a version attribute is treated as a fixed baseline version.
			Version designerVersion = attrGeneratorVersion != null ? new Version(attrGeneratorVersion.Value) : new Version("10.8.1.6");

			IFormDesignerVersionAdapter adapter = this.GetGeneratorManager().GetFormDesignerVersionAdapter();
			// Adaptation runs in two passes, and only when the versions differ by value. For
			// stored 1.0 and generator 2.0, the XML is rewritten before loading and the loaded
			// part is adjusted afterwards. For equal versions, or with no adapter, the XML is
			// loaded as stored.
			if ((adapter != null) && (designerVersion != generatorVersion))
			{
				adapter.AdaptFormDesignerData(doc, designerVersion, generatorVersion);
				designerElement = (XmlElement)doc.SelectSingleNode("FormDesignerData");
			}

			DeserializeDataFrom(designerElement, this.GeneratorManager, SerializationFormat.Internal);

			if ((adapter != null) && (designerVersion != generatorVersion))
			{
				adapter.AdaptFormDesignerData(this, doc, designerVersion, generatorVersion, false);
			}
		}

		/// <summary>
		/// Uses only the first child of the data element as the serialized root node. It is
		/// imported into its own document inside a model-object cache scope that ends with the
		/// method.
		/// </summary>
		private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			if (dataElement != null && dataElement.FirstChild != null)
			{
				using (ScopedModelObjectCache scope = new ScopedModelObjectCache(new CacheOptions(this.GetModelContext())))
				{
					XmlDocument rootDoc = new XmlDocument();
					rootDoc.AppendChild(rootDoc.ImportNode((XmlElement)dataElement.FirstChild, true));
					XmlElement importedElement = (XmlElement)rootDoc.FirstChild;

					if (importedElement != null)
					{
						List<string> objectsIdsToRemove = new List<string>();
						List<string> objectsErrors = new List<string>();

						// A fresh default root from the given manager replaces the current tree
						// before FromXml fills it.
						_RootNode = (BaseDesignerRootNode)generatorManager.CreateDefaultRootNode(this);
						RootElement.FromXml(importedElement, SerializationFormat.Internal, ref objectsIdsToRemove, ref objectsErrors, true);

						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Navigation and the two select methods all query the tree below RootElement.
		/// </summary>
		public XPathNavigator CreateNavigator()
		{
			return new FormDesignerXPathNavigator(RootElement);
		}

		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			return FormDesignerXPathNavigator.SelectSingleElement(this, xpath);
		}

		#endregion
	}
}
