/*
 * Models one attributes section of a web panel designer and turns it into form markup. It declares
 * which child nodes it may hold, keeps its settings in the node property bag, and decides for each
 * property whether it is visible and what its default is, depending on the form generator, the
 * parent node and the title. GetWebForm builds a plain HTML table, and GetAbstractWebForm builds
 * responsive card markup. When the section fills a layout slot, the ApplyTransformation methods
 * parse that markup and copy it into the XML nodes the slot's XPath expressions find. When
 * BasedOnSDT is set, the section adds an SDT-typed variable, a load stub and SDT field children,
 * and GetLevelSDT resolves which SDT expression those children bind to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using GXSDTNode = Artech.Genexus.Common.Objects.SDT;
using GXImage = Artech.Genexus.Common.Objects.Image;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ids declared in these ControlDef, VariableDef and MethodDef attributes are the strings
	// that the Control*, Event* and variable-name helpers below pass to the GetXNameFromId
	// lookups. Each name pattern carries an {InternalName} placeholder.
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Title")]
	[ControlDef("CollapsibleImage", ControlType_Enum.Group, ControlVisibilityType_Enum.Customizable, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Group, ControlVisibilityType_Enum.Customizable, "CollapsibleImageContainer_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Customizable, "{InternalName}_SDT", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.User, MethodVisibilityType_Enum.Customizable, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("UserSDTLoad", MethodType_Enum.User, MethodVisibilityType_Enum.Subroutine, "'U_LoadSDT({InternalName})'", true)]
	[ControlDef("Icon", ControlType_Enum.Group, ControlVisibilityType_Enum.Customizable, "Icon_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Customizable, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Customizable, "AttributesContainerTable_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Group, ControlVisibilityType_Enum.Customizable, "TextBlock_Attributes_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Customizable, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Group, ControlVisibilityType_Enum.Customizable, "TitleCell_Attributes_{InternalName}", true)]
	[MethodDef("TitleClick", MethodType_Enum.SELDAZOTool, MethodVisibilityType_Enum.Customizable, "TextBlock_Attributes_{InternalName}.Click", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.SELDAZOTool, MethodVisibilityType_Enum.Customizable, "CollapsibleImage_{InternalName}.Click", true)]
	public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator,
	                              INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands , IDynamicLayoutContentNode, ICardComponent
	{

		#region Overrides of BaseDesignerNode

		// The first twenty child kinds are always allowed. SDT field children are added only when
		// this section, or the free-style grid two levels up, is bound to an SDT.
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
			// A nested AttributesNode is offered only under an SDT-based section. This is the case
			// GetLevelSDT handles by recursing into an ancestor section.
			if (BasedOnSDT != null)
			{
				yield return typeof(SDTVariableNode);
				yield return typeof(AttributesNode);
			}
			else if (Parent != null && Parent.Parent is FreeStyleGridNode && ((FreeStyleGridNode)Parent.Parent).GridSDT != null)
			{
				yield return typeof(SDTVariableNode);
			}
		}

		public override string InternalCaption
		{
			get
			{
				// Inside a grid or a multiple selection node, the section is labelled "Summary"
				// instead of the base caption.
				if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
					return "Summary";
				return base.InternalCaption;
			}
		}

		#region Implementation of IGetCommands

		// The designer offers these commands in this order: grid builders, attribute builders,
		// then SDT and multiple selection.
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

		#endregion

		#endregion

		#region Designer properties

		// Title gates other behaviour. An empty title hides IconImage, Collapsible and
		// StartCollapsed, selects the untitled default SectionClass, and leaves out the title row
		// in GetWebForm.
		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		[KBObjectReferenceSettings(typeof(GXImage))]
		[BaseDesignerNodeVisibleResolver("Title")]
		[System.ComponentModel.Description("Icon")]
		[NodePropertyDefinition]
		public KBObjectReference IconImage
		{
			get { return GetPropertyValue<KBObjectReference>("IconImage"); }
			set { SetPropertyValue("IconImage", value); }
		}

		[NodePropertyDefinition()]
		[System.ComponentModel.DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title")]
		public bool Collapsible
		{
			get { return GetPropertyValue<bool>("Collapsible"); }
			set { SetPropertyValue("Collapsible", value); }
		}

		[NodePropertyDefinition()]
		[System.ComponentModel.DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		// A non-empty slot name means the section fills a layout slot. It selects how
		// DescriptionsLayout defaults and which layout definition node the ApplyTransformation
		// methods look up.
		[NodePropertyDefinition]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		#region Implementation of IDescriptionsLayout
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}
		#endregion

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public AlignEnum Align
		{
			get { return GetPropertyValue<AlignEnum>("Align"); }
			set { SetPropertyValue("Align", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Title")]
		[NodePropertyDefinition]
		public ClassType SectionClass
		{
			// Unlike the other properties, the class is read through GetClassType rather than
			// GetPropertyValue.
			get { return (ClassType)GetClassType(this, "SectionClass"); }
			set { SetPropertyValue("SectionClass", value); }
		}

		[KBObjectReferenceSettings(typeof(GXSDTNode))]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.Category("SDT")]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { SetPropertyValue("BasedOnSDT", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.Category("SDT")]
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

		#region IGetRowsCells
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		#endregion

		#endregion

		#region Overrides of BaseDesignerNode

		#region IPropertyBagDependencies Overrides

		// Worked example: with the Html generator, Title "Customer" and Collapsible false,
		// Collapsible and IconImage are visible but StartCollapsed is hidden. Any property not
		// listed in the switch is visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Collapsible":
				case "IconImage":
					// Each branch reads the generator from the form's root node, so the same
					// section shows different properties under different generators.
					if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Html)
						return false;
					return !string.IsNullOrEmpty(Title);

				case "Align":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Baloon;

				case "SectionClass":
				case "ResponsiveSizes":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Html;

				// StartCollapsed needs all three conditions: the Html generator, a non-empty title
				// and Collapsible set.
				case "StartCollapsed":
					if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Html)
						return false;
					if (string.IsNullOrEmpty(Title))
						return false;
					return Collapsible;

				case "BasedOnSDTLevel":
				case "BasedOnSDT":
					// Under a free-style section, the SDT properties appear only once an SDT is
					// chosen. Anywhere else, the break falls through to true.
					if(Parent is FreeStyleSectionNode)
						return BasedOnSDT != null;
					break;
			}
			return true;
		}

		#endregion

		#region INodeGetDefaultValue Overrides

		// The result is true only when a non-null default was produced. A property name with no
		// resolver throws instead of returning false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "ResponsiveSizes")
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else if (propertyName == "Align")
			{
				if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
					value = AlignEnum.Right;
				else
					value = AlignEnum.Left;
			}
			else if (propertyName == "DescriptionsLayout")
			{
				// A section outside a layout slot uses the designer-wide setting. A slotted
				// section uses the layout definition's own default.
				if (string.IsNullOrEmpty(LayoutSlotName))
				{
					WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.DescriptionsLayout;
				}
				else
					value = GetDescriptionsLayoutFromLayoutObject();
			}
			else if (propertyName == "SectionClass")
			{
				// The settings are read again on each call. A titled section gets the with-title
				// default class, and an untitled one gets the without-title class.
				value = new ClassType(
					Model: ((KBObjectPart)FormDesignerPart).Model, Class: string.IsNullOrEmpty(Title) ? 
					((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesSectionWithoutTitleDefaultClass :
					((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesSectionWithTitleDefaultClass);
			}
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			return value != null;
		}

		private string GetDescriptionsLayoutFromLayoutObject()
		{
			// Takes the nearest LayoutContentNode ancestor and finds, among its layout definition
			// elements, the attributes slot whose InternalName matches this section's
			// LayoutSlotName.
			LayoutDefinitionAttributesNode attributesLayoutItem = ((LayoutContentNode)GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == LayoutSlotName);
			if (attributesLayoutItem != null)
				return attributesLayoutItem.DefaultDescriptionsLayout;
			// "Top" is the fallback when no slot with that name exists in the layout definition.
			return "Top";
		}
		#endregion

		#endregion

		#region IWebFormGenerator Members

		// Builds a one-column table. The title text block goes in the first row when Title is set,
		// and WebFormHelper writes the children into the next row.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> parametersTable = new Dictionary<string, object>();
			// Left is the default and adds no align parameter. Only Center and Right change the
			// table's alignment.
			if (Align == AttributesNode.AlignEnum.Center)
				parametersTable.Add("align", "center");
			else if (Align == AttributesNode.AlignEnum.Right)
				parametersTable.Add("align", "right");

			// The table is given an empty name and class, so only the align parameter, if any, is
			// set on it.
			sb.Append(WebForm.BeginTable(Name: string.Empty, ClassValue: string.Empty, Size: null, Padding: null, parameters: parametersTable));

			if (!string.IsNullOrEmpty(Title))
			{
				sb.Append("<TR><TD>");
				sb.Append(WebForm.TextBlock(ControlTitleTextBlock(), "TextBlock_Subtitle", Title));
				sb.Append("</TD></TR>");
			}

			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append("</TD></TR>");
			sb.Append(WebForm.EndTable());

			return sb.ToString();
		}

		#endregion
		#region IAbstractWebFormGenerator Members

		// The container table name is recorded on the root WebFormNode as non-deletable before the
		// responsive content is generated inside it. Each call adds the name again.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);
			string containerName = ControlAttributesContainerTable();
			(FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(containerName);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(containerName, "LanviRaTable_TabularContentContainer", ResponsiveSizes, this, ref sb, webFormPart);
			CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
			return sb.ToString();
		}

		#endregion

		public string ControlResponsiveTable_ContainerNode()
		{
			return GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		public string ControlTitleCell()
		{
			return GetControlNameFromId("TitleCell");
		}

		public string ControlTitleContainerTable()
		{
			return GetControlNameFromId("TitleContainerTable");
		}

		public string ControlIcon()
		{
			return GetControlNameFromId("Icon");
		}

		public string ControlTitleTextBlock()
		{
			return GetControlNameFromId("TitleTextblock");
		}

		public string ControlCollapsibleImageContainer()
		{
			return GetControlNameFromId("CollapsibleImageContainer");
		}

		public string ControlCollapsibleImage()
		{
			return GetControlNameFromId("CollapsibleImage");
		}

		public string ControlAttributesContainerTable()
		{
			return GetControlNameFromId("AttributesContainerTable");
		}

		public string EventToggleSubroutine()
		{
			return GetEventNameFromId("ToggleSubroutine");
		}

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
			return ((WebPanelDesignerSettings) FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesNodeIconClass;
		}

		public string GetCollapsedContainerThemeClass()
		{
			return ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesCollapsedClass;
		}

		public string GetComponentThemeClass()
		{
			return SectionClass.ToString();
		}

		#region IDynamicLayoutContentNode Members
		
		// The abstract form is parsed as XML, so it must be well formed with a single root. Only
		// the root's inner XML is kept, so the wrapper element is dropped.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(GetAbstractWebForm((((KBObject)FormDesignerPart.KBObject).Parts.Get<WebFormPart>())));
			string webForm = doc.DocumentElement.InnerXml;

			LayoutDefinitionAttributesNode att;
			// The layout slot is matched by LayoutSlotName among the direct children of the layout
			// node.
			att = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			// Each node the slot's XPath matches keeps its own element but gets this section's
			// container table as its control name, and its content is replaced with the generated
			// markup.
			XmlNodeList children = xml.SelectNodes(att.AttributesTableXpathSearchExpression);
			foreach (XmlNode child in children)
			{
				WebLayoutHelper.SetProperty(child, "controlName", GetControlNameFromId("ResponsiveTable_ContainerNode"));
				child.InnerXml = webForm;
			}
		}

		// Mirrors ApplyTransformation for the HTML form. It uses GetWebForm, the slot's HTML XPath
		// expression and the "id" property instead of "controlName".
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionAttributesNode att;
			att = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(GetWebForm((((KBObject)FormDesignerPart.KBObject).Parts.Get<WebFormPart>())));
			string webForm = doc.DocumentElement.InnerXml;

			XmlNodeList children = htmlForm.SelectNodes(att.AttributesTableHTMLXpathSearchExpression);
			foreach (XmlNode child in children)
			{
				WebLayoutHelper.SetProperty(child, "id", GetControlNameFromId("ResponsiveTable_ContainerNode"));
				child.InnerXml = webForm;
			}
		}
		
		// Redirects the slot's "Action" control name to this section's container table. The
		// indexer overwrites any mapping already present for that name.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap,
			Dictionary<string, string> varAsControlNameMap)
		{
			
			LayoutDefinitionAttributesNode att;
			att = (LayoutDefinitionAttributesNode) layoutNode.Children.FirstOrDefault(atts => atts.InternalName == LayoutSlotName);

			controlNameMap[att.GetControlNameFromId("Action")] = GetControlNameFromId("ResponsiveTable_ContainerNode");
		}
		#endregion

		#region Implementation of IVariablesGenerator

		// Yields at most one variable, and only for SDT-based sections. Its "SDTVariable" id ties
		// it to the VariableDef pattern on the class.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			if (BasedOnSDT != null)
			{
				var sdt = BasedOnSDT.GetKBObject(FormDesignerPart.Model) as GXSDTNode;
				var forVar = new Variable(varsPart);
				// The variable's type is set through the ATTCUSTOMTYPE property, as an SDT-kind
				// custom type built from the referenced SDT object.
				forVar.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, Jalnora.Genexus.Common.eDBType.GX_SDT));
				yield return new FormVariable(forVar, "SDTVariable");
			}
		}

		#endregion

		#region IMethodsGenerator
		// Returns null when there is no SDT, or when BasedOnSDTLevel names a level. Otherwise the
		// body is a single comment line naming the SDT variable, for the user to replace with load
		// code.
		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			if (BasedOnSDT == null || !string.IsNullOrEmpty(BasedOnSDTLevel))
				return null;			
			return string.Format("// Load content in SDT {0}", BasedOnSDTVariableName());
		}

		// Toggle and click code come from CardComponentGeneratorHelper. One generator serves both
		// the title click and the collapsible image click, so the two events share a body.
		[BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
		public string GenerateToggleSubroutineCode()
		{
			return CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, FormDesignerPart);
		}

		[BaseDesignerNodeMethodImplementer("TitleClick")]
		[BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
		public string GenerateTitleClickEvent()
		{
			return CardComponentGeneratorHelper.GenerateTitleClickEvent(this, FormDesignerPart);
		}

		public void AppendInitializationCode(StringBuilder sb)
		{
			CardComponentGeneratorHelper.AppendInitializationCode(sb, this, FormDesignerPart);
		}

		// Generated methods take no parameters, and user-edited parameters are not kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion

		#region User defined methods

		internal string BasedOnSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}

		// Worked example: a section with BasedOnSDT set and no level returns its own SDT variable
		// name. A nested section without its own SDT walks up to the nearest SDT-bound ancestor,
		// which is either a grid returning its main SDT or an outer section resolved by the same
		// rules.
		internal string GetLevelSDT()
		{
			if (BasedOnSDT != null && string.IsNullOrEmpty(BasedOnSDTLevel))
			{
				return BasedOnSDTVariableName();
			}

			// The ancestor search comes from CommonHelpers. A result that is neither a grid nor an
			// attributes section falls through to the exception.
			BaseDesignerNode currNode = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);
			if (currNode != null)
			{
				if (currNode is BaseGridNode)
				{
					return ((BaseGridNode)currNode).GetMainSDT();
				}
				if (currNode is AttributesNode)
				{
					return ((AttributesNode)currNode).GetLevelSDT();
				}
			}

			// Reached when no SDT-bound ancestor can supply an expression.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, Name));
		}

		#endregion

		// The help page id depends only on whether the section sits directly inside a grid.
		public override int GetHelpPageId()
		{
			if (Parent is BaseGridNode)
				return 20003;
			else
				return 19925;
		}

		// Appends one child per candidate, in list order. Without an SDT, useAttributes chooses
		// between attribute and variable children. With an SDT, useAttributes is ignored and each
		// candidate becomes an SDT field child named after the attribute.
		public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			foreach (var attribute in candidateAttributes)
			{
				if(BasedOnSDT == null)
				{
					if (useAttributes)
					{
						AttributeNode att = new AttributeNode(this, FormDesignerPart);
						// The attribute child references the KB object by the key of the
						// candidate's BasedOn, and the variable child below takes BasedOn
						// directly.
						att.Attribute = new KBObjectReference(attribute.BasedOn.ObjKey);
						att.Visible = attribute.VisibleDefault;
						AddNewChild(att);
					}
					else
					{
						VariableNode var = new VariableNode(this, FormDesignerPart);
						var.BasedOn = attribute.BasedOn;
						var.Visible = attribute.VisibleDefault;
						AddNewChild(var);
					}
				}
				else
				{
					SDTVariableNode sdtVar = new SDTVariableNode(this, FormDesignerPart);
					// The SDT field is matched by the candidate's Name, so candidates must carry
					// names that exist in the bound SDT level.
					sdtVar.Field = attribute.Name;
					sdtVar.Visible = attribute.VisibleDefault;
					AddNewChild(sdtVar);
				}
			}
		}
	}
}
