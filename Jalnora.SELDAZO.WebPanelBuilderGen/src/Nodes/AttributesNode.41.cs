/*
 * Defines the designer node for a section of attributes, variables and other form elements in a
 * web panel, with an optional title, icon and collapsing. Settings live in the node's property
 * bag, keyed by strings equal to the property names. Defaults and visibility are chosen from the
 * web form generator, the parent node and the designer settings. For the classic generator
 * GetWebForm renders an HTML table. For the responsive one GetAbstractWebForm renders markup
 * through CardComponentGeneratorHelper. The two ApplyTransformation methods parse that output and
 * place it into a layout object's XML at the slot named by LayoutSlotName. When BasedOnSDT is set,
 * the node also gives an SDT collection variable, and new children are built as SDT field nodes.
 */
using System;
using System.Linq;
using System.Xml;
using System.Text;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;

using LanviRa.Resources;
using LanviRa.Utils;

using Jalnora.Common.Properties;
using Jalnora.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The name templates fill in {InternalName}, so a node named "Customer" gets the title text
	// block "TextBlock_Attributes_Customer", the variable "Customer_SDT" and the event
	// "TextBlock_Attributes_Customer.Click". The TitleClick event template repeats the
	// TitleTextblock control name, so the two templates must be changed together.
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Title")]
	[ControlDef("CollapsibleImage", ControlType_Enum.Control, ControlVisibilityType_Enum.AlwaysInHtmlMarkup, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.AlwaysInHtmlMarkup, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.Control, ControlVisibilityType_Enum.AlwaysInHtmlMarkup, "Icon_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Control, ControlVisibilityType_Enum.AlwaysInHtmlMarkup, "TitleCell_Attributes_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Container, ControlVisibilityType_Enum.AlwaysInHtmlMarkup, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("AttributesContainerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.AlwaysInHtmlMarkup, "AttributesContainerTable_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.AlwaysInHtmlMarkup, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.AlwaysInHtmlMarkup, "TextBlock_Attributes_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.AlwaysInHtmlMarkup, "{InternalName}_SDT", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Implementation, MethodVisibilityType_Enum.AlwaysInHtmlMarkup, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.AlwaysInHtmlMarkup, "TextBlock_Attributes_{InternalName}.Click", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.AlwaysInHtmlMarkup, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("UserSDTLoad", MethodType_Enum.Implementation, MethodVisibilityType_Enum.User, "'U_LoadSDT({InternalName})'", true)]
	public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator,
		IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
	{
		#region supported descriptor types
		// The first twenty types are always allowed. SDT field nodes and nested attribute sections
		// are added only when this section is based on an SDT. Without its own SDT, the section
		// still allows SDT field nodes when its grandparent is a FreeStyleGridNode whose GridSDT
		// is set.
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
			if (BasedOnSDT != null)
			{
				yield return typeof(SDTVariableNode);
				yield return typeof(AttributesNode);
			}
			else if (Parent != null && Parent.Parent != null &&
				Parent.Parent is FreeStyleGridNode &&
				(Parent.Parent as FreeStyleGridNode).GridSDT != null)
			{
				yield return typeof(SDTVariableNode);
			}
			yield break;
		}
		#endregion

		#region overriden properties
		public override string InternalCaption
		{
			get
			{
				// Inside a grid or a multiple selection node, the caption is the fixed word
				// "Summary" instead of the base caption.
				if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
					return "Summary";
				return base.InternalCaption;
			}
		}
		#endregion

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

		#region properties
		// Several visibility and default resolvers below are keyed on "Title", so a change to
		// Title re-evaluates IconImage, Collapsible, StartCollapsed and the default of
		// SectionClass.
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		[NodePropertyDefinition]
		[Description("Icon")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [BaseDesignerNodeVisibleResolver("Title")]
        public KBObjectReference IconImage
		{
			get { return GetPropertyValue<KBObjectReference>("IconImage"); }
			set { SetPropertyValue("IconImage", value); }
		}
		
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title")]
		public bool Collapsible
		{
			get { return GetPropertyValue<bool>("Collapsible"); }
			set { SetPropertyValue("Collapsible", value); }
		}
		
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		// Read-only here. It must equal the InternalName of a LayoutDefinitionAttributesNode in
		// the layout definition. When it is empty, DescriptionsLayout takes its default from the
		// designer settings instead of the layout object.
		[NodePropertyDefinition]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public AlignEnum	Align
		{
			get { return GetPropertyValue<AlignEnum>("Align"); }
			set { SetPropertyValue("Align", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Title")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ClassType SectionClass
		{
			// The getter reads through GetClassType rather than straight from the bag, while the
			// setter stores the value directly.
			get { return GetClassType(this, "SectionClass"); }
			set { SetPropertyValue("SectionClass", value); }
		}

		[NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDT))]
		[Category("SDT")]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { SetPropertyValue("BasedOnSDT", value); }
		}

		// Resolves the reference against the part's model. The result is null when no SDT is
		// referenced or when the resolved object is not an SDT, because of the "as" cast.
		public SDT BasedOnSdtObject
		{
			get 
			{
				KBObjectReference objRef = this.BasedOnSDT;
				return (objRef != null ? objRef.GetKBObject(this.FormDesignerPart.Model) : null) as SDT;
			}
		}

        [NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("SDT")]
		public string BasedOnSDTLevel
		{
			get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
			set { SetPropertyValue("BasedOnSDTLevel", value); }
		}

		[NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
        #endregion

        // Align shows only under the classic generator. Collapsible and IconImage need the
        // responsive generator and a non-empty Title, and StartCollapsed also needs Collapsible.
        // Both SDT properties are hidden under a FreeStyleSectionNode unless BasedOnSDT is already
        // set. Any property not listed is visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Align":
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic);
				case "Collapsible":
				case "IconImage":
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WorkWithWebResponsive)
						return false;
					return (!string.IsNullOrEmpty(Title));
				case "StartCollapsed":
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WorkWithWebResponsive)
						return false;
					return (!string.IsNullOrEmpty(Title) && Collapsible);
				case "BasedOnSDT":
                case "BasedOnSDTLevel":
					if (this.Parent is FreeStyleSectionNode)
						return (BasedOnSDT != null);
					return true;
                case "ResponsiveSizes":
                case "SectionClass":
                    return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithWebResponsive);
			}
			return true;
		}

		// Returns true only when a non-null default was produced. A property that reaches the
		// default branch throws, so each property marked with a default resolver needs a case
		// here.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "SectionClass":
                    // The default class depends on Title: with Title "Details" the with-title
                    // class is chosen, with an empty Title the without-title class. The chosen
                    // name is then wrapped in a ClassType for the model.
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass;
					if (!string.IsNullOrEmpty(Title))
					{
                        value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass;
					}
					value = new ClassType(FormDesignerPart.Model, (string)value);
					break;
				case "DescriptionsLayout":
					// A section outside a layout object takes the designer-wide setting. A section
					// inside one takes the default declared by its slot.
					if(string.IsNullOrEmpty(LayoutSlotName))
					{
						WebPanelDesignerSettings settings = (this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.DescriptionsLayout;
						break;
					}
					value = GetDescriptionsLayoutFromLayoutObject();
					break;
				case "Align":
					value = AlignEnum.Left;
					// Sections inside grids or multiple selection nodes default to right
					// alignment, all others to left.
					if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
						value = AlignEnum.Right;
					break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
				default:
					value = null;
					throw new WebPanelDesignerException(
						string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return value != null;
		}

		// Searches the enclosing LayoutContentNode's layout definition for the attributes slot
		// with this node's LayoutSlotName. It falls back to "Top" when no slot matches.
		private string GetDescriptionsLayoutFromLayoutObject()
		{
			LayoutDefinitionAttributesNode attsLayout =
				this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>()
				.FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);
			if (attsLayout == null)
				return "Top";
			return attsLayout.DefaultDescriptionsLayout;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		// Builds the classic markup: an outer table, an optional title row, then one row holding
		// the section's content. Left alignment adds no align attribute.
		// ApplyTransformationToHtmlForm parses this string as XML, so it must stay well-formed
		// with a single root element.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> atributes;

			string labelText = null;

			atributes = new Dictionary<string, object>();
			if (this.Align == AlignEnum.Center)
				atributes.Add("align", "center");
			else if (this.Align == AlignEnum.Right)
				atributes.Add("align", "right");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, string.Empty, null, null, atributes));

			// The title row and its text block are emitted only when Title is non-empty.
			if (!string.IsNullOrEmpty(this.Title))
			{
				sb.Append("<TR><TD>");
				labelText = Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", this.Title);
				sb.Append(labelText);
				sb.Append("</TD></TR>");
			}

			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append("</TD></TR>");

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

			return (sb.ToString());
		}

		// Builds the responsive markup between the helper's start and end fragments. The container
		// table's control name is added to the root node's NonDeletableTables on every call,
		// before the content is generated.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			string tableControl;
			CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);
			tableControl = this.GetControlNameFromId("AttributesContainerTable");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableControl);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(tableControl, "LanviRaTable_TabularContentContainer", this.ResponsiveSizes, this, ref sb, webFormPart);
			CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
			return (sb.ToString());
		}

		#region IWebFormGenerator Members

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
		#endregion

		#region IAbstractWebFormGenerator Members
		public string EventToggleSubroutine()
		{
			return this.GetEventNameFromId("ToggleSubroutine");
		}
		
		public KBObjectReference GetCollapsibleOpenImage()
		{
			return (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesOpenImage);
		}
		
		public KBObjectReference GetCollapsibleCollapsedImage()
		{
			return (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedImage);
		}
		
		public string GetIconThemeClass()
		{
			return (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesNodeIconClass);
		}
		
		public string GetCollapsedContainerThemeClass()
		{
			return (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedClass);
		}
		
		public string GetComponentThemeClass()
		{
			return this.SectionClass.ToString();
		}
		#endregion

		#region IResponsiveWebFormLayoutGenerator Members
		// Renders the abstract form, parses it and keeps only the root element's inner XML,
		// dropping the wrapper element. Then, in every node matched by the slot's XPath, it sets
		// controlName to the responsive container name and replaces the node's contents. This
		// needs a child of layoutNode whose InternalName equals LayoutSlotName and which is a
		// LayoutDefinitionAttributesNode.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			string afterString;
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(this.GetAbstractWebForm((this.FormDesignerPart.KBObject.Parts).Get<WebFormPart>()));
				afterString = doc.DocumentElement.InnerXml;
			}

			LayoutDefinitionAttributesNode attsLayout =
				(LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

			// Each matched node gets the same inner XML string, so several matches produce
			// repeated copies of the section markup.
			foreach (XmlNode controlNode in xml.SelectNodes(attsLayout.AttributesTableXpathSearchExpression))
			{
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(controlNode, "controlName", this.ControlResponsiveTable_ContainerNode());
				controlNode.InnerXml = afterString;
			}
		}
		#endregion

		#region IHtmlFormLayoutGenerator Members
		// The HTML counterpart of ApplyTransformation. It uses the classic output from GetWebForm,
		// the slot's HTML XPath expression and the "id" property instead of "controlName". The
		// same slot lookup rules apply.
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			string afterString;
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(this.GetWebForm((this.FormDesignerPart.KBObject.Parts).Get<WebFormPart>()));
				afterString = doc.DocumentElement.InnerXml;
			}

			LayoutDefinitionAttributesNode attsLayout =
				(LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

			foreach (XmlNode controlNode in htmlForm.SelectNodes(attsLayout.AttributesTableHTMLXpathSearchExpression))
			{
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(controlNode, "id", this.ControlResponsiveTable_ContainerNode());
				controlNode.InnerXml = afterString;
			}
		}
		#endregion

		#region IWebFormLayoutSupport Members
		// Maps the slot's "Action" control name to this section's responsive container name. The
		// indexer replaces any entry already stored under that key. The variable maps are not
		// changed.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionAttributesNode attsLayout =
				(LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

			controlNameMap[attsLayout.GetControlNameFromId("Action")] = GetControlNameFromId("ResponsiveTable_ContainerNode");
		}
		#endregion

		#region IVariablesGenerator Members
		
		// Yields at most one variable: a collection typed on the referenced SDT and bound to the
		// "SDTVariable" definition, so it is named "{InternalName}_SDT". A section not based on an
		// SDT yields nothing.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			if (BasedOnSDT != null)
			{
				Variable variable = new Variable(varsPart);

				// If the reference does not resolve to an SDT, the "as" cast passes null to
				// CreateFromObject.
				variable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(
					BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT, eDBType.COLLECTION));

				yield return (new FormVariable(variable, "SDTVariable"));

			}
			yield break;
		}
		#endregion

		#region IMethodsGenerator Members

        // Emits a placeholder comment naming the SDT variable only for a section based on an SDT
        // with no level. Null is returned otherwise, both without an SDT and for a nested level.
        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			if (this.BasedOnSDT == null || !string.IsNullOrEmpty(this.BasedOnSDTLevel))
				return (null);

			return (string.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName()));
		}

        // Generated methods for this node take no parameters, and the user's own parameters are
        // not kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        [BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
		public string GenerateToggleSubroutineCode()
		{
			return (CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart));
		}

		public void AppendInitializationCode(StringBuilder sb)
		{
			CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
		}

        // The title click and the collapse image click share this implementation, so both events
        // get the same generated code.
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        [BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
        public string GenerateTitleClickEvent()
        {
            return (CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart));
        }
        #endregion

        internal string BasedOnSDTVariableName()
		{
			return (this.GetVariableNameFromId("SDTVariable"));
		}
		
		// Gives the SDT expression that fields of this section read from. A section with its own
		// SDT and no level uses its own variable. Otherwise the nearest SDT-bearing ancestor found
		// by CommonHelpers decides: a grid gives its main SDT, and an attributes section recurses.
		// Any other result throws.
		internal string GetLevelSDT()
		{
			if (this.BasedOnSDT != null && string.IsNullOrEmpty(this.BasedOnSDTLevel))
				return (this.BasedOnSDTVariableName());

			BaseDesignerNode node = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);

			if (node is BaseGridNode)
				return ((node as BaseGridNode).GetMainSDT());

			// For example, a section with BasedOnSDTLevel "Items" whose SDT ancestor is a section
			// with its own SDT and an empty level gets that ancestor's "{InternalName}_SDT"
			// variable name.
			if (node is AttributesNode)
				return ((node as AttributesNode).GetLevelSDT());
			
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, 
															  GetBasedOnSdtElementName(BasedOnSdtObject, BasedOnSDTLevel)));
		}

		// Sections directly inside a grid use a separate help page from all other sections.
		public override int GetHelpPageId()
		{
			if (this.Parent is BaseGridNode)
				return 20003;

			return 19925;
		}

		#region IDynamicLayoutContentNode Members

		// Appends one child per candidate, in list order, each taking its Visible flag from the
		// candidate's VisibleDefault. SDT-based sections get SDT field nodes named after the
		// candidate. Otherwise useAttributes chooses between attribute nodes that reference the
		// candidate's object key and variable nodes based on the same object.
		public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			foreach (AbstractAttribute attAbstract in candidateAttributes)
			{
				if (this.BasedOnSDT == null)
				{
					if (useAttributes)
					{
					  AttributeNode node = new AttributeNode(this, this.FormDesignerPart);
					  node.Attribute = new KBObjectReference(attAbstract.BasedOn.ObjKey);
					  node.Visible = attAbstract.VisibleDefault;
					  this.AddNewChild(node);
					}
                    else
                    {
                        VariableNode node = new VariableNode(this, this.FormDesignerPart);
                        node.BasedOn = attAbstract.BasedOn;
                        node.Visible = attAbstract.VisibleDefault;
                        this.AddNewChild(node);
                    }
					
				}
				else
				{
					SDTVariableNode node = new SDTVariableNode(this, this.FormDesignerPart);
					node.Field = attAbstract.Name;
					node.Visible = attAbstract.VisibleDefault;
					this.AddNewChild(node);
				}
			}
		}
		#endregion
	}
}
