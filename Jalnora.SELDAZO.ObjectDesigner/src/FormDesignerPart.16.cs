/*
 * Keeps a designer's tree of nodes tied to one generator manager, which is found by looking up
 * GeneratorManagerGuid in the Package that is an ancestor of Model. SetGeneratorManager and
 * DeserializeDataFrom both build a new _RootNode from a manager, so the guid must be set before
 * GeneratorManager can resolve anything. SerializeData writes the tree as XML inside a
 * FormDesignerData element, with GeneratorId and GeneratorVersion attributes. DeserializeData
 * reads those attributes back and, when the stored version differs from the current one, runs the
 * manager's version adapter before and after rebuilding the tree. Two lazily created lists record
 * objects to remove and objects to update after a save, and XPath queries run over RootElement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Locations;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Util;
using Jalnora.Architecture.Common.Cache;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Descriptors;
using System.Runtime.InteropServices;
using Jalnora.SELDAZO.ObjectDesigner.UdmPropertyTypes;
using Jalnora.Common.Helpers.Reflection;
using Jalnora.SELDAZO.ObjectDesigner.Patterns;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Udm.Framework.Entity;
using Jalnora.Common;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	/// <summary>
	/// This class contains information about serialized/deserialized data for
	/// the Designer.
	/// </summary>
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		public event EventHandler<UDM.OnMetadataChangeEventArgs> OnMetadataChange;
		public event EventHandler<Jalnora.SELDAZO.ObjectDesigner.Generator.UserMethodCustomizationEventArgs> OnBeforeSaveUserMethod;

		/// <summary>
		/// Runs the chained constructor first, then finds the manager for the guid and hands it to
		/// SetGeneratorManager, which builds a root node and marks the part dirty.
		/// </summary>
		public FormDesignerPart(KBObject kbObject, Guid generatorGuid) : this(kbObject)
		{
			this.SetGeneratorManager(GeneratorManagers[generatorGuid]);
		}

		/// <summary>
		/// The list is created on the first call, and an object already in it is not added again.
		/// </summary>
		public void AddObjectToRemove(KBObject kBObject)
		{
			if (_ObjectsToRemove == null)
				_ObjectsToRemove = new BaseCollection<KBObject>();
			if (!_ObjectsToRemove.Contains(kBObject))
				_ObjectsToRemove.Add(kBObject);
		}
		/// <summary>
		/// Stays null until the first AddObjectToRemove call, so callers must check for null.
		/// </summary>
		public BaseCollection<KBObject> ObjectsToRemove { get { return _ObjectsToRemove; } }

		/// <summary>
		/// Clears the list but keeps it, so ObjectsToRemove stays non-null once it has been
		/// created.
		/// </summary>
		public void ClearObjetsToRemove()
		{
			if (_ObjectsToRemove != null)
				_ObjectsToRemove.Clear();
		}

		/// <summary>
		/// Works like AddObjectToRemove: the list is created lazily and duplicates are skipped.
		/// </summary>
		public void AddObjectToUpdateAfterSave(KBObject kBObject)
		{
			if (_ObjectsToUpdateAfterSave == null)
				_ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();
			if (!_ObjectsToUpdateAfterSave.Contains(kBObject))
				_ObjectsToUpdateAfterSave.Add(kBObject);
		}
		/// <summary>
		/// Null until AddObjectToUpdateAfterSave has been called at least once.
		/// </summary>
		public BaseCollection<KBObject> ObjectsToUpdateAfterSave { get { return _ObjectsToUpdateAfterSave; } }

		public void ClearObjetsToUpdateAfterSave()
		{
			if (_ObjectsToUpdateAfterSave != null)
				_ObjectsToUpdateAfterSave.Clear();
		}

		/// <summary>
		/// When this is null, GeneratorManager returns null and ShouldIgnorePart reports true.
		/// </summary>
		internal Guid? GeneratorManagerGuid { get; set; }

		/// <summary>
		/// Indicates if the KBObject doesn`t have a corresponding generator
		/// </summary>
		public bool ShouldIgnorePart()
		{
			this.EnsureComplete(); // We need the generator guid that is in Complete
			return !this.GeneratorManagerGuid.HasValue;
		}

		/// <summary>
		/// Drops the tree and the guid; GeneratorManager then returns null until a guid is set
		/// again.
		/// </summary>
		public void ReleaseObject()
		{
			this._RootNode = null;
			this.GeneratorManagerGuid = null;
		}

		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			if (generatorManager == null)
			{
				this.GeneratorManagerGuid = null;
			}
			else
			{
				this.GeneratorManagerGuid = generatorManager.Guid;
			}
			// The guid is assigned above because GeneratorManager reads it; the new root replaces
			// any earlier tree.
			this._RootNode = this.GeneratorManager.CreateRootNode(this);

			this.SetDirty();
		}

		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
		{
			// Resolves the settings through the current manager for this part's Model.
			return this.GeneratorManager.GetSettingsProperties<TData>(Model);
		}

		internal GeneratorManager GetGeneratorManager()
		{
			// Returns null when the manager is an IGeneratorManager that is not a
			// GeneratorManager.
			return this.GeneratorManager as GeneratorManager;
		}

		public IGeneratorManager GeneratorManager
		{
			get
			{
				if (GeneratorManagerGuid != null)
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
				// The "as" cast yields null if the ancestor found is not a Package.
				return Package.XGetAncestorByGuid ( this.Model, Package.Guid ) as Package;
			}
		}

		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			// The part is updated first; only then are subscribers, if any, given the part and the
			// operation.
			this.Update();
			if (this.OnMetadataChange != null)
				this.OnMetadataChange(this, new UDM.OnMetadataChangeEventArgs(this, operation));
		}

		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			BaseDesignerNodeCollection collection = null;
			// Returns null, not an empty collection, when there is no root.
			if (RootElement != null)
			{
				collection = new BaseDesignerNodeCollection();
				collection.Add(RootElement);
				// The root is added first, then NodesCollection appends its children through the
				// ref collection, going deeper when recursive is true.
				this.RootElement.NodesCollection(ref collection, recursive);
			}
			return collection;
		}

		public override string Name
		{
			get { return "FormDesignerPart"; }
		}

		public BaseDesignerRootNode RootElement
		{
			get { return _RootNode; }
		}

		/// <summary>
		/// Serializes the designer data.
		/// </summary>
		protected override byte[] SerializeData()
		{
			XmlDocument document = new XmlDocument();
			XmlElement dataElement;
			XmlAttribute generatorGuidAttrib, generatorVersionAttribute;

			// With no generator, no FormDesignerData element or attributes are written.
			if (GeneratorManager == null)
				return (byte[])document.GetBuffer();

			dataElement = (XmlElement)document.CreateElement("FormDesignerData");
			// The tree is written under the data element before the identifying attributes are
			// appended.
			this.SerializeDataTo(dataElement, SerializationFormat.Internal);
			document.AppendChild(dataElement);

			generatorGuidAttrib = (XmlAttribute)document.CreateAttribute("GeneratorId"); //$NON-NLS-$
			// The "D" format gives hyphenated hex digits, which the Guid constructor in
			// DeserializeData parses back.
			generatorGuidAttrib.Value = this.GeneratorManager.Guid.ToString("D");
			dataElement.Attributes.Append(generatorGuidAttrib);

			generatorVersionAttribute = (XmlAttribute)document.CreateAttribute("GeneratorVersion"); //$NON-NLS-$
			// Version.ToString output is read back with the Version constructor on load.
			generatorVersionAttribute.Value = this.GetGeneratorManager().GetDesignerVersion().ToString();
			dataElement.Attributes.Append(generatorVersionAttribute);

			return (byte[])document.GetBuffer();
		}

		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			if (dataElement != null)
			{
				XmlElement generatorElement;
				// The root node's full type name is recorded on the manager and also used as the
				// name of the child element that holds the tree.
				this.GeneratorManager.SetRootNodeType(RootElement.GetType().FullName);
				generatorElement = (XmlElement) dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
				RootElement.ToXml(generatorElement, format);
				dataElement.AppendChild(generatorElement);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Deserializes a FormDesigner XmlDataStructure to this object.
		/// </summary>
		protected override void DeserializeData(byte[] data)
		{
			Version deserializingGeneratorVersion;
			Version currentGeneratorVersion;
			XmlElement dataElement = BaseXmlSerializer.Load(data, null)["FormDesignerData"];
			IFormDesignerVersionAdapter versionAdapter = null;

			XmlDocument document = new XmlDocument();
			XmlAttribute xmlGeneratorGUID;
			XmlAttribute xmlDesignerVersion;

			// The adapter works on this imported copy, not on the element returned by the loader.
			document.AppendChild(document.ImportNode(dataElement, true));

			// A missing GeneratorId means no generator: the guid is cleared and the current tree
			// is left as it is.
			if (dataElement.Attributes.GetNamedItem("GeneratorId") == null) //$NON-NLS-$
			{
				this.GeneratorManagerGuid = null;
				return;
			}
			xmlGeneratorGUID = (XmlAttribute)dataElement.Attributes.GetNamedItem("GeneratorId"); //$NON-NLS-$
			this.GeneratorManagerGuid = new Guid(xmlGeneratorGUID.Value);
			currentGeneratorVersion = (this.GeneratorManager as GeneratorManager).GetDesignerVersion();

			xmlDesignerVersion = (XmlAttribute) dataElement.Attributes.GetNamedItem("GeneratorVersion"); //$NON-NLS-$
			// A missing GeneratorVersion attribute falls back to a fixed default version.
			deserializingGeneratorVersion = xmlDesignerVersion != null
				? new Version(xmlDesignerVersion.Value)
				: new Version("10.8.1.6");
			versionAdapter =
				this.GetGeneratorManager()
					.GetFormDesignerVersionAdapter();

			// Adaptation runs only when an adapter exists and the versions differ; for example,
			// stored 1.0 against current 2.0 lets AdaptLoad rewrite the copy, and the data element
			// is then selected again from it.
			if (versionAdapter != null && deserializingGeneratorVersion != currentGeneratorVersion)
			{
				versionAdapter.AdaptLoad(document, deserializingGeneratorVersion, currentGeneratorVersion,
					QXVersion);
				dataElement = (XmlElement)document.SelectSingleNode("FormDesignerData"); //$NON-NLS-$
			}
			DeserializeDataFrom(dataElement, GeneratorManager, SerializationFormat.Internal);

			// AdaptSave runs after the tree has been rebuilt, under the same condition, and is
			// given the part itself.
			if (versionAdapter != null && deserializingGeneratorVersion != currentGeneratorVersion)
			{
				versionAdapter.AdaptSave(this, document, deserializingGeneratorVersion,
					currentGeneratorVersion, false);
			}
		}

		/// <summary>
		/// Only the first child of dataElement is read, after importing it into a fresh document;
		/// it returns false when there is no element or no child, and the cache scope is disposed
		/// in the finally block even if FromXml throws.
		/// </summary>
		public bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			ScopedModelObjectCache cacheScope = null;
			if (dataElement != null && dataElement.FirstChild != null)
			{
				cacheScope = new ScopedModelObjectCache(this.NodeCacheOptions);
				try
				{
					List<string> possibleValuesWarnings;
					List<string> propertyWarnings;
					XmlDocument xmlDoc = new XmlDocument();
					xmlDoc.AppendChild(xmlDoc.ImportNode((XmlElement)dataElement.FirstChild, true));
					XmlElement xmlChildElement = (XmlElement)xmlDoc.FirstChild;
					if (xmlChildElement != null)
					{
						propertyWarnings = new List<string>();
						possibleValuesWarnings = new List<string>();
						// The root is built from the generatorManager argument, which replaces any
						// existing tree.
						this._RootNode = generatorManager.CreateRootNode(this);
						// The warnings gathered into the two lists are not passed back to the
						// caller.
						RootElement.FromXml(xmlChildElement, SerializationFormat.Internal, ref propertyWarnings, ref possibleValuesWarnings, true);
						return true;
					}
				}
				finally
				{
					if (cacheScope != null)
					{
						cacheScope.Dispose();
					}
				}
			}
			return false;
		}

		public XPathNavigator CreateNavigator()
		{
			// Each call returns a new navigator that starts at the current root element.
			return new Jalnora.SELDAZO.ObjectDesigner.XPathNavegators.FormDesignerXPathNavigator(this.RootElement);
		}

		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return Jalnora.SELDAZO.ObjectDesigner.XPathNavegators.FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			return (BaseDesignerNode)Jalnora.SELDAZO.ObjectDesigner.XPathNavegators.FormDesignerXPathNavigator.SelectSingleElement(this, xpath);
		}
	}
}
