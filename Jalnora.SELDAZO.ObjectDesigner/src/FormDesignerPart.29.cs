/*
 * Holds a designer part for a knowledge-base object: a tree of designer nodes under one root node,
 * bound to a generator manager through a nullable guid. The manager is looked up again on each use
 * from the package's managers by that guid, so a null guid leaves the part with no manager and
 * marks it to be ignored. Saving writes the root node under a FormDesignerData element with
 * generator id and version attributes. Loading reads these back and, when the stored version
 * differs from the current one, lets the manager's version adapter rewrite the XML before the tree
 * is rebuilt and adjust the part afterwards. Two collections, created on first add, gather objects
 * to remove and objects to update after saving.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Runtime.InteropServices;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Cache;

using Artech.Common.Collections;

using Artech.Udm.Framework;
using Artech.Udm.Framework.Entity;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		//Constructors
		public FormDesignerPart(KBObject kbObject, Guid generatorGuid) : this(kbObject)
		{
			// SetGeneratorManager stores the guid and builds a new root node, so the part starts
			// with an empty tree for that generator.
			SetGeneratorManager(GeneratorManagers[generatorGuid]);
		}


		//Operations
		public void AddObjectToRemove(KBObject kBObject)
		{
			if (_ObjectsToRemove == null)
				_ObjectsToRemove = new BaseCollection<KBObject>();

			// The Contains check keeps each object once, so adding the same object twice leaves a
			// single entry.
			if(!_ObjectsToRemove.Contains(kBObject))
				_ObjectsToRemove.Add(kBObject);
		}

		/// <summary>
		/// Stays null until the first AddObjectToRemove call, so callers must handle null.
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
			// Empties the collection but keeps the instance, so the property returns an empty
			// collection afterwards rather than null.
			if (_ObjectsToRemove != null)
				_ObjectsToRemove.Clear();
		}

		//Operations
		public void AddObjectToUpdateAfterSave(KBObject kBObject)
		{
			if (_ObjectsToUpdateAfterSave == null)
				_ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();

			if (!_ObjectsToUpdateAfterSave.Contains(kBObject))
				_ObjectsToUpdateAfterSave.Add(kBObject);
		}

		/// <summary>
		/// Stays null until the first AddObjectToUpdateAfterSave call.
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

		public bool ShouldIgnorePart()
		{
			EnsureDataLoaded();
			// Loading the data first makes the guid reflect stored content; data with no
			// FormDesignerData element or no GeneratorId clears it, so the part is then ignored.
			return !_GeneratormanagerGuid.HasValue;
		}

		public void ReleaseObject()
		{
			// The update bracket groups dropping the tree, clearing the guid and invalidating into
			// one change.
			BeginUpdate();

			_RootNode = null;
			GeneratorManagerGuid = null;

			Invalidate(Jalnora.Common.Mode.Do);
			EndUpdate();
		}

		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			// The guid is set first because the GeneratorManager property used below resolves the
			// manager through it.
			GeneratorManagerGuid = generatorManager.Guid;

			SetDirty(true);

			_RootNode = GeneratorManager.CreateRootNode(this);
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
			get
			{
				if (GeneratorManagerGuid.HasValue)
					return GeneratorManagers[GeneratorManagerGuid.Value];
				else
					return null;
			}
		}		
		
		public IGeneratorManagers GeneratorManagers
		{
			get
			{
				// Managers come from this part's package, found in the package manager by the
				// package guid.
				Package package = PackageManager.Packages[Package.Guid] as Package;
				return package.GeneratorManagers;
			}
		}

		//Events
		public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			// Marks the part modified before subscribers are told, so handlers see it as dirty.
			OnDirty(Modification.Modified, null);

			if (OnMetadataChange != null)
				OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
		}

		public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;
	

		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			BaseDesignerNodeCollection collection = new BaseDesignerNodeCollection();
			// The root comes first, followed by its descendants; with no root the collection is
			// empty.
			if (RootElement != null)
			{
				collection.Add(RootElement);
				
				RootElement.NodesCollection(ref collection, recursive);
			}
			return collection;
		}

		//Properties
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

		//Protected implementation
		
		protected override byte[] SerializeData()
		{
			XmlDocument xmlDocument = new XmlDocument();
			XmlElement element;

			// Without a manager an empty document is saved, which DeserializeData reads back as no
			// generator.
			if (GeneratorManager != null)
			{
				element = xmlDocument.CreateElement("FormDesignerData");

				SerializeDataTo(element, SerializationFormat.Internal);

				xmlDocument.AppendChild(element);

				XmlAttribute generatorGuid = xmlDocument.CreateAttribute("GeneratorId");
				// The "D" format writes the guid with hyphens, a form that the Guid constructor
				// used when loading can read.
				generatorGuid.Value = GeneratorManager.Guid.ToString("D");
				element.Attributes.Append(generatorGuid);

				XmlAttribute generatorVersion = xmlDocument.CreateAttribute("GeneratorVersion");
				generatorVersion.Value = GetGeneratorManager().Version.ToString();
				element.Attributes.Append(generatorVersion);

				return xmlDocument.ToArrayBuffer();
			}
			else
				return xmlDocument.ToArrayBuffer();
		}

		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			if (dataElement != null)
			{
				// The child element is named after the root node's runtime type, but loading takes
				// the first child without checking its name.
				XmlElement nodeElement = dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);

				GeneratorManager.SetRootNode(RootElement.GetType().FullName);

				RootElement.ToXml(nodeElement, format);

				dataElement.AppendChild(nodeElement);
				
				return true;
			}
			return false;
		}
		
		protected override void DeserializeData(byte[] data)
		{
			var xmlDocument = XmlDocumentHelper.FromArrayBuffer(data);
			XmlElement element = (XmlElement)xmlDocument.SelectSingleNode("FormDesignerData");
			if (element == null)
			{
				GeneratorManagerGuid = null;
				return;
			}

			// The element is copied into its own document so the version adapter can rewrite that
			// copy.
			var d = new XmlDocument();
			d.AppendChild(d.ImportNode(element, true));

			if (element.GetAttributeValue("GeneratorId") != null)
			{
				XmlAttribute generatorGuid = (XmlAttribute)element.GetAttributeNode("GeneratorId");
				GeneratorManagerGuid = new Guid(generatorGuid.Value);

				XmlAttribute generatorVersionAttr = element.GetAttributeNode("GeneratorVersion");

				Version dataVersion;
				// Data without a GeneratorVersion attribute is treated as written by a fixed
				// default version, so adapters still run from it.
				if (generatorVersionAttr != null)
					dataVersion = new Version(generatorVersionAttr.Value);
				else
					dataVersion = new Version("10.8.1.6"); // GX15U2

				// Both calls go through GetGeneratorManager, which casts the manager to
				// GeneratorManager.
				Version currentVersion = GetGeneratorManager().Version;
				IFormDesignerVersionAdapter versionAdapter = GetGeneratorManager().GetVersionAdapter();
				// Only differing versions trigger adaptation; the element is selected again from
				// the copy because the transform may have replaced it.
				if (versionAdapter != null && dataVersion != currentVersion)
				{
					versionAdapter.TransformData(d, dataVersion, currentVersion, Model);

					element = (XmlElement)d.SelectSingleNode("FormDesignerData");
				}

				DeserializeDataFrom(element, GeneratorManager, SerializationFormat.Internal);

				// This runs after the tree is rebuilt, so the adapter works on the loaded nodes as
				// well as the adapted XML.
				if (versionAdapter != null && dataVersion != currentVersion)
					versionAdapter.TransformPart(this, d, dataVersion, currentVersion, false);
			}
			else
				GeneratorManagerGuid = null;
		}

		public bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			// Returns false, leaving the current tree unchanged, when there is no element or it
			// has no child.
			if (dataElement == null) return false;
			if (dataElement.FirstChild == null) return false;
			ScopedModelObjectCache cache = null;
			try
			{
				// The cache lives only while the tree is read and is disposed in the finally
				// block, even if reading throws.
				cache = new ScopedModelObjectCache(CacheOptions.EnableVolatileCacheLevel(Model));
				var nodeDocument = new XmlDocument();
				nodeDocument.AppendChild(nodeDocument.ImportNode(dataElement.FirstChild, true));
				XmlElement nodeElement = (XmlElement)nodeDocument.FirstChild;

				if (nodeElement != null)
				{
					List<string> messages = new List<string>();
					List<string> guids = new List<string>();

					// A new root node replaces any previous tree; the messages and guids filled by
					// FromXml are not used further.
					_RootNode = generatorManager.CreateRootNode(this);
					RootElement.FromXml(nodeElement, SerializationFormat.Internal, ref messages, ref guids, true);

					return true;
				}
				return false;
			}
			finally
			{
				if (cache != null)
					cache.Dispose();
			}
		}
		#region ISource Members

		public XPathNavigator CreateNavigator()
		{
			// The navigator walks the current node tree starting at the root node.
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
