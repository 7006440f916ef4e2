/*
 * Keeps a tree of designer nodes for a knowledge-base object part and ties it to one generator
 * manager, which is stored only as a Guid and looked up by that Guid in the installed module of
 * the part's package. The part saves itself as a FormDesignerData XML element holding the root
 * node's XML and the generator's id and version. On load, that version is compared with the
 * current generator's, and older data is passed through a version adapter before and after the
 * tree is rebuilt. The part also keeps two lists of objects without duplicates, one to remove and
 * one to update after save, and lets callers query the node tree with XPath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Cache;
using Artech.Common.Collections;
using Artech.Architecture.Common.DataTypes;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Folders;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Patterns;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Expressions;
using Artech.Udm.Framework.Expressions.Visitors;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework.References.Walker;
using Artech.Udm.Framework.Utilities;
namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
		public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

		/// <summary>
		/// Creates the list on first use, so ObjectsToRemove stays null until an object has been
		/// added. An object that is already in the list is not added a second time.
		/// </summary>
		public void AddObjectToRemove(KBObject kBObject)
		{
			if ((_ObjectsToRemove == null))
			{
				_ObjectsToRemove = new BaseCollection<KBObject>();
			}
			if (!(_ObjectsToRemove.Contains(kBObject)))
			{
				_ObjectsToRemove.Add(kBObject);
			}
		}

		public BaseCollection<KBObject> ObjectsToRemove
		{
			get
			{
				return _ObjectsToRemove;
			}
		}

		/// <summary>
		/// Empties the list but keeps it, so ObjectsToRemove returns an empty list rather than null
		/// after this call.
		/// </summary>
		public void ClearObjetsToRemove()
		{
			if ((_ObjectsToRemove != null))
			{
				_ObjectsToRemove.Clear();
			}
		}

		/// <summary>
		/// Works the same way as AddObjectToRemove: the list is created on first use and duplicates
		/// are skipped.
		/// </summary>
		public void AddObjectToUpdateAfterSave(KBObject kBObject)
		{
			if ((_ObjectsToUpdateAfterSave == null))
			{
				_ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();
			}
			if (!(_ObjectsToUpdateAfterSave.Contains(kBObject)))
			{
				_ObjectsToUpdateAfterSave.Add(kBObject);
			}
		}

		public BaseCollection<KBObject> ObjectsToUpdateAfterSave
		{
			get
			{
				return _ObjectsToUpdateAfterSave;
			}
		}

		public void ClearObjetsToUpdateAfterSave()
		{
			if ((_ObjectsToUpdateAfterSave != null))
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

		/// <summary>
		/// The part is ignored when it has no generator Guid, for example after data that lacked a
		/// GeneratorId attribute was loaded.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			this.GetGeneratorManager();
			return (!(GeneratorManagerGuid.HasValue));
		}

		/// <summary>
		/// Saves first, because it needs the tree and generator that are cleared next. After this,
		/// GeneratorManager returns null and RootElement is null.
		/// </summary>
		public void ReleaseObject()
		{
			if (this.Data != null)
			{
				this.Save();
			}
			_RootNode = null;
			GeneratorManagerGuid = null;
		}

		/// <summary>
		/// The Guid must be set before the root node is created, because the GeneratorManager
		/// property passed to the factory looks up the manager by that Guid.
		/// </summary>
		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			GeneratorManagerGuid = generatorManager.Attributes.Guid;
			this.MarkAsModified(true);
			_RootNode = EntityFactory.CreateEntity<BaseDesignerRootNode>(GeneratorManager, this);
		}

		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
		{
			return this.GeneratorManager.GetSettingsProperties<TData>(this.Model);
		}

		/// <summary>
		/// Returns null when no Guid is set or when the manager is not the concrete
		/// GeneratorManager type.
		/// </summary>
		internal GeneratorManager GetGeneratorManager()
		{
			return (this.GeneratorManager as GeneratorManager);
		}

		public IGeneratorManager GeneratorManager
		{
			get
			{
				if (GeneratorManagerGuid.HasValue)
				{
					// Looks up the manager by Guid in the collection of the package's installed
					// module.
					return GeneratorManagers[GeneratorManagerGuid.Value];
				}
				else
				{
					return null;
				}
			}
		}

		public IGeneratorManagers GeneratorManagers
		{
			get
			{
				// Returns null if the package's installed module is not a GxModule.
				return (Module.GetInstalledModules().GetObject(this.Package.Guid) as GxModule);
			}
		}

		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			// The part is marked as changed before the event is raised, so handlers already see it
			// as modified.
			this.MarkAsModified(Modification.Important);
			if (OnMetadataChange != null)
			{
				OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
			}
		}

		/// <summary>
		/// Puts the root node first, then the nodes that NodesCollection appends. Returns an empty
		/// collection when there is no tree.
		/// </summary>
		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			BaseDesignerNodeCollection collection = new BaseDesignerNodeCollection();
			if ((this.RootElement != null))
			{
				collection.Add(this.RootElement);
				this.RootElement.NodesCollection(ref collection, recursive);
			}
			return collection;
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
			get
			{
				return _RootNode;
			}
		}

		protected override byte[] SerializeData()
		{
			System.Xml.XmlDocument document = new System.Xml.XmlDocument();
			// With no generator, an empty document is encoded, and on load it leaves the part
			// without a generator.
			if (GeneratorManager != null)
			{
				System.Xml.XmlElement elem = ((System.Xml.XmlElement)(document.CreateElement("FormDesignerData")));
				SerializeDataTo(elem, FormDesignerPart.SerializationFormat.Internal);
				document.AppendChild(elem);
				System.Xml.XmlAttribute attGeneratorId = ((System.Xml.XmlAttribute)(document.CreateAttribute("GeneratorId")));
				// The "D" format writes the Guid as hyphenated hex digits, which the Guid
				// constructor in DeserializeData parses back.
				attGeneratorId.Value = GeneratorManager.Attributes.Guid.ToString("D");
				elem.Attributes.Append(attGeneratorId);
				System.Xml.XmlAttribute attGeneratorVersion = ((System.Xml.XmlAttribute)(document.CreateAttribute("GeneratorVersion")));
				attGeneratorVersion.Value = GetGeneratorManager().Version.ToString();
				elem.Attributes.Append(attGeneratorVersion);
			}
			return EncodingUtils.EncodeToByteArray(document);
		}

		private bool SerializeDataTo(System.Xml.XmlElement dataElement, FormDesignerPart.SerializationFormat format)
		{
			if (dataElement != null)
			{
				// The child element is named after the root node's runtime type name.
				string elementName = RootElement.GetType().FullName;
				System.Xml.XmlElement root = ((System.Xml.XmlElement)(dataElement.OwnerDocument.CreateElement(elementName)));
				RootElement.ToXml(root, format);
				dataElement.AppendChild(root);
				return true;
			}
			return false;
		}

		protected override void DeserializeData(byte[] data)
		{
			// Missing wrapper element or missing GeneratorId both leave the part with no generator
			// and no rebuilt tree.
			System.Xml.XmlElement elem = ((System.Xml.XmlElement)(XmlUtils.CreateDocument(data).SelectSingleNode("FormDesignerData")));
			if ((elem == null))
			{
				GeneratorManagerGuid = null;
				return;
			}
			// The element is copied into a separate document so that the version adapter can
			// rewrite it without touching the parsed input.
			System.Xml.XmlDocument document = new System.Xml.XmlDocument();
			document.AppendChild(document.ImportNode(elem, true));
			System.Xml.XmlAttribute attGeneratorId = ((System.Xml.XmlAttribute)(elem.Attributes["GeneratorId"]));
			if ((attGeneratorId == null))
			{
				GeneratorManagerGuid = null;
				return;
			}
			GeneratorManagerGuid = new Guid(attGeneratorId.Value);
			System.Version currentGeneratorVersion = GetGeneratorManager().Version;
			System.Version oldGeneratorVersion = null;
			System.Xml.XmlAttribute attGeneratorVersion = ((System.Xml.XmlAttribute)(elem.Attributes["GeneratorVersion"]));
			if ((attGeneratorVersion == null))
			{
				// Data that has no version attribute is treated as coming from this fixed default
				// version, so it still goes through adaptation when the current version is higher.
				oldGeneratorVersion = new System.Version("10.8.1.6");
			}
			else
			{
				oldGeneratorVersion = new System.Version(attGeneratorVersion.Value);
			}
			IFormDesignerVersionAdapter versionAdapter = ((IFormDesignerVersionAdapter)(GetGeneratorManager()));
			// Adaptation runs only when the stored version is strictly lower than the current one;
			// equal or newer data is loaded unchanged.
			if ((versionAdapter != null) && (VersionUtils.CompareVersions(oldGeneratorVersion, currentGeneratorVersion) < 0))
			{
				versionAdapter.PostProcessSerializedData(document, oldGeneratorVersion, currentGeneratorVersion);
				// The element is selected again because post-processing may have replaced it
				// within the document.
				elem = ((System.Xml.XmlElement)(document.SelectSingleNode("FormDesignerData")));
			}
			this.DeserializeDataFrom(elem, GeneratorManager, FormDesignerPart.SerializationFormat.Internal);
			if ((versionAdapter != null) && (VersionUtils.CompareVersions(oldGeneratorVersion, currentGeneratorVersion) < 0))
			{
				// Runs after the tree has been rebuilt, so the adapter can work on the populated
				// part as well as the XML.
				versionAdapter.PreProcessSerializedData(this, document, oldGeneratorVersion, currentGeneratorVersion, false);
			}
		}

		private bool DeserializeDataFrom(System.Xml.XmlElement dataElement, IGeneratorManager generatorManager, FormDesignerPart.SerializationFormat format)
		{
			// The first child is expected to be the root-node element written by SerializeDataTo.
			if (dataElement != null && dataElement.FirstChild != null)
			{
				// The scoped cache lives only while the tree is being rebuilt and is released in
				// the finally block, even if FromXml throws.
				ScopedModelObjectCache cache = new ScopedModelObjectCache(this.CreateCacheOptions());
				try
				{
					System.Xml.XmlDocument doc = new XmlDocument();
					doc.AppendChild(doc.ImportNode((System.Xml.XmlElement)(dataElement.FirstChild), true));
					System.Xml.XmlElement root = ((System.Xml.XmlElement)(doc.FirstChild));
					List<string> pictures = null;
					List<string> variables = null;
					if ((root != null))
					{
						pictures = new List<string>();
						variables = new List<string>();
						// A new root node replaces any existing tree before it is filled from the
						// XML.
						_RootNode = EntityFactory.CreateEntity<BaseDesignerRootNode>(generatorManager, this);
						this.RootElement.FromXml(root, FormDesignerPart.SerializationFormat.Internal, ref pictures, ref variables, true);
						return true;
					}
					return false;
				}
				finally
				{
					if ((cache != null))
					{
						cache.Release();
					}
				}
			}
			else
			{
				return false;
			}
		}

		public System.Xml.XPath.XPathNavigator CreateNavigator()
		{
			FormDesignerXPathNavigator navigator = new Jalnora.SELDAZO.ObjectDesigner.XPathNavegators.FormDesignerXPathNavigator(this.RootElement);
			return navigator;
		}

		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return Jalnora.SELDAZO.ObjectDesigner.XPathNavegators.FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		/// <summary>
		/// Returns the first node the XPath matches, or null when nothing matches.
		/// </summary>
		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			return this.SelectElements(xpath).FirstOrDefault();
		}

	}
}
