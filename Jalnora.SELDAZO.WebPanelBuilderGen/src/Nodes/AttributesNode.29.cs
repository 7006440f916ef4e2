/*
 * Defines the designer node for an "Attributes" section of a web panel form. The class-level
 * attributes declare its generated controls, its SDT variable and its methods, each with a name
 * template keyed on `{InternalName}`. Its properties live in the node's property bag, and
 * `IsVisibleProperty` and `GetDefaultValue` decide, per property, whether it is visible and what
 * its default is, depending on the form's generator, the title and the parent node. Markup comes
 * from `GetWebForm` (a plain table for the Html generator) or `GetAbstractWebForm` (a card-wrapped
 * responsive table). When the node fills a layout slot, the `ApplyTransformation` methods inject
 * that markup into the layout's XML. When the section is based on an SDT, it also emits an
 * SDT-typed variable and load code, and its inferred children become SDT field nodes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PartsHelpers.HtmlForm;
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
using ControlDefAttribute = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute;
using MethodDefAttribute = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("TitleContainerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.UserCall, "TitleContainerTable_{InternalName}")]
	[ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.UserCall, "AttributesContainerTable_{InternalName}")]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.UserCall, "ResponsiveTable_MainAttributes_{InternalName}")]
	[ControlDef( "TitleCell", ControlType_Enum.Container, ControlVisibilityType_Enum.UserCall, "TitleCell_Attributes_{InternalName}" )]
	[ControlDef( "TitleTextblock", ControlType_Enum.Container, ControlVisibilityType_Enum.UserCall, "TextBlock_Attributes_{InternalName}" )]
	[ControlDef( "Icon", ControlType_Enum.Container, ControlVisibilityType_Enum.UserCall, "Icon_{InternalName}" )]
	[ControlDef( "CollapsibleImageContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.UserCall, "CollapsibleImageContainer_{InternalName}" )]
	[ControlDef( "CollapsibleImage", ControlType_Enum.Container, ControlVisibilityType_Enum.UserCall, "CollapsibleImage_{InternalName}" )]

	[VariableDef("SDTVariable", VariableVisibilityType_Enum.UserCall, "{InternalName}_SDT")]
	[MethodDef("UserSDTLoad", MethodType_Enum.NewMethod, MethodVisibilityType_Enum.Internal, "'U_LoadSDT({InternalName})'")]
	[MethodDef("ToggleSubroutine", MethodType_Enum.NewMethod, MethodVisibilityType_Enum.UserCall, "'ToggleCollapsibleSection({InternalName})'")]
	[MethodDef("TitleClick", MethodType_Enum.FromParentNode, MethodVisibilityType_Enum.UserCall, "TextBlock_Attributes_{InternalName}.Click")]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.FromParentNode, MethodVisibilityType_Enum.UserCall, "CollapsibleImage_{InternalName}.Click")]

	[NodeDefinition("Attributes", false,
		"LanviRa.Resources.Icons, Attributes",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = nameof(Title))]
	public partial class AttributesNode : BaseDesignerNode,
		IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
	{
		// Lists the child node types this section accepts; because it is an iterator, the
		// SDT-dependent tail is re-evaluated from the current property values on each enumeration.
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

			// SDT field nodes and nested Attributes sections are offered only when this section
			// has its own SDT. Inside a free-style grid whose grid has an SDT, only SDT field
			// nodes are offered, not nested sections.
			if (this.BasedOnSDT != null)
			{
				yield return typeof(SDTVariableNode);
				yield return typeof(AttributesNode);
			}
			else if (this.Parent?.Parent is FreeStyleGridNode freeStyleGrid && freeStyleGrid.GridSDT != null)
			{
				yield return typeof(SDTVariableNode);
			}
		}

		// Inside a grid or a multiple-selection node, the section is shown as "Summary" instead of
		// its normal caption.
		public override string InternalCaption
		{
			get
			{
				if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
				{
					return "Summary";
				}
				return base.InternalCaption;
			}
		}

		// Offers the same eight add-content commands on every call, as new instances each time it
		// is enumerated.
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

		// An empty Title hides IconImage, Collapsible and StartCollapsed, suppresses the title row
		// in GetWebForm, and selects the "without title" default for SectionClass.
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get { return this.GetPropertyValue<string>(nameof(Title)); }
			set { this.SetPropertyValue(nameof(Title), value); }
		}

		// The resolver attribute only links re-evaluation to Title; the actual visibility rule is
		// in IsVisibleProperty.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[Description("Icon")]
		[BaseDesignerNodeVisibleResolver(nameof(Title))]
		public KBObjectReference IconImage
		{
			get { return this.GetPropertyValue<KBObjectReference>(nameof(IconImage)); }
			set { this.SetPropertyValue(nameof(IconImage), value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver(nameof(Title))]
		public bool Collapsible
		{
			get { return this.GetPropertyValue<bool>(nameof(Collapsible)); }
			set { this.SetPropertyValue(nameof(Collapsible), value); }
		}

		// The resolver string joins two property names with a colon, so visibility is rechecked
		// when either Title or Collapsible changes.
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver(nameof(Title) + ":" + nameof(Collapsible))]
		public bool StartCollapsed
		{
			get { return this.GetPropertyValue<bool>(nameof(StartCollapsed)); }
			set { this.SetPropertyValue(nameof(StartCollapsed), value); }
		}

		// Read-only in the grid. A non-empty value means the node fills the layout slot of that
		// name, and it is the key used to find the slot definition in every layout lookup below.
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get => this.GetPropertyValue<string>(nameof(LayoutSlotName));
			set => this.SetPropertyValue(nameof(LayoutSlotName), value);
		}

		// Limited to Left or Top; while unset, its default is re-resolved through GetDefaultValue
		// whenever the parent changes.
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return this.GetPropertyValue<string>(nameof(DescriptionsLayout)); }
			set { this.SetPropertyValue(nameof(DescriptionsLayout), value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public AlignEnum Align
		{
			get { return this.GetPropertyValue<AlignEnum>(nameof(Align)); }
			set { this.SetPropertyValue(nameof(Align), value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(nameof(Title))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public ClassType SectionClass
		{
			// Read through GetClassType rather than GetPropertyValue, so an unset value can come
			// from the default that GetDefaultValue builds from Title.
			get { return (ClassType) GetClassType(this, nameof(SectionClass)); }
			set { this.SetPropertyValue(nameof(SectionClass), value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[Category("SDT")]
		public KBObjectReference BasedOnSDT
		{
			get { return this.GetPropertyValue<KBObjectReference>(nameof(BasedOnSDT)); }
			set { this.SetPropertyValue(nameof(BasedOnSDT), value); }
		}

		// Resolves the reference against the form's model; it yields null when no SDT is set or
		// when the referenced object is not an SDT.
		public SDT BasedOnSdtObject
		{
			get { return this.BasedOnSDT?.GetKBObject(this.FormDesignerPart.Model) as SDT; }
		}

		// An empty level means the section works on its own SDT variable. A non-empty level makes
		// GetLevelSDT take the SDT from an enclosing grid or section, and makes
		// GenerateLoadSDTHelperCode emit nothing.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("SDT")]
		public string BasedOnSDTLevel
		{
			get { return this.GetPropertyValue<string>(nameof(BasedOnSDTLevel)); }
			set { this.SetPropertyValue(nameof(BasedOnSDTLevel), value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return this.GetPropertyValue<ResponsiveSizes>(nameof(ResponsiveSizes)); }
			set { this.SetPropertyValue(nameof(ResponsiveSizes), value); }
		}

		// Visibility rules per property. Icon and collapse options need the Abstract generator and
		// a non-empty Title, and StartCollapsed also needs Collapsible. For example, with the
		// Abstract generator, Title "Client" and Collapsible false, IconImage and Collapsible are
		// visible but StartCollapsed is not. SectionClass and ResponsiveSizes are shown only for
		// Abstract, and Align only for Html.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case nameof(IconImage):
				case nameof(Collapsible):
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
						return false;
					return !string.IsNullOrEmpty(this.Title);
				case nameof(StartCollapsed):
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract || string.IsNullOrEmpty(this.Title))
						return false;
					return this.Collapsible;
				case nameof(SectionClass):
				case nameof(ResponsiveSizes):
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
				case nameof(Align):
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Html;
				// Directly under a free-style section, the SDT properties are hidden until an SDT
				// has been chosen; elsewhere they are always offered.
				case nameof(BasedOnSDT):
				case nameof(BasedOnSDTLevel):
					if (this.Parent is FreeStyleSectionNode)
						return this.BasedOnSDT != null;
					return true;
				default:
					return true;
			}
		}

		// Supplies defaults only for the properties listed here and reports success when the
		// computed value is non-null. Any other name throws, because only properties carrying a
		// default-value resolver are expected to arrive.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out Object value)
		{
			switch (propertyName)
			{
				// Without a layout slot, the designer-wide setting applies; with a slot, the
				// layout definition for that slot decides.
				case nameof(DescriptionsLayout):
					if (string.IsNullOrEmpty(this.LayoutSlotName))
						value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DescriptionsLayout;
					else
						value = this.GetDescriptionsLayoutFromLayoutObject();
					break;

				// Title picks between the two section classes configured in the designer settings,
				// so setting or clearing a title changes the default styling.
				case nameof(SectionClass):
					if (string.IsNullOrEmpty(Title))
					{
						value = new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
					}
					else
					{
						value = new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
					}
					break;

				case nameof(ResponsiveSizes):
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
						
				// Sections inside grids or multiple selections default to right alignment, and all
				// others to left.
				case nameof(Align):
					if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
						value = AlignEnum.Right;
					else
						value = AlignEnum.Left;
					break;

				// Throwing also keeps `value` definitely assigned on every path that reaches the
				// return.
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			return value != null;
		}

		// Walks up to the nearest LayoutContentNode and searches its layout definition's attribute
		// slots for the first one whose InternalName equals LayoutSlotName. If no slot matches,
		// "Top" is used.
		private string GetDescriptionsLayoutFromLayoutObject()
		{
			var att = ((LayoutContentNode) this.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements()
				.GetChildrenByType<LayoutDefinitionAttributesNode>()
				.FirstOrDefault(atts => (atts.InternalName == this.LayoutSlotName));

			if (att == null)
				return "Top";
			return att.DefaultDescriptionsLayout;
		}

		/// <summary>
		/// Returns the rows and the cells required for the generation of the structured name.
		/// </summary>
		/// <returns>An array of string arrays containing Rows and Cells information</returns>
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		// Builds the Html-generator markup: one table whose align attribute is set only for Center
		// or Right (Left adds none), an optional title row, then a row filled with the child
		// content. For example, Align Right and Title "Client" produce an aligned table with a
		// title row and a content row.
		public string GetWebForm(WebFormPart webFormPart)
		{
			var sb = new StringBuilder();
			string str;
			var attributes = new Dictionary<string, object>();

			if (this.Align == AlignEnum.Center)
				attributes.Add("align", "center");
			else if (this.Align == AlignEnum.Right)
				attributes.Add("align", "right");
			sb.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, attributes));

			if (!string.IsNullOrEmpty(this.Title))
			{
				sb.Append("<TR><TD>");
				// The text block's control name is resolved from the "TitleTextblock" ControlDef,
				// which ties it to the TitleClick method definition on the same name.
				str = WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", this.Title);
				sb.Append(str);
				sb.Append("</TD></TR>");
			}

			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append("</TD></TR>");

			sb.Append(WebForm.EndTable());
			return sb.ToString();
		}

		// Builds the Abstract-generator markup between the card start and end fragments from
		// CardComponentGeneratorHelper, with the children laid out responsively inside the
		// attributes container table.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			var sb = new StringBuilder();

			Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);

			// The ControlDef for this id gives the template
			// "AttributesContainerTable_{InternalName}".
			var AttributesContainerTable = this.GetControlNameFromId("AttributesContainerTable");

			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(AttributesContainerTable);

			// The container table name is recorded in the root form's NonDeletableTables before
			// generation. Each call adds it again, including the call made by ApplyTransformation.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(
				AttributesContainerTable,
				"LanviRaTable_TabularContentContainer",
				this.ResponsiveSizes,
				this,
				ref sb,
				webFormPart);


			Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);

			return sb.ToString();
		}

		// Each Control… accessor returns the generated name for one ControlDef id declared on the
		// class.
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

		// Returns the event name generated for the "ToggleSubroutine" method definition.
		public string EventToggleSubroutine()
		{
			return this.GetEventNameFromId("ToggleSubroutine");
		}

		// The images for the open and collapsed states come from the designer settings, not from
		// the node, so every collapsible section shares them.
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

		// Uses SectionClass as text, which falls back to the title-dependent default when the
		// property is unset.
		public string GetComponentThemeClass()
		{
			return this.SectionClass.ToString();
		}

		// Renders the abstract markup, parses it (LoadXml needs a single well-formed root) and
		// keeps only the root's inner XML. It then looks up the slot definition by LayoutSlotName
		// and, for every layout node its XPath selects, sets controlName to the responsive table
		// name and replaces that node's contents.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			var htmlForm = new XmlDocument();
			htmlForm.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			var htmlText = htmlForm.DocumentElement.InnerXml;
			var att = layoutNode.Children.FirstOrDefault(n => (n.InternalName == this.LayoutSlotName)) as LayoutDefinitionAttributesNode;
			var tableNodes = xml.SelectNodes(att.AttributesTableXpathSearchExpression);

			foreach (XmlNode opNode in tableNodes)
			{
				WebLayoutHelper.SetProperty(opNode, "controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				opNode.InnerXml = htmlText;
			}
		}

		// The Html-form counterpart of ApplyTransformation. It renders GetWebForm, selects nodes
		// with the slot's HTML XPath, and sets their id attribute instead of controlName.
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			var htmlFormToTransform = new XmlDocument();
			htmlFormToTransform.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			var htmlText = htmlFormToTransform.DocumentElement.InnerXml;
			var att = layoutNode.Children.FirstOrDefault(n => (n.InternalName == this.LayoutSlotName)) as LayoutDefinitionAttributesNode;
			var tableNodes = htmlForm.SelectNodes(att.AttributesTableHTMLXpathSearchExpression);

			foreach (XmlNode opNode in tableNodes)
			{
				WebLayoutHelper.SetProperty(opNode, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				opNode.InnerXml = htmlText;
			}
		}

		// Maps the slot's "Action" control name to this node's responsive table name; the indexer
		// replaces an existing entry instead of throwing on a duplicate key.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			var att = layoutNode.Children.FirstOrDefault(n => (n.InternalName == this.LayoutSlotName)) as LayoutDefinitionAttributesNode;

			controlNameMap[att.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		// Yields one variable typed with the chosen SDT, bound to the "SDTVariable" definition
		// (template "{InternalName}_SDT"), or nothing when no SDT is set.
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varsPart)
		{
			var b = this;
			if (b.BasedOnSDT != null)
			{
				var v = new Jalnora.Genexus.Common.Variable(varsPart);
				var sdt = b.BasedOnSDT.GetKBObject(b.FormDesignerPart.Model) as SDT;
				v.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.NULL));
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(v, "SDTVariable");
			}			
		}

		// Returns null (no method body) when there is no SDT or when a level is set, because then
		// the data comes from an enclosing SDT. Otherwise it returns a single comment line naming
		// the section's SDT variable.
		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			if (this.BasedOnSDT == null || !string.IsNullOrEmpty(this.BasedOnSDTLevel))
				return null;

			return string.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
		}

		// The generated methods take no parameters, and any user-entered parameters are not kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// The collapse toggle logic is delegated to the shared card-component helper, which
		// receives this node and its form part.
		[BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
		public string GenerateToggleSubroutineCode()
		{
			return CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
		}

		public void AppendInitializationCode(StringBuilder sb)
		{
			CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
		}

		// Both the title text block click and the collapse image click generate the same event
		// code.
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		[BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
		public string GenerateTitleClickEvent()
		{
			return CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
		}

		internal string BasedOnSDTVariableName()
		{
			return this.GetVariableNameFromId("SDTVariable");
		}

		// Finds the SDT expression that holds this section's fields. A section with its own
		// root-level SDT uses its own variable. Otherwise the nearest SDT-bearing parent decides:
		// a grid gives its main SDT, and a parent section recurses. For example, a nested section
		// with a level set, under a section whose SDT has an empty level, returns the parent's SDT
		// variable name. Any other parent throws an error naming the node and the SDT element.
		internal string GetLevelSDT()
		{
			if (this.BasedOnSDT != null && string.IsNullOrEmpty(this.BasedOnSDTLevel))
				return BasedOnSDTVariableName();

			var parent = (BaseDesignerNode) CommonHelpers.GetParentSDTNode(this);

			if (parent is BaseGridNode)
				return ((BaseGridNode) parent).GetMainSDT();

			if (parent is AttributesNode)
				return ((AttributesNode) parent).GetLevelSDT();

			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName,
				GetBasedOnSdtElementName(this.BasedOnSdtObject, this.BasedOnSDTLevel)));
		}

		// The help page differs only by whether the parent is a grid.
		public override int GetHelpPageId()
		{
			if (this.Parent is BaseGridNode)
				return 20003;
			return 19925;
		}

		// Adds one child per candidate, in list order, with Visible copied from the candidate's
		// default; an empty list adds nothing. An SDT-based section adds SDT field nodes by name
		// and ignores useAttributes. Otherwise the flag chooses between attribute nodes
		// referencing the candidate's base object and variable nodes based on it.
		public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			foreach (var att in candidateAttributes)
			{
				if (BasedOnSDT == null)
				{
					if (useAttributes)
					{
						var node = new AttributeNode(this, this.FormDesignerPart);
						node.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
						node.Visible = att.VisibleDefault;
						this.AddNewChild(node);
					}
					else
					{
						var node = new VariableNode(this, this.FormDesignerPart);
						node.BasedOn = att.BasedOn;
						node.Visible = att.VisibleDefault;
						this.AddNewChild(node);
					}
				}
				else
				{
					var node = new SDTVariableNode(this, this.FormDesignerPart);
					node.Field = att.Name;
					node.Visible = att.VisibleDefault;
					this.AddNewChild(node);
				}
			}
		}
	}
}
