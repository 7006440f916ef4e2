/*
 * Defines the designer node for a section of attributes or variables in a web panel form, and
 * turns its settings into generated form markup, variables and event code. The property bag behind
 * GetPropertyValue and SetPropertyValue holds the node's state; IsVisibleProperty and
 * GetDefaultValue decide per property what the designer shows and what it falls back to, mostly
 * from the root WebFormNode's generator kind and from Title. GetWebForm builds a plain HTML table
 * for the classic generator, and GetAbstractWebForm builds the responsive card layout through
 * CardComponentGeneratorHelper. The layout transformation methods find their slot by matching
 * LayoutSlotName against the layout definition's children. When BasedOnSDT is set, the node also
 * yields an SDT-typed variable, and GetLevelSDT tells nested nodes which SDT expression to read.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Xml;
using System.Linq;
using System.Text;
using System.Drawing;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each MethodDef, VariableDef and ControlDef is the id that
	// GetEventNameFromId, GetVariableNameFromId and GetControlNameFromId take further down. Every
	// name template embeds {InternalName}, so two sections in one form get distinct control, event
	// and variable names.
	[NodeDefinition("Attributes", 
		false, 
		"LanviRa.Resources.Icons, Attributes", 
		typeof(Icons), 
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "Title")]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Implicit, "TextBlock_Attributes_{InternalName}.Click", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Implicit, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Implicit, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("UserSDTLoad", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_LoadSDT({InternalName})'", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("AttributesContainerTable", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "AttributesContainerTable_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "TextBlock_Attributes_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "TitleCell_Attributes_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "Icon_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}", true)]
	public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
	{
		// The method is an iterator, so the BasedOnSDT and parent checks at its end run each time
		// the sequence is enumerated, not once when the node is created.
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

			// Only an SDT-based section may hold SDT field nodes and nested attributes sections;
			// such nested sections reach this node's SDT through GetLevelSDT.
			if (this.BasedOnSDT != null)
			{
				yield return typeof(SDTVariableNode);
				yield return typeof(AttributesNode);
			}
			else if ((this.Parent != null) && 
				(this.Parent.Parent is FreeStyleGridNode) && 
				((this.Parent.Parent as FreeStyleGridNode).GridSDT != null))
				yield return typeof(SDTVariableNode);
		}

		public override string InternalCaption 
		{
			get
			{
				// Under a grid or multiple selection node the section is captioned "Summary", the
				// same parents for which GetDefaultValue aligns it right.
				if ((this.Parent is BaseGridNode) || 
					(this.Parent is MultipleSelectionNode))
					return "Summary";

				return base.InternalCaption;
			}
		}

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

		// An empty Title drops the title row from GetWebForm, hides IconImage, Collapsible and
		// StartCollapsed, and switches the SectionClass default.
		[DefaultValue("")]
		[NodePropertyDefinition]
		public string Title
		{
			get
			{
				return this.GetPropertyValue<string>("Title");
			}
			set
			{
				this.SetPropertyValue("Title", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("Title")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(global::Jalnora.Genexus.Common.Objects.Image))]
		[Description("Icon")]
		public KBObjectReference IconImage
		{
			get
			{
				return this.GetPropertyValue<KBObjectReference>("IconImage");
			}
			set
			{
				this.SetPropertyValue("IconImage", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("Title")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool Collapsible
		{
			get
			{
				return this.GetPropertyValue<bool>("Collapsible");
			}
			set
			{
				this.SetPropertyValue("Collapsible", value);
			}
		}

		// StartCollapsed is only shown when Title is non-empty and Collapsible is true, as the
		// IsVisibleProperty switch enforces.
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool StartCollapsed
		{
			get
			{
				return this.GetPropertyValue<bool>("StartCollapsed");
			}
			set
			{
				this.SetPropertyValue("StartCollapsed", value);
			}
		}

		// Names the slot in the layout definition that this section fills; when it is empty,
		// DescriptionsLayout defaults from designer settings instead of the layout object.
		[DefaultValue("")]
		[NodePropertyDefinition]
		[ReadOnly(true)]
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

		// Accepts only Left or Top; its default depends on LayoutSlotName, see
		// GetDescriptionsLayoutFromLayoutObject.
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(Values = "{Left;Top}")]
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

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public AlignEnum Align
		{
			get
			{
				return this.GetPropertyValue<AlignEnum>("Align");
			}
			set
			{
				this.SetPropertyValue("Align", value);
			}
		}

		[BaseDesignerNodeDefaultValueResolver("Title")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		public ClassType SectionClass
		{
			get
			{
				// The getter goes through GetClassType, not GetPropertyValue, so the value can
				// differ from what was stored with SetPropertyValue.
				return GetClassType(this, "SectionClass");
			}
			set
			{
				this.SetPropertyValue("SectionClass", value);
			}
		}

		[Category("SDT")]
		[KBObjectReferenceSettings(typeof(global::Jalnora.Genexus.Common.Objects.SDT))]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BasedOnSDT
		{
			get
			{
				return this.GetPropertyValue<KBObjectReference>("BasedOnSDT");
			}
			set
			{
				this.SetPropertyValue("BasedOnSDT", value);
			}
		}

		// Yields null when no SDT is referenced or when the reference does not resolve to an SDT
		// in the model.
		public SDT BasedOnSdtObject
		{
			get 
			{
				return this.BasedOnSDT?.GetKBObject(FormDesignerPart.Model) as SDT;
			}
		}

		[Category("SDT")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string BasedOnSDTLevel
		{
			get
			{
				return this.GetPropertyValue<string>("BasedOnSDTLevel");
			}
			set
			{
				this.SetPropertyValue("BasedOnSDTLevel", value);
			}
		}
		
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get
			{ 
				return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				this.SetPropertyValue("ResponsiveSizes", value);
			}
		}

		#endregion

		// Each branch casts RootElement to WebFormNode and reads its generator. Example: on the
		// responsive generator with Title "Customer" and Collapsible false, Collapsible and
		// IconImage are visible and StartCollapsed is hidden.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				// Align only affects the classic table that GetWebForm builds, so it is shown only
				// for that generator.
				case "Align":
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.FormGenerator);
				case "StartCollapsed":
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.FormGeneratorResponsive)
						return false;
					if (String.IsNullOrEmpty(this.Title))
						return false;
					return Collapsible;
				case "IconImage":
				case "Collapsible":
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.FormGeneratorResponsive)
						return false;
					return !String.IsNullOrEmpty(this.Title);
				case "SectionClass":
				case "ResponsiveSizes":
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.FormGeneratorResponsive);
				// Inside a free-style section the SDT properties stay hidden until BasedOnSDT has
				// been set some other way; everywhere else they are always shown.
				case "BasedOnSDT":
				case "BasedOnSDTLevel":
					if (Parent is FreeStyleSectionNode)
						return (this.BasedOnSDT != null);
					return true;
				default:
					return true;
			}
		}

		#region INodeGetDefaultValue

		// Returns true only when a default was produced; a property with no case here throws, so
		// each property with a default resolver attribute needs a matching case.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				// The default class comes from one of two settings entries, chosen by whether
				// Title is empty.
				case "SectionClass":
					if (!String.IsNullOrEmpty(this.Title))
						value = new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
					else
						value = new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
					break;
				// Right alignment for grid and multiple selection parents matches the "Summary"
				// caption those parents give; every other parent gets Left.
				case "Align":
					if (this.Parent is BaseGridNode)
						value = AlignEnum.Right;
					else if (this.Parent is MultipleSelectionNode)
						value = AlignEnum.Right;
					else
						value = AlignEnum.Left;
					break;
				// With no layout slot, the designer-wide setting applies; with a slot, the layout
				// definition's own default applies.
				case "DescriptionsLayout":
					if (String.IsNullOrEmpty(this.LayoutSlotName))
						value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DescriptionsLayout;
					else
						value = this.GetDescriptionsLayoutFromLayoutObject();
					break;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			return (value != null);
		}

		private string GetDescriptionsLayoutFromLayoutObject()
		{
			// Searches the UI elements of the nearest LayoutContentNode ancestor for the
			// attributes slot whose InternalName equals LayoutSlotName.
			LayoutDefinitionAttributesNode atts = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(node => node.InternalName == LayoutSlotName);

			// If no slot has that name, the method falls back to "Top" rather than returning null,
			// so GetDefaultValue still reports a default.
			if (atts == null)
				return "Top";

			return atts.DefaultDescriptionsLayout;
		}
		#endregion

		#region IWebFormGenerator

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		// Builds the classic markup as one table with an optional title row and one row holding
		// the content that WebFormHelper generates.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> tableAtts = new Dictionary<string, object>();

			// Left alignment adds no align attribute, so the table keeps its default alignment.
			if (this.Align == AttributesNode.AlignEnum.Center)
				tableAtts.Add("align", "center");
			else if (this.Align == AttributesNode.AlignEnum.Right)
				tableAtts.Add("align", "right");

			sb.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, tableAtts));

			if (!string.IsNullOrEmpty(this.Title))
			{
				sb.Append("<TR><TD>");
				sb.Append(WebForm.TextBlock((string)this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", this.Title));
				sb.Append("</TD></TR>");
			}

			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append("</TD></TR>");

			sb.Append(WebForm.EndTable());

			return sb.ToString();
		}
		#endregion

		#region IAbstractWebFormGenerator

		// Builds the responsive markup, with the content placed between the card start and card
		// end that the helper writes.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);
			string controlName = (string)this.GetControlNameFromId("AttributesContainerTable");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, "LanviRaTable_TabularContentContainer", this.ResponsiveSizes, this, ref sb, webFormPart);
			CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
			return sb.ToString();
		}
		#endregion

		#region ICardComponent members

		// These accessors turn the ControlDef ids into generated names, so code that receives this
		// node as an ICardComponent can address its controls without knowing the name templates.
		public string ControlResponsiveTable_ContainerNode()
		{
			return (string)this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		public string ControlTitleCell()
		{
			return (string)this.GetControlNameFromId("TitleCell");
		}

		public string ControlTitleContainerTable()
		{
			return (string)this.GetControlNameFromId("TitleContainerTable");
		}

		public string ControlIcon()
		{
			return (string)this.GetControlNameFromId("Icon");
		}

		public string ControlTitleTextBlock()
		{
			return (string)this.GetControlNameFromId("TitleTextblock");
		}

		public string ControlCollapsibleImageContainer()
		{
			return (string)this.GetControlNameFromId("CollapsibleImageContainer");
		}

		public string ControlCollapsibleImage()
		{
			return (string)this.GetControlNameFromId("CollapsibleImage");
		}

		public string ControlAttributesContainerTable()
		{
			return (string)this.GetControlNameFromId("AttributesContainerTable");
		}

		public string EventToggleSubroutine()
		{
			return (string)this.GetEventNameFromId("ToggleSubroutine");
		}

		#region ThemeClasses

		// The open and collapsed images, icon class and collapsed class come from designer-wide
		// settings; only the component class comes from this node's SectionClass.
		public KBObjectReference GetCollapsibleOpenImage()
		{
			return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesOpenImage;
		}

		public KBObjectReference GetCollapsibleCollapsedImage()
		{
			return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedImage;
		}

		public string GetIconThemeClass()
		{
			return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesNodeIconClass;
		}

		public string GetCollapsedContainerThemeClass()
		{
			return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedClass;
		}

		public string GetComponentThemeClass()
		{
			return SectionClass.ToString();
		}
		#endregion
		#endregion

		#region IDynamicLayoutContentNode members

		// Fills the layout slot with this section's responsive markup: the generated form is
		// parsed, its root element is stripped, and its inner XML goes into each node matched by
		// the slot's XPath.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			XmlDocument webformXml = new XmlDocument();
			webformXml.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			string innerXml = webformXml.DocumentElement.InnerXml;

			// The slot is found by matching InternalName to LayoutSlotName, the same lookup the
			// next two methods use.
			LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

			foreach (XmlNode itNode in xml.SelectNodes(atts.AttributesTableXpathSearchExpression))
			{
				// Each matched node is renamed to this section's container control before its
				// content is replaced, so a slot that matches several nodes gets the same control
				// name and content in each.
				WebLayoutHelper.SetProperty(itNode, "controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				itNode.InnerXml = innerXml;
			}
		}

		// Does the same as ApplyTransformation for the HTML form, but uses the classic GetWebForm
		// markup, the HTML XPath and the "id" property.
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			XmlDocument webformXml = new XmlDocument();
			webformXml.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			string innerXml = webformXml.DocumentElement.InnerXml;

			var atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

			foreach (XmlNode itNode in htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(itNode, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				itNode.InnerXml = innerXml;
			}
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			var atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			// Maps the slot's "Action" control name to this section's container control,
			// overwriting any earlier entry for that key.
			controlNameMap[atts.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		#endregion
		#region IVariablesGenerator

		// Yields one variable typed as the referenced SDT and bound to the "SDTVariable" id when
		// BasedOnSDT is set; otherwise it yields nothing.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			if (BasedOnSDT != null)
			{
				Variable varBasedOnSDT = new Variable(varsPart);
				varBasedOnSDT.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT, eDBType.GX_SDT));
				yield return new FormVariable(varBasedOnSDT, "SDTVariable");
			}
		}
		#endregion

		#region IMethodsGenerator

		#region LoadSDT
		// Returns null unless both an SDT and a level are set; otherwise it returns only a comment
		// line naming the SDT variable, built from the "{InternalName}_SDT" template.
		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			if (this.BasedOnSDT == null || String.IsNullOrEmpty(BasedOnSDTLevel))
				return null;

			return String.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
		}

		// Generated methods of this node take no parameters, and any parameters the user added are
		// not kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion

		#region ToggleSection
		[BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
		public string GenerateToggleSubroutineCode()
		{
			// Toggle, initialization and click code all come from CardComponentGeneratorHelper,
			// which gets this node as its ICardComponent together with the designer part.
			return CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, FormDesignerPart);
		}
		#endregion

		public void AppendInitializationCode(StringBuilder sb)
		{
			CardComponentGeneratorHelper.AppendInitializationCode(sb, this, FormDesignerPart);
		}

		#region TitleClick & CollapsibleImageClick

		// Both the title click and the collapse image click are produced by this single method, so
		// both controls toggle the section the same way.
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		[BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
		public string GenerateTitleClickEvent()
		{
			return CardComponentGeneratorHelper.GenerateTitleClickEvent(this, FormDesignerPart);
		}
		#endregion
		#endregion

		#region Internal functions
		internal string BasedOnSDTVariableName()
		{
			return (string)this.GetVariableNameFromId("SDTVariable");
		}

		// Resolves the SDT expression that child fields read. A section with its own SDT and level
		// returns its own variable; otherwise the nearest SDT ancestor decides: a grid returns its
		// main SDT, and an attributes section recurses, so the call climbs until an ancestor
		// answers or throws.
		internal string GetLevelSDT()
		{
			if (this.BasedOnSDT != null && !String.IsNullOrEmpty(this.BasedOnSDTLevel))
				return this.BasedOnSDTVariableName();

			BaseDesignerNode node = CommonHelpers.GetParentSDTNode(this) as BaseDesignerNode;

			if (node is BaseGridNode)
				return ((BaseGridNode)node).GetMainSDT();
			else if (node is AttributesNode)
				return ((AttributesNode)node).GetLevelSDT();
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, BasedOnSDTLevel)));
		}
		#endregion

		public override int GetHelpPageId()
		{
			// A section inside a grid gets a different help page than one placed anywhere else.
			if (this.Parent is BaseGridNode)
				return 20003;

			return 19925;
		}

		// Adds one child per candidate in list order, so an empty list adds nothing. An SDT-based
		// section adds SDT field nodes keyed by candidate name; otherwise useAttributes chooses
		// between attribute nodes and variable nodes. Each child takes its Visible flag from
		// VisibleDefault.
		public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			foreach (AbstractAttribute candidate in candidateAttributes)
			{
				if (this.BasedOnSDT == null)
				{
					if (useAttributes)
					{
						AttributeNode attributeNode = new AttributeNode(this, this.FormDesignerPart);
						// Attribute children refer to the candidate's underlying object by key,
						// while variable children copy BasedOn directly.
						attributeNode.Attribute = new KBObjectReference(candidate.BasedOn.ObjKey);
						attributeNode.Visible = candidate.VisibleDefault;
						this.AddNewChild(attributeNode);
					}
					else
					{
						VariableNode variableNode = new VariableNode(this, this.FormDesignerPart);
						variableNode.BasedOn = candidate.BasedOn;
						variableNode.Visible = candidate.VisibleDefault;
						this.AddNewChild(variableNode);
					}
				}
				else
				{
					SDTVariableNode sdtVariableNode = new SDTVariableNode(this, this.FormDesignerPart);
					sdtVariableNode.Field = candidate.Name;
					sdtVariableNode.Visible = candidate.VisibleDefault;
					this.AddNewChild(sdtVariableNode);
				}
			}
		}
	}
}
