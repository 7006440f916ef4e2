/*
 * Defines the designer node for an attributes section, whose MethodDef, VariableDef and ControlDef
 * attributes declare the events, subroutines, SDT variable and controls it owns, with
 * {InternalName} filled in per instance. Its properties live in the node's property bag, and
 * IsVisibleProperty and GetDefaultValue decide what the designer shows and fills in, based on the
 * root form's generator, the parent node, Title and LayoutSlotName. Output is either a classic
 * HTML table (GetWebForm) or an abstract responsive form (GetAbstractWebForm). The layout
 * transformation methods paste one of these into the layout slot whose InternalName equals
 * LayoutSlotName. When BasedOnSDT is set, the node also contributes an SDT variable, a load stub
 * and SDT child nodes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutAttributesGenerators;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.CommandModifiers;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.GAM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Controls;
using ICardComponent = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ICardComponent;
using Artech.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Method Definition

	// Each id here ("CollapsibleImageClick", "TitleClick", "ToggleSubroutine", "UserSDTLoad") is
	// tied to generated code through a BaseDesignerNodeMethodImplementer attribute further down.
	// The last argument is the name template, and {InternalName} is replaced by this node's
	// internal name.
	[MethodDef("CollapsibleImageClick", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("TitleClick", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Public, "TextBlock_Attributes_{InternalName}.Click", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.AuxMethod, MethodVisibilityType_Enum.Public, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("UserSDTLoad", MethodType_Enum.AuxMethod, MethodVisibilityType_Enum.Private, "'U_LoadSDT({InternalName})'", true)]
	#endregion
	#region Variable Definition

	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Public, "{InternalName}_SDT", true)]
	#endregion
	#region Control Definition

	[ControlDef("TitleContainerTable", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Public, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("AttributesContainerTable", ControlType_Enum.HTMLComplexControl, ControlVisibilityType_Enum.Public, "AttributesContainerTable_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.HTMLComplexControl, ControlVisibilityType_Enum.Public, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Public, "TextBlock_Attributes_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Public, "TitleCell_Attributes_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Public, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Public, "Icon_{InternalName}", true)]
	#endregion
	#region Others
	#endregion
	/// <summary>
	/// Represents a node of type Attributes (attributes container).
	/// </summary>
	///
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties="Title")]
	public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue,
	IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands,IDynamicLayoutContentNode, ICardComponent
		{
		#region Properties

		#region Properties Categorized

		#endregion

		// Lists the node types that may be added as children. The list is built lazily, so the SDT
		// checks at the end use the values of BasedOnSDT and the grandparent at the moment the
		// caller enumerates it.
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

			// An SDT-bound section also accepts SDT field nodes and nested attribute sections,
			// which GetLevelSDT lets resolve to this section's SDT. Without its own SDT, it
			// accepts SDT fields only when its grandparent is a free-style grid with GridSDT set.
			if (BasedOnSDT != null)
			{
				yield return typeof(SDTVariableNode);
				yield return typeof(AttributesNode);
			}
			else if (Parent != null && Parent.Parent is FreeStyleGridNode && ((BaseGridNode)Parent.Parent).GridSDT != null)
			{
				yield return typeof(SDTVariableNode);
			}
		}

		public override string InternalCaption
		{
			// Inside a grid or a multiple-selection node, the section is shown as "Summary"
			// instead of its normal caption.
			get { return (Parent is BaseGridNode || Parent is MultipleSelectionNode) ? "Summary" : base.InternalCaption; }
		}

		// Commands the designer offers on this node for filling it with grids, attributes, SDTs or
		// a multiple selection.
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

		/// <summary>
		/// Gets or sets the node's Title.
		/// </summary>
		[NodePropertyDefinition, DefaultValue("")]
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

		// The visibility resolver keyed on "Title" re-evaluates IsVisibleProperty when Title
		// changes, so the icon can only be picked once a title exists.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title")]
		[Description("Icon")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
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

		[NodePropertyDefinition, DefaultValue(false)]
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

		// Depends on both Title and Collapsible. IsVisibleProperty shows it only when the title is
		// non-empty and Collapsible is true.
		[NodePropertyDefinition, DefaultValue(false)]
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

		// Read-only in the designer. When set, it names the slot in the parent layout content
		// definition that this section fills, and it drives the DescriptionsLayout default and all
		// three transformation methods.
		[NodePropertyDefinition, DefaultValue("")]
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

		// Allowed values are "Left" and "Top". The default is recomputed through GetDefaultValue
		// whenever the parent changes.
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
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

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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

		// The default is resolved again when Title changes, because GetDefaultValue picks
		// different settings classes for sections with and without a title.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Title")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ClassType SectionClass
		{
			get
			{
				// Reads through GetClassType rather than GetPropertyValue, so the value comes back
				// as a ClassType object.
				return (ClassType)GetClassType(this, "SectionClass");
			}
			set
			{
				SetPropertyValue("SectionClass", value);
			}
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("SDT")]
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

		public SDT BasedOnSdtObject
		{
			get
			{
				// Returns null when no SDT is referenced. Because of the as cast, it also returns
				// null when the referenced object is not an SDT.
				return (BasedOnSDT == null)
					? null
					: BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
			}
		}

		// Empty means the section is bound to the SDT root. GenerateLoadSDTHelperCode and
		// GetLevelSDT both branch on whether this is empty.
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

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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
		#endregion //Properties

		#region Methods
		// Decides designer visibility for each property. The icon, collapse and class settings
		// only apply to the abstract web form generator, while Align only applies to the
		// responsive one. Example: with an abstract generator, Title "Orders" and Collapsible
		// false, IconImage and Collapsible are shown but StartCollapsed is hidden.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "IconImage":
				case "Collapsible":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractWebForm && !string.IsNullOrEmpty(Title);
				case "StartCollapsed":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractWebForm && !string.IsNullOrEmpty(Title) && Collapsible;
				case "BasedOnSDT":
				case "BasedOnSDTLevel":
					// Under a free-style section the SDT binding is hidden, unless a value is
					// already set; then it stays visible.
					return !(Parent is FreeStyleSectionNode) || BasedOnSDT != null;
				case "SectionClass":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractWebForm;
				case "Align":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebForm;
				case "ResponsiveSizes":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractWebForm;
			}

			// Any property not listed is always visible.
			return true;
		}

		// Returns true only when a non-null default was produced. A property name without a case
		// here throws instead of returning false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "DescriptionsLayout":
					// Without a layout slot, the default comes from the web panel designer
					// settings. With a slot, it comes from the matching layout definition.
					if (string.IsNullOrEmpty(LayoutSlotName)) value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).DescriptionsLayout;
					else value = GetDescriptionsLayoutFromLayoutObject();
					break;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "SectionClass":
					value = string.IsNullOrEmpty(Title)
						? new ClassType(FormDesignerPart.Model, ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesSectionWithoutTitleDefaultClass)
						: new ClassType(FormDesignerPart.Model, ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesSectionWithTitleDefaultClass);
					break;
				case "Align":
					// Summaries inside a multiple selection or a grid align right, and every other
					// section aligns left.
					if (Parent is MultipleSelectionNode)
					{
						value = AlignEnum.Right;
					}
					else if (Parent is BaseGridNode)
					{
						value = AlignEnum.Right;
					}
					else
					{
						value = AlignEnum.Left;
					}
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			// Reachable with a null value when the settings or helper return null, which makes the
			// caller treat the default as unresolved.
			if (value != null)
				return true;
			return false;
		}

		// Looks up the nearest LayoutContentNode ancestor and takes its first
		// LayoutDefinitionAttributesNode whose InternalName equals LayoutSlotName. If none
		// matches, it falls back to "Top".
		private string GetDescriptionsLayoutFromLayoutObject()
		{
			LayoutDefinitionAttributesNode parentLayoutDefinitionAttributesNode = ((LayoutContentNode)GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements()
						.GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == LayoutSlotName);
			if (parentLayoutDefinitionAttributesNode != null)
			{
				return parentLayoutDefinitionAttributesNode.DefaultDescriptionsLayout;
			}
			return "Top";
		}

		/// <summary>
		/// Gets a two-dimensional array that contains the element names that will be used to generate the HTML controls
		/// for nodes with a single column.
		/// </summary>
		public string[][] GetRowsCells()
		{
			// Delegates to WebFormHelper, passing this section as the node whose rows and cells
			// are listed.
			return WebFormHelper.GetRowsCells(this);
		}

		// Builds a classic HTML table with an optional title row followed by one row holding the
		// generated children. Example: Align Right and an empty Title give a table with
		// align="right" and a single content row.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> attributes = new Dictionary<string, object>();

			// Left alignment adds no attribute, so the table keeps its default alignment.
			if (Align == AlignEnum.Center)
				attributes.Add("align", "center");
			else if (Align == AlignEnum.Right)
				attributes.Add("align", "right");

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, string.Empty, null, null, attributes));

			if (!string.IsNullOrEmpty(Title))
			{
				sb.Append("<TR><TD>");

				// The title text block takes its control name from the "TitleTextblock"
				// definition, and it is the same control whose Click event is declared as
				// "TitleClick".
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock((string)GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", Title));

				sb.Append("</TD></TR>");
			}

			sb.Append("<TR><TD>");

			// Appends the child controls into the same builder, between the open and close cell
			// tags written around it.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

			sb.Append("</TD></TR>");

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

			return sb.ToString();
		}

		// Builds the responsive form inside the card wrapper written by
		// CardComponentGeneratorHelper, so the start and end calls must bracket the content.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);

			string controlName = (string)this.GetControlNameFromId("AttributesContainerTable");
			(FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, "LanviRaTable_TabularContentContainer", ResponsiveSizes, this, ref sb, webFormPart);

			Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);

			return sb.ToString();
		}

		public string ControlResponsiveTable_ContainerNode()
		{
			return (string)GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		public string ControlTitleCell()
		{
			return (string)GetControlNameFromId("TitleCell");
		}

		public string ControlTitleContainerTable()
		{
			return (string)GetControlNameFromId("TitleContainerTable");
		}

		public string ControlIcon()
		{
			return (string)GetControlNameFromId("Icon");
		}

		public string ControlTitleTextBlock()
		{
			return (string)GetControlNameFromId("TitleTextblock");
		}

		public string ControlCollapsibleImageContainer()
		{
			return (string)GetControlNameFromId("CollapsibleImageContainer");
		}

		public string ControlCollapsibleImage()
		{
			return (string)GetControlNameFromId("CollapsibleImage");
		}

		public string ControlAttributesContainerTable()
		{
			return (string)GetControlNameFromId("AttributesContainerTable");
		}

		public string EventToggleSubroutine()
		{
			return (string)GetEventNameFromId("ToggleSubroutine");
		}

		public KBObjectReference GetCollapsibleOpenImage()
		{
			return (KBObjectReference)(((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesOpenImage);
		}

		public KBObjectReference GetCollapsibleCollapsedImage()
		{
			return (KBObjectReference)(((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesCollapsedImage);
		}

		public string GetIconThemeClass()
		{
			return (string)(((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesNodeIconClass);
		}

		public string GetCollapsedContainerThemeClass()
		{
			return (string)(((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesCollapsedClass);
		}

		public string GetComponentThemeClass()
		{
			return SectionClass.ToString();
		}

		// Renders the abstract form, parses it as XML and keeps only the root element's inner XML,
		// dropping the wrapper element. Every layout element matched by the slot's XPath then gets
		// this node's container control name and the rendered content in place of its own.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			string contentSection = null;

			XmlDocument doc = new XmlDocument();
			// LoadXml requires the generated form to be well-formed XML and throws XmlException
			// otherwise.
			doc.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			contentSection = doc.DocumentElement.InnerXml;

			// Expects a child of the layout definition whose InternalName equals LayoutSlotName
			// and which is an attributes slot. The XPath in the next step is read from it.
			LayoutDefinitionAttributesNode parentLayoutDefinitionAttributesNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionAttributesNode;

			foreach (XmlNode td in xml.SelectNodes(parentLayoutDefinitionAttributesNode.AttributesTableXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(td, "controlName", (string)this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				td.InnerXml = contentSection;
			}
		}

		// HTML counterpart of ApplyTransformation. It renders the classic table form and writes
		// the container name into the id attribute of each matched table instead of controlName.
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			string contentSection = null;

			LayoutDefinitionAttributesNode parentLayoutDefinitionAttributesNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionAttributesNode;

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			contentSection = doc.DocumentElement.InnerXml;

			foreach (XmlNode table in htmlForm.SelectNodes(parentLayoutDefinitionAttributesNode.AttributesTableHTMLXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(table, "id", (string)this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				table.InnerXml = contentSection;
			}
		}

		// Maps the slot's "Action" control name to this node's responsive container name.
		// Assigning through the indexer overwrites any earlier entry with the same key.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionAttributesNode parentLayoutDefinitionAttributesNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionAttributesNode;
			controlNameMap[parentLayoutDefinitionAttributesNode.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		#region IVariablesGenerator Members

		/*
		 * Gets the names and types of the variables used by the node. It is
		 * used to generate the Variables section in the object's source code.
		 */
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			// Yields exactly one variable when the section is bound to an SDT, and none otherwise.
			// The variable is typed as that SDT and registered under the "SDTVariable" id, whose
			// template names it {InternalName}_SDT.
			if (BasedOnSDT != null)
			{
				Variable variable = new Variable(varsPart);
				SDT sdt = BasedOnSdtObject;
				variable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
				yield return new FormVariable(variable, "SDTVariable");
			}
		}

		#endregion

		#region INodeMethodsBuilder Members

		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			// The load stub is generated only for sections bound to the SDT root. Sections with a
			// level, or with no SDT, return null.
			if (BasedOnSDT == null || !string.IsNullOrEmpty(BasedOnSDTLevel))
				return null;

			return string.Format("// Load content in SDT {0}", BasedOnSDTVariableName());
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// Generated methods of this node declare no parameters.
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// Parameters typed by the user on generated methods are not kept.
			return false;
		}

		[BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
		public string GenerateToggleSubroutineCode()
		{
			// Shares the toggle subroutine generator with other card components, passing this node
			// and its designer part.
			return Helpers.CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, FormDesignerPart);
		}

		public void AppendInitializationCode(StringBuilder sb)
		{
			// Appends this node's card initialization code to the caller's builder through the
			// shared helper.
			Helpers.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, FormDesignerPart);
		}

		// One generator serves both the collapse image click and the title click, so both events
		// run the same code.
		[BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			return Helpers.CardComponentGeneratorHelper.GenerateTitleClickEvent(this, FormDesignerPart);
		}
		#endregion
		#endregion

		#region Others (private, protected, etc.)
		internal string BasedOnSDTVariableName()
		{
			// Resolves the generated name declared by the "SDTVariable" VariableDef.
			return (string)GetVariableNameFromId("SDTVariable");
		}

		// Finds which SDT expression the section's fields belong to. A section bound to an SDT
		// root answers with its own variable. Otherwise it asks the nearest SDT parent: a grid
		// returns its main SDT and a parent section recurses. Example: a section with
		// BasedOnSDTLevel "Items" inside a root-bound section returns the parent's
		// {InternalName}_SDT name.
		internal string GetLevelSDT()
		{
			if (BasedOnSDT != null && string.IsNullOrEmpty(BasedOnSDTLevel))
			{
				return this.BasedOnSDTVariableName();
			}

			BaseDesignerNode parent = CommonHelpers.GetParentSDTNode(this);

			if (parent is BaseGridNode)
			{
				return ((BaseGridNode)parent).GetMainSDT();
			}

			if (parent is AttributesNode)
			{
				return ((AttributesNode)parent).GetLevelSDT();
			}

			// Reached when no grid or section SDT is found above. The message names this node and
			// the SDT element it was based on.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, BasedOnSDTLevel)));
		}
		public override int GetHelpPageId()
		{
			// Grid summaries and standalone sections open different help pages.
			return (Parent is BaseGridNode) ? 20003 : 19925;
		}

		#region Inferring grid summary
		// Adds one child per candidate, in list order, and an empty list adds nothing. Unbound
		// sections get AttributeNode children when useAttributes is true, or VariableNode children
		// based on the same attribute when it is false. SDT-bound sections get SDTVariableNode
		// children keyed by the candidate's name. Each child copies the candidate's
		// VisibleDefault.
		public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			foreach (var att in candidateAttributes)
			{
				if (BasedOnSDT == null)
				{
					if (useAttributes)
					{
						AttributeNode attNode = new AttributeNode(this, FormDesignerPart);
						attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
						attNode.Visible = att.VisibleDefault;
						AddNewChild(attNode);
					}
					else
					{
						VariableNode attNode = new VariableNode(this, FormDesignerPart);
						attNode.BasedOn = att.BasedOn;
						attNode.Visible = att.VisibleDefault;
						AddNewChild(attNode);
					}
				}
				else
				{
					SDTVariableNode attNode = new SDTVariableNode(this, FormDesignerPart);
					attNode.Field = att.Name;
					attNode.Visible = att.VisibleDefault;
					AddNewChild(attNode);
				}
			}
		}
		#endregion
		#endregion
	}
}
