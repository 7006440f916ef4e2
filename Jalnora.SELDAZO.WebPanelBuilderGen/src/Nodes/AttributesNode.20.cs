/*
 * Defines a designer node for a section of attributes and variables in a web panel. It declares
 * which child node types the section accepts, when each property is visible and what its default
 * value is. It renders the section as classic table markup and as abstract responsive markup. It
 * also splices that markup into layout XML at the slot whose name matches LayoutSlotName. When
 * BasedOnSDT is set, the same reference decides the extra child types, adds an SDT variable and
 * emits the load-event stub, so changing it affects generation in several places at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Text;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Treeviews;

using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WinForm;
using Artech.Genexus.Common.Parts.SDPanel;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.CustomTypes;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers1;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

using LanviRa.Resources;
using Artech.Common.Framework.Commands.Base;
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Handlers;
using Message = LanviRa.Resources.Messages;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes",
		typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Dynamic, "AttributesContainerTable_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Dynamic, "{" + nameof(InternalName) + "}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Dynamic, "{InternalName}_SDT", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Dynamic, "TextBlock_Attributes_{InternalName}", true)]
	[MethodDef("UserSDTLoad", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.Dynamic, "'U_LoadSDT({InternalName})'", true)]
	public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
	{
		/// <summary>
		/// Returns an iterator, so the checks at the end are evaluated each time the list is
		/// enumerated and reflect the current BasedOnSDT and parent chain. The fixed types are
		/// always offered. A section based on an SDT also accepts SDT fields and nested attribute
		/// sections. Otherwise, a section whose grandparent is a FreeStyleGridNode with a GridSDT
		/// accepts SDT fields but not nested sections.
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
			if (BasedOnSDT != null)
			{
				yield return typeof(SDTVariableNode);
				yield return typeof(AttributesNode);
			}
			else if (Parent != null && Parent.Parent is FreeStyleGridNode freeStyleGridNode && freeStyleGridNode.GridSDT != null)
			{
				yield return typeof(SDTVariableNode);
			}
		}
		/// <summary>
		/// Inside a grid or multiple selection the caption is always "Summary", whatever the name.
		/// Elsewhere it shows InternalName, falling back to the base caption when the name is null
		/// or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
					return "Summary";
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				return InternalName;
			}
		}
		/// <summary>
		/// Creates eight new command instances on every enumeration, so callers never share command
		/// objects between calls.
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
		#region Properties

		/// <summary>
		/// Section title
		/// </summary>
		[DefaultValue("")]
		[NodePropertyDefinition]
		public string Title { get => GetPropertyValue<string>(nameof(Title)); set => SetPropertyValue(nameof(Title), value); }

		/// <summary>
		/// Section icon
		/// </summary>
		[Description("Icon")]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeVisibleResolver(nameof(Title))]
		[NodePropertyDefinition]
		public KBObjectReference IconImage { get => GetPropertyValue<KBObjectReference>(nameof(IconImage)); set => SetPropertyValue(nameof(IconImage), value); }

		/// <summary>
		/// Is the section collapsible
		/// </summary>
		[DefaultValue(false)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(Title))]
		public bool Collapsible { get => GetPropertyValue<bool>(nameof(Collapsible)); set => SetPropertyValue(nameof(Collapsible), value); }

		/// <summary>
		/// The resolver lists both Title and Collapsible, matching IsVisibleProperty, which shows
		/// this property only under the responsive generator with a non-empty title and Collapsible
		/// set to true.
		/// </summary>
		[BaseDesignerNodeVisibleResolver(nameof(Title) + ":" + nameof(Collapsible))]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool StartCollapsed { get => GetPropertyValue<bool>(nameof(StartCollapsed)); set => SetPropertyValue(nameof(StartCollapsed), value); }

		/// <summary>
		/// Controls if the section is shown with bordersor not
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool ShowBorders { get => GetPropertyValue<bool>(nameof(ShowBorders)); set => SetPropertyValue(nameof(ShowBorders), value); }

		/// <summary>
		/// Internal name of the layout slot where the section must be assigned
		/// </summary>
		[DefaultValue("")]
		[ReadOnly(true)]
		[NodePropertyDefinition]
		public string LayoutSlotName { get => GetPropertyValue<string>(nameof(LayoutSlotName)); set => SetPropertyValue(nameof(LayoutSlotName), value); }

		/// <summary>
		/// How the section title is aligned with its attributes. Available values: Left & Top
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout { get => GetPropertyValue<string>(nameof(DescriptionsLayout)); set => SetPropertyValue(nameof(DescriptionsLayout), value); }

		/// <summary>
		/// Alignment of the section
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public AlignEnum Align { get => GetPropertyValue<AlignEnum>(nameof(Align)); set => SetPropertyValue(nameof(Align), value); }

		/// <summary>
		/// Read through GetClassType rather than GetPropertyValue. Its ToString result is appended
		/// to the container table class in GetAttributesComponentContentWebForm.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public ClassType SectionClass { get => (ClassType)GetClassType(this, nameof(SectionClass)); set => SetPropertyValue(nameof(SectionClass), value); }

		#endregion

		#region SDT Properties

		/// <summary>
		/// KBObject attributes will be based on
		/// </summary>
		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("SDT")]
		[NodePropertyDefinition]
		public KBObjectReference BasedOnSDT { get => GetPropertyValue<KBObjectReference>(nameof(BasedOnSDT)); set => SetPropertyValue(nameof(BasedOnSDT), value); }

		/// <summary>
		/// Resolves the reference against the designer's model. It yields null when no SDT is
		/// selected or the referenced object is not an SDT.
		/// </summary>
		public SDT BasedOnSdtObject => BasedOnSDT?.GetKBObject(FormDesignerPart.Model) as SDT;

		/// <summary>
		/// Sdt level
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("SDT")]
		[NodePropertyDefinition]
		public string BasedOnSDTLevel { get => GetPropertyValue<string>(nameof(BasedOnSDTLevel)); set => SetPropertyValue(nameof(BasedOnSDTLevel), value); }
		#endregion

		/// <summary>
		/// Responsive sizes
		/// </summary>

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes { get => GetPropertyValue<ResponsiveSizes>(nameof(ResponsiveSizes)); set => SetPropertyValue(nameof(ResponsiveSizes), value); }

		/// <summary>
		/// Visibility depends mostly on the generator of the root WebFormNode. Align is shown only
		/// for the Regular generator. SectionClass, ShowBorders and ResponsiveSizes are shown only
		/// for the Responsive generator. Inside a FreeStyleSectionNode, the SDT properties appear
		/// only once an SDT is already set. Any property not listed here is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case nameof(Align):
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Regular;
				case nameof(StartCollapsed):
					if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
						return false;
					if (string.IsNullOrEmpty(Title))
						return false;
					return Collapsible;
				case nameof(SectionClass):
				case nameof(ShowBorders):
				case nameof(ResponsiveSizes):
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
				case nameof(BasedOnSDT):
				case nameof(BasedOnSDTLevel):
					if (Parent is FreeStyleSectionNode)
						return BasedOnSDT != null;
					return true;
				case nameof(IconImage):
				case nameof(Collapsible):
					if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
						return false;
					return !string.IsNullOrEmpty(Title);
				default:
					return true;
			}
		}
		/// <summary>
		/// Returns true only when a default was resolved. Any property name without a case here
		/// throws, so each property using a default-value resolver needs a matching case.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case nameof(ResponsiveSizes):
					// The size computation is delegated to WebFormHelper, which receives this
					// node.
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case nameof(Align):
					// Inside a grid or multiple selection the summary defaults to right alignment;
					// everywhere else it defaults to left.
					if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
						value = AlignEnum.Right;
					else
						value = AlignEnum.Left;
					break;
				case nameof(DescriptionsLayout):
					// A section not assigned to a layout slot takes the designer-wide setting; a
					// section in a slot takes the slot's own default.
					if (string.IsNullOrEmpty(LayoutSlotName))
					{
						WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settingsProperties.DescriptionsLayout;
					}
					else
						value = GetDescriptionsLayoutFromLayoutObject();
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Message.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			return value != null;
		}
		private string GetDescriptionsLayoutFromLayoutObject()
		{
			// Searches the layout definition of the nearest LayoutContentNode ancestor for an
			// attributes slot whose InternalName equals LayoutSlotName, taking the first match.
			LayoutDefinitionAttributesNode attrsContainer = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault((LayoutDefinitionAttributesNode atts) => atts.InternalName == LayoutSlotName);
			// With no matching slot the layout falls back to "Top".
			if (attrsContainer == null)
				return "Top";
			return attrsContainer.DefaultDescriptionsLayout;
		}
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		/// <summary>
		/// Builds the classic table form: an outer table, an optional title row, then one row
		/// holding the generated attributes.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();
			Dictionary<string, object> tableProperties = new Dictionary<string, object>();
			// Left alignment adds no attribute, so only Center and Right change the table markup.
			if (this.Align == AlignEnum.Center)
				tableProperties.Add("align", "center");
			else if (this.Align == AlignEnum.Right)
				tableProperties.Add("align", "right");
			stringBuilder.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, tableProperties));
			// The title row is emitted only for a non-empty Title, so an untitled section has a
			// single row.
			if (!string.IsNullOrEmpty(Title))
			{
				string text = WebForm.TextBlock(GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", Title);
				stringBuilder.Append("<TR><TD>");
				stringBuilder.Append(text);
				stringBuilder.Append("</TD></TR>");
			}
			stringBuilder.Append("<TR><TD>");
			// The builder is passed by reference, so the helper appends the attribute cells in
			// place between the row tags.
			WebFormHelper.GenerateAttributesInFormSection(this, ref stringBuilder, webFormPart);
			stringBuilder.Append("</TD></TR>");
			stringBuilder.Append(WebForm.EndTable());
			return stringBuilder.ToString();
		}
		/// <summary>
		/// Wraps the responsive content between the abstract form start and end markers written by
		/// the StringBuilder extensions.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendAbstractWebFormStart(this);
			GetAttributesComponentContentWebForm(webFormPart, stringBuilder);
			stringBuilder.AppendAbstractWebFormEnd();
			return stringBuilder.ToString();
		}
		private void GetAttributesComponentContentWebForm(WebFormPart webFormPart, StringBuilder sb)
		{
			// The container name is recorded in the root node's NonDeletableTables on every
			// render, before the content is generated.
			string responsiveTableContainerControlName = GetControlNameFromId("AttributesContainerTable");
			(FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(responsiveTableContainerControlName);
			// Example: a SectionClass of "Card" yields "LanviRaTable_TabularContentContainer
			// Card"; an empty class leaves only the base class.
			string task = !string.IsNullOrEmpty(this.SectionClass.ToString()) ? "LanviRaTable_TabularContentContainer " + this.SectionClass.ToString() : "LanviRaTable_TabularContentContainer";
			// Receives the container name, the composed class and ResponsiveSizes, and appends the
			// responsive attribute layout to sb.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(responsiveTableContainerControlName, task, ResponsiveSizes, this, ref sb, webFormPart);
		}
		public string ControlResponsiveTable_ContainerNode()
		{
			return GetControlNameFromId("ResponsiveTable_ContainerNode");
		}
		/// <summary>
		/// Generates a responsive table around the section content and copies its inner content
		/// into every node in the layout XML that matches the slot's attributes-table XPath.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			StringBuilder str = new StringBuilder();
			str.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, ControlResponsiveTable_ContainerNode(), null));
			str.Append(WebLayout.BeginTableRow());
			str.Append(WebLayout.BeginTableCell());
			GetAttributesComponentContentWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>(), str);
			str.Append(WebLayout.EndTableCell());
			str.Append(WebLayout.EndTableRow());
			str.Append(WebLayout.EndTable());

			XmlDocument xmlDocument = new XmlDocument();
			// The generated markup must be well-formed XML, because LoadXml throws otherwise.
			xmlDocument.LoadXml(str.ToString());
			// Only the inner XML of the wrapper table is kept. The matched layout node takes the
			// wrapper's place by receiving its controlName.
			string innerXml = xmlDocument.DocumentElement.InnerXml;

			// Expects a direct child of layoutNode whose InternalName equals LayoutSlotName; the
			// same lookup is repeated in the two methods below.
			LayoutDefinitionAttributesNode attrsContainer = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			foreach (XmlNode node in xml.SelectNodes(attrsContainer.AttributesTableXpathSearchExpression))
			{
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(node, "controlName", ControlResponsiveTable_ContainerNode());
				// Replacing InnerXml discards whatever the slot node held before, so applying the
				// transformation again overwrites rather than appends.
				node.InnerXml = innerXml;
			}
		}
		/// <summary>
		/// HTML counterpart of ApplyTransformation. It uses the classic table from GetWebForm
		/// instead of the responsive markup and sets "id" rather than "controlName" on each matched
		/// node.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			string str = null;
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(GetWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			str = xmlDocument.DocumentElement.InnerXml;
			LayoutDefinitionAttributesNode attrsContainer = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			foreach (XmlNode node in htmlForm.SelectNodes(attrsContainer.AttributesTableHTMLXpathSearchExpression))
			{
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(node,
							"id", ControlResponsiveTable_ContainerNode());
				node.InnerXml = str;
			}

		}
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap,
			Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionAttributesNode attrsContainer = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			// Maps the slot's "Action" control name to this section's container table name. The
			// indexer overwrites any earlier entry for that key.
			controlNameMap[attrsContainer.GetControlNameFromId("Action")] = GetControlNameFromId("ResponsiveTable_ContainerNode");
		}
		/// <summary>
		/// Yields at most one variable, and only when an SDT is selected. The id "SDTVariable"
		/// matches the VariableDef declared on the class, and GenerateLoadSDTHelperCode and
		/// GetLevelSDT later resolve the name through that id.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			if (BasedOnSDT != null)
			{
				Variable var = new Variable(varsPart);
				// The variable's custom type is built from the referenced SDT object.
				var.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT, (global::Jalnora.Genexus.Common.eDBType)254));
				yield return new FormVariable(var, "SDTVariable");
			}
		}
		/// <summary>
		/// Supplies the body for the "UserSDTLoad" method declared on the class.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			// Only a section based on the SDT itself, with no level selected, gets a body; a level
			// section or one without an SDT returns null.
			if (BasedOnSDT == null || !string.IsNullOrEmpty(BasedOnSDTLevel))
				return null;
			// The body is a single comment line that names the SDT variable.
			return string.Format("// Load content in SDT {0}", BasedOnSDTVariableName());
		}

		/// <summary>
		/// Methods of this node declare no parameters.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returning false means user-written parameters are not kept for these methods.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// Delegates to the StringBuilder extension, which receives this node and its designer
		/// part.
		/// </summary>
		public void AppendInitializationCode(StringBuilder sb)
		{
			sb.AppendInitializationCode(this, FormDesignerPart);
		}

		internal string BasedOnSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}
		/// <summary>
		/// Finds the SDT expression that holds this section's data. A section based on a whole SDT
		/// uses its own variable. Otherwise it asks the nearest SDT-bearing ancestor: a grid
		/// returns its main SDT, and another attributes section resolves recursively. For example,
		/// a level section inside a section based on a whole SDT returns the outer section's
		/// variable name. Any other ancestor, or none, throws.
		/// </summary>
		internal string GetLevelSDT()
		{
			if (BasedOnSDT != null && string.IsNullOrEmpty(BasedOnSDTLevel))
				return BasedOnSDTVariableName();
			BaseDesignerNode node = CommonHelpers.GetParentSDTNode(this);
			if (node is BaseGridNode baseGridNode)
				return baseGridNode.GetMainSDT();
			if (node is AttributesNode attributesNode)
				return attributesNode.GetLevelSDT();
			throw new WebPanelDesignerException(string.Format(Message.PELRETECCannotFindFreeStyleGridBasedOnSDT, InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, BasedOnSDTLevel)));
		}
		/// <summary>
		/// A section inside a grid returns a different help page id from a standalone section.
		/// </summary>
		public override int GetHelpPageId()
		{
			if (Parent is BaseGridNode)
				return 20003;
			return 19925;
		}

		/// <summary>
		/// Adds a child node for each candidate attribute: an SDT field when the section is based on an SDT, otherwise an attribute or a variable.
		/// </summary>
		public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// An empty list adds no children. Each new child takes its visibility from the
			// candidate's VisibleDefault.
			foreach (AbstractAttribute att in candidateAttributes)
			{
				if (this.BasedOnSDT == null)
				{
					if (useAttributes)
					{
						AttributeNode attributeNode = new AttributeNode(this, FormDesignerPart);
						// The attribute reference is rebuilt from the key of the candidate's
						// BasedOn object.
						attributeNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
						attributeNode.Visible = att.VisibleDefault;
						AddNewChild(attributeNode);
					}
					else
					{
						VariableNode variableNode = new VariableNode(this, FormDesignerPart);
						// The variable keeps the candidate's BasedOn directly instead of a
						// reference.
						variableNode.BasedOn = att.BasedOn;
						variableNode.Visible = att.VisibleDefault;
						AddNewChild(variableNode);
					}
				}
				else
				{
					SDTVariableNode sdtVariableNode = new SDTVariableNode(this, FormDesignerPart);
					// SDT fields are matched by the candidate's name only, so that name must match
					// a field of the SDT.
					sdtVariableNode.Field = att.Name;
					sdtVariableNode.Visible = att.VisibleDefault;
					AddNewChild(sdtVariableNode);
				}
			}
		}
	}
}
