/*
 * Holds the designer node tree for a knowledge-base object part, tied to a generator manager that
 * is looked up by Guid in the object's package. SetGeneratorManager or DeserializeData sets that
 * Guid, and the manager then builds the root node. Serialization writes the tree under a
 * FormDesignerData element with GeneratorId and GeneratorVersion attributes. Reading it back runs
 * a version adapter before and after the tree is built when the stored version is older than the
 * manager's. Node listing, XPath selection and validation all start from RootElement, and two
 * lists without duplicates collect objects to remove or to update after a save.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Cache;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Exceptions;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers.Xml;
using Jalnora.Common.Helpers.Strings;
using Jalnora.Common.Helpers.Structures;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Abstractions;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Options;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Blocks;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Column;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Events;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Layout;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings.Form;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings.Page;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Variables;
using Jalnora.SELDAZO.ObjectDesigner.UDM.WorkPanel;
using Jalnora.SELDAZO.ObjectDesigner.UDM.xIconos;
using Jalnora.SELDAZO.ObjectDesigner.Wiring;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.Udm.Framework;
using LanviRa.UIControls.Auxiliar.Classes;
using Jalnora.Udm.Framework.Entity;
using static Jalnora.SELDAZO.ObjectDesigner.UDM.DataProviderNode;


namespace Jalnora.SELDAZO.ObjectDesigner
{

	[Jalnora.Architecture.Common.Descriptors.KBObjectPartDescriptorAttribute("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[System.Runtime.InteropServices.GuidAttribute("0B6C8A65-E172-4196-A2B6-ABD64EBD96D6")]
	public partial class FormDesignerPart : KBObjectPart, IOptionalPart, ISource, IXPathNavigable
	{
		public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
		public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

		#region Variables & Properties

		#region ObjectsToRemove

		/// <summary>
		/// The collection is created on the first add, so ObjectsToRemove is null until then; an
		/// object already held, as judged by Contains, is not added again.
		/// </summary>
		public void AddObjectToRemove(KBObject kBObject)
		{
			if (this._ObjectsToRemove == null)
				this._ObjectsToRemove = new BaseCollection<KBObject>();

			if (!this._ObjectsToRemove.Contains(kBObject))
				this._ObjectsToRemove.Add(kBObject);
		}
		public BaseCollection<KBObject> ObjectsToRemove { get { return this._ObjectsToRemove; } }
		/// <summary>
		/// Empties the collection without setting it back to null, so after one add the property
		/// never returns null again.
		/// </summary>
		public void ClearObjetsToRemove()
		{
			if (this._ObjectsToRemove != null)
				this._ObjectsToRemove.Clear();
		}
		#endregion

		#region ObjectsToUpdateAfterSave

		/// <summary>
		/// Same lazy creation and duplicate skipping as AddObjectToRemove, for a separate
		/// collection.
		/// </summary>
		public void AddObjectToUpdateAfterSave(KBObject kBObject)
		{
			if (this._ObjectsToUpdateAfterSave == null)
				this._ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();

			if (!this._ObjectsToUpdateAfterSave.Contains(kBObject))
				this._ObjectsToUpdateAfterSave.Add(kBObject);
		}
		public BaseCollection<KBObject> ObjectsToUpdateAfterSave { get { return this._ObjectsToUpdateAfterSave; } }
		public void ClearObjetsToUpdateAfterSave()
		{
			if (this._ObjectsToUpdateAfterSave != null)
				this._ObjectsToUpdateAfterSave.Clear();
		}
		#endregion

		internal Guid? GeneratorManagerGuid
		{
			get { return _GeneratormanagerGuid; }
			set { _GeneratormanagerGuid = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Runs validation first; the part is then ignored exactly when no generator manager Guid
		/// is set.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			this.ValidateData();
			return (this._GeneratormanagerGuid == null);
		}

		/// <summary>
		/// The root and Guid are cleared before the base release, and Model is set to Stopped only
		/// after it.
		/// </summary>
		public void ReleaseObject()
		{
			this._RootNode = null;
			this.GeneratorManagerGuid = null;
			base.ReleaseObject();
			this.Model = Jalnora.Common.Mode.Stopped;
		}

		/// <summary>
		/// A null manager keeps the previous Guid, yet the part is still marked dirty and listeners
		/// notified; the root is rebuilt only when a manager resolves, otherwise the old root
		/// stays.
		/// </summary>
		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			if (generatorManager != null)
				this.GeneratorManagerGuid = generatorManager.Guid;

			this.OnMetadataChanged(null);
			if (GeneratorManager != null)
				this._RootNode = (BaseDesignerRootNode)this.GeneratorManager.CreateRootNode(this);
		}
		/// <summary>
		/// Requires a generator manager to be set.
		/// </summary>
		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
		{
			return GeneratorManager.GetSettingsProperties<TData>(Model);
		}
		/// <summary>
		/// Gives null when no manager is set or it is not the concrete GeneratorManager type.
		/// </summary>
		internal GeneratorManager GetGeneratorManager()
		{
			return this.GeneratorManager as GeneratorManager;
		}

		public IGeneratorManager GeneratorManager
		{
			get
			{
				// Resolved on every access from the package's manager collection; nothing is
				// cached here.
				if (this.GeneratorManagerGuid != null)
					return this.GeneratorManagers[this.GeneratorManagerGuid.Value];
				else
					return null;
			}
		}

		public IGeneratorManagers GeneratorManagers
		{
			get
			{
				// The package is fetched again from the default model on each call; the "as" cast
				// yields null if the found object is not a Package.
				return ServiceFactory.GetService<IModelProviderService>().GetDefaultModel().Objects.GetItemByGuid(((Package)this.Package).Guid) as Package;
			}
		}

		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			// Marks the structure dirty before notifying, so handlers already see the part as
			// modified; the operation may be null, as SetGeneratorManager passes.
			this.SetDirty(Modification.Structure);
			if (this.OnMetadataChange != null)
				this.OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));

		}

		/// <summary>
		/// The root comes first, then the nodes it appends; with no root the collection is empty,
		/// never null.
		/// </summary>
		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			BaseDesignerNodeCollection nodes;

			if (this.RootElement != null)
			{
				nodes = new BaseDesignerNodeCollection();
				nodes.Add(this.RootElement);
				this.RootElement.NodesCollection(ref nodes, recursive);
			}
			else
			{
				nodes = new BaseDesignerNodeCollection();
			}
			return nodes;
		}

		public override string Name
		{
			get { return "FormDesignerPart"; }
		}

		public BaseDesignerRootNode RootElement
		{
			get { return this._RootNode; }
		}

		#region Serialization

		/// <summary>
		/// Without a manager only an empty document is written, which DeserializeData reads as
		/// having no FormDesignerData and so clears the Guid.
		/// </summary>
		protected override byte[] SerializeData()
		{
			XmlDocument root = new XmlDocument();

			if (GeneratorManager != null)
			{
				XmlElement dataElement = root.CreateElementFromName("FormDesignerData");

				this.SerializeDataTo(dataElement, SerializationFormat.Internal);
				root.AppendChild(dataElement);

				XmlAttribute id = root.CreateAttribute("GeneratorId");
				id.Value = this.GeneratorManager.Guid.ToString("D");
				dataElement.Attributes.Append(id);

				XmlAttribute dataVersion = root.CreateAttribute("GeneratorVersion");
				// GeneratorManager is non-null here, but this cast to the concrete type must also
				// succeed for AssemblyVersion to be read.
				GeneratorManager gen = GetGeneratorManager();
				dataVersion.Value = gen.AssemblyVersion.ToString();
				dataElement.Attributes.Append(dataVersion);
			}

			return MXmlHelper.ToByteArray(root);

		}

		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			if (dataElement != null)
			{
				// The child element is named after the root node's runtime type; reading ignores
				// that name and just takes the first child.
				XmlElement fdElement = (XmlElement)dataElement.CreateElementFromName(this.RootElement.GetType().FullName);

				dataElement.AppendChild(fdElement);
				this.RootElement.ToXml(fdElement, format);

				return true;
			}
			return false;
		}

		protected override void DeserializeData(byte[] data)
		{

			XmlElement element = MXmlHelper.FromByteArray(data).TryGetFirstChild("FormDesignerData");

			if (element == null)
			{
				this.GeneratorManagerGuid = null;
				return;
			}

			// The data is copied into a separate document so the adapter can rewrite it, after
			// which element is fetched again from that copy.
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.ImportNode(element, true));

			if (element.TryGetAttribute("GeneratorId") == null)
			{
				this.GeneratorManagerGuid = null;
				return;
			}

			XmlAttribute guId = element.TryGetAttribute("GeneratorId");
			this.GeneratorManagerGuid = new Guid(guId.Value);

			// Requires the Guid to resolve to a concrete GeneratorManager.
			System.Version versionGeneratorManager = ((GeneratorManager)this.GeneratorManager).AssemblyVersion;

			// When the attribute is missing, this fixed version is used, so adaptation runs
			// whenever the manager's assembly version is higher.
			System.Version generatorDocumentVersion = new System.Version("10.8.1.6");
			XmlAttribute attr = element.TryGetAttribute("GeneratorVersion");
			if (attr != null)
				generatorDocumentVersion = new System.Version(attr.Value);

			IFormDesignerVersionAdapter adapter = GetGeneratorManager() as IFormDesignerVersionAdapter;

			if (adapter != null && generatorDocumentVersion < versionGeneratorManager)
			{
				adapter.AdaptToFormDesignerObject(doc, generatorDocumentVersion, versionGeneratorManager);
				element = doc.TryGetFirstChild("FormDesignerData");
			}

			DeserializeDataFrom(element, this.GeneratorManager, SerializationFormat.Internal);

			// The second pass works on the built part with the same version pair, so it sees the
			// tree read from the adapted XML.
			if (adapter != null && generatorDocumentVersion < versionGeneratorManager)
				adapter.AdaptFromFormDesignerObject(this, doc, generatorDocumentVersion, versionGeneratorManager, false);

		}

		private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			if (dataElement == null)
				return false;
			// An empty FormDesignerData element returns false and leaves the current root
			// untouched.
			if (dataElement.GetFirstChild() == null)
				return false;
			bool readOk = false;
			// The scoped cache lives for the whole tree read and is disposed when it ends.
			using (ScopedModelObjectCache cache = new ScopedModelObjectCache(new CacheOptions(this.KBKeepAlive)))
			{
				XmlDocument document = new XmlDocument();
				document.AppendChild(document.ImportNode(dataElement.GetFirstChild(), true));
				XmlElement root = document.GetFirstChild() as XmlElement;
				if (root != null)
				{
					this._RootNode = (BaseDesignerRootNode)generatorManager.CreateRootNode(this);
					// Both call-stack lists start empty for each read and are passed by ref
					// through the root's recursive FromXml.
					List<string> callStack = new List<string>();
					List<string> callStackPath = new List<string>();
					this.RootElement.FromXml(root, SerializationFormat.Internal, ref callStack, ref callStackPath, true);
					readOk = true;
				}
			}
			return readOk;
		}

		#endregion

		#endregion

		#region IXPathNavigable Members

		public System.Xml.XPath.XPathNavigator CreateNavigator()
		{
			return new FormDesignerXPathNavigator(this.RootElement);
		}

		#endregion

		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}
		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			// A miss gives null from SelectSingleNode, which passes through the cast as null.
			return (BaseDesignerNode)this.CreateNavigator().SelectSingleNode(xpath);
		}

		public override bool ValidateData(OutputMessages output)
		{
			bool valid = true;

			valid = base.ValidateData(output);

			if (this.GeneratorManager == null)
				return valid;

			// The && skips the manager's check once base validation has failed.
			valid = valid && this.GetGeneratorManager().ValidateFormDesignerPart(this);

			foreach (BaseDesignerNode node in this.GetNodesCollection(true))
			{
				// The &= form still validates every node after a failure, so each node can add its
				// messages to output.
				valid &= node.ValidateData(output);
			}
			return (valid);
		}
	}
}
