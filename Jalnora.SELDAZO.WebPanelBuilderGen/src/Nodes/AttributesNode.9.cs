/*
 * Defines a web panel designer node for a form section that holds attribute, variable and other
 * child nodes, and generates that section's markup. It can produce either a plain HTML table with
 * an optional title row (GetWebForm) or a responsive card container (GetAbstractWebForm). Which
 * properties are visible and what their defaults are depends on the root WebFormNode's generator
 * and on the parent node, through IsVisibleProperty and GetDefaultValue. Setting BasedOnSDT
 * changes the node's behaviour: GetVariables then adds an SDT-typed variable, SDT field children
 * and nested sections become allowed, and InferAttributesContentFromAttributes creates SDT field
 * nodes. When the section fills a layout slot, the ApplyTransformation methods copy its generated
 * markup into the matching nodes of the layout XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Xml;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Hide, "{InternalName}_SDT", true)]
	[MethodDef("UserSDTLoad", MethodType_Enum.After, MethodVisibilityType_Enum.Private, "'U_LoadSDT({InternalName})'", true)]
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Container, ControlVisibilityType_Enum.Hide, "{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hide, "TextBlock_Attributes_{InternalName}", true)]
	[ControlDef("AttributesContainerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Hide, "AttributesContainerTable_{InternalName}", true)]
	public partial class AttributesNode : BaseDesignerNode,
		IDescriptionsLayout //Needed for DescriptionsLayout property
		, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator
		, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands
		, IDynamicLayoutContentNode, ICardComponent
	{
		/// <summary>
		/// Lists the child types the designer accepts. SDTVariableNode is allowed when this section
		/// has its own SDT, or when its grandparent is a FreeStyleGridNode whose GridSDT is set. A
		/// nested AttributesNode is allowed only in the first case.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			yield return typeof(VariableNode);
			yield return typeof(AttributeNode);
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
			yield return typeof(ActionNode);
			yield return typeof(ActionGroupNode);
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
			if (this.BasedOnSDT != null)
			{
				yield return typeof(SDTVariableNode);
				yield return typeof(AttributesNode);
			}
			else if (this.Parent != null && this.Parent.Parent is FreeStyleGridNode && (this.Parent.Parent as FreeStyleGridNode).GridSDT != null)
				yield return typeof(SDTVariableNode);
		}

		/// <summary>
		/// Inside a grid or a multiple selection node the caption is always "Summary", whatever the
		/// name is. Elsewhere the node's name is used, and the base caption only when the name is
		/// empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (this.Parent is BaseGridNode)
					return "Summary";
				if (this.Parent is MultipleSelectionNode)
					return "Summary";
				if (string.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;
				return this.InternalName;
			}
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title { get { return GetPropertyValue<string>("Title"); } set { SetPropertyValue("Title", value); } }

		/// <summary>
		/// Visibility is decided in IsVisibleProperty: this property is shown only with the
		/// FreeStyle generator and a non-empty Title.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title")]
		[DefaultValue(false)]
		public bool Collapsible { get { return GetPropertyValue<bool>("Collapsible"); } set { SetPropertyValue("Collapsible", value); } }

		/// <summary>
		/// Shown only when Collapsible is also shown and set to true.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		[DefaultValue(false)]
		public bool StartCollapsed { get { return GetPropertyValue<bool>("StartCollapsed"); } set { SetPropertyValue("StartCollapsed", value); } }

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("Title")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[Description("Icon")]
		public KBObjectReference IconImage { get { return GetPropertyValue<KBObjectReference>("IconImage"); } set { SetPropertyValue("IconImage", value); } }

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue(true)]
		public bool ShowBorders { get { return GetPropertyValue<bool>("ShowBorders"); } set { SetPropertyValue("ShowBorders", value); } }

		/// <summary>
		/// When this is non-empty, the descriptions layout default and the transformation methods
		/// use the layout definition slot whose InternalName equals this value.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName { get { return GetPropertyValue<string>("LayoutSlotName"); } set { SetPropertyValue("LayoutSlotName", value); } }

		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout { get { return GetPropertyValue<string>("DescriptionsLayout"); } set { SetPropertyValue("DescriptionsLayout", value); } }

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public AlignEnum Align { get { return GetPropertyValue<AlignEnum>("Align"); } set { SetPropertyValue("Align", value); } }

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ClassType SectionClass { get { return (ClassType)GetClassType(this, "SectionClass"); } set { SetPropertyValue("SectionClass", value); } }

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("SDT")]
		public KBObjectReference BasedOnSDT { get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); } set { SetPropertyValue("BasedOnSDT", value); } }

		/// <summary>
		/// Resolves the reference against the designer part's model. It yields null when no SDT is
		/// referenced or when the object is not an SDT.
		/// </summary>
		public SDT BasedOnSdtObject { get { return BasedOnSDT?.GetKBObject(this.FormDesignerPart.Model) as SDT; } }

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("SDT")]
		public string BasedOnSDTLevel { get { return GetPropertyValue<string>("BasedOnSDTLevel"); } set { SetPropertyValue("BasedOnSDTLevel", value); } }

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes { get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); } set { this.SetPropertyValue("ResponsiveSizes", value); } }

		/// <summary>
		/// Called for each property. Names not listed here are always visible. Example: with the
		/// FreeStyle generator and an empty Title, Collapsible, StartCollapsed and IconImage are
		/// hidden, while ShowBorders, SectionClass and ResponsiveSizes stay visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Align":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML;
				case "BasedOnSDT":
				case "BasedOnSDTLevel":
					// Under a FreeStyleSectionNode the SDT properties appear only once an SDT is
					// already referenced.
					if (this.Parent is FreeStyleSectionNode)
						return BasedOnSDT != null;
					return true;
				case "StartCollapsed":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.FreeStyle && !string.IsNullOrEmpty(Title) && Collapsible;
				case "Collapsible":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.FreeStyle && !string.IsNullOrEmpty(Title);
				case "IconImage":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.FreeStyle && !string.IsNullOrEmpty(Title);
				case "ShowBorders":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.FreeStyle;
				case "SectionClass":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.FreeStyle;
				case "ResponsiveSizes":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.FreeStyle;
			}
			return true;
		}

		/// <summary>
		/// Returns true only if a value was produced. A property name without a resolver throws,
		/// and the message includes the name and the node path.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "Align":
					// Sections shown as a grid or multiple selection summary default to right
					// alignment, which matches their fixed "Summary" caption.
					if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
						value = AlignEnum.Right;
					else
						value = AlignEnum.Left;
					break;
				case "DescriptionsLayout":
					// A section outside any layout slot takes the designer-wide setting. A slotted
					// section takes the default of its slot.
					if (string.IsNullOrEmpty(this.LayoutSlotName))
					{
						Settings.WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.DescriptionsLayout;
					}
					else
						value = GetDescriptionsLayoutFromLayoutObject();
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			return value != null;
		}

		private string GetDescriptionsLayoutFromLayoutObject()
		{
			// Looks in the nearest LayoutContentNode's layout definition and takes the first
			// attributes slot whose InternalName matches LayoutSlotName.
			var layoutDefinitionAttributesNode = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == LayoutSlotName);
			// If no slot matches, the result falls back to "Top".
			if (layoutDefinitionAttributesNode == null)
				return "Top";
			return layoutDefinitionAttributesNode.DefaultDescriptionsLayout;
		}

		public string[][] GetRowsCells()
		{
			return (string[][])WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Builds a one-column table with an optional title row styled TextBlock_Subtitle, followed
		/// by one row holding the generated attributes.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> properties = new Dictionary<string, object>();
			// Left alignment adds no align attribute. Center and Right become lowercase HTML
			// values.
			if (this.Align == AlignEnum.Center)
				properties.Add("align", "center");
			else if (this.Align == AlignEnum.Right)
				properties.Add("align", "right");

			sb.Append(WebForm.BeginTable(string.Empty, string.Empty, default(int?), default(int?), properties));

			if (!string.IsNullOrEmpty(this.Title))
			{
				sb.Append("<TR><TD>");
				string textBlock = WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", this.Title);
				sb.Append(textBlock);
				sb.Append("</TD></TR>");
			}

			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append("</TD></TR>");

			sb.Append(WebForm.EndTable());
			return sb.ToString();
		}

		/// <summary>
		/// The section's content is placed between the card component's start and end fragments.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);
			GetAttributesComponentContentWebForm(webFormPart, sb);
			CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
			return sb.ToString();
		}

		private void GetAttributesComponentContentWebForm(WebFormPart webFormPart, StringBuilder sb)
		{
			// The container table name is recorded in the root node's NonDeletableTables before
			// the table is generated.
			string table = this.GetControlNameFromId("AttributesContainerTable");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(table);

			string tableClass;
			// The base container class is always kept. Any section class is appended after a
			// space, for example "LanviRaTable_TabularContentContainer MyClass".
			if (string.IsNullOrEmpty(this.SectionClass.ToString()))
				tableClass = "LanviRaTable_TabularContentContainer";
			else
				tableClass = "LanviRaTable_TabularContentContainer " + this.SectionClass.ToString();

			// The combined class string and the section's ResponsiveSizes decide the table's class
			// and cell sizing.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(table, tableClass, this.ResponsiveSizes, this, ref sb, webFormPart);
		}

		public string ControlResponsiveTable_ContainerNode()
		{
			return this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		/// <summary>
		/// Wraps the section content in a responsive table with one row and one cell, then parses
		/// it as XML. The markup must be well-formed, otherwise LoadXml throws.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			StringBuilder stb = new StringBuilder();
			stb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.ControlResponsiveTable_ContainerNode(), null));
			stb.Append(WebLayout.BeginTableRow());
			stb.Append(WebLayout.BeginTableCell());
			GetAttributesComponentContentWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>(), stb);
			stb.Append(WebLayout.EndTableCell());
			stb.Append(WebLayout.EndTableRow());
			stb.Append(WebLayout.EndTable());
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(stb.ToString());
			// Only the root's inner XML is kept, so the outer container element is dropped and the
			// matched layout node takes its place.
			string replaceText = doc.DocumentElement.InnerXml;
			// Finds the first slot child whose InternalName equals LayoutSlotName. That slot's
			// XPath selects the target nodes in the layout XML.
			var actionNodeLayoutDefinition = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			foreach (XmlNode node in xml.SelectNodes(actionNodeLayoutDefinition.AttributesTableXpathSearchExpression))
			{
				// Each matched node receives this section's container name as its controlName, and
				// its children are replaced with the generated rows.
				WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				node.InnerXml = replaceText;
			}
		}

		/// <summary>
		/// Works like ApplyTransformation but uses the HTML table from GetWebForm. It sets the
		/// matched nodes' id rather than their controlName and selects them with the slot's HTML
		/// XPath.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			string replaceText = doc.DocumentElement.InnerXml;
			var actionNodeLayoutDefinition = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			foreach (XmlNode node in htmlForm.SelectNodes(actionNodeLayoutDefinition.AttributesTableHTMLXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(node, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				node.InnerXml = replaceText;
			}
		}

		/// <summary>
		/// Maps the slot's "Action" control name to this section's container name, so that
		/// references to the slot's control resolve to this section.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			var actionNodeLayoutDefinition = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			controlNameMap[actionNodeLayoutDefinition.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		/// <summary>
		/// Yields at most one variable, and only when BasedOnSDT is set. The variable's custom type
		/// is the referenced SDT. The "SDTVariable" id matches the VariableDef on the class, whose
		/// name pattern is "{InternalName}_SDT".
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.BasedOnSDT != null)
			{
				Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);
				SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				variable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
				yield return new FormVariable(variable, "SDTVariable");
			}
		}

		/// <summary>
		/// Supplies the body of the UserSDTLoad method. Only a section bound to an SDT with no
		/// level selected gets a comment line naming its SDT variable. Otherwise the result is
		/// null.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			if (this.BasedOnSDT == null || !string.IsNullOrEmpty(this.BasedOnSDTLevel))
				return null;

			return string.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
		}

		/// <summary>
		/// The generated method declares no parameters of its own.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Parameters the user edited on the generated method are not kept.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		public void AppendInitializationCode(StringBuilder sb)
		{
			CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
		}

		internal string BasedOnSDTVariableName()
		{
			return this.GetVariableNameFromId("SDTVariable");
		}

		/// <summary>
		/// Resolves the variable expression that holds this section's SDT data. A section bound to
		/// an SDT with no level returns its own variable.
		/// </summary>
		internal string GetLevelSDT()
		{
			if (this.BasedOnSDT != null && string.IsNullOrEmpty(this.BasedOnSDTLevel))
				return this.BasedOnSDTVariableName();

			// Otherwise the nearest SDT-bearing parent supplies the value: a grid returns its main
			// SDT, and an enclosing AttributesNode is resolved recursively. Example: a nested
			// section with level "Items" inside a top-level SDT section returns the outer
			// section's variable name.
			BaseDesignerNode parentNode = CommonHelpers.GetParentSDTNode(this);
			if (parentNode is BaseGridNode)
				return (parentNode as BaseGridNode).GetMainSDT();
			if (parentNode is AttributesNode)
				return (parentNode as AttributesNode).GetLevelSDT();

			// Reached when no suitable SDT parent exists. The message names this section and its
			// SDT element.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(this.BasedOnSdtObject, this.BasedOnSDTLevel)));
		}

		/// <summary>
		/// A section used as a grid summary opens a different help page from a standalone section.
		/// </summary>
		public override int GetHelpPageId()
		{
			if (this.Parent is BaseGridNode)
				return 20003;
			return 19925;
		}

		/// <summary>
		/// Commands offered on this node in the designer, listed in the order they are yielded.
		/// </summary>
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
		/// Adds one child for each candidate, in list order, and copies each candidate's default
		/// visibility.
		/// </summary>
		public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			foreach (AbstractAttribute abstractAttribute in candidateAttributes)
			{
				// Without an SDT, useAttributes chooses between a node that references the
				// attribute's object and a variable node based on the same definition.
				if (this.BasedOnSDT == null)
				{
					if (useAttributes)
					{
						AttributeNode attributeNode = new AttributeNode(this, this.FormDesignerPart);
						attributeNode.Attribute = new KBObjectReference(abstractAttribute.BasedOn.ObjKey);
						attributeNode.Visible = abstractAttribute.VisibleDefault;
						this.AddNewChild(attributeNode);
					}
					else
					{
						VariableNode n = new VariableNode(this, this.FormDesignerPart);
						n.BasedOn = abstractAttribute.BasedOn;
						n.Visible = abstractAttribute.VisibleDefault;
						this.AddNewChild(n);
					}
				}
				else
				{
					// With an SDT, each candidate becomes an SDT field node named after the
					// candidate's Name.
					SDTVariableNode attributeNode = new SDTVariableNode(this, this.FormDesignerPart);
					attributeNode.Field = abstractAttribute.Name;
					attributeNode.Visible = abstractAttribute.VisibleDefault;
					this.AddNewChild(attributeNode);
				}
			}
		}
	}
}
