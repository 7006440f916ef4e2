/*
 * Models a designer section that groups attribute, variable, grid and other child nodes under an
 * optional title, icon and collapsible header, and turns it into form markup and event code.
 * GetWebForm builds a plain HTML table for the WebForm generator. GetAbstractWebForm builds
 * responsive markup framed by CardComponentGeneratorHelper. The layout transformation methods
 * paste either output into nodes picked by the layout slot that matches LayoutSlotName. Which
 * properties show and what their defaults are depend on the root WebFormNode's generator, on
 * whether Title is empty, and on the parent node type. BasedOnSDT and BasedOnSDTLevel decide
 * whether the section owns an SDT variable or reads the SDT of an ancestor.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ids in these MethodDef, ControlDef and VariableDef attributes are the strings passed to
	// GetControlNameFromId, GetEventNameFromId and GetVariableNameFromId below, so renaming an id
	// here means changing every matching call.
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.AbstractWebform, "TextBlock_Attributes_{InternalName}.Click", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.AbstractWebform, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("UserSDTLoad", MethodType_Enum.CalledSubroutine, MethodVisibilityType_Enum.Webform, "'U_LoadSDT({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.CalledSubroutine, MethodVisibilityType_Enum.AbstractWebform, "'ToggleCollapsibleSection({InternalName})'", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AbstractWebform, "TextBlock_Attributes_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AbstractWebform, "TitleCell_Attributes_{InternalName}", true)]
	[ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.AbstractWebform, "AttributesContainerTable_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.AbstractWebform, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AbstractWebform, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AbstractWebform, "CollapsibleImage_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.AbstractWebform, "{InternalName}_SDT", true)]
	[ControlDef("Icon", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AbstractWebform, "Icon_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AbstractWebform, "CollapsibleImageContainer_{InternalName}", true)]
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Title")]
	public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
	{
		// Lists the child node types the designer may add under this section; the SDT-related
		// types are added only when an SDT is reachable.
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
			// A section bound to an SDT may hold SDT field nodes and nested sections. An unbound
			// section may hold SDT fields only when its grandparent is a FreeStyleGridNode whose
			// GridSDT is set.
			if (this.BasedOnSDT != null)
			{
				yield return typeof(SDTVariableNode);
				yield return typeof(AttributesNode);
			}
			else if (this.Parent != null && ((BaseDesignerNode)this.Parent).Parent != null
				&& ((BaseDesignerNode)this.Parent).Parent is FreeStyleGridNode
				&& (((BaseDesignerNode)this.Parent).Parent as FreeStyleGridNode).GridSDT != null)
			{
				yield return typeof(SDTVariableNode);
			}
		}
		// Inside a grid or multiple selection node the section is captioned "Summary" instead of
		// the base caption.
		override public string InternalCaption 
        {
			get { return (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode ? "Summary" : base.InternalCaption) ; }
		}
		// Each enumeration yields new command instances, so callers never share command state
		// between menus.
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
		#region Properties

		// An empty Title hides IconImage, Collapsible and StartCollapsed, selects the untitled
		// default SectionClass, and drops the title row from GetWebForm.
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { this.SetPropertyValue("Title", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title")]
		[Description("Icon")]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference IconImage
		{
			get { return GetPropertyValue<KBObjectReference>("IconImage"); }
			set { this.SetPropertyValue("IconImage", value); }
		}
		
		
		[BaseDesignerNodeVisibleResolver("Title")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool Collapsible
		{
			get { return GetPropertyValue<bool>("Collapsible"); }
			set { this.SetPropertyValue("Collapsible", value); }
		}

		// Shown only for the WebPanel generator when Title is set and Collapsible is true; see
		// IsVisibleProperty.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		[DefaultValue(false)]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { this.SetPropertyValue("StartCollapsed", value); }
		}
		
		// Names the layout slot whose InternalName this section fills. When it is non-empty, the
		// DescriptionsLayout default comes from that slot instead of the designer settings.
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		// Holds either Left or Top; the default is resolved in GetDefaultValue.
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { this.SetPropertyValue("DescriptionsLayout", value); }
		}
		
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public AlignEnum Align
		{
			get { return GetPropertyValue<AlignEnum>("Align"); }
			set { this.SetPropertyValue("Align", value); }
		}

		// The default resolver is keyed on Title, so the default class switches between the
		// with-title and without-title settings as the title is set or cleared.
		[BaseDesignerNodeDefaultValueResolver("Title")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ClassType SectionClass
		{
			get { return GetClassType(this, "SectionClass"); }
			set { this.SetPropertyValue("SectionClass", value); }
		}
		// When set, GetVariables emits an SDT variable for this section, more child types become
		// allowed, and inferred content is created as SDT field nodes.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("SDT")]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { this.SetPropertyValue("BasedOnSDT", value); }
		}
		// An empty level means this section owns its SDT variable. A non-empty level makes
		// GetLevelSDT and GenerateLoadSDTHelperCode defer to an ancestor SDT node.
		[NodePropertyDefinition]
		[Category("SDT")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string BasedOnSDTLevel
		{
			get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
			set { this.SetPropertyValue("BasedOnSDTLevel", value); }
		}	
		
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

	    // Unlisted properties are always visible. The generator checks read the root element as a
	    // WebFormNode.
	    public bool IsVisibleProperty(String propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "BasedOnSDT":
				case "BasedOnSDTLevel":
					// Under a free-style section the SDT properties appear only once an SDT is
					// already chosen; everywhere else they are always shown.
					if (this.Parent is FreeStyleSectionNode)
					{
						return BasedOnSDT != null;
					}
					return true;
				case "IconImage":
				case "Collapsible":
                    // Icon and collapsing apply only to the WebPanel generator and only when a
                    // title exists.
                    if (((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WebPanel))
                        return false;
                    return !string.IsNullOrEmpty(Title);
                case "ResponsiveSizes":
				case "SectionClass":
					// ResponsiveSizes and SectionClass are WebPanel-only while Align is
					// WebForm-only, so exactly one of these groups is visible for either
					// generator.
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanel);
				case "Align":
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebForm);
				case "StartCollapsed":
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WebPanel)
						return false;
					if (string.IsNullOrEmpty(Title))
						return false;
					return Collapsible;
				default:
					return true;
			}
		}

        // Returns true when a non-null default was produced. Any property whose default resolver
        // points here must have a case below, or the throw at the end is reached.
        public bool GetDefaultValue(String propertyName, IPropertyBag properties, out Object value)
  		{
			value = null;
			switch (propertyName)
			{
                case "ResponsiveSizes":
		            // The helper may yield null, in which case false tells the caller no default
		            // exists.
		            value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;
				case "SectionClass":
					// Both branches read the class name from WebPanelDesignerSettings and differ
					// only in which setting they use.
					if (string.IsNullOrEmpty(Title))
					{
						value = new ClassType(FormDesignerPart.Model, ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesSectionWithoutTitleDefaultClass);
					}
					else
					{
						value = new ClassType(FormDesignerPart.Model, ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesSectionWithTitleDefaultClass);
					}
					return value != null;
                case "DescriptionsLayout":
					// A section placed in a layout slot takes the slot's descriptions layout;
					// otherwise it takes the designer-wide setting.
					if (!string.IsNullOrEmpty(LayoutSlotName))
					{
						value = GetDescriptionsLayoutFromLayoutObject();
					}
					else
					{
                        value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).DescriptionsLayout;
					}
					return value != null;
                case "Align":
                    // Inside a grid or multiple selection the default is Right, elsewhere Left, so
                    // this case always returns true.
                    if(this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                    {
                        value = AlignEnum.Right;
                    }
                    else
                    value = AlignEnum.Left;
                    return value != null;
			}
            // Reached for any property name without a case above, including the ones whose
            // resolvers are keyed on "OnParentChange" elsewhere.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}
        // Searches the layout definition elements of the LayoutContentNode returned by GetParent
        // for the first attributes slot named LayoutSlotName, and falls back to "Top" when no slot
        // matches.
        private String GetDescriptionsLayoutFromLayoutObject()
        {
            LayoutDefinitionAttributesNode atts = GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(node => node.InternalName == LayoutSlotName);
            return atts == null ? "Top" : atts.DefaultDescriptionsLayout;
        }
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

		
		#region Web Form Generation

		// Builds the WebForm generator's table, which holds an optional title row and one row with
		// the section content. ApplyTransformationToHtmlForm parses the result as XML, so the
		// output must stay well-formed.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<String, Object> properties = new Dictionary<String, Object>();
			// Left adds no align entry to the table properties; only Center and Right set one.
			if (Align == AlignEnum.Center)
			{
				properties.Add("align", "center");
			}
			else if (Align == AlignEnum.Right)
			{
				properties.Add("align", "right");
			}
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(String.Empty, String.Empty, null, null, properties));
			// The title row uses the "TextBlock_Subtitle" class and the control name mapped from
			// the TitleTextblock id.
			if (!string.IsNullOrEmpty(Title))
			{
				sb.Append("<TR><TD>");
				string textBlockName = this.GetControlNameFromId("TitleTextblock");
				string title = Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(textBlockName, "TextBlock_Subtitle", Title);
				sb.Append(title); 
				sb.Append("</TD></TR>");
			}
			sb.Append("<TR><TD>"); 

			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

			sb.Append("</TD></TR>");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			return sb.ToString();
		}

		// Frames the responsive content with the card start and end markup. ApplyTransformation
		// parses the result as XML, so the start and end must stay balanced.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);
            string qualifiedName = this.GetControlNameFromId("AttributesContainerTable");
			(FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(qualifiedName);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(qualifiedName, "LanviRaTable_TabularContentContainer", this.ResponsiveSizes, this, ref sb, webFormPart);
			CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
			return sb.ToString();
		}


		

		// These accessors expose the generated control names for the ids declared in the
		// ControlDef attributes to other generator code.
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
		// Returns the event name mapped from the ToggleSubroutine method id.
		public string EventToggleSubroutine()
		{
			return this.GetEventNameFromId("ToggleSubroutine");
		}
		
		// This getter and the theme-class getters below read WebPanelDesignerSettings on every
		// call, so changed settings take effect on the next generation.
		public KBObjectReference GetCollapsibleOpenImage()
		{
			return ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesOpenImage;
		}
		
		public KBObjectReference GetCollapsibleCollapsedImage()
		{
			return ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesCollapsedImage;
        }
		
		public string GetIconThemeClass()
		{
			return ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesNodeIconClass;
		}
		public string GetCollapsedContainerThemeClass()
		{
			return ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesCollapsedClass;
		}

		// Uses the resolved SectionClass, which is the settings default when the user has not set
		// one.
		public string GetComponentThemeClass()
		{
			return SectionClass.ToString();
		}
		#endregion

		#region Web Layout Transformation

		// Finds the layout slot named by LayoutSlotName and generates the abstract markup. It
		// keeps only the inner XML of the document element, so markup "<a><b/><c/></a>" fills each
		// node with "<b/><c/>". Every node matched by the slot's XPath gets this node's container
		// control name and the markup.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			string code = GetAbstractWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>());
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(code);
			code = doc.DocumentElement.InnerXml;
            XmlNodeList nodes = xml.SelectNodes(atts.AttributesTableXpathSearchExpression);
			foreach (XmlNode n in nodes)
			{
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(n, "controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				n.InnerXml = code;
			}
		}
		// HTML counterpart of ApplyTransformation: it uses GetWebForm output, the slot's HTML
		// XPath, and sets "id" instead of "controlName".
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			string code = GetWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>());
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(code);
			code = doc.DocumentElement.InnerXml;
            XmlNodeList nodes = htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression);
			foreach (XmlNode n in nodes)
			{
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(n, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				n.InnerXml = code;
			}
		}
		// Renames the slot's "Action" control to this node's responsive container table. The
		// indexer overwrites any earlier mapping for that name.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<String, String> controlNameMap, Dictionary<String, String> variableNameMap, Dictionary<String, String> varAsControlNameMap)
		{

			var atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			controlNameMap[atts.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		#endregion


		// Yields no variables for an unbound section and exactly one for a section bound to an
		// SDT. That variable is typed with the SDT's custom type and tied to the "SDTVariable" id.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			AttributesNode att = this;
			if (att.BasedOnSDT != null)
			{

				var variable = new Variable(varsPart);
				SDT sdt = att.BasedOnSDT.GetKBObject(att.FormDesignerPart.Model) as SDT;
				variable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
				yield return new FormVariable(variable, "SDTVariable");

			}
		}
		// Returns null, so nothing is generated, when no SDT is bound or when a level is set and
		// an ancestor supplies the data. Otherwise it returns a single comment line naming the
		// section's SDT variable.
		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			if (BasedOnSDT == null)
			{
				return null;
			}
			if (!string.IsNullOrEmpty(this.BasedOnSDTLevel))
			{
				return null; 
			}
			string varName = BasedOnSDTVariableName();
            return String.Format("// Load content in SDT {0}", varName);
		}

		// No generated method of this node takes parameters, and this method returns null for
		// every method.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		// Returns false for every method definition of this node.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#region Bussiness Logic Generator

		// Toggle, initialization and click code are all produced by CardComponentGeneratorHelper
		// from this node and its FormDesignerPart.
		[BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
		public string GenerateToggleSubroutineCode()
		{
			return CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, FormDesignerPart);
		}
		public void AppendInitializationCode(StringBuilder sb)
		{
			CardComponentGeneratorHelper.AppendInitializationCode(sb, this, FormDesignerPart);
		}

        // The title click and the collapsible image click share one generated body.
        [BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
        [BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			return CardComponentGeneratorHelper.GenerateTitleClickEvent(this, FormDesignerPart);
		}
		internal string BasedOnSDTVariableName()
		{
            return GetVariableNameFromId("SDTVariable");
		}

		// Resolves the SDT expression this section reads from. A bound section with an empty level
		// returns its own variable. Otherwise it asks the parent SDT node: a grid returns its main
		// SDT, and another section recurses until one that owns a variable. Any other result
		// throws.
		internal string GetLevelSDT()
		{
			if (this.BasedOnSDT != null && string.IsNullOrEmpty(this.BasedOnSDTLevel))
			{
				return this.BasedOnSDTVariableName();
			}
			BaseDesignerNode parent = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);
			if (parent == null)
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, Name));
			}
			if (parent is BaseGridNode)
			{
				return (parent as BaseGridNode).GetMainSDT();
			}
			if(parent is AttributesNode)
			{
				return (parent as AttributesNode).GetLevelSDT();
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, Name));
		}
		#endregion

		// Returns one help page id when the section sits directly in a grid and another id in all
		// other places.
		public override int GetHelpPageId()
		{
			if (this.Parent is BaseGridNode)
			{
				return 20003; 
			}
			return 19925;		
		}

	}

}
