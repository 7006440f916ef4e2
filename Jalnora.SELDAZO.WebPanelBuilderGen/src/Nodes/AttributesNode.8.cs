/*
 * Represents an attributes section in a web panel form designer and turns it into form markup. Its
 * settings live in the node's property bag. Visibility and default values for those settings
 * depend on the parent node, the root WebFormNode's WebFormGenerator, LayoutSlotName and
 * BasedOnSDT. Markup comes in two forms: GetWebForm builds a plain table with an optional title
 * row, and GetAbstractWebForm checks ComponentUserControl and wraps the content as a card
 * component. The layout methods find the layout definition slot whose InternalName equals
 * LayoutSlotName and put this node's generated XML into the nodes that slot's XPath expressions
 * match.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Extensions;
using Artech.Common.Properties;
using System.Xml;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Word, "{InternalName}_SDT", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Word, "{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Word, "TextBlock_Attributes_{InternalName}", true)]
	[ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Word, "AttributesContainerTable_{InternalName}", true)]
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[MethodDef("UserSDTLoad", MethodType_Enum.Form, MethodVisibilityType_Enum.Public, "'U_LoadSDT({InternalName})'", true)]
	public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
	{
		/// <summary>
		/// Lists the child node types the designer may add under this section. The list is the same
		/// for every section, and it only grows at the end depending on how the section is bound to
		/// an SDT.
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
			// A section bound to an SDT accepts SDT field nodes and nested attributes sections, so
			// nested levels of the SDT can have their own sections.
			if (this.BasedOnSDT != null)
			{
				yield return typeof(SDTVariableNode);
				yield return typeof(AttributesNode);
			}
			else if (this.Parent != null && this.Parent.Parent is FreeStyleGridNode && (this.Parent.Parent as FreeStyleGridNode).GridSDT != null)
			{
				yield return typeof(SDTVariableNode);
			}
		}

		/// <summary>
		/// Inside a grid or a multiple selection, the caption is always "Summary", whatever
		/// InternalName holds. Elsewhere the caption is InternalName, and the base caption is used
		/// only when the name is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				switch (this.Parent)
				{
					case BaseGridNode _:
					case MultipleSelectionNode _:
						return "Summary";
				}
				if (string.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;
				return this.InternalName;
			}
		}

		/// <summary>
		/// Unlike the other properties, this value is read and written through
		/// AttributesComponentUserControlProperty on the node's Attributes bag. GetAbstractWebForm
		/// validates it and passes its fully qualified name to the card generator.
		/// </summary>
		public Jalnora.Architecture.Common.Objects.KBObjectReference ComponentUserControl
		{
			get
			{
				return (Jalnora.Architecture.Common.Objects.KBObjectReference)AttributesComponentUserControlProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				AttributesComponentUserControlProperty.Instance.SetValue(this.Attributes, value);
			}
		}

		[DefaultValue("")]
		[NodePropertyDefinition]
		public string Title
		{
			get
			{
				return base.GetPropertyValue<string>("Title");
			}
			set
			{
				this.SetPropertyValue("Title", (object)value);
			}
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeVisibleResolver("Title")]
		[Description("Icon")]
		public KBObjectReference IconImage
		{
			get
			{
				return base.GetPropertyValue<KBObjectReference>("IconImage");
			}
			set
			{
				this.SetPropertyValue("IconImage", (object)value);
			}
		}

		[DefaultValue(false)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title")]
		public bool Collapsible
		{
			get
			{
				return base.GetPropertyValue<bool>("Collapsible");
			}
			set
			{
				this.SetPropertyValue("Collapsible", (object)value);
			}
		}

		/// <summary>
		/// The visibility resolver names both Title and Collapsible, because IsVisibleProperty
		/// shows this property only when Title is non-empty and Collapsible is true.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		public bool StartCollapsed
		{
			get
			{
				return base.GetPropertyValue<bool>("StartCollapsed");
			}
			set
			{
				this.SetPropertyValue("StartCollapsed", (object)value);
			}
		}

		[DefaultValue(true)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public bool ShowBorders
		{
			get
			{
				return base.GetPropertyValue<bool>("ShowBorders");
			}
			set
			{
				this.SetPropertyValue("ShowBorders", (object)value);
			}
		}

		/// <summary>
		/// Read-only in the property grid. When it is non-empty, it selects the layout definition
		/// slot used by the DescriptionsLayout default and by the three layout transformation
		/// methods below.
		/// </summary>
		[DefaultValue("")]
		[NodePropertyDefinition]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get
			{
				return base.GetPropertyValue<string>("LayoutSlotName");
			}
			set
			{
				this.SetPropertyValue("LayoutSlotName", (object)value);
			}
		}
		/// <summary>
		/// Allowed values are Left and Top. The default is resolved again whenever the parent
		/// changes, through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get
			{
				return base.GetPropertyValue<string>("DescriptionsLayout");
			}
			set
			{
				this.SetPropertyValue("DescriptionsLayout", (object)value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public AttributesNode.AlignEnum Align
		{
			get
			{
				return base.GetPropertyValue<AttributesNode.AlignEnum>("Align");
			}
			set
			{
				this.SetPropertyValue("Align", (object)value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public ClassType SectionClass
		{
			get
			{
				return (ClassType)BaseDesignerNode.GetClassType(this, "SectionClass");
			}
			set
			{
				this.SetPropertyValue("SectionClass", (object)value);
			}
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("SDT")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		public KBObjectReference BasedOnSDT
		{
			get
			{
				return base.GetPropertyValue<KBObjectReference>("BasedOnSDT");
			}
			set
			{
				this.SetPropertyValue("BasedOnSDT", (object)value);
			}
		}

		/// <summary>
		/// Resolves BasedOnSDT against the designer model. It returns null when there is no
		/// reference or when the object found is not an SDT.
		/// </summary>
		public SDT BasedOnSdtObject
		{
			get
			{
				return BasedOnSDT?.GetKBObject(FormDesignerPart.Model) as SDT;
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("SDT")]
		public string BasedOnSDTLevel
		{
			get
			{
				return base.GetPropertyValue<string>("BasedOnSDTLevel");
			}
			set
			{
				this.SetPropertyValue("BasedOnSDTLevel", (object)value);
			}
		}

		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				this.SetPropertyValue("ResponsiveSizes", (object)value);
			}
		}

		/// <summary>
		/// Any property not listed here is visible. The listed properties become visible or hidden
		/// depending on the parent and on the root form's WebFormGenerator.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "BasedOnSDT":
				case "BasedOnSDTLevel":
					// Under a FreeStyleSectionNode, the SDT properties appear only after
					// BasedOnSDT has already been set. Under any other parent they are always
					// shown.
					return this.Parent is FreeStyleSectionNode ? this.BasedOnSDT != null : true;
				case "IconImage":
				case "Collapsible":
					// For example, with the DefaultGeneXus generator and Title "Details",
					// IconImage and Collapsible are shown. If Title is cleared, both are hidden
					// again.
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.DefaultGeneXus && !string.IsNullOrEmpty(this.Title);
				case "StartCollapsed":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.DefaultGeneXus && !string.IsNullOrEmpty(this.Title) && this.Collapsible;
				case "ShowBorders":
				case "ResponsiveSizes":
				case "SectionClass":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.DefaultGeneXus;
				case "Align":
					// Align applies only to the Moonshot2 generator, so it is hidden for
					// DefaultGeneXus, which instead exposes ShowBorders, ResponsiveSizes and
					// SectionClass.
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Moonshot2;
			}
			return true;
		}

		/// <summary>
		/// Returns true only when a non-null default was produced. Any property name not handled
		/// here throws, so every property that declares a default value resolver must have a case
		/// in this switch.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection((object)this);
					break;
				case "Align":
					// Sections shown inside a grid or a multiple selection default to Right. All
					// other sections default to Left.
					value = (object)(this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode ? AttributesNode.AlignEnum.Right : AttributesNode.AlignEnum.Left);
					break;
				case "DescriptionsLayout":
					// A section not placed in a layout slot takes the designer-wide
					// DescriptionsLayout setting. A slotted section takes the default declared by
					// its slot in the layout definition.
					if (string.IsNullOrEmpty(this.LayoutSlotName))
					{
						WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = (object)settings.DescriptionsLayout;
					}
					else
						value = (object)this.GetDescriptionsLayoutFromLayoutObject();
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, (object)propertyName, (object)this.Path));
			}
			return value != null;
		}

		/// <summary>
		/// Searches the nearest LayoutContentNode ancestor's layout definition for the attributes
		/// slot whose InternalName equals LayoutSlotName. If no slot matches, it falls back to
		/// "Top".
		/// </summary>
		private string GetDescriptionsLayoutFromLayoutObject()
		{
			LayoutDefinitionAttributesNode definitionAttributesNode = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault<LayoutDefinitionAttributesNode>((System.Func<LayoutDefinitionAttributesNode, bool>)(atts => atts.InternalName == this.LayoutSlotName));
			if (definitionAttributesNode == null)
				return "Top";
			return definitionAttributesNode.DefaultDescriptionsLayout;
		}

		/// <summary>
		/// Hands the whole row and cell calculation to WebFormHelper, passing this node.
		/// </summary>
		public string[][] GetRowsCells()
		{
			string[][] rowsCells = WebFormHelper.GetRowsCells((object)this);
			return rowsCells;
		}

		/// <summary>
		/// Builds one table around the section. For example, with Align Right and an empty Title,
		/// the result is a table with align "right" and a single row whose cell holds the
		/// attributes. Left adds no align attribute at all.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder strBuilder = new StringBuilder();
			var attributes = new Dictionary<string, object>();
			switch (this.Align)
			{
				case AttributesNode.AlignEnum.Center:
					attributes.Add("align", "center");
					break;
				case AttributesNode.AlignEnum.Right:
					attributes.Add("align", "right");
					break;
			}
			// ApplyTransformationToHtmlForm parses this output as XML and keeps only the root's
			// inner XML, so the begin and end table calls must wrap everything appended here.
			strBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, string.Empty, null, null, attributes));
			if (!string.IsNullOrEmpty(this.Title))
			{
				strBuilder.Append("<TR><TD>");
				// The title row uses the control name declared as TitleTextblock, with the
				// TextBlock_Subtitle class and the Title text.
				strBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", this.Title));
				strBuilder.Append("</TD></TR>");
			}
			strBuilder.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection((object)this, ref strBuilder, (object)webFormPart);
			strBuilder.Append("</TD></TR>");
			strBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			return strBuilder.ToString();
		}

		/// <summary>
		/// Under the DefaultGeneXus generator, the selected component user control is validated
		/// before any markup is built. On failure, the error messages are copied to the output
		/// service and an exception stops generation. The content is then placed between the card
		/// start and end helpers.
		/// </summary>
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.DefaultGeneXus)
			{
				OutputMessages outputMessages = new OutputMessages();
				if (!Jalnora.SELDAZO.Common.PropertyDefinitions.GeneralSettingsComponentUserControlProperty.ValidateSelectedUserControl(this.ComponentUserControl, this.Model, outputMessages, new FormDesignerPosition((BaseDesignerNode)this)))
				{
					foreach (OutputError outputError in ((System.Collections.IEnumerable)outputMessages).OfType<OutputError>())
						Jalnora.Architecture.Common.Services.CommonServices.Output.Add(outputError);
					throw new WebPanelDesignerException("Validation of the Component User Control Property failed");
				}
			}
			StringBuilder sb = new StringBuilder();
			// ComponentUserControl must be set at this point, because its fully qualified name is
			// taken here without a null check.
			CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, (ICardComponent)this, this.ComponentUserControl.GetFullQualifiedName(this.Model), this.Model);
			this.GetAttributesComponentContentWebForm(webFormPart, sb);
			CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
			return sb.ToString();
		}

		/// <summary>
		/// Produces the responsive table content shared by GetAbstractWebForm and
		/// ApplyTransformation. The table uses the control name declared as
		/// AttributesContainerTable, the container class and ResponsiveSizes.
		/// </summary>
		private void GetAttributesComponentContentWebForm(WebFormPart webFormPart, StringBuilder sb)
		{
			string tableName = this.GetControlNameFromId("AttributesContainerTable");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableName);
			string str = string.IsNullOrEmpty(this.SectionClass.ToString()) ? "LanviRaTable_TabularContentContainer" : "LanviRaTable_TabularContentContainer " + this.SectionClass.ToString();
			// The container class is always present; SectionClass is appended after a space only
			// when its text is non-empty, e.g. "LanviRaTable_TabularContentContainer Highlight".
			string cssClass = str;
			WebFormHelper.GenerateResponsiveAttributesInFormSection((object)tableName, (object)cssClass, (object)this.ResponsiveSizes, (object)this, ref sb, (object)webFormPart);
		}

		/// <summary>
		/// Resolves the control name declared for ResponsiveTable_ContainerNode. That name is used
		/// as the outer table in ApplyTransformation and as the id or controlName set on the
		/// matched layout nodes.
		/// </summary>
		public string ControlResponsiveTable_ContainerNode()
		{
			return this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		/// <summary>
		/// True when at least one Variable element anywhere under this node, selected with
		/// ".//Variable", is not read-only. It is false when there are no such variables.
		/// </summary>
		bool ICardComponent.ContainsEditableForm
		{
			get
			{
				return this.SelectElements<VariableNode>(".//Variable").Any<VariableNode>((System.Func<VariableNode, bool>)(v => !v.Readonly));
			}
		}

		/// <summary>
		/// Wraps the section content in a responsive table with one row and one cell, parses it,
		/// and keeps only the root's inner XML. Every node matched by the slot's
		/// AttributesTableXpathSearchExpression then gets the container control name and has its
		/// content replaced, so the matched node itself acts as the outer table.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(WebLayoutHelper.BeginResponsiveTable(null, this.ControlResponsiveTable_ContainerNode(), null));
			stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
			stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());
			this.GetAttributesComponentContentWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>(), stringBuilder);
			stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTableCell());
			stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTableRow());
			stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTable());
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(stringBuilder.ToString());
			string innerXml = xmlDocument.DocumentElement.InnerXml;
			// The slot is looked up among the direct children of the layout node by
			// LayoutSlotName. The result is cast to LayoutDefinitionAttributesNode, so the
			// matching child is expected to be an attributes slot.
			LayoutDefinitionAttributesNode definitionAttributesNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault<BaseDesignerNode>((System.Func<BaseDesignerNode, bool>)(n => n.InternalName == this.LayoutSlotName));
			foreach (XmlNode node in xml.SelectNodes(definitionAttributesNode.AttributesTableXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(node, "controlName", this.ControlResponsiveTable_ContainerNode());
				node.InnerXml = innerXml;
			}
		}

		/// <summary>
		/// The HTML counterpart of ApplyTransformation. It reuses GetWebForm's table, drops that
		/// table's root element, and sets the id attribute rather than controlName on each node
		/// matched by AttributesTableHTMLXpathSearchExpression.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			string innerXml = xmlDocument.DocumentElement.InnerXml;
			LayoutDefinitionAttributesNode definitionAttributesNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault<BaseDesignerNode>((System.Func<BaseDesignerNode, bool>)(n => n.InternalName == this.LayoutSlotName));
			foreach (XmlNode node in htmlForm.SelectNodes(definitionAttributesNode.AttributesTableHTMLXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(node, "id", this.ControlResponsiveTable_ContainerNode());
				node.InnerXml = innerXml;
			}
		}

		/// <summary>
		/// Maps the slot's "Action" control name to this node's container table name. An existing
		/// entry for that key is overwritten, and the variable maps are left unchanged.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionAttributesNode definitionAttributesNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault<BaseDesignerNode>((System.Func<BaseDesignerNode, bool>)(n => n.InternalName == this.LayoutSlotName));
			controlNameMap[definitionAttributesNode.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		/// <summary>
		/// Yields exactly one variable, tagged "SDTVariable", when BasedOnSDT is set, and nothing
		/// otherwise. The variable's custom type is built from the referenced SDT, and the tag
		/// matches the VariableDef declared on the class.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.BasedOnSDT != null)
			{
				Variable variable = new Variable(varPart);
				SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				(variable as PropertiesObject).SetPropertyValue("ATTCUSTOMTYPE", Jalnora.Genexus.Common.CustomTypes.AttCustomType.CreateFromObject((KBObject)sdt, eDBType.UNKNOWN));
				yield return new FormVariable(variable, "SDTVariable");
			}
		}

		/// <summary>
		/// Implements the UserSDTLoad method declared by MethodDef. It returns null unless the
		/// section is bound to an SDT with no level selected. Only such root-level SDT sections get
		/// the placeholder comment that names their SDT variable.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			if (this.BasedOnSDT == null || !string.IsNullOrEmpty(this.BasedOnSDTLevel))
				return (string)null;
			return string.Format("// Load content in SDT {0}", (object)this.BasedOnSDTVariableName());
		}

		/// <summary>
		/// Supplies no parameters for generated methods.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return (string)null;
		}

		/// <summary>
		/// Returns false for every method.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		public void AppendInitializationCode(StringBuilder sb)
		{
			CardComponentGeneratorHelper.AppendInitializationCode(sb, (ICardComponent)this, this.FormDesignerPart);
		}

		/// <summary>
		/// Resolves the variable name declared for SDTVariable, which is the variable produced by
		/// GetVariables.
		/// </summary>
		internal string BasedOnSDTVariableName()
		{
			return this.GetVariableNameFromId("SDTVariable");
		}

		/// <summary>
		/// Finds the SDT expression this section reads from. A root-level SDT section returns its
		/// own variable. Otherwise the nearest SDT-bound ancestor decides: a grid returns its main
		/// SDT, and an attributes section is asked recursively. For example, a nested section with
		/// a level, inside a section bound to an SDT without a level, returns the outer section's
		/// variable name.
		/// </summary>
		internal string GetLevelSDT()
		{
			if (this.BasedOnSDT != null && string.IsNullOrEmpty(this.BasedOnSDTLevel))
				return this.BasedOnSDTVariableName();
			BaseDesignerNode parentSdtNode = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);
			switch (parentSdtNode)
			{
				case BaseGridNode gridNode:
					return gridNode.GetMainSDT();
				case AttributesNode attributesNode:
					return attributesNode.GetLevelSDT();
			}
			// Reached when the nearest SDT ancestor is neither a grid nor an attributes section.
			// The exception message names this section and its SDT element.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, (object)this.InternalName, (object)BaseDesignerNode.GetBasedOnSdtElementName(this.BasedOnSdtObject, this.BasedOnSDTLevel)));
		}
		/// <summary>
		/// Sections inside any BaseGridNode point to a different help page than all other sections.
		/// </summary>
		public override int GetHelpPageId()
		{
			if (this.Parent is BaseGridNode)
				return 20003;
			return 19925;
		}
		
		/// <summary>
		/// Appends one child per candidate attribute, in list order, and copies VisibleDefault to
		/// each child's Visible. A null list adds nothing. An SDT-bound section adds SDT field
		/// nodes keyed by the attribute's name. Otherwise useAttributes chooses between an
		/// attribute reference built from BasedOn's key and a variable based on the same BasedOn.
		/// </summary>
		public void InferAttributesContentFromAttributes(List<Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null)
			{
				foreach (AbstractAttribute attribute in candidateAttributes)
				{
					if (this.BasedOnSDT == (KBObjectReference)null)
					{
						if (useAttributes)
						{
							AttributeNode newChild = new AttributeNode((BaseDesignerNode)this, this.FormDesignerPart);
							newChild.Attribute = new Jalnora.Architecture.Common.Objects.KBObjectReference(attribute.BasedOn.ObjKey);
							newChild.Visible = attribute.VisibleDefault;
							this.AddNewChild((BaseDesignerNode)newChild);
						}
						else
						{
							VariableNode newChild = new VariableNode((BaseDesignerNode)this, this.FormDesignerPart);
							newChild.BasedOn = attribute.BasedOn;
							newChild.Visible = attribute.VisibleDefault;
							this.AddNewChild((BaseDesignerNode)newChild);
						}
					}
					else
					{
						SDTVariableNode newChild = new SDTVariableNode(this, this.FormDesignerPart);
						newChild.Field = attribute.Name;
						newChild.Visible = attribute.VisibleDefault;
						this.AddNewChild((BaseDesignerNode)newChild);
					}
				}
			}
		}

		/// <summary>
		/// Offers eight commands in a fixed order: three grid commands, three attribute commands,
		/// then the SDT and multiple selection commands.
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
	}
}
