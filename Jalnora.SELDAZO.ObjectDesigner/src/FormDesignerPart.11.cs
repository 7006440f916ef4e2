/*
 * Keeps a form designer's node tree for a knowledge-base object and ties it to a generator manager
 * chosen by GUID, which builds the root node and its required child nodes. The part stores only
 * the generator GUID and looks the manager up through the package's manager registry each time it
 * is needed. Saving writes the root node as XML under a FormDesignerData element stamped with the
 * generator's id and version. Loading reads them back, lets the generator's version adapter
 * upgrade older data, then rebuilds the tree. Two de-duplicated lists, objects to remove and
 * objects to update after save, are filled and cleared by callers.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;


using Artech.Common;
using Artech.Common.Classes;
using Artech.Common.Collections;
using Artech.Common.Helpers.UI;
using Artech.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Events;

using Artech.Architecture.Language.Services;
using Artech.Udm.Framework;

using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;


namespace Jalnora.SELDAZO.ObjectDesigner
{
	/// <summary>
	/// Main part for KBExplorer metadata edition
	/// </summary>
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = @"Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
        //Events
        public event EventHandler<OnMetadataChangeEventArgs> OnMetadataChange;
        public event EventHandler<UserMethodCustomizationEventArgs> OnBeforeSaveUserMethod;

		/// <summary>
		/// The one-argument constructor runs first, then the manager for generatorGuid is looked up
		/// and a fresh tree is built from it; a null lookup result makes SetGeneratorManager throw
		/// when it calls GetGuid.
		/// </summary>
		public FormDesignerPart(KBObject kbObject, Guid generatorGuid)
			: this(kbObject)
		{
            this.SetGeneratorManager(this.GeneratorManagers.GetManager(generatorGuid));
		}

		#region Objects to be removed

		public void AddObjectToRemove(KBObject kBObject)
		{
			// If no list exists yet one is created here, and the Contains check keeps each object
			// in it at most once.
			if (this._ObjectsToRemove == null)
				this._ObjectsToRemove = new BaseCollection<KBObject>();

			if (!this._ObjectsToRemove.Contains(kBObject))
				this._ObjectsToRemove.Add(kBObject);
		}

        /// <summary>
        /// Returns the stored collection itself, so changes made by callers act on the part's own
        /// list.
        /// </summary>
        public BaseCollection<KBObject> ObjectsToRemove { get { return this._ObjectsToRemove; } }
		/// <summary>
		/// Removes all KBObjects added with AddObjectToRemove
		/// </summary>
		public void ClearObjetsToRemove()
		{
			// Clear empties the list but keeps the instance, and a null field stays null.
			if (this._ObjectsToRemove != null)
				this._ObjectsToRemove.Clear();
		}

		#endregion

        #region Objects to be updated
        public void AddObjectToUpdateAfterSave(KBObject kBObject)
        {
            // Same pattern as the removal list: create if missing, then add only when not already
            // present.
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

        internal Guid? GeneratorManagerGuid { get; set; }

		/// <summary>
		/// The hook runs before the check, so any change it makes to the GUID is reflected in the
		/// result; a part with no generator GUID is reported as ignorable.
		/// </summary>
		public bool ShouldIgnorePart()
		{
            this.OnShouldIgnorePart();
			return !this.GeneratorManagerGuid.HasValue;
		}

		/// <summary>
		/// Implementation of the release method of this object instance
		/// </summary>
		public void ReleaseObject()
		{
            // The tree and the GUID are dropped, so GeneratorManager then returns null and the
            // part is marked modified in Reorganizing mode before the released notification.
            this.OnReleasePart();
            this._RootNode = null;

            this.GeneratorManagerGuid = null;
			this.SetModified(Mode.Reorganizing);
            this.OnPartReleased();
		}

		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			// The GUID must be set before the hook and CreateFormRootNode, because the
			// GeneratorManager property resolves the manager from it.
			this.GeneratorManagerGuid = generatorManager.GetGuid();
            this.OnSetGeneratorManager(true);
			this._RootNode = (BaseDesignerRootNode)this.GeneratorManager.CreateFormRootNode(this);
            // Each non-optional child definition gets a node created under the root by its
            // caption; the index the manager reports back is not used.
            foreach(ChildDefinitionAttribute dynCall in this._RootNode.GetNoOptionalChilds())
            {
                int newIndexSetted;
                this.GeneratorManager.CreateNode(this._RootNode,
                                                 dynCall.Caption,
                                                 true,
                                                 out newIndexSetted);
            }
        }

		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
		{
			return this.GeneratorManager.GetSettingsProperties<TData>(base.Model);
		}

		internal GeneratorManager GetGeneratorManager()
		{
			// Casts with as, so the result is null when the manager is not the concrete
			// GeneratorManager type.
			return (this.GeneratorManager) as GeneratorManager;
		}


		public IGeneratorManager GeneratorManager
		{
			get
			{
				// Not cached: every get resolves the manager again from the stored GUID, and it
				// yields null when no GUID is set.
				if (this.GeneratorManagerGuid.HasValue)
				{
					return (IGeneratorManager)GeneratorManagers.GetManager(this.GeneratorManagerGuid.Value);
				}
				return default(IGeneratorManager);
			}
		}

		public IGeneratorManagers GeneratorManagers
		{
			get
			{
				return (IGeneratorManagers)(PackageManager.Current.GetPackage(Package.Guid) as Package).GeneratorManagers;
			}
		}

		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			// The part is marked modified before the event is raised, so handlers already see it
			// as modified.
			this.SetModified(Entity.Modification.Modified, null);
			if (this.OnMetadataChange != null)
			{
				this.OnMetadataChange(this, new OnMetadataChangeEventArgs(this, operation));
			}
		}

		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			// The root is added first and its descendants after it; with no root the collection
			// comes back empty.
			var coll = new BaseDesignerNodeCollection();
			if (this.RootElement != null)
			{
				coll.Add(this.RootElement);
				this.RootElement.NodesCollection(ref coll, recursive);
			}

			return coll;
		}

		#region KBObjectPart members

		public override string Name
		{
			get { return "FormDesignerPart"; }
		}

		#endregion

		public BaseDesignerRootNode RootElement
		{
			get { return this._RootNode; }
		}

		#region KBObject Overrides

		protected override byte[] SerializeData()
		{
			var xmldoc = new XmlDocument();

			// Without a generator an empty document is written, so a later load finds no
			// FormDesignerData and leaves the GUID unset.
			if (this.GeneratorManager != null)
			{
                var currentKBElement = xmldoc.CreateElement("FormDesignerData");
                this.SerializeDataTo(currentKBElement, SerializationFormat.Internal);
                xmldoc.AppendChild(currentKBElement);

                var generatorIdAttr = xmldoc.CreateAttribute("GeneratorId");
                // The "D" format writes the GUID as hyphen-separated hex groups, which
                // DeserializeData parses back with new Guid.
                generatorIdAttr.Value = this.GeneratorManager.GetGuid().ToString("D");
                currentKBElement.Attributes.Append(generatorIdAttr);

                var generatorVersionAttr = xmldoc.CreateAttribute("GeneratorVersion");
                generatorVersionAttr.Value = this.GetGeneratorManager().Version.ToString();
                currentKBElement.Attributes.Append(generatorVersionAttr);
            }

		    return xmldoc.SerializeToXmlBuffer();
		}

		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			if (dataElement != null)
			{
				// The root node is written under an element named after its full type name, and
				// that name is registered with the manager.
				var rootElement = dataElement.OwnerDocument.CreateElement(this.RootElement.GetType().FullName);
				this.GeneratorManager.RegisterSerializedType(this.RootElement.GetType().FullName);
				this.RootElement.SerializeElement(rootElement, format);
				dataElement.AppendChild(rootElement);
				return true;
			}
			return false;
		}

		protected override void DeserializeData(byte[] data)
		{
			var rootElement = XmlUtilities.LoadXmlDocumentFromBuffer(data, null).SelectSingleNode("FormDesignerData") as XmlElement;
			// The data is imported into a standalone document so the version adapter works on that
			// copy.
			var workDocument = new XmlDocument();
			if (rootElement != null)
				workDocument.AppendChild(workDocument.ImportNode(rootElement, true));

			// A missing element or GeneratorId means no generator is attached and no tree is
			// loaded.
			if (rootElement == null || rootElement.GetAttributeNode("GeneratorId") == null)
			{
				this.GeneratorManagerGuid = null;
				return;
			}

			var generatorIdAttr = rootElement.GetAttributeNode("GeneratorId");
			this.GeneratorManagerGuid = new Guid(generatorIdAttr.Value);
			var currentVersion = this.GetGeneratorManager().Version;

			var generatorVersionAttr = rootElement.GetAttributeNode("GeneratorVersion");
			// Data without GeneratorVersion is treated as that fixed default version; for example,
			// stored 1.2 against current 1.3 triggers the upgrade below.
			var storedVersion = generatorVersionAttr != null ? new Version(generatorVersionAttr.Value) : new Version("10.8.1.6");
			var versionAdapter = (IFormDesignerVersionAdapter)this.GetGeneratorManager().VersionAdapter;

			if (versionAdapter != null && storedVersion < currentVersion)
			{
				versionAdapter.UpgradeData(workDocument, storedVersion, currentVersion, this.KBObject);
				// The element is selected again from workDocument because the upgrade works on
				// that document, not the originally loaded one.
				rootElement = workDocument.SelectSingleNode("FormDesignerData") as XmlElement;
			}

			this.DeserializeDataFrom(rootElement, this.GeneratorManager, SerializationFormat.Internal);

			// AfterUpgrade runs only after the tree has been rebuilt, with the same version pair
			// used for the upgrade.
			if (versionAdapter != null && storedVersion < currentVersion)
				versionAdapter.AfterUpgrade(this, workDocument, storedVersion, currentVersion, false);
		}
		#endregion
	}
}
