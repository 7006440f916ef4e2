/*
 * Holds the designer tree of a knowledge-base object, bound to a generator manager chosen by Guid.
 * That Guid is the state most members depend on. GeneratorManager looks it up in the package's
 * managers, SerializeData stores it alongside the tree, and DeserializeData reads it back,
 * adapting older data both before and after the tree is rebuilt. Callers can queue objects to
 * remove or to update after save, query nodes by XPath, and subscribe to metadata changes.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Jalnora.Udm.Framework.Entity;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.Architecture.Common.Cache;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description="Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// Raised by OnMetadataChanged, after the part has been marked dirty.
		/// </summary>
		public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
		public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

		/// <summary>
		/// Chains to the single-argument constructor, then binds the manager found by Guid in the
		/// package's managers, which also builds a fresh root node.
		/// </summary>
		public FormDesignerPart(KBObject kbObject, Guid generatorGuid)
			: this(kbObject)
		{
			SetGeneratorManager(GeneratorManagers[generatorGuid]);
		}

		/// <summary>
		/// The collection is created on first use, and an object already present (by Contains) is
		/// skipped, so each object is queued once.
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
		/// Null until the first AddObjectToRemove call; clearing empties the collection but keeps
		/// it non-null.
		/// </summary>
		public BaseCollection<KBObject> ObjectsToRemove
		{
			get
			{
				return _ObjectsToRemove;
			}
		}

		public void ClearObjetsToRemove()
		{
			if (_ObjectsToRemove != null)
				_ObjectsToRemove.Clear();
		}

		/// <summary>
		/// Follows the same lazy-create and skip-duplicates pattern as AddObjectToRemove.
		/// </summary>
		public void AddObjectToUpdateAfterSave(KBObject kBObject)
		{
			if (_ObjectsToUpdateAfterSave == null)
				_ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();
			if (_ObjectsToUpdateAfterSave.Contains(kBObject))
				return;

			_ObjectsToUpdateAfterSave.Add(kBObject);
		}

		/// <summary>
		/// Null until the first AddObjectToUpdateAfterSave call.
		/// </summary>
		public BaseCollection<KBObject> ObjectsToUpdateAfterSave
		{
			get
			{
				return _ObjectsToUpdateAfterSave;
			}
		}

		public void ClearObjetsToUpdateAfterSave()
		{
			if (_ObjectsToUpdateAfterSave != null)
				_ObjectsToUpdateAfterSave.Clear();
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

		/// <summary>
		/// Loads the part first so the Guid reflects stored data; a part deserialized without
		/// FormDesignerData or GeneratorId has no Guid and is reported as ignorable.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			this.LoadAll();
			return !_GeneratormanagerGuid.HasValue;
		}

		/// <summary>
		/// Completes loading before clearing, then drops the tree and the generator binding and
		/// marks the part unchanged so the release is not counted as an edit.
		/// </summary>
		public void ReleaseObject()
		{
			LoadAll();

			_RootNode = null;
			_GeneratormanagerGuid = new Guid?();
			base.SetUnchanged();
		}

		/// <summary>
		/// The Guid must be set before LoadAll and CreateRootElement, because GeneratorManager
		/// resolves from it; any root present afterwards is replaced by a new one.
		/// </summary>
		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			this.GeneratorManagerGuid = new Guid?(generatorManager.Guid);
			this.LoadAll(true);
			this._RootNode = (BaseDesignerRootNode)this.GeneratorManager.CreateRootElement(this);
		}

		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
		{
			return this.GeneratorManager.GetSettingsProperties<TData>(this.Model);
		}

		/// <summary>
		/// Returns null when no Guid is set or the manager is not the concrete GeneratorManager
		/// type.
		/// </summary>
		internal Jalnora.SELDAZO.ObjectDesigner.Managers.GeneratorManager GetGeneratorManager()
		{
			return GeneratorManager as GeneratorManager;
		}
		/// <summary>
		/// Null when no Guid is set; otherwise each access looks the manager up again in the
		/// package's managers.
		/// </summary>
		public IGeneratorManager GeneratorManager
		{
			get
			{
				if (GeneratorManagerGuid == null)
					return null;

				return GeneratorManagers[GeneratorManagerGuid.Value];
			}
		}

		public IGeneratorManagers GeneratorManagers
		{
			get
			{
				return this.KBObject.Package.GetGeneratorManagers();
			}
		}

		/// <summary>
		/// Marks the part dirty before notifying, so handlers already see it as changed.
		/// </summary>
		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			base.SetDirty();
			if (OnMetadataChange != null)
				OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
		}


		/// <summary>
		/// The root comes first, followed by the nodes it adds, with recursive passed through; with
		/// no root the collection is empty.
		/// </summary>
		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
            BaseDesignerNodeCollection result = new BaseDesignerNodeCollection();
            if (this.RootElement != null)
            {
                result.Add(RootElement);
                RootElement.NodesCollection(ref result, recursive);
            }
			return result;
		}
		public override string Name
		{ 
			get { return "FormDesignerPart"; }
		}
	
		public BaseDesignerRootNode RootElement
		{
			get
			{
				return this._RootNode;
			}
		}
		
		/// <summary>
		/// Without a generator manager only an empty document is returned, so no tree is stored.
		/// Otherwise the tree goes under FormDesignerData with GeneratorId (the Guid in "D" format)
		/// and GeneratorVersion attributes, which DeserializeData reads back.
		/// </summary>
		protected override byte[] SerializeData()
		{
			XmlDocument xmlDocument = new XmlDocument();
			if (GeneratorManager != null)
			{
				XmlElement itemOf = xmlDocument.CreateElement("FormDesignerData");
				this.SerializeDataTo(itemOf, FormDesignerPart.SerializationFormat.Internal);
				xmlDocument.AppendChild(itemOf);
				XmlAttribute xmlAttribute = xmlDocument.CreateAttribute("GeneratorId");
				xmlAttribute.Value = this.GeneratorManager.Guid.ToString("D");
				itemOf.Attributes.Append(xmlAttribute);
				XmlAttribute xmlAttribute1 = xmlDocument.CreateAttribute("GeneratorVersion");
				xmlAttribute1.Value = this.GetGeneratorManager().GeneratorVersion.ToString();
				itemOf.Attributes.Append(xmlAttribute1);
			}
			return xmlDocument.ToByteArray();
		}
		
		/// <summary>
		/// The root's XML goes in a child element named after the root's runtime type full name,
		/// and the manager serializes settings under that same name. DeserializeDataFrom reads only
		/// the first child, so there is one root per data element.
		/// </summary>
		private bool SerializeDataTo(XmlElement dataElement, FormDesignerPart.SerializationFormat format)
		{
			XmlElement xmlElement;
			if (dataElement == null)
			{
				return false;
			}
			xmlElement = dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
			GeneratorManager.SerializeSettings(RootElement.GetType().FullName);
			this.RootElement.ToXml(xmlElement, format);
			dataElement.AppendChild(xmlElement);
			return true;
		}
		
		/// <summary>
		/// When FormDesignerData or GeneratorId is missing, the part is left with no generator,
		/// which ShouldIgnorePart reports.
		/// </summary>
		protected override void DeserializeData(byte[] data)
		{
			XmlElement itemOf = (XmlElement)(new XmlDocument()).FromByteArray(data, null)["FormDesignerData"];
			if (itemOf == null)
			{
				this.GeneratorManagerGuid = new Guid?();
				return;
			}
			// The data is copied into a separate document so the adapter can rewrite it.
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.AppendChild(xmlDocument.ImportNode(itemOf, true));
			if (itemOf.Attributes["GeneratorId"] == null)
			{
				this.GeneratorManagerGuid = new Guid?();
				return;
			}
			XmlAttribute item = (XmlAttribute)itemOf.Attributes["GeneratorId"];
			this.GeneratorManagerGuid = new Guid?(new Guid((string)item.Value));
			System.Version generatorVersion = (this.GeneratorManager as Jalnora.SELDAZO.ObjectDesigner.Managers.GeneratorManager).GeneratorVersion;
			XmlAttribute xmlAttribute = (XmlAttribute)itemOf.Attributes["GeneratorVersion"];
			// Data without a GeneratorVersion attribute is treated as the fixed version given
			// here.
			System.Version version = (xmlAttribute != null ? new System.Version(xmlAttribute.Value) : new System.Version("10.8.1.6"));
			Jalnora.SELDAZO.ObjectDesigner.Interop.IFormDesignerVersionAdapter formDesignerVersionAdapter = (Jalnora.SELDAZO.ObjectDesigner.Interop.IFormDesignerVersionAdapter)this.GetGeneratorManager();
			// Adaptation runs only when the stored version is older. For example, stored 1.0
			// against generator 2.0: the XML is adapted, itemOf is re-read from the adapted
			// document, the tree is built, and then the second overload adapts the built part.
			if (formDesignerVersionAdapter != null && version < generatorVersion)
			{
				formDesignerVersionAdapter.AdaptFormDesigner(xmlDocument, version, generatorVersion, this.KBObject);
				itemOf = (XmlElement)xmlDocument["FormDesignerData"];
			}
			this.DeserializeDataFrom(itemOf, this.GeneratorManager, FormDesignerPart.SerializationFormat.Internal);
			if (formDesignerVersionAdapter != null && version < generatorVersion)
			{
				formDesignerVersionAdapter.AdaptFormDesigner(this, xmlDocument, version, generatorVersion, false);
			}
		}
		
		/// <summary>
		/// Only the first child of dataElement is used, imported into a fresh document, and a new
		/// root is built from it inside a scoped model object cache. Returns false when the element
		/// is null or has no children, leaving the existing root untouched.
		/// </summary>
		public bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, FormDesignerPart.SerializationFormat format)
		{
			if (dataElement != null && dataElement.FirstChild != null)
			{
				using (new ScopedModelObjectCache(CacheOptions.EvaluateCrossBlockObjectsInAdvance | CacheOptions.DisableRandomLoad))
				{
					XmlDocument xmlDocument = new XmlDocument();
					xmlDocument.AppendChild(xmlDocument.ImportNode((XmlElement)dataElement.FirstChild, true));
					XmlElement itemOf = (XmlElement)xmlDocument.FirstChild;
					if (itemOf != null)
					{
						List<string> strs = new List<string>();
						List<string> strs1 = new List<string>();
						this._RootNode = (BaseDesignerRootNode)generatorManager.CreateRootElement((FormDesignerPart)this);
						this.RootElement.FromXml(itemOf, FormDesignerPart.SerializationFormat.Internal, ref strs, ref strs1, true);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The navigator walks the current root, which is null if no tree has been built.
		/// </summary>
		public System.Xml.XPath.XPathNavigator CreateNavigator()
		{
			return new FormDesignerXPathNavigator(RootElement);
		}

		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		/// <summary>
		/// Returns the first match, or null when nothing matches.
		/// </summary>
		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			return this.SelectElements(xpath).FirstOrDefault();
		}
	}
}
