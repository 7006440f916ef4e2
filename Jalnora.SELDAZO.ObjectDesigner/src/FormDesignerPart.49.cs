/*
 * Keeps the designer part of a knowledge-base object: lists of objects to remove or to update
 * after save, the generator manager the part is bound to, and the designer node tree that is saved
 * as XML. The shared state is GeneratorManagerGuid: GeneratorManager resolves it through
 * GeneratorManagers on every access, and a null guid makes the part ignorable and its saved data
 * an empty document. Either SetGeneratorManager or DeserializeData must set the guid before a root
 * node exists. On load, a version adapter can rewrite the stored XML before the root node is
 * rebuilt, and can adjust the rebuilt part afterwards.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.XPath;
using System.Linq;

using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Exceptions;
using Jalnora.Common.Helpers;
using Jalnora.Common.Diagnostics;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Cache;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Jalnora.SELDAZO.ObjectDesigner.Utilities.UDM;
using Jalnora.Packages.Patterns;
using Jalnora.Genexus.Common;
using LanviRa.Utils.Types;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
		public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

		/// <summary>
		/// The list is created on first add, and an object already present is not added twice.
		/// </summary>
		public void AddObjectToRemove(KBObject kBObject)
		{
			if (_ObjectsToRemove == null) _ObjectsToRemove = new BaseCollection<KBObject>();
			if (!_ObjectsToRemove.Contains(kBObject)) _ObjectsToRemove.Add(kBObject);
		}

		/// <summary>
		/// Null until the first AddObjectToRemove; clearing empties it but does not reset it to
		/// null.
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

		/// <summary>
		/// Same lazy creation and duplicate check as AddObjectToRemove, on a separate list.
		/// </summary>
		public void AddObjectToUpdateAfterSave(KBObject kBObject)
		{
			if (_ObjectsToUpdateAfterSave == null) _ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();
			if (!_ObjectsToUpdateAfterSave.Contains(kBObject)) _ObjectsToUpdateAfterSave.Add(kBObject);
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

		internal Guid? GeneratorManagerGuid { get; set; }

		/// <summary>
		/// LoadOnDemand runs first so the guid reflects stored data; the result is true when no
		/// generator was read or set.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			LoadOnDemand();
			return !GeneratorManagerGuid.HasValue;
		}

		/// <summary>
		/// Drops the root node and the generator guid, and marks no load-on-demand elements as
		/// loaded.
		/// </summary>
		public void ReleaseObject()
		{
			_RootNode = null;
			GeneratorManagerGuid = null;
			SetObjectLoaded(LoadOnDemandElements.None);
		}

		/// <summary>
		/// The guid must be assigned before the root node is built, because the GeneratorManager
		/// property passed to it is resolved from that guid.
		/// </summary>
		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			GeneratorManagerGuid = generatorManager.GetKBObjectDescriptor().TypeGuid;
			_RootNode = new FormDesignerRootNode(GeneratorManager, this);
		}

		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
		{
			return GeneratorManager.GetSettingsProperties<TData>(this.Model);
		}

		internal GeneratorManager GetGeneratorManager()
		{
			return GeneratorManager as GeneratorManager;
		}

		/// <summary>
		/// Looked up again on each access; null whenever no guid is set.
		/// </summary>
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
				// Fetched from the current knowledge-base setting for the model's target model and
				// this part's package on every access.
				return (KBSetting.Current as IK2BGeneralSetting).GetGeneratorManagers(this.Model.Environment.TargetModel, Package) as IGeneratorManagers;
			}
		}

		/// <summary>
		/// The part is marked modified before subscribers are told, so handlers already see it as
		/// changed.
		/// </summary>
		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			Change(Modification.Modified, null);
			if (OnMetadataChange != null)
				OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
		}

		/// <summary>
		/// The root comes first, then its descendants, only the direct ones unless recursive; the
		/// collection is empty when there is no root.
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

		public override string Name
		{
			get { return "FormDesignerPart"; }
		}

		public BaseDesignerRootNode RootElement
		{
			get { return _RootNode; }
		}

		/// <summary>
		/// With a generator, the result is a FormDesignerData element holding the root node, plus
		/// GeneratorId in "D" guid format and GeneratorVersion; without one, the empty document's
		/// XML is returned.
		/// </summary>
		protected override byte[] SerializeData()
		{
			XmlDocument document = new XmlDocument();
			XmlElement dataElement = null;

			if (GeneratorManager != null)
			{
				dataElement = (XmlElement)document.AppendChild(document.CreateElement("FormDesignerData"));
				SerializeDataTo(dataElement, SerializationFormat.Internal);
				XmlAttribute guidAttribute = (XmlAttribute)document.DocumentElement.Attributes.Append(document.CreateAttribute("GeneratorId"));
				guidAttribute.Value = GeneratorManager.GetKBObjectDescriptor().TypeGuid.ToString("D");
				XmlAttribute genVersion = (XmlAttribute)document.DocumentElement.Attributes.Append(document.CreateAttribute("GeneratorVersion"));
				genVersion.Value = GetGeneratorManager().GetVersionNumber().ToString();
				return dataElement.OuterXml.StringToBytes();
			}
			return document.OuterXml.StringToBytes();
		}

		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			if (dataElement == null)
				return false;

			// The child element is named with the full type name of the root node, and
			// DeserializeDataFrom reads the data element's first child, whatever its name.
			XmlElement formDesignerRootNode = (XmlElement)dataElement.AppendChild(dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName));
			// A command named by the root node's full type name is executed before the node writes
			// itself.
			GeneratorManager.Commands.ExecuteCommand(RootElement.GetType().FullName);
			RootElement.ToXml(formDesignerRootNode, format);
			return true;
		}

		protected override void DeserializeData(byte[] data)
		{
			XmlDocument xmlDocument = new XmlDocument();
			XmlElement root;
			XmlAttribute guidAttribute;
			Version readGenVersionNumber;
			XmlAttribute genVersionAttribute;
			Version genVersionNumber;
			IFormDesignerVersionAdapter adaptor;

			XmlDocument loadDataDocument = new XmlDocument();
			// Anything without a FormDesignerData element carrying GeneratorId clears the guid and
			// returns, leaving the current root node in place.
			root = loadDataDocument.ReadFrom(data)["FormDesignerData"] as XmlElement;
			if (root != null && root.Attributes["GeneratorId"] != null)
			{
				guidAttribute = root.Attributes["GeneratorId"] as XmlAttribute;
				GeneratorManagerGuid = new Guid(guidAttribute.Value);

				genVersionAttribute = root.Attributes["GeneratorVersion"] as XmlAttribute;
				// A stored part with no GeneratorVersion attribute is read as version 10.8.1.6.
				genVersionNumber = genVersionAttribute == null ? new Version("10.8.1.6") : new Version(genVersionAttribute.Value);

				// The current manager's version and adapter are both null when the stored guid
				// does not resolve to a manager.
				readGenVersionNumber = GetGeneratorManager() != null ? GetGeneratorManager().GetVersionNumber() : null;
				adaptor = GetGeneratorManager() != null ? GetGeneratorManager().GetVersionAdapter() as IFormDesignerVersionAdapter : null;
			}
			else
			{
				GeneratorManagerGuid = null;
				return;
			}

			if (adaptor != null)
			{
				// The adapter converts the document from the stored version to the current one, so
				// root is re-read from the adapted document.
				xmlDocument = adaptor.AdaptForRead(loadDataDocument, genVersionNumber, readGenVersionNumber);
				root = xmlDocument["FormDesignerData"] as XmlElement;
			}

			// If the guid names no available manager, no nodes are rebuilt, yet the guid stays
			// set.
			if (GeneratorManager != null)
			{
				DeserializeDataFrom(root, GeneratorManager, SerializationFormat.Internal);
				if (adaptor != null)
				{
					// Runs after the node tree is rebuilt, so it can act on the part's new nodes.
					adaptor.ModifyForRead(this, xmlDocument, genVersionNumber, readGenVersionNumber, false);
				}
			}
		}

		private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			// Data without a root node child leaves the existing root node untouched and returns
			// false.
			if (dataElement == null || dataElement.FirstChild == null)
				return false;

			// The cache scope stays open for the whole node rebuild and is disposed once it ends.
			using (ScopedModelObjectCache cache = new ScopedModelObjectCache(ModelObjectCacheOptions.Default(this)))
			{
				XmlDocument newDocument = new XmlDocument();
				// The root node element is imported into its own document so it becomes that
				// document's DocumentElement.
				newDocument.AppendChild(newDocument.ImportNode(dataElement.FirstChild, true));
				XmlElement formDesignerRootNode = newDocument.DocumentElement;

				if (formDesignerRootNode != null)
				{
					List<string> messages = new List<string>();
					List<string> warnings = new List<string>();
					// A new root node replaces any previous one before it reads the XML.
					_RootNode = new FormDesignerRootNode(generatorManager, this);
					RootElement.FromXml(formDesignerRootNode, SerializationFormat.Internal, ref messages, ref warnings, true);
					return true;
				}
			}
			return false;
		}

		public XPathNavigator CreateNavigator()
		{
			// Navigation runs over the live node tree, not over serialized XML.
			return new FormDesignerXPathNavigator(RootElement);
		}

		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			// Returns the first match, or null when the expression selects nothing.
			return FormDesignerXPathNavigator.SelectElements(this, xpath).FirstOrDefault();
		}
	}
}
