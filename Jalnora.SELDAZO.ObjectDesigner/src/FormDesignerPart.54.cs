using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

using Artech.Common.Collections;
using Artech.Common.Helpers.Types;
using Artech.Common;
using Artech.Common.Helpers.Structure;
using GarmeLin.WorkWithDevices.Model;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Types;
using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Types;
using Artech.Architecture.Common.Forms;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.FontsResources;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;

using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using System.Diagnostics;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
        //Public events
        public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
		public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;
        //Public methods

		/// <summary>
		/// Stores an object that should be removed from the model after the pattern
		/// has been stored. This method checks for null or duplicated uses
		/// </summary>
		/// <param name="kBObject"></param> 
		public void AddObjectToRemove(KBObject kBObject)
		{
			// The list is created on first use. Adding the same object twice keeps one entry.
			if (_ObjectsToRemove == null)
			{
				_ObjectsToRemove = new Jalnora.Common.Collections.BaseCollection<KBObject>();
			}

			if (!_ObjectsToRemove.Contains(kBObject))
			{
				_ObjectsToRemove.Add(kBObject);
			}
		}

		/// <summary>
		/// Collection of objects that should be removed from the model after the
		/// pattern has been stored
		/// </summary>
		public Jalnora.Common.Collections.BaseCollection<KBObject> ObjectsToRemove
		{
			// Null until the first AddObjectToRemove call.
			get { return _ObjectsToRemove; }
		}

		/// <summary>
		/// Clears the objects to remove
		/// </summary>
		public void ClearObjetsToRemove()
		{
			if (_ObjectsToRemove != null)
				_ObjectsToRemove.Clear();
		}

        /// <summary>
		/// Stores an object that should be dirty in the model after the pattern
		/// has been stored. This method checks for null or duplicated uses
		/// </summary>
		/// <param name="kBObject"></param> 
		public void AddObjectToUpdateAfterSave(KBObject kBObject)
		{
			// The list is created on first use. Adding the same object twice keeps one entry.
			if (_ObjectsToUpdateAfterSave == null)
			{
				_ObjectsToUpdateAfterSave = new Jalnora.Common.Collections.BaseCollection<KBObject>();
			}

			if (!_ObjectsToUpdateAfterSave.Contains(kBObject))
			{
				_ObjectsToUpdateAfterSave.Add(kBObject);
			}
		}

		/// <summary>
		/// Collection of objects that should be updated from the model after the saving process
		/// pattern has been stored
		/// </summary>
		public Jalnora.Common.Collections.BaseCollection<KBObject> ObjectsToUpdateAfterSave
		{
			// Null until the first AddObjectToUpdateAfterSave call.
			get { return _ObjectsToUpdateAfterSave; }
		}

		/// <summary>
		/// Clears the objects to update data after save
		/// </summary>
		public void ClearObjetsToUpdateAfterSave()
		{
			if (_ObjectsToUpdateAfterSave != null)
				_ObjectsToUpdateAfterSave.Clear();
		}

		internal Guid? GeneratorManagerGuid
		{
			get;
			set;
		}

		/// <summary>
		/// Reading GeneratorManager makes the part load, so GeneratorManagerGuid reflects the
		/// stored data. The part is ignored when no generator id was found.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			//force the loading of the part
			var notUsed = this.GeneratorManager;
			bool ignore = (GeneratorManagerGuid == null);
			return ignore;
		}

		/// <summary>
		/// Deactivates the cached UDM part entity, then drops the tree, both pending object lists
		/// and the generator id, so the part must be loaded again before use.
		/// </summary>
		public void ReleaseObject()
		{
			if (UdmObject != null)
			{
				IEntity part = Model.CreatePart(UdmObject.Id,
					FormDesignerData.Key, Mode.ReadOnly);
				part.Deactivate();
			}
			//release manager
			_RootNode = null;
			ClearObjetsToRemove();
			ClearObjetsToUpdateAfterSave();
			GeneratorManagerGuid = null;
		}

		/// <summary>
		/// Sets the generator Guid in the internal representation of the variables of the 
		/// current object.
		/// </summary>
		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			if (generatorManager == null)
				GeneratorManagerGuid = null;
			else
				GeneratorManagerGuid = generatorManager.GeneratorGuid;

			//get the root element
			_RootNode = GeneratorManager == null ? null : (BaseDesignerRootNode)GeneratorManager.InternalCreateRootNode(this);
			//attach the events
			InternalAttachEvents(true);
		}


		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
		{
			return GeneratorManager.GetSettingsProperties<TData>(Model);
		}

		internal GeneratorManager GetGeneratorManager()
		{
			return GeneratorManager as GeneratorManager;
		}

		/// <summary>
		/// Gets the current generator manager. 
		/// </summary>
		public IGeneratorManager GeneratorManager
		{
			get
			{
				// Resolved on every access from GeneratorManagerGuid. Null when no id is set.
				if (GeneratorManagerGuid != null)
					return GeneratorManagers.Get(GeneratorManagerGuid.Value);

				return null;
			}
		}

		public IGeneratorManagers GeneratorManagers
		{
			get
			{
				return Package.GetGeneratorManagers(Model) as IGeneratorManagers;
			}
		}


		/// <summary>
		/// Called when a metadata changes has been done to the associated UdmObject.
		/// </summary>
		/// <param name="operation"></param>
		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			// Without a tree, no event is raised and the part is not marked dirty.
			if (RootElement != null)
			{
				if (OnMetadataChange != null)
					OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));

				//To know if the model is dirty for this part
				Dirty = true;
			}
		}

		/// <summary>
		/// Returns the collection of nodes
		/// </summary>
		/// <param name="recursive">specifies if we should include the child nodes</param>
		/// <returns></returns>
		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			// The root node comes first in the result, then the nodes NodesCollection adds.
			// Without a tree, the result is empty rather than null.
			BaseDesignerNodeCollection nodes = new BaseDesignerNodeCollection();
			if (RootElement != null)
			{
				nodes.Add(RootElement);
				RootElement.NodesCollection(ref nodes, recursive);
			}
			return nodes;
		}

		#region Resources

		#endregion

        # region MyFormDesignerClass

        #region Attributes and properties

        #endregion

        #region Public Methods

		public override string Name
		{
			get { return "FormDesignerPart"; }
		}

		public BaseDesignerRootNode RootElement
		{
			get { return _RootNode; }
		}

        #endregion

        #region Serialization and Deserialization methods

        /// <summary>
        /// When the generator can't be found, an empty document is written. It has no GeneratorId,
        /// so reloading it leaves the part with no generator.
        /// </summary>
        protected override byte[] SerializeData()
		{
			XmlDocument doc = new XmlDocument();

			if (GeneratorManager == null)
			{
				Debug.WriteLine("The generator was not found for this Form Designer. Guid: " + (GeneratorManagerGuid==null?"null":GeneratorManagerGuid.Value.ToString()));
                return Encoding.UTF8.GetBytes(doc.OuterXml);
			}

			// The GeneratorId and GeneratorVersion attributes written here are what
			// DeserializeData uses to pick the generator and decide whether to convert.
			XmlElement element = (XmlElement)doc.CreateElement("FormDesignerData");
			//serialize the node data
			SerializeDataTo(element, SerializationFormat.Internal);
			doc.AppendChild(element);

			XmlAttribute generatorAttr = (XmlAttribute)doc.CreateAttribute("GeneratorId");
			generatorAttr.Value = GeneratorManager != null ? GeneratorManager.GeneratorGuid.ToString("D") : "";  
			element.Attributes.Append(generatorAttr);

			XmlAttribute GeneratorManagerVersion = (XmlAttribute)doc.CreateAttribute("GeneratorVersion");
			GeneratorManagerVersion.Value = GetGeneratorManager() == null ? "" : GetGeneratorManager().GeneratorVersion.ToString();
			element.Attributes.Append(GeneratorManagerVersion);

            return Encoding.UTF8.GetBytes(doc.OuterXml);
		}

		/// <summary>
		/// Serialize a datanode
		/// </summary>
		/// <param name="dataElement"></param>
		/// <param name="format"></param>
		/// <returns></returns>

		bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			if (dataElement == null)
				return false;
			// append as last node the root node.
			XmlElement node = (XmlElement)dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
			GeneratorManager.AppendNodeToBeSerialized(node, RootElement.GetType().FullName);
			RootElement.ToXml(node, format);
			dataElement.AppendChild(node);
			return true;
		}

		/// <summary>
		/// Reads data saved by a generator of this version or an older one. Data without a
		/// GeneratorId leaves the part with no generator, so ShouldIgnorePart returns true. The
		/// root node is only built when a GeneratorId is present.
		/// </summary>
		protected override void DeserializeData(byte[] data)
		{
			XmlAttribute generatorVersionAttribute = null;
			XmlAttribute generatorIdAttr = null;
			XmlDocument dataDoc = null;
			XmlElement dataElement = null;

			Version generatorVersion;
			Version currentVersion;
			IFormDesignerVersionAdapter versionAdapter;

			//Change the data to xml document
			XmlDocument doc = new XmlDocument();
			if (data.Length == 0)
			{
				GeneratorManagerGuid = null;
				return;
			}
			doc.Load(new MemoryStream(data));

			dataElement = (XmlElement)doc.SelectSingleNode("FormDesignerData");
			dataDoc = new XmlDocument();
			dataDoc.AppendChild(dataDoc.ImportNode(dataElement, true));

			//get the generator Id
			if (dataElement.GetAttributeNode("GeneratorId") == null)
			{
				GeneratorManagerGuid = null;
				return;
			}
			generatorIdAttr = dataElement.GetAttributeNode("GeneratorId");
			GeneratorManagerGuid = new Guid(generatorIdAttr.Value);
			// GeneratorManagerGuid has to be set before this call, since GetGeneratorManager
			// resolves the manager from it.
			if (GetGeneratorManager() == null)
				return;
			currentVersion = GetGeneratorManager().GeneratorVersion;

			//Read the generator version, if null use the default version.
			generatorVersionAttribute = dataElement.GetAttributeNode("GeneratorVersion");
			generatorVersion = generatorVersionAttribute != null ? new Version(generatorVersionAttribute.Value) : new Version("10.8.1.6");

			versionAdapter = (IFormDesignerVersionAdapter)GetGeneratorManager();

			//do the conversion 
			if (versionAdapter != null && generatorVersion < currentVersion)
			{
				// This first pass rewrites the raw XML in dataDoc before any node is built.
				// dataElement is then read again from dataDoc, because the conversion may replace
				// the FormDesignerData element.
				versionAdapter.ConvertDataToInternalFormat(dataDoc, generatorVersion, currentVersion);
				dataElement = (XmlElement)dataDoc.SelectSingleNode("FormDesignerData");
			}

            DeserializeDataFrom(dataElement, GeneratorManager, SerializationFormat.Internal);

			// This second pass runs after the tree is rebuilt. It gets the part itself, so it can
			// adjust nodes that only exist once deserialization is done. The same version test
			// guards both passes, so either both run or neither does.
			if (versionAdapter != null && generatorVersion < currentVersion)
				versionAdapter.ConvertDataToInternalFormat(this, dataDoc, generatorVersion, currentVersion, false);
		}

		/// <summary>
		/// Only the first child of FormDesignerData is read as the root node. SerializeDataTo
		/// writes exactly one child, named after the root node type.
		/// </summary>
		bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			if (dataElement == null || dataElement.FirstChild == null)
				return false;

            // The model object cache only lives for the scope of this block, so it covers building
            // the tree.
            using (var mcObjCache = new ScopedModelObjectCache(FormDesignerCacheOptions.CreateIncludeBaseDataCache(this)))
            {
				XmlDocument doc = new XmlDocument();
				// The root is copied into its own document, so FromXml never works on the caller's
				// document.
				doc.AppendChild(doc.ImportNode((XmlElement)dataElement.FirstChild, true));
				var xdc = (XmlElement)doc.FirstChild;
				if (xdc == null)
				{
				   Debug.WriteLine("The Root element was not found, invalid data was found?.");
				   return false;
				}
				List<string> enabled = new List<string>();
				List<string> visible = new List<string>();
				// A new root node replaces any earlier tree before it is filled from the XML.
				_RootNode = (BaseDesignerRootNode)generatorManager.InternalCreateRootNode(this);
				RootElement.FromXml(xdc, SerializationFormat.Internal, ref enabled, ref visible, true);
				return true;
			}
		}

		/// <summary>
		/// Navigation starts at RootElement, which is null until a tree has been built.
		/// </summary>
		public System.Xml.XPath.XPathNavigator CreateNavigator()
		{
			return new FormDesignerXPathNavigator(this.RootElement);
		}

		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			return (BaseDesignerNode)CreateNavigator().SelectSingleNode(xpath);
		}

		#endregion

		#endregion

    }


}
