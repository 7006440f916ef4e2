/*
 * Holds a form designer's node tree as an object part, built and read through a generator manager
 * chosen by Guid. SerializeData writes a FormDesignerData element holding the root node's XML plus
 * GeneratorId and GeneratorVersion attributes. DeserializeData reads that Guid back, resolves the
 * manager and, when an adapter is available and the stored and installed versions differ, upgrades
 * the XML before rebuilding the tree and again after it. The part also keeps lazily created,
 * duplicate-free lists of objects to remove and to update after save, raises a change event after
 * edits, and answers XPath queries over the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Composition;
using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Editors;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.UI.Explorer;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators.Commands;
using Artech.Common.Collections;
using Artech.Packaging.Common.Entities;
using Artech.Architecture.UI.Framework.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.Common.ServicesClients;

namespace Jalnora.SELDAZO.ObjectDesigner
{
  [System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
  [KBObjectPartDescriptor ( "FormDesigner" , "Artech.K2B.ObjectDesigner.Resources, Folder" , Description = "Designer")]
  [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
  public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
  {
    public event EventHandler<UDM.OnMetadataChangeEventArgs> OnMetadataChange;
    public event EventHandler<UserMethodCustomizationEventArgs> OnBeforeSaveUserMethod;

    #region Constructors
    /// <summary>
    /// After the chained constructor runs, the manager registered under the given Guid becomes this
    /// part's generator, which also creates a fresh root node.
    /// </summary>
    public FormDesignerPart(KBObject kbObject, Guid generatorGuid)
      : this(kbObject)
    {
      SetGeneratorManager(GeneratorManagers[generatorGuid]);
    }
    #endregion

    /// <summary>
    /// The collection is created on first use, and an object already present is not added again.
    /// </summary>
    public void AddObjectToRemove(KBObject kBObject)
    {
      if(_ObjectsToRemove == null)
        _ObjectsToRemove = new BaseCollection<KBObject>();

      if(!_ObjectsToRemove.Contains(kBObject))
        _ObjectsToRemove.Add(kBObject);
    }

    /// <summary>
    /// Returns null until AddObjectToRemove has been called once, so callers must check for null.
    /// </summary>
    public BaseCollection<KBObject> ObjectsToRemove
    {
      get { return _ObjectsToRemove; }
    }
    /// <summary>
    /// Clearing keeps the collection instance, so after the first add the property stays non-null
    /// but may be empty.
    /// </summary>
    public void ClearObjetsToRemove()
    {
      if(_ObjectsToRemove != null)
        _ObjectsToRemove.Clear();
    }

    /// <summary>
    /// Same lazy creation and duplicate check as the removal list.
    /// </summary>
    public void AddObjectToUpdateAfterSave(KBObject kBObject)
    {
      if(_ObjectsToUpdateAfterSave == null)
        _ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();

      if(!_ObjectsToUpdateAfterSave.Contains(kBObject))
        _ObjectsToUpdateAfterSave.Add(kBObject);
    }

    public BaseCollection<KBObject> ObjectsToUpdateAfterSave
    {
      get { return _ObjectsToUpdateAfterSave; }
    }
    public void ClearObjetsToUpdateAfterSave()
    {
      if(_ObjectsToUpdateAfterSave != null)
        _ObjectsToUpdateAfterSave.Clear();
    }

    #region GeneratorType/VersionId
    /// <summary>
    /// Null means no generator manager is attached; GeneratorManager and the serialization paths
    /// then treat the part as having no designer data.
    /// </summary>
    internal Guid? GeneratorManagerGuid { get; set; }


    /// <summary>
    /// Gets if the part of the designer generator is not installed or is not expanded.
    /// </summary>
    /// <value><c>true</c> if should ignore the part; otherwise, <c>false</c>.</value>
    public bool ShouldIgnorePart()
    {
      // The Guid is initialized before the test, so the result reflects a resolved manager rather
      // than whatever the field held before.
      InitializeGeneratorManagerGuid();

      return (!this.GeneratorManagerGuid.HasValue);
    }

    /// <summary>
    /// Releases the object.
    /// </summary>
    public void ReleaseObject()
    {
      // Clearing the Guid and root first makes GeneratorManager and RootElement return null until
      // a manager is set again.
      this.GeneratorManagerGuid = null;
      this._RootNode = null;

      base.Restore(Mode.Update);

      base.Release();
    }
    #endregion

    public void SetGeneratorManager(IGeneratorManager generatorManager)
    {
      // The Guid must be stored first: the next line reaches the manager through the
      // GeneratorManager property, which resolves it from this Guid.
      GeneratorManagerGuid = generatorManager.GetId();
      _RootNode = (BaseDesignerRootNode)GeneratorManager.CreateDesignerRootNode(this);
    }

    public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
    {
      // Needs a manager to be set; with a null Guid the property is null and this call throws.
      return GeneratorManager.GetSettingsProperties<TData>(Model);
    }
    internal GeneratorManager GetGeneratorManager()
    {
      // Null when the manager is not the concrete GeneratorManager type.
      return GeneratorManager as GeneratorManager;
    }
    public IGeneratorManager GeneratorManager
    {
      get
      {
        // Resolved from the manager collection on every access; nothing is cached here.
        if(GeneratorManagerGuid != null)
          return GeneratorManagers[(Guid)GeneratorManagerGuid];

        return null;
      }
    }
    public IGeneratorManagers GeneratorManagers
    {
      get
      {
        // The managers come from the package that the model references under Package.Guid.
        return ((Package)KBModel.References[Package.Guid]).GeneratorManagers();
      }
    }

    #region Visual Designer Methods

    /// <summary>
    /// Marks the model dirty before notifying listeners, so handlers already see it as modified.
    /// </summary>
    internal void OnMetadataChanged(IFormDesignerOperation operation)
    {
      if(Model != null)
        Model.SetDirty();

      if(OnMetadataChange != null)
        OnMetadataChange(this, new UDM.OnMetadataChangeEventArgs(this, operation));
    }

    /// <summary>
    /// The root comes first, then its descendants as NodesCollection adds them; with no root the
    /// collection is empty.
    /// </summary>
    public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
    {
      BaseDesignerNodeCollection nodesCollection = new BaseDesignerNodeCollection();

      if(RootElement != null)
      {
        nodesCollection.Add(RootElement);
        RootElement.NodesCollection(ref nodesCollection, recursive);
      }

      return nodesCollection;
    }
    #endregion

    #region Base Overrided Methods

    /// <summary>
    /// Gets the name of the part.
    /// </summary>
    /// <value>The name.</value>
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
        return _RootNode as BaseDesignerRootNode;
      }
    }

    /// <summary>
    /// Serializes the part data.
    /// </summary>
    /// <returns>An array of bytes indicating the serialization of the framework state information in the object part.</returns>
    protected override byte[] SerializeData()
    {
      // With no manager an empty document is saved, which DeserializeData reads back as having no
      // FormDesignerData and so leaves the Guid null.
      XmlDocument document = new XmlDocument();

      if(GeneratorManager == null)
        return SerializationUtilities.GetBytes(document);

      XmlElement elemFormDesigner = document.CreateElement("FormDesignerData");

      SerializeDataTo(elemFormDesigner, SerializationFormat.Internal);

      document.AppendChild(elemFormDesigner);

      XmlAttribute attrGeneratorId = document.CreateAttribute("GeneratorId");
      // The "D" format writes the Guid as hyphen-separated hex digits, which new Guid(string)
      // parses on load.
      attrGeneratorId.Value = GeneratorManager.GetId().ToString("D");

      elemFormDesigner.Attributes.Append(attrGeneratorId);
      
      XmlAttribute attrGeneratorVersion = document.CreateAttribute("GeneratorVersion");
      attrGeneratorVersion.Value = GetGeneratorManager().GeneratorVersion.ToString();

      elemFormDesigner.Attributes.Append(attrGeneratorVersion);

      return SerializationUtilities.GetBytes(document);
    }

    private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
    {
      if(dataElement == null)
        return false;
      
      // The child element is named after the root node's full type name; DeserializeDataFrom reads
      // the first child whatever its name.
      XmlElement rootNodes = dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);

      RootElement.ToXml(rootNodes, format);

      dataElement.AppendChild(rootNodes);

      return true;
    }

    /// <summary>
    /// Deserializes the part data.
    /// </summary>
    /// <param name="data">An array of bytes indicating the serialization of the framework state information in the object part.</param>
    protected override void DeserializeData(byte[] data)
    {
      // Only a document element named FormDesignerData is accepted; anything else leaves the part
      // without a manager.
      XmlElement formDesignerDataElement = (XmlElement)SerializationUtilities.GetXmlDocument(data).SelectSingleNode("FormDesignerData");

      if(formDesignerDataElement == null)
      {
        GeneratorManagerGuid = null;
        return;
      }

      // Works on a standalone copy so the version adapter can rewrite it freely.
      XmlDocument document = new XmlDocument();
      document.AppendChild(document.ImportNode(formDesignerDataElement, true));

      if(formDesignerDataElement.GetAttributeNode("GeneratorId") == null)
      {
        GeneratorManagerGuid = null;
        return;
      }

      // A malformed Guid string makes the Guid constructor throw a FormatException.
      GeneratorManagerGuid = new Guid(formDesignerDataElement.GetAttributeNode("GeneratorId").Value);

      // A Guid with no registered manager is cleared, and the tree is not rebuilt.
      if(GeneratorManager == null)
      {
        GeneratorManagerGuid = null;
        return;
      }

      //Update Version Generator Entity for Backward compability
      System.Version instanceVersion = ((GeneratorManager as GeneratorManager).GeneratorVersion);

      System.Version newVersion;

      XmlAttribute attrGeneratorVersion = formDesignerDataElement.GetAttributeNode("GeneratorVersion");

      if(attrGeneratorVersion == null)
      {
        // Data saved without a version attribute is treated as this fixed version, so it is
        // upgraded unless the installed generator reports the same version.
        newVersion = new System.Version("10.8.1.6");
      }
      else
      {
        newVersion = new System.Version(attrGeneratorVersion.Value);
      }

      IFormDesignerVersionAdapter adapter = this.GetGeneratorManager() as IFormDesignerVersionAdapter;

      // Version equality compares the component values, so matching stored and installed versions
      // skip both upgrade passes.
      if(adapter != null && newVersion != instanceVersion)
      {
        adapter.Upgrade(document, newVersion, instanceVersion, this.Model);

        // Selected again because Upgrade may have replaced the element in the copied document.
        formDesignerDataElement = (XmlElement)document.SelectSingleNode("FormDesignerData");
      }

      // The tree is built from the upgraded element when an upgrade ran, otherwise from the
      // original one.
      DeserializeDataFrom(formDesignerDataElement, GeneratorManager, SerializationFormat.Internal);

      //Give the adapter implementors the posibility to modify the document.
      if(adapter != null && newVersion != instanceVersion)
      {
        // This second pass runs after the tree exists, so the adapter can adjust the loaded nodes
        // as well as the XML.
        adapter.UpgradeData(this, document, newVersion, instanceVersion, false);
      }
    }

    public bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
    {
      // A null element or one without children returns false and leaves the current root node
      // untouched.
      if((dataElement == null ? null : dataElement.FirstChild) == null)
        return false;

      // The scoped cache spans both creating the root node and loading it from XML.
      using(ScopedModelObjectCache cache = new ScopedModelObjectCache(this))
      {
        XmlDocument doc = new XmlDocument();
        // Only the first child is imported; later siblings are ignored.
        doc.AppendChild(doc.ImportNode((XmlElement)dataElement.FirstChild, true));
        XmlElement rootElement = (XmlElement)doc.FirstChild;

        if(rootElement == null)
          return false;

        List<string> allowedWarnings = new List<string>();
        List<string> ignoredWarnings = new List<string>();

        // Any existing root is replaced by a new one from the given manager before loading.
        _RootNode = (BaseDesignerRootNode)generatorManager.CreateDesignerRootNode(this);

        RootElement.FromXml(rootElement, SerializationFormat.Internal, ref allowedWarnings, ref ignoredWarnings, true);

        return true;
      }
    }
    #endregion Base Overrided Methods

    #region XPathEditor
    public XPathNavigator CreateNavigator()
    {
      return new FormDesignerXPathNavigator((BaseDesignerRootNode)RootElement);
    }

    public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
    {
      return FormDesignerXPathNavigator.SelectElements(this, xpath);
    }

    public BaseDesignerNode SelectSingleElement(string xpath)
    {
      // SingleOrDefault returns null when nothing matches and throws InvalidOperationException
      // when more than one node matches.
      return (BaseDesignerNode)SelectElements(xpath).SingleOrDefault();
    }
    #endregion XPathEditor
  }
}
