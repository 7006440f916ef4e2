using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Schema;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Packages.Patterns;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Artech.Udm.Framework.Entity;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Helpers.Reflection;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	/// <summary>
	/// Class that represents the Object metadata part.
	/// </summary>
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		public event EventHandler<Jalnora.SELDAZO.ObjectDesigner.UDM.OnMetadataChangeArgs> OnMetadataChange;

		public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

		/// <summary>
		/// Adds an object to the list of objects to be removed.
		/// The remove of the objects will be done at the end of the FormDesigner's save process.
		/// </summary>
		/// <param name="kBObject">Object to add.</param>
		public void AddObjectToRemove(KBObject kBObject)
		{
			// The list is created on first use, so ObjectsToRemove returns null until an object
			// has been added.
			if (_ObjectsToRemove == null)
				_ObjectsToRemove = new Common.Collections.BaseCollection<KBObject>();
			// Duplicates are skipped, so each object is removed at most once.
			if (!_ObjectsToRemove.Contains(kBObject))
				_ObjectsToRemove.Add(kBObject);
		}

		/// <summary>
		/// Gets the objects that need to be removed. 
		/// </summary>
		public Common.Collections.BaseCollection<KBObject> ObjectsToRemove
		{
			get { return _ObjectsToRemove; }
		}

		/// <summary>
		/// Clear objects to remove.
		/// </summary>
		public void ClearObjetsToRemove()
		{
			if (_ObjectsToRemove != null)
				_ObjectsToRemove.Clear();
		}

		/// <summary>
		/// Adds an object to the list of objects for the Update Part in commitGenerator.
		/// </summary>
		/// <param name="kBObject">Object to add.</param>
		public void AddObjectToUpdateAfterSave(KBObject kBObject)
		{
			if (_ObjectsToUpdateAfterSave == null)
				_ObjectsToUpdateAfterSave = new Common.Collections.BaseCollection<KBObject>();
			// Duplicates are skipped, so each object is updated at most once after saving. The
			// list stays null until the first addition.
			if (_ObjectsToUpdateAfterSave.Contains(kBObject))
				return;

			_ObjectsToUpdateAfterSave.Add(kBObject);
		}

		/// <summary>
		/// Gets the objects that need to be updated after Save.
		/// </summary>
		public Common.Collections.BaseCollection<KBObject> ObjectsToUpdateAfterSave
		{
			get { return _ObjectsToUpdateAfterSave; }
		}

		/// <summary>
		/// Clear objects that needs to be updated after Save.
		/// </summary>
		public void ClearObjetsToUpdateAfterSave()
		{
			if (_ObjectsToUpdateAfterSave != null)
			{
				_ObjectsToUpdateAfterSave.Clear();
			}
		}

		internal Guid? GeneratorManagerGuid { get; set; }

		/// <summary>
		/// Handle the Ignore Part.
		/// </summary>
		/// <returns></returns>
		public bool ShouldIgnorePart()
		{
			//Para que se cree la parte si no existiesen datos:
			IsEmptyPartCreationOnDemand();
			// The part is ignored exactly when no generator owns it. IsEmptyPartCreationOnDemand
			// is called first so the part exists even with no data.
			return (GeneratorManagerGuid == null);
		}

		/// <summary>
		/// Releases the object.
		/// </summary>
		public void ReleaseObject()
		{
			// Only a part that has an owner is marked dirty and loses its generator. The base
			// release runs and the root node is dropped always.
			base.ReleaseObject();

			if (GeneratorManagerGuid != null)
			{
			this.SetDirty(Mode.Update);

			GeneratorManagerGuid = null;
		}

			_RootNode = null;
		}

		/// <summary>
		/// Assign the GeneratorManager, generates the RootElement and sets the flag for auto generate.
		/// </summary>
		/// <param name="generatorManager"></param>
		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			// The Guid must be set before AppendControlsElement, because the GeneratorManager
			// property resolves the manager from it.
			GeneratorManagerGuid = generatorManager.GetId();

			_RootNode = (BaseDesignerRootNode)GeneratorManager.AppendControlsElement(this);
		}

		/// <summary>
		/// Function to obtain the setting of the Form designer.
		/// It is obtained the settings for the model.
		/// </summary>
		/// <typeparam name="TData">Class that inherit from BaseDesignerNodeSettings</typeparam>
		/// <returns></returns>
		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
		{
			return GeneratorManager.GetSettingsProperties<TData>(Model);
		}

		/// <summary>
		///  Gets the generator manager in GeneratorManager object type.
		///  Warning: this method create a dependency with actual implementation o use GeneratorManager.
		/// </summary>
		/// <returns></returns>
		internal GeneratorManager GetGeneratorManager()
		{
			return GeneratorManager as GeneratorManager;
		}

		/// <summary>
        /// Gets the GeneratorManager from the GeneratorManagerGuid property 
		/// </summary>
		/// <value>The current GeneratorManager</value>
		public IGeneratorManager GeneratorManager
		{
			get
			{
				// This returns null when no generator is assigned, so callers must check it before
				// use.
				if (GeneratorManagerGuid != null)
					return GeneratorManagers.GetGeneratorManager((Guid)GeneratorManagerGuid);

				return null;
			}
		}

		public IGeneratorManagers GeneratorManagers
		{
			get { return FormDesignerUtilities.GetProcedureGenerator(Jalnora.Genexus.Common.DesignerContext.FindPackage(Package.Guid)); }
		}

		/// <summary>
		/// This method should be launched from all the operations that modify the form designer object.
		/// 
		/// SetDirty call here.
		/// </summary>
		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			// Every change marks the part dirty before listeners are notified, so handlers see a
			// part already flagged for saving.
			this.SetDirty();

			if (this.OnMetadataChange != null)
				this.OnMetadataChange.Invoke(this, new OnMetadataChangeArgs(this, operation));
		}

		/// <summary>
		/// Get all the nodes from the RootElement.
		/// </summary>
		/// <param name="recursive">Whether the search should be recursive or not.</param>
		/// <returns></returns>
		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			BaseDesignerNodeCollection nodes = new BaseDesignerNodeCollection();
			// This returns an empty collection when there is no root. Otherwise the root comes
			// first, followed by its descendants.
			if (RootElement != null)
			{
				nodes.Add(RootElement);

				RootElement.NodesCollection(ref nodes, recursive);
			}
			
			return nodes;
		}

		public override string Name
		{
			get { return "FormDesignerPart"; }
		}

		public BaseDesignerRootNode RootElement { get { return _RootNode; } }

		[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "FxCop says this should be static but that's wrong since that should only be done when the method doesn't use any instance parameter.")]
		protected override byte[] SerializeData()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement xnPartData;

			// An unowned part is saved as an empty XML document, with no FormDesignerData element
			// and no generator attributes.
			if (GeneratorManager != null)
			{
				//Actualizar esta info cuanto esto cambie.
				XmlElement xeFormDesignerData = (XmlElement)doc.AppendChild(doc.CreateElement("FormDesignerData"));
				XmlAttribute attGeneratorId = (XmlAttribute)doc.CreateAttribute("GeneratorId");
				attGeneratorId.Value =  GeneratorManager.GetId().ToString("D");
				xeFormDesignerData.Attributes.Append(attGeneratorId);
				XmlAttribute attGeneratorVersion = (XmlAttribute)doc.CreateAttribute("GeneratorVersion");
				attGeneratorVersion.Value = GetGeneratorManager().Version.ToString();
				xeFormDesignerData.Attributes.Append(attGeneratorVersion);

				xnPartData = xeFormDesignerData;

				// The stored version is the current generator's version, and on load it is
				// compared with the running generator to decide on migration.
				SerializeDataTo(xnPartData, SerializationFormat.Internal);

				return doc.ToStringUTF8();
			}
			else
				return doc.ToStringUTF8();
		}

		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			if (GeneratorManager != null)
				GeneratorManager.eventSerializationStarted(RootElement.GetType().FullName);

			XmlElement xnPartData = RootElement.ToXml(dataElement.OwnerDocument, format);

			// The root node's XML is wrapped in an element named after the root node's full type
			// name, and DeserializeDataFrom reads that wrapper's first child back as the root
			// data.
			XmlElement xeNodeData = (XmlElement)dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
			xeNodeData.AppendChild(xeNodeData.OwnerDocument.ImportNode(xnPartData, true));
			dataElement.AppendChild(xeNodeData);

			return true;
		}

		protected override void DeserializeData(byte[] data)
		{
			XmlDocument m_doc = new XmlDocument();
			XmlElement xeFormDesignerData;

			if (data == null)
				xeFormDesignerData = (XmlElement)m_doc.CreateElement("FormDesignerData");
			else
				xeFormDesignerData = (XmlElement)XmlUtilities.DocumentFromString(data).SelectSingleNode("FormDesignerData");

			// The element is imported into a fresh document so that migration can change it
			// without touching the document parsed from the stored bytes.
			m_doc.AppendChild(m_doc.ImportNode(xeFormDesignerData, true));

			// With no GeneratorId the part counts as unowned: GeneratorManager returns null and
			// ShouldIgnorePart returns true.
			if (xeFormDesignerData.Attributes["GeneratorId"] == null)
			{
				GeneratorManagerGuid = null;
			}
			else
			{
				XmlAttribute attGeneratorId = (XmlAttribute)xeFormDesignerData.Attributes["GeneratorId"];
				GeneratorManagerGuid = new Guid(attGeneratorId.Value);

				XmlAttribute attGeneratorVersion = (XmlAttribute)xeFormDesignerData.Attributes["GeneratorVersion"];

				System.Version version1080 = new Version("10.8.1.6");
				System.Version genVersion = (attGeneratorVersion == null ? version1080 : new Version(attGeneratorVersion.Value));

				IFormDesignerVersionAdapter formDesignerAdapter = GetGeneratorManager() as IFormDesignerVersionAdapter;

				// Migration runs in two passes. The first rewrites the raw XML before the tree is
				// built, and the second, after DeserializeDataFrom, receives this part so it can
				// adjust the loaded nodes. Both passes only run when the generator implements
				// IFormDesignerVersionAdapter and its version differs from the stored one.
				if (formDesignerAdapter != null && GetGeneratorManager().Version != genVersion)
				{
					formDesignerAdapter.UpdateMetadata(m_doc, genVersion, GetGeneratorManager().Version);

					// UpdateMetadata may replace the FormDesignerData element inside m_doc, so it
					// is selected again to deserialize the migrated content and not the detached
					// original.
					xeFormDesignerData = (XmlElement)m_doc.SelectSingleNode("FormDesignerData");
				}

				DeserializeDataFrom(xeFormDesignerData, GeneratorManager, SerializationFormat.Internal);

				if (formDesignerAdapter != null && GetGeneratorManager().Version != genVersion)
					formDesignerAdapter.UpdateMetadata(this, m_doc, genVersion, GetGeneratorManager().Version, false);
			}
		}

		private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			ScopedModelObjectCache scopedCache = null;

			// An empty FormDesignerData element returns false and keeps the previous _RootNode.
			if (dataElement != null && dataElement.FirstChild != null)
			{
				try
				{
					XmlDocument doc = new XmlDocument();
                    doc.AppendChild(doc.ImportNode(dataElement.FirstChild as XmlElement, true));
					XmlElement xeRootNodeData = doc.FirstChild as XmlElement;

					if (xeRootNodeData != null)
					{
						// A new root node is built by the generator before FromXml fills it, so
						// the tree is always rebuilt and not merged into an existing one.
						_RootNode = (BaseDesignerRootNode)generatorManager.AppendControlsElement(this);

						List<string> oldRules = new List<string>();
						List<string> JSbeforeRefresh = new List<string>();

						RootElement.FromXml(xeRootNodeData, SerializationFormat.Internal, ref oldRules, ref JSbeforeRefresh, true);

						return true;
					}
				}
				finally
				{
					if (scopedCache != null)
					{
						scopedCache.Dispose();
					}
				}
			}

			return false;
		}

		#region IXPathNavigable Members

		public XPathNavigator CreateNavigator()
		{
			return new FormDesignerXPathNavigator(this.RootElement);
		}

		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			return (BaseDesignerNode)FormDesignerXPathNavigator.SelectSingleElement(this, xpath);
		}

		#endregion
	}

}
