/*
 * Keeps a designer node tree for a web panel or SD panel and, when the object is saved, turns that
 * tree into the object's form or layout, variables, rules and events. The part stores only the
 * guid of a generator manager; the manager creates the root node, validates the part, and may
 * supply a version adapter that upgrades older stored XML before and after the tree is read.
 * Stored and exported data is a FormDesignerData element that carries GeneratorId and
 * GeneratorVersion attributes and holds the root node's XML. On save, OnSaveKBObject checks
 * authorization and imports resources, then calls UpdateObject, which picks a web panel or SD
 * panel path. Control names are tracked through StartCollectControls,
 * BeforeReturnGetControlNameFromId and EndCollectControls during generation. The last generated
 * variables, events and controls are then stored on the root node, so the next run can tell new,
 * renamed and deleted items apart.
 */
namespace Jalnora.SELDAZO.ObjectDesigner;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Kmw;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Core;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Location;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using LanviRa.Resources;

[KBObjectPartDescriptor(PART_IDENTIFIER, "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
[System.Runtime.InteropServices.Guid(PART_GUID)]
public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart
{
	/// <summary>
	/// Raised by OnMetadataChanged after the part has been marked as content-modified; the
	/// arguments carry this part and the operation that caused the change.
	/// </summary>
	public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;

	/// <summary>
	/// Raised for each generated method with User visibility while events are generated; a handler
	/// can rewrite the code through Str_Source, and that text replaces the method source before the
	/// events text is assembled.
	/// </summary>
	public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

    /// <summary>
    /// Null means no generator is attached. GeneratorManager resolves through this value on every
    /// read, and ShouldIgnorePart and ShouldUpdateObjectContents treat null as an unused part.
    /// </summary>
    internal Guid? GeneratorManagerGuid
    {
        get { return _GeneratormanagerGuid; }
        set { _GeneratormanagerGuid = value; }
    }
		
	#region Instance and load/save Methods
	/// <summary>
	/// EnsureDeserialization runs first so the guid reflects the stored data rather than a
	/// not-yet-loaded state; the result is true when no generator is attached.
	/// </summary>
	public bool ShouldIgnorePart()
	{
		EnsureDeserialization();
		return !_GeneratormanagerGuid.HasValue;

	}

	/// <summary>
	/// Drops the tree and the generator link and resets the part; OnSaveKBObject calls this for
	/// objects still listed as imported web panels, so no regeneration runs for them.
	/// </summary>
	public void ReleaseObject()
	{
		_RootNode = null;
		GeneratorManagerGuid = null;
		Mode = Mode.Update;
		Reset();
	}

	/// <summary>
	/// The guid must be assigned before CreateRootNode, because the GeneratorManager property
	/// resolves through it. Any existing tree is replaced by a fresh root, and Dirty is set so the
	/// new state gets saved.
	/// </summary>
	public void SetGeneratorManager(IGeneratorManager generatorManager)
	{
		GeneratorManagerGuid = generatorManager.Id;
		Dirty = true;
		_RootNode = (BaseDesignerRootNode)GeneratorManager.CreateRootNode(this);
	}

	/// <summary>
	/// Delegates to the attached generator manager for this part's model, so a generator must be
	/// attached before calling it.
	/// </summary>
	public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
	{
		TData retValue = GeneratorManager.GetSettingsProperties<TData>(this.Model);
		return retValue;
	}

	/// <summary>
	/// The "as" cast gives null when no generator is attached or when the manager is not the
	/// concrete GeneratorManager type.
	/// </summary>
	internal GeneratorManager GetGeneratorManager()
	{
		return this.GeneratorManager as GeneratorManager;
	}

	/// <summary>
	/// No caching: each read looks the manager up again in the package's collection, and the result
	/// is null while GeneratorManagerGuid is null.
	/// </summary>
	public IGeneratorManager GeneratorManager
	{
		get
		{
			if (this.GeneratorManagerGuid != null)
				return GeneratorManagers.GetGeneratorManager((Guid)this.GeneratorManagerGuid);
			else
				return null;
		}
	}

	/// <summary>
	/// Fetched from the package registered under Package.Guid on every access.
	/// </summary>
	public IGeneratorManagers GeneratorManagers => (PackageManager.Manager.GetPackage(Package.Guid) as Package).GetIGeneratorsManagers();

    internal void OnMetadataChanged(IFormDesignerOperation operation)
    {
        // The part is marked as content-modified before subscribers run, so handlers already see
        // it as changed.
        SetModeModified(Entity.Modification.Content, null);

        if (OnMetadataChange != null)
            OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
    }

	/// <summary>
	/// Flattens the tree with the root first, followed by what the root's NodesCollection appends:
	/// all levels when recursive is true. The result is an empty collection when there is no root.
	/// </summary>
	public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
	{
		BaseDesignerNodeCollection retValue = new BaseDesignerNodeCollection();
		if (RootElement != null)
		{
			retValue.Add(RootElement);
			RootElement.NodesCollection(ref retValue, recursive);
		}
		return retValue;
	}


    public override string Name
    {
        get { return "FormDesignerPart"; }
    }

    public BaseDesignerRootNode RootElement
    {
        get
        {
            return _RootNode;
        }
    }

    #region Serialization

    /// <summary>
    /// With no generator attached, an empty document is converted, so the stored data has no
    /// FormDesignerData element. Otherwise the tree is written first, and the GeneratorId and
    /// GeneratorVersion attributes are then added to the same element.
    /// </summary>
    protected override byte[] SerializeData()
    {
        XmlDocument doc = new XmlDocument();

        if (GeneratorManager != null)
        {
            XmlElement dataElement = (XmlElement)doc.CreateElement("FormDesignerData");
            SerializeDataTo(dataElement, FormDesignerPart.SerializationFormat.Internal);
            doc.AppendChild(dataElement);

            XmlAttribute idAttr = doc.CreateAttribute("GeneratorId");
            idAttr.Value = GeneratorManager.Id.ToString("D");
            dataElement.Attributes.Append(idAttr);

            XmlAttribute versionAttr = doc.CreateAttribute("GeneratorVersion");
            versionAttr.Value = GetGeneratorManager().GetPlugInVersion().ToString();
            dataElement.Attributes.Append(versionAttr);
        }

        return Jalnora.Common.Helpers.Convert.ToByteArray(doc);
    }

    /// <summary>
    /// Requires RootElement and GeneratorManager to be set. The root is written under an element
    /// named after the root node's full type name, and DeserializeDataFrom reads that element back
    /// as the first child. Returns false only when dataElement is null.
    /// </summary>
    private bool SerializeDataTo(XmlElement dataElement, FormDesignerPart.SerializationFormat format)
    {
        if (dataElement != null)
        {
            XmlElement rootNode = (XmlElement)dataElement.OwnerDocument.CreateElement(this.RootElement.GetType().FullName);

            this.GeneratorManager.GetNodeInfo(this.RootElement.GetType().FullName);

            this.RootElement.ToXml(rootNode, format);

            dataElement.AppendChild(rootNode);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Reads FormDesignerData and copies it into a separate document that the version adapter may
    /// rewrite. Conversion runs only when the stored version is lower than the plugin version. For
    /// example, stored 1.2 against plugin 1.3 makes ConvertBeforeRead adjust the XML, the tree then
    /// loads, and ConvertAfterRead runs with false to mark that this is not an import.
    /// </summary>
    protected override void DeserializeData(byte[] data)
    {
        XmlElement dataElement = (XmlElement)Jalnora.Common.Helpers.Convert.ToXmlDocument(data, null).SelectSingleNode("FormDesignerData");

        XmlDocument doc = new XmlDocument();
        doc.AppendChild(doc.ImportNode(dataElement, true));

        if (dataElement.GetAttribute("GeneratorId") == null)
        {
            this.GeneratorManagerGuid = null;
            return;
        }

        XmlAttribute idAttribute = dataElement.GetAttributeNode("GeneratorId");
        this.GeneratorManagerGuid = new Guid(idAttribute.Value);

        // GeneratorManagerGuid has to be assigned first, because GeneratorManager resolves through
        // it.
        Version generatorVersion = (this.GeneratorManager as GeneratorManager).GetPlugInVersion();
        XmlAttribute versionAttribute = dataElement.GetAttributeNode("GeneratorVersion");
        // When the attribute is absent, the fixed version in this line is assumed for the stored
        // data.
        Version actualVersion = versionAttribute != null ? new Version(versionAttribute.Value) : new Version("10.8.1.6");

        IFormDesignerVersionAdapter dataVersionAdapter = this.GetGeneratorManager().GetDataVersionAdapter();

        if (dataVersionAdapter != null && actualVersion < generatorVersion)
        {
            dataVersionAdapter.ConvertBeforeRead(doc, actualVersion, generatorVersion);
            // The element is selected again from the copy because the adapter may have replaced or
            // restructured it.
            dataElement = (XmlElement)doc.SelectSingleNode("FormDesignerData");
        }

        this.DeserializeDataFrom(dataElement, this.GeneratorManager, SerializationFormat.Internal);

        if (dataVersionAdapter != null && actualVersion < generatorVersion)
            dataVersionAdapter.ConvertAfterRead(this, doc, actualVersion, generatorVersion, false);
    }

    /// <summary>
    /// Returns false when there is no data or no child element. Otherwise it builds a fresh root
    /// from the given manager and loads it from the first child, with a scoped model object cache
    /// that excludes this part's own object for the duration of the load.
    /// </summary>
    private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, FormDesignerPart.SerializationFormat format)
    {
        if (dataElement == null || dataElement.FirstChild == null)
            return false;

        using (ScopedModelObjectCache scopedModelobjectCache = new ScopedModelObjectCache(CacheOptions.Exclude(this.KBObject)))
        {
            XmlDocument tmpDoc = new XmlDocument();
            // Importing the first child into its own document makes that child the document's
            // first node, which the next line reads as the root.
            tmpDoc.AppendChild(tmpDoc.ImportNode((XmlElement)dataElement.FirstChild, true));

            XmlElement rootElement = (XmlElement)tmpDoc.FirstChild;

            if (rootElement == null)
                return false;

            List<string> actualGeneratedVariables = new List<string>();
            List<string> actualGeneratedEvents = new List<string>();

            // Replaces any existing tree, so loading never merges into earlier nodes.
            _RootNode = (BaseDesignerRootNode)generatorManager.CreateRootNode(this);

            RootElement.FromXml(rootElement, format,
                ref actualGeneratedVariables, ref actualGeneratedEvents, true);

            return true;
        }
    }
    #endregion Serialization

    /// <summary>
    /// The navigator walks designer nodes starting at RootElement, not an XML document.
    /// </summary>
    public XPathNavigator CreateNavigator()
    {
	    return new XPathNavegators.FormDesignerXPathNavigator(RootElement);
    }

    public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
    {
	    return XPathNavegators.FormDesignerXPathNavigator.SelectElements(this, xpath);
    }

    public BaseDesignerNode SelectSingleElement(string xpath)
    {
	    return (BaseDesignerNode)XPathNavegators.FormDesignerXPathNavigator.SelectSingleElement(this, xpath);
    }

    /// <summary>
    /// Generator validation runs only when the base validation passed, because of the short-circuit
    /// &amp;&amp;. Each node's ValidateData still runs because &amp;= does not short-circuit, so
    /// messages from all nodes are collected.
    /// </summary>
    public override bool ValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
    {
        bool retValue = base.ValidateData(output);

        if (GeneratorManager != null)
        {
            retValue = retValue && GetGeneratorManager().ValidatePart(this);

            foreach (BaseDesignerNode node in GetNodesCollection(true))
                retValue &= node.ValidateData(output);
        }

        return retValue;
    }

    /// <summary>
    /// Builds the model property name "{generator guid}_{attribute id}", which holds the resource
    /// version last installed for that definition.
    /// </summary>
    private string GetResourcePropertyName(ResourceDefAttribute att)
	{
		return string.Format("{0}_{1}", GeneratorManager.Id.ToString(), att.Id);
	}

    /// <summary>
    /// Node references are added only when the attached generator produces web panels; otherwise
    /// only the base references are returned.
    /// </summary>
    public override IEnumerable<EntityReference> GetPartReferences()
    {
        List<EntityReference> references = new List<EntityReference>(base.GetPartReferences());

        if (GeneratorManager != null && GeneratorManager.GetGeneratedObjectGuid() == ObjClass.WebPanel)
        {
            foreach (BaseDesignerNode node in GetNodesCollection(true))
            {
                references.AddRange(node.GetKBObjectReferences());
            }
        }

        return references;
    }


	/// <summary>
	/// Returns null for any object that is not an SD panel. Inside the IDE environment, if the
	/// panel is open in an editor, the editor's instance is returned so that changes land on the
	/// copy being edited.
	/// </summary>
	public KBObject SDPanel
	{
		get
		{
			if (KBObject is GarmeLin.WorkWithDevices.Objects.SDPanel)
			{
				var sdPanel = KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;
                
				if (Connector.EnvironmentType == EnvironmentType.Environment)
				{
					IGxDocument document;
					if (UIServices.DocumentManager.IsOpenDocument(sdPanel, out document))
						sdPanel = document.Object as GarmeLin.WorkWithDevices.Objects.SDPanel;
				}
				
				return sdPanel;
			}

			return null;
		}
	}


		/// <summary>
		/// Does nothing in Server and MSBuild environments. For each resource definition of this
		/// generator, the version stored in the model property is compared with the definition's
		/// version. For example, a stored "1.0" against definition 1.1 triggers
		/// UpdateResourceObjects. The property must hold a parseable version string, because the
		/// Version constructor throws otherwise.
		/// </summary>
		private static void ImportGeneratorResources(object part)
		{
			FormDesignerPart formDesignerPart = (FormDesignerPart)part;

			if (Connector.EnvironmentType == EnvironmentType.Server || Connector.EnvironmentType == EnvironmentType.MSBuild)
				return;

			formDesignerPart.GeneratorManager.BeforeImportGeneratorResources(formDesignerPart);

			var resourcesDefinitionAttributes = formDesignerPart.GeneratorManager.GetResourcesDefinitionAttributes().Where(r => r.GeneratorId == formDesignerPart.GeneratorManager.Id);
			foreach (ResourceDefAttribute r in resourcesDefinitionAttributes)
			{
				if (new Version(formDesignerPart.KBObject.Model.GetPropertyValue<string>(formDesignerPart.GetResourcePropertyName(r))) < r.Version)
				{
					formDesignerPart.GeneratorManager.UpdateResourceObjects(formDesignerPart.Model, r);
				}
			}
		}


	/// <summary>
	/// Save entry point. Objects listed in importedWebPanels are released instead of regenerated.
	/// Otherwise, when ShouldUpdateObjectContents agrees, it checks authorization, imports
	/// resources, regenerates, reports changes, clears the control collections and finally notifies
	/// the generator entry point.
	/// </summary>
	internal static void OnSaveKBObject(object part, BaseCollection<Guid> importedWebPanels)
	{
		if ((importedWebPanels != null) && importedWebPanels.Contains(((KBObjectPart)part).KBObject.Guid))
		{
			((FormDesignerPart)part).ReleaseObject();
		}
		else
		{
			if (ShouldUpdateObjectContents(part))
			{
				var model = ((KBObjectPart)part).Model;
				int currentUserLicId;
				string text;
				if (!HelperPol.CheckAuthorization(((FormDesignerPart)part).GeneratorManager.Id, model, out currentUserLicId, out text))
				{
					HelperPol.ShowNotAuthorizedToUseLanviRa(((FormDesignerPart)part).GeneratorManager, text);
					// Without authorization a message is shown and nothing is generated.
					return;
				}

				ImportGeneratorResources(part);

				CommonServices.Output.SelectOutput("General");
				CommonServices.Output.Show();
				CommonServices.Output.AddText(string.Format(Messages.ObjectDesignerUpdatingObject, ((KBObjectPart)part).KBObject.QualifiedName.ToString()));

				// The layout version number increases only when this part itself changed, not when
				// only the web form changed. The root is assumed to be a dynamic layout root for
				// this generator type.
				if (((FormDesignerPart)part).Dirty || ((FormDesignerPart)part).DirtyProperties.Count > 0)
				{
					if (((FormDesignerPart)part).GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
					{
						var bddgn = ((FormDesignerPart)part).RootElement as BaseDesignerDynamicLayoutRootNode;

						bddgn.IncrementLayoutVersionNumber();
					}
				}

				BaseCollection<FormVariable> newVariables;
				BaseCollection<FormVariable> sameVariables;
				BaseCollection<FormVariable> deleteVariables;
				BaseCollection<MethodCode> newMethods;
				BaseCollection<MethodCode> deleteMethods;
				BaseCollection<ReplaceMethod> sameMethods;
				// UpdateObject fills these lists, which ShowMessages then reads by their Count.
				UpdateObject(part, out newVariables, out sameVariables, out deleteVariables, out newMethods, out deleteMethods, out sameMethods);

				((FormDesignerPart)part).ShowMessages(newVariables, deleteVariables, sameVariables, newMethods, deleteMethods, sameMethods);
				((FormDesignerPart)part).ReleaseCollectControls();

				((FormDesignerPart)part)
					.GetGeneratorManager()
					.GeneratorEntryPoint.AfterGenerateObject((FormDesignerPart)part);
			}
		}
	}

    /// <summary>
    /// Lets the generator entry point act once the object has been saved.
    /// </summary>
    internal static void AfterSaveKBObject(object part)
    {
        ((FormDesignerPart)part)
                .GetGeneratorManager()
                .GeneratorEntryPoint.AfterSaveObject((FormDesignerPart)part);
    }

    /// <summary>
    /// Regeneration is needed when a generator is attached and either this part changed or, for web
    /// panels only, the WebFormPart changed. For example, a web panel whose form alone was edited
    /// returns true.
    /// </summary>
    private static bool ShouldUpdateObjectContents(object part)
		{
        if (!((FormDesignerPart)part).GeneratorManagerGuid.HasValue)
            return false;

        if (((KBObjectPart)part).Dirty || ((KBObjectPart)part).DirtyProperties.Count > 0)
            return true;

        if (!(((KBObjectPart)part).KBObject is WebPanel))
            return false;

        WebFormPart webFormPart = ((FormDesignerPart)part).KBObject.Parts.Get<WebFormPart>();
        return webFormPart.Dirty || webFormPart.DirtyProperties.Count > 0;
	}

	/// <summary>
	/// Public overload that discards all change lists.
	/// </summary>
	public void UpdateObject()
	{ UpdateObject(this, out var _, out var _, out var _, out var _, out var _, out var _); }




	/// <summary>
	/// This method updates the variables and invokes the plugin
	/// to create or update the code.
	/// </summary>
	/// <param name="part">the FormDesignerPart</param>        
	/// <param name="newMethods">The new method that could be written </param>
	/// <param name="deleteMethods">The method to delete</param>
	/// <param name="sameMethods">The methods that change the name</param>
	private static void UpdateObject(object part, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
	{
		newVariables = null;
		sameVariables = null;
		deleteVariables = null;
		newMethods = null;
		deleteMethods = null;
		sameMethods = null;

		// Holds the variable names generated last time. The type-specific handler replaces this
		// list and lastEvents, and both are stored on the root afterwards for the next comparison.
		List<string> lastVariables = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedVariables();
		List<string> lastEvents = null;

		if (((FormDesignerPart)part).KBObject is WebPanel)
		{
			OnSaveWebPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
		}
		else if ((((FormDesignerPart)part).KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel) != null)
		{
			OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
		}

		((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
	}

	/// <summary>
	/// The order matters. Variables come first, then the web form, which collects renamed and
	/// deleted controls, then rules, and finally events, which need both variable and control
	/// changes. On failed validation the control collections are cleared and a ValidationException
	/// carrying the messages is thrown.
	/// </summary>
	private static void OnSaveWebPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
	{
		lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);

		GenerateWebForm((FormDesignerPart)part);

		GenerateRules((FormDesignerPart)part);

		GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

		Jalnora.Common.Diagnostics.OutputMessages outputMessages = new Jalnora.Common.Diagnostics.OutputMessages();

		if (!((FormDesignerPart)part).KBObject.Validate(outputMessages))
		{
			((FormDesignerPart)part).ReleaseCollectControls();
			throw new ValidationException(String.Format(Messages.FormDesignerValidationError, ((FormDesignerPart)part).KBObject.Name), outputMessages);
		}
	}

	/// <summary>
	/// Generates events from the current EventsPart source, passing renamed and deleted variables
	/// and controls so existing code can be adjusted. lastEvents starts from the root's stored list
	/// and is updated by ref. The entire events source is then replaced by the fragments, one line
	/// each, and the part is invalidated.
	/// </summary>
	public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
	{
		lastEvents = part.RootElement.LastGeneratedEvents();

		BaseCollection<CodeFragment> codeFragments;
		// _sameControls and _deleteControls must already be filled by a StartCollectControls and
		// EndCollectControls pass, as GenerateWebForm does.
		Generator.Generator.GenerateEvents(part, ((SourcePart)((KBObject)((KBObjectPart)part).KBObject).Parts.Get<EventsPart>()).Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeFragments);

		if (part.OnBeforeSaveUserMethod != null)
        {
            foreach (CodeFragment frag in codeFragments)
            {
                if (frag is MethodCode)
                {
                    MethodCode meth = (MethodCode)frag;

					if (meth.MethodDefAttribute != null && meth.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
					{
						UserMethodCustomizationArgs arg = new UserMethodCustomizationArgs(meth.Name, meth.Source, meth.Node, meth.MethodDefAttribute);
						part.OnBeforeSaveUserMethod(part, arg);
						meth.Source = arg.Str_Source;
					}
				}
			}
		}

		var sb = new StringBuilder();
		foreach (CodeFragment frag in codeFragments)
		{
			sb.AppendLine(frag.ToString());
		}

		var ep = ((KBObject)((KBObjectPart)part).KBObject).Parts.Get<EventsPart>();
		((SourcePart)ep).Source = sb.ToString();
		((KBObjectPart)ep).OnInvalidate();
	}

	/// <summary>
	/// Generated rules live in a named slot of the rules source. Null code removes an existing
	/// slot, a missing slot is added at the start, and different content is replaced. Equal content
	/// leaves the source untouched, so Dirty is set only when the text actually changes.
	/// </summary>
	public static void GenerateRules(FormDesignerPart formDesignerPart)
	{
		string newCode = Generator.Generator.GenerateRules(formDesignerPart);

		var rp = formDesignerPart.KBObject.Parts.Get<RulesPart>();
		string source = rp.Source;
		string slotName = formDesignerPart.GeneratorManager.GeneratorRulesSlotName;

		if (newCode == null)
		{
			if (FixedSlotHelper.HasSlot(slotName, source))
			{
				rp.Source = FixedSlotHelper.RemoveSlot(slotName, source);
				rp.Dirty = true;
			}
		}
		else if (!FixedSlotHelper.HasSlot(slotName, source))
		{
			rp.Source = FixedSlotHelper.AddSlotAtStart(slotName, source, newCode);
			rp.Dirty = true;
		}
		else if (FixedSlotHelper.GetSlotContent(slotName, source) != newCode)
		{
			rp.Source = FixedSlotHelper.ReplaceSlot(slotName, source, newCode);
			rp.Dirty = true;
		}
	}


/// <summary>
/// The generator fills the three change lists and updates lastVariables by ref, and the updated
/// list is returned.
/// </summary>
public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
	{
		Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

		return lastVariables;
	}


	/// <summary>
	/// Wraps form generation in control collecting, so that BeforeReturnGetControlNameFromId
	/// records the names used in this run.
	/// </summary>
	public static void GenerateWebForm(FormDesignerPart part)
	{
		part.StartCollectControls();
		Generator.Generator.GenerateWebForm(part);
		part.EndCollectControls();
	}





	/// <summary>
	/// SD panel path: generates variables, gets the layout from the root, which must implement
	/// ISDRootLayoutGenerator, and generates events from a virtual events part. It then packs
	/// variables, events, empty conditions, rules and layout into one detail element and loads that
	/// into the panel's pattern element.
	/// </summary>
	private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
	{
		BaseCollection<CodeFragment> codeFragments;
		var sdpart = ((FormDesignerPart)part).SDPanel as GarmeLin.WorkWithDevices.Objects.SDPanel;

		Generator.Generator.GenerateVariablesForSDPanel((FormDesignerPart)part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

		// sdpart comes from SDPanel, so it is the open editor's instance when one exists.
		var variablesPart = (VariablesPart)sdpart.GetPart();
		lastEvents = ((FormDesignerPart)part).RootElement.LastGeneratedEvents();

		((FormDesignerPart)part).StartCollectControls();
		string layout = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GetLayout();
		((FormDesignerPart)part).EndCollectControls();

		Generator.Generator.GenerateEvents((FormDesignerPart)part, new VirtualEventsPart(((FormDesignerPart)part).KBObject).Source, sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeFragments);

		if (((FormDesignerPart)part).OnBeforeSaveUserMethod != null)
		{
			foreach (CodeFragment frag in codeFragments)
			{
				if (frag is MethodCode)
				{
					MethodCode meth = (MethodCode)frag;

					if (meth.MethodDefAttribute != null && meth.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
					{
						UserMethodCustomizationArgs arg = new UserMethodCustomizationArgs(meth.Name, meth.Source, meth.Node, meth.MethodDefAttribute);
						((FormDesignerPart)part).OnBeforeSaveUserMethod(part, arg);
						meth.Source = arg.Str_Source;
					}
				}
			}
		}

		StringBuilder events = new StringBuilder();
		foreach (CodeFragment frag in codeFragments)
		{
			events.AppendLine(frag.ToString());
		}

		// Variables, events, conditions and rules go into attribute values escaped with
		// SecurityElement.Escape, so characters such as <, & or quotes in code do not break the
		// XML. The layout is appended unescaped as child content and must already be well-formed
		// XML.
		string variables = VariableTransformation.ToXml<KMString>(variablesPart);
		string conditions = "";

		StringBuilder metadataAttributes = new StringBuilder();
		metadataAttributes.Append("<detail variables=\"");
		metadataAttributes.Append(System.Security.SecurityElement.Escape(variables));
		metadataAttributes.Append("\" events=\"");
		metadataAttributes.Append(System.Security.SecurityElement.Escape(Jalnora.SELDAZO.Common.Helpers.EventCodeIndenter.IndentEventCode(events.ToString())));
		metadataAttributes.Append("\" conditions=\"");
		metadataAttributes.Append(System.Security.SecurityElement.Escape(conditions));
		metadataAttributes.Append("\" rules=\"");
		metadataAttributes.Append(System.Security.SecurityElement.Escape(sdpart.Parts.Get<VirtualRulesPart>().Source));
		metadataAttributes.Append("\">");
		metadataAttributes.Append(layout);
		metadataAttributes.Append("</detail>");

		var doc = new System.Xml.XmlDocument();
		// LoadXml throws an XmlException if the combined text is not well-formed.
		doc.LoadXml(metadataAttributes.ToString());

		((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)sdpart.PatternPart.PanelElement).FromXml(doc.DocumentElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.Internal);

		((FormDesignerPart)part).KBObject.Validate();

		// In the IDE, the first VirtualLayoutPart of the open editor is marked dirty so the editor
		// reflects the regenerated layout.
		if (Connector.EnvironmentType == EnvironmentType.Environment)
		{
			IGxDocument document;
			if (UIServices.DocumentManager.IsOpenDocument(sdpart, out document))
			{
				foreach (IGxDocumentPart documentPart in document.GetDocumentParts())
				{
					if (documentPart.Part is VirtualLayoutPart)
					{
						documentPart.Dirty = true;
						break;
					}
				}
			}
		}

		Jalnora.Common.Diagnostics.OutputMessages outputMessages = new Jalnora.Common.Diagnostics.OutputMessages();

		if (!((FormDesignerPart)part).KBObject.Validate(outputMessages))
		{
			((FormDesignerPart)part).ReleaseCollectControls();
			throw new ValidationException(String.Format(Messages.FormDesignerValidationError, ((FormDesignerPart)part).KBObject.Name), outputMessages);
		}
	}


	/// <summary>
	/// Refreshes each node's record of the properties used by the generator, then stores the names
	/// of this run on the root. At this point _lastControls holds the list that EndCollectControls
	/// set, the names used in the latest generation.
	/// </summary>
	public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
	{
		foreach (BaseDesignerNode node in GetNodesCollection(true))
		{
			node.UpdatePropertiesUsedInGenerator();
		}

		RootElement.SetLastGeneratedVariables(lastVariables);
		RootElement.SetLastGeneratedEvents(lastEvents);
		RootElement.SetLastGeneratedControls(_lastControls);
	}

	/// <summary>
	/// Release all variables and collections after saving the objects.
	/// </summary>
	private void ReleaseCollectControls()
	{
		// _lastControls is left in place, because it holds the names from the latest generation.
		_sameControls = null;
		_newControls = null;
		_deleteControls = null;
		_newLastControls = null;
	}

	/// <summary>
	/// This method finish to find controls after the form generator is run.
	/// </summary>
	private void EndCollectControls()
	{
		// Names still in _lastControls were not reused in this run, so they become deleted
		// controls, and the names used now become the new last list. Example: last {A, B}; the run
		// maps A to A2 and adds C, so _sameControls is {A→A2}, the deleted list is {B}, and the
		// new last list is {A2, C}.
		_insideWebFormGenerator = false;
		_deleteControls.AddRange(_lastControls);
		_lastControls = _newLastControls;
	}

	/// <summary>
	/// True only between StartCollectControls and EndCollectControls.
	/// </summary>
	bool RuningFormGenerator
	{
		get
		{
			return _insideWebFormGenerator;
		}
	}

	/// <summary>
	/// Creates a new <see cref="BaseCollection{String}"/> to store new internal names 
	///     and a new <see cref="BaseCollection{String}"/> to store deleted internal names
	///     before start to run the generator.
	/// </summary>
	private void StartCollectControls()
	{
		// Sets up fresh collections for one generation run; _lastControls starts from the names
		// stored on the root by the previous save.
		_insideWebFormGenerator = true;
		_newControls = new BaseCollection<string>();
		_deleteControls = new BaseCollection<string>();
		_sameControls = new Dictionary<string, string>();
		_lastControls = RootElement.LastGeneratedControls();
		_newLastControls = new List<string>();
	}

	/// <summary>
	/// This method if called while the generator is executed to register the used names in the generator.
	/// </summary>
	/// <param name="baseDesignerNode">The node that is causing the generation</param>
	/// <param name="controlDefAtt">The <see cref="ControlDefAttribute"/> with the information about the control</param>
	/// <param name="newName">The new name been used in this generation</param>
	/// <param name="oldName">The old name that was used in the last generation or null if it was not used before.</param>
	internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
	{
		// Calls outside form generation are ignored, and so are controls whose visibility type has
		// the enum's default value; neither kind is tracked.
		if (!RuningFormGenerator) return;

		if (controlDefAtt.ControlVisibilityType == default(ControlVisibilityType_Enum)) return;

		// A match on the old name records a rename and removes that name from the last list, so
		// EndCollectControls will not count it as deleted. Every other name counts as new.
		if (_lastControls.Contains(oldName))
		{
			_sameControls[oldName] = newName;
			_lastControls.Remove(oldName);
		}
		else
		{
			_newControls.Add(newName);
		}

		_newLastControls.Add(newName);
	}

	private void ShowMessages(BaseCollection<FormVariable> newVariables, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, BaseCollection<MethodCode> newMethods, BaseCollection<MethodCode> deleteMethods, BaseCollection<ReplaceMethod> sameMethods)
	{
		CommonServices.Output.AddLine(Messages.Success);

		StringBuilder variables = new StringBuilder();
		// Builds a comma-separated list: the first name, then ", name" for each further one, for
		// example "A, B, C".
		if (newVariables.Count > 0)
		{
			newVariables.FindAll((formVariable) => true);
			variables.Append(newVariables[0].Variable.Name);
		}

		for (int i = 1; i < newVariables.Count; i++)
		{
			variables.AppendFormat(", {0}", newVariables[i].Variable.Name);
		}

		StringBuilder deletedVariables = new StringBuilder();
		if (deleteVariables.Count > 0)
			deletedVariables.Append(deleteVariables[0].Variable.Name);
		
		for (int i = 1; i < deleteVariables.Count; i++)
		{
			deletedVariables.AppendFormat(", {0}", deleteVariables[i].Variable.Name);
		}

		OutputMessages renamedVariablesMessages = new OutputMessages();
		foreach (FormVariable fv in sameVariables)
		{
			// Only variables whose name actually changed are reported as renamed.
			if (fv.ReplacedFormVariable.Variable.Name != fv.Variable.Name)
			{
				renamedVariablesMessages.Add(new OutputError(String.Format(Messages.VariableRenamedLine, fv.ReplacedFormVariable.Variable.Name, fv.Variable.Name), MessageLevel.Information));
			}
		}

		OutputMessages userMethodsMessages = new OutputMessages();

		// When the events part exists, user-method messages carry an event or subroutine position,
		// so the message can point to that code.
		EventsPart ep = ((KBObject)this.KBObject).Parts.Get<EventsPart>();
		StringBuilder createdMethods = new StringBuilder();
		if (newMethods.Count > 0)
		{
			// Only methods with User visibility get a customization message: Simple methods are
			// reported as events, all other method types as subroutines.
			if (newMethods[0].MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
			{
				if (newMethods[0].MethodDefAttribute.MethodType == MethodType_Enum.Simple)
				{
					if (ep != null)
						userMethodsMessages.Add(new OutputError(String.Format(Messages.FormDesignerNewUserEvent, newMethods[0].Name), MessageLevel.Information, new IPosition[] { new EventPosition(ep, newMethods[0].Name) }));
					else
						userMethodsMessages.Add(new OutputError(String.Format(Messages.FormDesignerNewUserEvent, newMethods[0].Name), MessageLevel.Information));
				}
				else
				{
					if (ep != null)
						userMethodsMessages.Add(new OutputError(String.Format(Messages.FormDesignerNewUserSubroutine, newMethods[0].Name), MessageLevel.Information, new IPosition[] { new SubroutinePosition(ep, newMethods[0].Name) }));
					else
						userMethodsMessages.Add(new OutputError(String.Format(Messages.FormDesignerNewUserSubroutine, newMethods[0].Name), MessageLevel.Information));
				}
			}
			createdMethods.Append(newMethods[0].Name);
		}

		// Starts at index 1, so each later method is both appended with a comma and checked for a
		// customization message in the same way as the first.
		for (int i = 1; i < newMethods.Count; i++)
		{
			createdMethods.AppendFormat(", {0}", newMethods[i].Name);

			if (newMethods[i].MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
			{
				if (newMethods[i].MethodDefAttribute.MethodType == MethodType_Enum.Simple)
				{
					if (ep != null)
						userMethodsMessages.Add(new OutputError(String.Format(Messages.FormDesignerNewUserEvent, newMethods[i].Name), MessageLevel.Information, new IPosition[] { new EventPosition(ep, newMethods[i].Name) }));
					else
						userMethodsMessages.Add(new OutputError(String.Format(Messages.FormDesignerNewUserEvent, newMethods[i].Name), MessageLevel.Information));
				}
				else
				{
					if (ep != null)
						userMethodsMessages.Add(new OutputError(String.Format(Messages.FormDesignerNewUserSubroutine, newMethods[i].Name), MessageLevel.Information, new IPosition[] { new SubroutinePosition(ep, newMethods[i].Name) }));
					else
						userMethodsMessages.Add(new OutputError(String.Format(Messages.FormDesignerNewUserSubroutine, newMethods[i].Name), MessageLevel.Information));
				}
			}
		}

		StringBuilder deletedMethods = new StringBuilder();
		if (deleteMethods.Count > 0)
		{
			deletedMethods.Append(deleteMethods[0].Name);
		}

		for (int i = 1; i < deleteMethods.Count; i++)
		{
			deletedMethods.AppendFormat(", {0}", deleteMethods[i].Name);
		}

		OutputMessages renamedMethodsMessages = new OutputMessages();
		foreach (ReplaceMethod rm in sameMethods)
		{
			// A method counts as renamed only when its name differs; a change of type alone is not
			// reported.
			if (rm.NewMethod.Name != rm.OldMethod.Name)
			{
				renamedMethodsMessages.Add(new OutputError(String.Format(Messages.MethodRenamedLine, rm.OldMethod.Name, rm.NewMethod.Name, rm.OldMethod.Type, rm.NewMethod.Type), MessageLevel.Information));
			}
		}

		// Each group is printed only when it is not empty, as a count header, then its content,
		// then a blank line.
		if (newVariables.Count > 0)
		{
			CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerNewVariables, newVariables.Count), MessageLevel.Information));
			CommonServices.Output.Add(new OutputError(variables.ToString(), MessageLevel.Information));
			CommonServices.Output.AddLine("");
		}

		if (deleteVariables.Count > 0)
		{
			CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerDeletedVariables, deleteVariables.Count), MessageLevel.Information));
			CommonServices.Output.Add(new OutputError(deletedVariables.ToString(), MessageLevel.Information));
			CommonServices.Output.AddLine("");
		}

		if (renamedVariablesMessages.Count > 0)
		{
			CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerRenamedVariables, renamedVariablesMessages.Count), MessageLevel.Information));
			CommonServices.Output.AddAll(renamedVariablesMessages, false);
			CommonServices.Output.AddLine("");
		}

		if (newMethods.Count > 0)
		{
			CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerNewMethods, newMethods.Count), MessageLevel.Information));
			CommonServices.Output.Add(new OutputError(createdMethods.ToString(), MessageLevel.Information));
			CommonServices.Output.AddLine("");
		}

		if (deleteMethods.Count > 0)
		{
			CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerDeletedMethods, deleteMethods.Count), MessageLevel.Information));
			CommonServices.Output.Add(new OutputError(deletedMethods.ToString(), MessageLevel.Information));
			CommonServices.Output.AddLine("");
		}

		if (renamedMethodsMessages.Count > 0)
		{
			CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerRenamedMethods, renamedMethodsMessages.Count), MessageLevel.Information));
			CommonServices.Output.AddAll(renamedMethodsMessages, false);
			CommonServices.Output.AddLine("");
		}

		if (userMethodsMessages.Count > 0)
		{
			CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerUserMethodsToCustomize, userMethodsMessages.Count), MessageLevel.Information));
			CommonServices.Output.AddAll(userMethodsMessages, false);
			CommonServices.Output.AddLine("");
		}
	}

	/// <summary>
	/// Delegates to the generator manager, which must be attached.
	/// </summary>
	public void UpdateDynamicLayoutSections()
	{
		GeneratorManager.UpdateDynamicLayoutSections(this);
	}
	#endregion

	#region Helper Methods

	/// <summary>
	/// Valid names start with a letter followed only by letters, digits or underscores; the
	/// argument is cast to string.
	/// </summary>
	internal static bool IsValidInternalName(object name)
	{
		return validInternalNameRegexp.IsMatch((string)name);
	}

	/// <summary>
	/// Returns false only when the name is in the disregard list, using the list's case-sensitive
	/// Contains.
	/// </summary>
	internal bool IsValidInternalNameUsedInGenerator(string internalName, List<string> disregard)
	{
		if ((disregard != null) && disregard.Contains(internalName)) return false;

		return true;
	}

	/// <summary>
	/// Invalid names are cleaned with a warning: the regex removes one leading non-letter and every
	/// character that is not a letter, digit or underscore, so "1my-name" becomes "myname". A
	/// counter suffix then avoids case-insensitive clashes. For example, "Grid" with disregard
	/// {"grid", "Grid1"} tries Grid1, then returns Grid2.
	/// </summary>
	internal string GetNewInternalName(string candidateName, List<string> disregard)
	{
		if (!IsValidInternalName(candidateName))
		{
			string currentName = (string)candidateName;

			candidateName = Regex.Replace(candidateName, @"^[^a-zA-Z]|[^a-zA-Z0-9_]", "");

			CommonServices.Output.AddWarningLine(String.Format(Messages.FormDesignerInternalNameNotSupported, currentName, candidateName));
		}

		string candidateNameCopy = candidateName;
		int i = 0;
		if (disregard != null)
		{
			while (disregard.Exists(disregardStr => string.Equals(disregardStr, candidateName, StringComparison.OrdinalIgnoreCase)))
				candidateName = $"{candidateNameCopy}{++i}";
		}
		return candidateName;
	}

	/// <summary>
	/// Collects the internal names of every other node in the tree and assigns n a unique name
	/// derived from its candidate name through SilentSetPropertyValue.
	/// </summary>
	public void SetNewInternalName(BaseDesignerNode n)
	{
		BaseDesignerNodeCollection nodesCol = (BaseDesignerNodeCollection)this.GetNodesCollection(recursive: true);

		List<string> disregard = new List<string>();

		foreach (BaseDesignerNode node in nodesCol)
		{
			if (node != n)
			{
				disregard.Add((string)node.InternalName);
			}
		}

		((PropertiesObject)n.Attributes).SilentSetPropertyValue("InternalName", GetNewInternalName((string)n.CandidateInternalName, (List<string>)disregard));
	}

	#endregion //Helper Methods

	/// <summary>
	/// For an object listed in importedWebPanels whose exported part has Data, the guid is removed
	/// from the list, so OnSaveKBObject will not release its designer data. The Data text is then
	/// loaded like stored data, with the version upgrade, the ImportExport format, and
	/// ConvertAfterRead called with true.
	/// </summary>
	internal static void Import(object formDesignerPart, object partNavigator, object options, BaseCollection<Guid> importedWebPanels)
	{
		if (((System.Xml.XPath.XPathNavigator)partNavigator).SelectChildren("Data", ((System.Xml.XPath.XPathNavigator)partNavigator).BaseURI).Count > 0 && (importedWebPanels != null) && importedWebPanels.Contains(((KBObjectPart)formDesignerPart).KBObject.Guid))
		{
			importedWebPanels.Remove(((KBObjectPart)formDesignerPart).KBObject.Guid);
		}

		// Moves the navigator to the first child element, which must be Data. Its string value is
		// the XML text that KmwFormDesignerPartSerializer wrote.
		if (((System.Xml.XPath.XPathNavigator)partNavigator).MoveToChild(XPathNodeType.Element) && ((System.Xml.XPath.XPathNavigator)partNavigator).Name == "Data")
		{
			// With no XmlResolver, external resources referenced in the text are not loaded.
			var doc = new XmlDocument()
			{
				XmlResolver = null,
			};

			doc.LoadXml(partNavigator.ToString());
			XmlElement dataElement = (XmlElement)doc.SelectSingleNode("FormDesignerData");

			if (dataElement.GetAttribute("GeneratorId") != null)
			{
				XmlAttribute attributeNode = dataElement.GetAttributeNode("GeneratorId");
				((FormDesignerPart)formDesignerPart).GeneratorManagerGuid = new Guid(attributeNode.Value);
                Version generatorManagerVersion = (((FormDesignerPart)formDesignerPart).GeneratorManager as GeneratorManager).GetPlugInVersion();
				XmlAttribute attribute = dataElement.GetAttributeNode("GeneratorVersion");
				Version actualVersion = attribute == null ? new Version("10.8.1.6") : new Version(attribute.Value);

				IFormDesignerVersionAdapter dataVersionAdapter = ((FormDesignerPart)formDesignerPart).GetGeneratorManager().GetDataVersionAdapter();

				if (dataVersionAdapter != null && actualVersion < generatorManagerVersion)
				{
					dataVersionAdapter.ConvertBeforeRead(doc, actualVersion, generatorManagerVersion);
					dataElement = (XmlElement)doc.SelectSingleNode("FormDesignerData");
				}

				((FormDesignerPart)formDesignerPart).DeserializeDataFrom(dataElement, ((FormDesignerPart)formDesignerPart).GeneratorManager, FormDesignerPart.SerializationFormat.ImportExport);

				if (dataVersionAdapter != null && actualVersion < generatorManagerVersion)
				{
					dataVersionAdapter.ConvertAfterRead((FormDesignerPart)formDesignerPart, doc, actualVersion, generatorManagerVersion, true);
				}

				((Entity)formDesignerPart).Dirty = true;
			}
			else
			{
				((FormDesignerPart)formDesignerPart).GeneratorManagerGuid = null;
			}
		}
	}
	
    /// <summary>
    /// Return all the internal names in use in this object.
    /// </summary>
    /// <returns>A collection of used internal names</returns>
    internal List<string> GetAllInternalNames()
    {
        var names = new List<string>();

        foreach (BaseDesignerNode node in GetNodesCollection(recursive: true))
        {
            names.Add(node.InternalName);
        }

        return names;
    }

    /// <summary>
    /// Return all the names that the generator has used while generating the code.
    /// </summary>
    /// <returns>Names used in the generator</returns>
    internal List<string> GetAllNamesUsedInGeneraor()
    {
        var names = new List<string>();

        foreach (BaseDesignerNode node in GetNodesCollection(recursive: true))
        {
            // Nodes that have no name recorded from generation are skipped.
            if (!string.IsNullOrEmpty(node.InternalNameUsedInGenerator))
            {
                names.Add(node.InternalNameUsedInGenerator);
            }
        }

        return names;
    }

    /// <summary>
    /// Lazily enumerates every stored part of this type in the model and maps each to its owning
    /// object through the compound key. An object is kept only when its type is the one the
    /// generator produces and its part uses the generator genGuid. Lookups happen as the caller
    /// iterates.
    /// </summary>
    public static IEnumerable<KBObject> GetObjects(Guid genGuid, KBModel model)
    {
        IGeneratorManager generatorManager = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);

        foreach (Entity entity in ((Jalnora.Udm.Framework.Model)model).GetEntitiesByType(PartGuid))
        {
            EntityKey entityKey = ((Jalnora.Udm.Framework.Model)model).GetCompoundKey(entity.Key);
            if (entityKey == null)
                continue;

            if (!(entityKey.Type == generatorManager.GetGeneratedObjectGuid()))
                continue;

            KBObject o;
            // Web panels are loaded by their full key; any other type is loaded as an SD panel by
            // id.
            if (entityKey.Type == ObjClass.WebPanel)
                o = KBObject.Get(model, entityKey);
            else
                o = GarmeLin.WorkWithDevices.Objects.SDPanel.Get(model, entityKey.Id);

            if (o == null)
                continue;

            FormDesignerPart part = o.Parts.Get<FormDesignerPart>();
            if (part == null)
                continue;

            Guid? partGeneratorGuid = part.GeneratorManagerGuid;
            if (!partGeneratorGuid.HasValue || partGeneratorGuid.Value != genGuid)
                continue;

            yield return o;
        }
    }

    #region Constants
    public const string PART_IDENTIFIER = "FormDesigner";
    public const string PART_GUID = "0b6c8a65-e172-4196-a2b6-abd64ebd96d6";
    private static Guid PartGuid = new Guid(PART_GUID);

    internal static FormDesignerPart.SerializationFormat[] FORMATS_TO_XML = new FormDesignerPart.SerializationFormat[]
    {
        SerializationFormat.Clipboard,
        SerializationFormat.ImportExport,
        SerializationFormat.Internal,
    };

    internal static FormDesignerPart.SerializationFormat[] FORMATS_FROM_XML = new FormDesignerPart.SerializationFormat[]
    {
        SerializationFormat.Clipboard,
        SerializationFormat.ImportExport,
        SerializationFormat.Internal,
    };

    /// <summary>
    /// Used by IsValidInternalName: a leading letter followed only by letters, digits or
    /// underscores.
    /// </summary>
    private static Regex validInternalNameRegexp = new Regex("^[A-Za-z][A-Za-z0-9_]*$");
    #endregion

    #region Custom Serialization Element

    /// <summary>
    /// Writes a Data element whose text is the indented FormDesignerData XML in the ImportExport
    /// format, with the same attributes as SerializeData. When no generator is attached, it returns
    /// false and writes nothing.
    /// </summary>
    private class KmwFormDesignerPartSerializer : KmwElementSerializer
    {
        public override bool Serialize(object container, string property, Type type, object value, IKmwWriter writer, KmwElementAttribute options, SerializationContext context)
        {
            FormDesignerPart part = (FormDesignerPart)container;

            if (part.GeneratorManager == null)
                return false;

            writer.WriteStartElement("Data");

            // Get the FormDesignerData
            XmlDocument doc = new XmlDocument();
            XmlElement dataElement = doc.CreateElement("FormDesignerData") as XmlElement;

            part.SerializeDataTo(dataElement, FormDesignerPart.SerializationFormat.ImportExport);
            doc.AppendChild(dataElement);

            // Get the FormDesignerData/GeneratorId information
            XmlAttribute generatorIdAttr = doc.CreateAttribute("GeneratorId");
            generatorIdAttr.Value = part.GeneratorManager.Id.ToString("D");
            dataElement.Attributes.Append(generatorIdAttr);

            // Get the FormDesignerData/GeneratorVersion information
            XmlAttribute versionAttr = doc.CreateAttribute("GeneratorVersion");
            versionAttr.Value = part.GetGeneratorManager().GetPlugInVersion().ToString();
            dataElement.Attributes.Append(versionAttr);

            string xmlContent = string.Empty;
            using (StringWriter sw = new StringWriter())
            {
                using (XmlTextWriter xWriter = new XmlTextWriter(sw))
                {
                    xWriter.Formatting = Formatting.Indented;
                    doc.Save(xWriter);
                    xmlContent = sw.ToString();
                }
            }

            // Written as text, so the XML is escaped inside the export, and Import parses it again
            // from the navigator's string value.
            writer.WriteValue(KmwElementType.Text, null, xmlContent);
            // Close writing the FormDesignerData
            writer.WriteEndElement();
            return true;
        }
    }
    #endregion
}
