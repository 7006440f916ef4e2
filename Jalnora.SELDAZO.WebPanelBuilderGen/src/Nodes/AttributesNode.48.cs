/*
 * Represents a designer section that holds attributes, variables and other form elements, and
 * turns that subtree into web form markup. Its properties are kept in the node's property bag, and
 * IsVisibleProperty and GetDefaultValue decide whether each one is shown and what it defaults to,
 * based on the parent node and the root WebFormNode's generator. GetWebForm emits a plain HTML
 * table and GetAbstractWebForm emits a responsive container through CardComponentGeneratorHelper.
 * The layout-slot methods parse that generated markup as XML and copy it into the nodes that the
 * matching slot's XPath selects, so both generators must return a single well-formed root element.
 * When BasedOnSDT is set, the section also contributes an SDT-typed variable, load code and
 * SDT-based children.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Xml;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using System.Drawing.Design;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using LanviRa.Resources;
	using Artech.Genexus.Common.Properties;
	using System.ComponentModel.Design;
	using Artech.Common.Helpers;
	using System.Text;
	using Artech.Genexus.Common.Helpers;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

// The ControlDef, MethodDef and VariableDef ids declared here are the ones later passed to
// GetControlNameFromId, GetEventNameFromId and GetVariableNameFromId, and each name pattern
// includes {InternalName}.
[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(Icons), InternalNameDescription = "Name", InternalNameVisible = true, CaptionProperties = "Title")]

[ControlDef("ResponsiveTable_ContainerNode",
		ControlType_Enum.Abstract,
		ControlVisibilityType_Enum.Private,
		"ResponsiveTable_MainAttributes_{InternalName}",
		true)]
[ControlDef("AttributesContainerTable",
		ControlType_Enum.Abstract,
		ControlVisibilityType_Enum.Private,
		"AttributesContainerTable_{InternalName}", true)]

[ControlDef("TitleCell",
		ControlType_Enum.UI,
		ControlVisibilityType_Enum.Private,
		"TitleCell_Attributes_{InternalName}", true)]
[ControlDef("TitleTextblock",
		ControlType_Enum.UI,
		ControlVisibilityType_Enum.Private,
		"TextBlock_Attributes_{InternalName}", true)]
[ControlDef("TitleContainerTable",
		ControlType_Enum.UI,
		ControlVisibilityType_Enum.Private,
		"TitleContainerTable_{InternalName}", true)]
[ControlDef("Icon",
		ControlType_Enum.UI,
		ControlVisibilityType_Enum.Private,
		"Icon_{InternalName}", true)]
[ControlDef("CollapsibleImage",
		ControlType_Enum.UI,
		ControlVisibilityType_Enum.Private,
		"CollapsibleImage_{InternalName}", true)]
[ControlDef("CollapsibleImageContainer",
		ControlType_Enum.UI,
		ControlVisibilityType_Enum.Private,
		"CollapsibleImageContainer_{InternalName}", true)]

[MethodDef("TitleClick",
		MethodType_Enum.user, MethodVisibilityType_Enum.Private,
		"TextBlock_Attributes_{InternalName}.Click", true)]
[MethodDef("CollapsibleImageClick",
		MethodType_Enum.user, MethodVisibilityType_Enum.Private,
		"CollapsibleImage_{InternalName}.Click", true)]

[MethodDef("ToggleSubroutine",
		MethodType_Enum.system, MethodVisibilityType_Enum.Private,
		"'ToggleCollapsibleSection({InternalName})'", true)]
		
[VariableDef("SDTVariable", VariableVisibilityType_Enum.Public, "{InternalName}_SDT", true)]
[MethodDef("UserSDTLoad", MethodType_Enum.system, MethodVisibilityType_Enum.Default,
    "'U_LoadSDT({InternalName})'", true)]
    
public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
{
	// Inside a grid or a multiple selection node, the caption is always "Summary", whatever the
	// base caption would be.
	public override string InternalCaption
	{
		get 
		{
			// For BCs in tables the caption must be "Summary"
			if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
				return "Summary";			
			return base.InternalCaption;
		}
	}
	
	
	// Yields a fixed list of child types; the extra types depend on how the section relates to an
	// SDT.
	protected override IEnumerable<Type> GetSupportChildsTypes()
	{
		yield return typeof(VariableNode);
		yield return typeof(AttributeNode);
		yield return typeof(GroupNode);
		yield return typeof(ColumnsNode);
		yield return typeof(TabsNode);
		yield return typeof(LineSeparatorNode);
		yield return typeof(ActionNode);
		yield return typeof(ComboNode);
		yield return typeof(TextBlockNode);
		yield return typeof(FreeStyleGridNode);
		yield return typeof(GridNode);
		yield return typeof(LayoutGridNode);
		yield return typeof(LayoutContentNode);
		yield return typeof(WebComponentNode);
		yield return typeof(ActionsNode);
		yield return typeof(EmbeddedPageNode);
		yield return typeof(ImageNode);
		yield return typeof(MultipleSelectionNode);
		yield return typeof(UserRegionNode);
		yield return typeof(QueryViewerNode);
		// SDT fields and nested sections are allowed only under an SDT-based section; a nested
		// AttributesNode is never offered otherwise.
		if (this.BasedOnSDT != null)
		{
			yield return typeof(SDTVariableNode);
			yield return typeof(AttributesNode);
		}
		else if (this.Parent != null && this.Parent.Parent is FreeStyleGridNode && (this.Parent.Parent as FreeStyleGridNode).GridSDT != null)
		{
			// A section inside a free style grid bound to an SDT may hold SDT fields even without
			// its own BasedOnSDT.
			yield return typeof(SDTVariableNode);
		}
	}

	// Each enumeration creates new command instances, so callers do not share command state.
	public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
	{
		yield return new CommandAddGridFromTransaction();
		yield return new CommandAddGridFromDataProvider();
		yield return new CommandAddGridFromSDT();
		yield return new CommandAddAttributesFromTransaction();
		yield return new CommandAddAttributesFromDataProvider();
		yield return new CommandAddAttributesFromSDT();
		yield return new CommandAddSDT();
		yield return new CommandAddMultipleSelection();
	}

	// Accepts only Left or Top; when unset, the value comes from the "DescriptionsLayout" case of
	// GetDefaultValue.
	[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
	[NodePropertyDefinition(Values="{Left;Top}")]
	public string DescriptionsLayout
	{
		get
		{
			return GetPropertyValue<string>("DescriptionsLayout");
		}
		set
		{
			SetPropertyValue("DescriptionsLayout", value);
		}
	}

	
	#region PROPERTIES
	
	[DefaultValue("")]
	[NodePropertyDefinition]
	public string Title
	{
		get
		{
			return GetPropertyValue<string>("Title");
		}
		set
		{
			SetPropertyValue("Title", value);
		}
	}
	
	[BaseDesignerNodeVisibleResolver("OnParentChange")]
	[NodePropertyDefinition]
	public AlignEnum Align
	{
		get
		{
			return GetPropertyValue<AlignEnum>("Align");
		}
		set
		{
			SetPropertyValue("Align", value);
		}
	}
	
	// The default depends on Title, because GetDefaultValue picks a different settings class for
	// sections with and without a title.
	[BaseDesignerNodeDefaultValueResolver("Title")]
	[BaseDesignerNodeVisibleResolver("OnParentChange")]
	[NodePropertyDefinition]
    [Category("Appearance")]
	public ClassType SectionClass
	{
		get
		{
			// Reads through GetClassType rather than GetPropertyValue, so the value returned is a
			// ClassType.
			return (ClassType)GetClassType(this, "SectionClass");
		}
		set
		{
			SetPropertyValue("SectionClass", value);
		}
	}
	
	// Names the attributes slot in the layout definition that this section fills; empty means the
	// section is not tied to a layout slot.
	[ReadOnly(true)]
	[DefaultValue("")]
	[NodePropertyDefinition]
	public string LayoutSlotName
	{
		get
		{
			return GetPropertyValue<string>("LayoutSlotName");
		}
		set
		{
			SetPropertyValue("LayoutSlotName", value);
		}
	}

	[NodePropertyDefinition]
	[Description("Icon")]
	[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
	[BaseDesignerNodeVisibleResolver("Title")]
	public KBObjectReference IconImage
	{
		get
		{
			return GetPropertyValue<KBObjectReference>("IconImage");
		}
		set
		{
			SetPropertyValue("IconImage", value);
		}
	}
	
	[NodePropertyDefinition]
	[DefaultValue(false)]
	[BaseDesignerNodeVisibleResolver("Title")]
	public bool Collapsible
	
	{
		get
		{
			return GetPropertyValue<bool>("Collapsible");
		}
		set
		{
			SetPropertyValue("Collapsible", value);
		}
	}
		
	// Shown only when a title exists and Collapsible is on (see IsVisibleProperty).
	[NodePropertyDefinition]
	[DefaultValue(false)]
	[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
	public bool StartCollapsed
	{
		get
		{
			return GetPropertyValue<bool>("StartCollapsed");
		}
		set
		{
			SetPropertyValue("StartCollapsed", value);
		}
	}

	#region SDT
	
	[NodePropertyDefinition]
	[BaseDesignerNodeVisibleResolver("OnParentChange")]
	[Category("SDT")]
	[KBObjectReferenceSettings(typeof(SDT))]
	public KBObjectReference BasedOnSDT
	{
		get
		{
			return GetPropertyValue<KBObjectReference>("BasedOnSDT");
		}
		set
		{
			SetPropertyValue("BasedOnSDT", value);
		}
	}
	
	// Returns null when no SDT is referenced, and also when the reference resolves to an object
	// that is not an SDT, because of the "as" cast.
	public SDT BasedOnSdtObject
	{
		get
		{
			KBObjectReference sdtReference = BasedOnSDT;
			return sdtReference == null? null: sdtReference.GetKBObject(this.FormDesignerPart.Model) as SDT; 
		}
	}		
		
	[NodePropertyDefinition]
	[BaseDesignerNodeVisibleResolver("OnParentChange")]
	[Category("SDT")]
	public string BasedOnSDTLevel
	{
		get
		{
			return GetPropertyValue<string>("BasedOnSDTLevel");
		}
		set
		{
			SetPropertyValue("BasedOnSDTLevel", value);
		}
	}
	
	
	#endregion

	#region responsive
	[NodePropertyDefinition]
	[BaseDesignerNodeVisibleResolver("OnParentChange")]
	[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
	public ResponsiveSizes ResponsiveSizes
	{
		get
		{
			return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
		}
		set
		{
			SetPropertyValue("ResponsiveSizes", value);
		}
	}
	#endregion
	#endregion
	#region NODE PROPERTIES WORKAROUND	
	
	// Most cases depend on the generator chosen on the root WebFormNode: Align belongs to
	// WorkWithMain, and the section class, sizes and collapsible options belong to WorkWithPlus.
	public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
	{
		switch (propertyName)
		{
			case "Align":
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithMain;
			case "Collapsible":
			case "IconImage":
				// An icon or collapse toggle needs a title row to sit in, so both require a
				// non-empty Title.
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithPlus && !string.IsNullOrEmpty(Title);
			case "StartCollapsed":
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithPlus && !string.IsNullOrEmpty(Title) && Collapsible;
            case "BasedOnSDTLevel":
            case "BasedOnSDT":                  
				// Under a free style section the SDT settings are shown only once BasedOnSDT is
				// already set.
				if (this.Parent is FreeStyleSectionNode)
					return BasedOnSDT != null;
				return true;
            case "SectionClass":
			case "ResponsiveSizes":
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithPlus;
			default:
				return true;
		}
	}
	
	// Returns true only when a default was produced; any property without a case here throws
	// instead of returning false.
	public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
	{
		value = null;
		switch(propertyName)
		{
            case "SectionClass":
				// Example: with Title "Customer" the with-title class from the designer settings
				// is used, and with an empty Title the without-title class is used.
				if (string.IsNullOrEmpty(Title))
					value = new ClassType(this.FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
				else
					value = new ClassType(this.FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
				break;
			case "Align":
                // Sections inside grids or multiple selections default to Right; all others
                // default to Left.
                if(this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                    value = AlignEnum.Right;	// BCs in tables should be right aligned by default
                else
    				value = AlignEnum.Left;
				break;
			case "ResponsiveSizes":
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				break;
			case "DescriptionsLayout":
				// Without a layout slot the designer-wide setting applies; inside a slot the
				// layout definition decides.
				if (string.IsNullOrEmpty(this.LayoutSlotName))
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DescriptionsLayout;
				else
					value = GetDescriptionsLayoutFromLayoutObject();
				break;
			default:
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}
		return value != null;
	}
	
	// Looks in the layout definition of the nearest LayoutContentNode ancestor for the first
	// attributes slot whose InternalName equals LayoutSlotName, and falls back to "Top" when none
	// matches.
	string GetDescriptionsLayoutFromLayoutObject()
	{
		LayoutDefinitionAttributesNode attributesNode = ((this.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);
		if (attributesNode == null)
			return ("Top");
		return attributesNode.DefaultDescriptionsLayout;
	}
	
	public string[][] GetRowsCells()
	{
		return WebFormHelper.GetRowsCells(this);
	}
	
	#endregion

	#region CODE GENERATION
	
	// Builds a table with an optional title row followed by one row holding the generated
	// attributes; the builder is passed by ref so the helper appends to the same markup.
	public string GetWebForm(WebFormPart webFormPart)
	{
		StringBuilder sb = new StringBuilder();
		string retVal;
		Dictionary<string, object> prop = new Dictionary<string, object>();
		
		// Left adds no align attribute, so only Center and Right change the table.
		if (Align == AlignEnum.Center)
			prop.Add("align", "center");
		else if (Align == AlignEnum.Right)
			// BCs in tables should be right aligned
			prop.Add("align", "right");
		sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, string.Empty, default(int?), default(int?), prop));
		
		if (!String.IsNullOrEmpty(Title))
		{
			sb.Append("<TR><TD>");
			retVal = Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.ControlTitleTextBlock(), "TextBlock_Subtitle", Title);
			sb.Append(retVal);
			sb.Append("</TD></TR>");
		}
		
		sb.Append("<TR><TD>");
		
		WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

		sb.Append("</TD></TR>");
		sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
		
		return sb.ToString();
	}
	
	
	// Wraps the responsive attributes between the card start and end markup, all in one builder.
	public string GetAbstractWebForm(WebFormPart webFormPart)
	{
		StringBuilder sb = new StringBuilder();
		
		Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);			
		
		// The container table name is registered as non-deletable on the root form on every call,
		// and that includes calls made from ApplyTransformation.
		string containerTableName = ControlAttributesContainerTable();
		
		(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(containerTableName);
		
		WebFormHelper.GenerateResponsiveAttributesInFormSection(containerTableName, "LanviRaTable_TabularContentContainer", this.ResponsiveSizes, this, ref sb, webFormPart);
		
		Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);			
			
		return sb.ToString();
	}
	

	// Each accessor resolves the final control name for the id declared in the class attributes.
	public string ControlResponsiveTable_ContainerNode()
	{
		return this.GetControlNameFromId("ResponsiveTable_ContainerNode");
	}	

	public string ControlTitleCell()
	{
		return this.GetControlNameFromId("TitleCell");
	}	
	
	public string ControlTitleContainerTable()
	{
		return this.GetControlNameFromId("TitleContainerTable");
	}	
	
	public string ControlIcon()
	{
		return this.GetControlNameFromId("Icon");
	}	
	
	public string ControlTitleTextBlock()
	{
		return this.GetControlNameFromId("TitleTextblock");
	}
	
	public string ControlCollapsibleImageContainer()
	{
		return this.GetControlNameFromId("CollapsibleImageContainer");
	}
	
	public string ControlCollapsibleImage()
	{
		return this.GetControlNameFromId("CollapsibleImage");
	}
	
	public string ControlAttributesContainerTable()
	{
		return this.GetControlNameFromId("AttributesContainerTable");
	}
 
	public string EventToggleSubroutine()
	{
		return this.GetEventNameFromId("ToggleSubroutine");
	}	
	
	// These getters read the current designer settings on each call, so a settings change takes
	// effect at the next generation.
	public KBObjectReference GetCollapsibleOpenImage()
	{
		return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesOpenImage;
	}
	
	public KBObjectReference GetCollapsibleCollapsedImage()
	{
		return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedImage;
	}
	
	public string GetIconThemeClass()
	{
		return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesNodeIconClass;
	}
	
	public string GetCollapsedContainerThemeClass()
	{
		return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedClass;
    }
	
	// Uses the resolved SectionClass, so an unset class yields the title-dependent default.
	public string GetComponentThemeClass()
	{
		return this.SectionClass.ToString();
	}
    #endregion
    #region IDynamicLayoutContentNode implementation
    // Renders the abstract form, keeps only the inner XML of its root element, and writes it into
    // every node that the slot's AttributesTableXpathSearchExpression selects, replacing their
    // children. It expects the layout to contain an attributes slot named LayoutSlotName.
    public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
    {
        string attributes;

        XmlDocument doc = new XmlDocument();
        doc.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
        attributes = doc.DocumentElement.InnerXml;
        
        LayoutDefinitionAttributesNode attsNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionAttributesNode;
        foreach (XmlNode node in xml.SelectNodes(attsNode.AttributesTableXpathSearchExpression))
        {
			// Renames each target so it carries this section's container control name instead of
			// the layout's.
			WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
            node.InnerXml = attributes;
        }
    }

    // Does the same as ApplyTransformation, but works on the HTML form: it uses GetWebForm output
    // and the slot's HTML XPath, and sets "id" instead of "controlName".
    public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
    {
        string attributes;

        XmlDocument doc = new XmlDocument();
        doc.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
        attributes = doc.DocumentElement.InnerXml;
         
        LayoutDefinitionAttributesNode attsNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionAttributesNode;
        foreach (XmlNode node in htmlForm.SelectNodes(attsNode.AttributesTableHTMLXpathSearchExpression))
        {
			WebLayoutHelper.SetProperty(node, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
            node.InnerXml = attributes;
        }
    }
    // Only controlNameMap is changed: the slot's "Action" control name is mapped to this section's
    // container name. The variable maps are left as they are.
    public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
    {
        LayoutDefinitionAttributesNode attsNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionAttributesNode;

        // Transform ResponsiveTable_ContainerTable name
        controlNameMap[attsNode.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
    }
    #endregion
    #region IVariableGenerator Members

    // Yields exactly one variable when BasedOnSDT is set and nothing otherwise; its type is the
    // referenced SDT, attached through ATTCUSTOMTYPE with an unknown DB type.
    public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
    {
        if(this.BasedOnSDT != null)
        {
            Variable atCustomType = new Variable(varsPart);
            SDT basedOnSDT = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
            atCustomType.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(basedOnSDT, Jalnora.Genexus.Common.eDBType.DBUNKNOWN));
            yield return new FormVariable(atCustomType, "SDTVariable");
        }
    }

    #endregion

	#region IMethodsGenerator Members

	// Produces code only for a top-level SDT section, meaning one with an SDT and no level.
	// Example: the result is "// Load content in SDT " followed by the variable name. Returns null
	// in all other cases.
	[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
	public string GenerateLoadSDTHelperCode()
	{
		if(this.BasedOnSDT == null || !string.IsNullOrEmpty(BasedOnSDTLevel))
			return null;
		return string.Format("// Load content in SDT {0}", BasedOnSDTVariableName());
	}

	// These methods take no parameters, and parameters typed by the user are not kept.
	public string GetMethodParameters(MethodDefAttribute method)
	{
		return null;
	}

	public bool KeepUserParameters(MethodDefAttribute method)
	{
		return false;
	}

    // The toggle subroutine, the initialization code and the click events are all produced by
    // CardComponentGeneratorHelper, which receives this node and its designer part.
    [BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
    public string GenerateToggleSubroutineCode()
    {
        return Helpers.CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);		
    }
        
    public void AppendInitializationCode(StringBuilder sb)
    {
        Helpers.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);        
    }

    // The image click and the title click share one implementation, so both toggle the same way.
    [BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
    [BaseDesignerNodeMethodImplementer("TitleClick")]
    public string GenerateTitleClickEvent()
    {
        return Helpers.CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);		
	}

    #endregion
    #region OTHER METHODS
	
	internal string BasedOnSDTVariableName()
	{
		return this.GetVariableNameFromId("SDTVariable");
	}
	
	// Finds the SDT expression that this section's fields belong to. A section with an SDT and no
	// level uses its own variable; otherwise the nearest SDT ancestor decides, either a grid
	// through GetMainSDT or another section through recursion. Example: section B with a level,
	// nested in section A that has an SDT and no level, returns A's variable name.
	internal string GetLevelSDT()
	{
		if (this.BasedOnSDT != null && string.IsNullOrEmpty(BasedOnSDTLevel))
			return BasedOnSDTVariableName();
		
		BaseDesignerNode node = CommonHelpers.GetParentSDTNode(this);
		if (node is BaseGridNode)
		{
			return ((BaseGridNode)node).GetMainSDT();
		}
		if (node is AttributesNode)
		{
			return ((AttributesNode)node).GetLevelSDT();
		}
		
		// Means that the tree doesn't respect the ancestors
		throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, this.BasedOnSDTLevel)));
	}
	// A section whose parent is a grid gets a different help page from a standalone one.
	public override int GetHelpPageId()
	{
		if (this.Parent is BaseGridNode)
			return 20003;
		return 19925;
	}

	// Adds one child per candidate, in list order, and copies each candidate's VisibleDefault; an
	// empty list adds nothing.
	public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
	{
	    foreach(AbstractAttribute iattr in candidateAttributes)
	    {
		    // The child type is chosen per candidate: without an SDT, useAttributes picks an
		    // attribute node or a variable node, and with an SDT every candidate becomes an SDT
		    // field matched by name.
		    if (BasedOnSDT == null)
		    {
			    if (useAttributes)
			    {
				    AttributeNode attrNode = new AttributeNode(this, base.FormDesignerPart);
				    attrNode.Attribute = new KBObjectReference(iattr.BasedOn.ObjKey);
				    attrNode.Visible = iattr.VisibleDefault;
				    this.AddNewChild(attrNode);
			    }
			    else
			    {
				    VariableNode varNode = new VariableNode(this, base.FormDesignerPart);
				    varNode.BasedOn = iattr.BasedOn;
				    varNode.Visible = iattr.VisibleDefault;
				    this.AddNewChild(varNode);
			    }
		    }
		    else
		    {
			    SDTVariableNode attrNode = new SDTVariableNode(this, base.FormDesignerPart);
			    attrNode.Field = iattr.Name;
			    attrNode.Visible = iattr.VisibleDefault;
			    this.AddNewChild(attrNode);
		    }
	    }
    }    

	#endregion

}
}
