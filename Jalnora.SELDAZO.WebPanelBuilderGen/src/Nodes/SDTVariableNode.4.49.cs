/*
 * Represents a variable of a structured data type placed in a web panel design tree, and writes
 * event source text for it into a StringBuilder. The class attributes declare the controls and
 * variables generated per node. The lookup methods climb the parent chain to find which structured
 * type, and which grid or variable level, the node belongs to. The Append methods emit code that
 * hides the control and wires contextual help, with the output depending on the top web form's
 * generator. Control-type checks read a child ControlInfoNode first, and otherwise read the
 * properties of the domain or attribute behind the structured-type item.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Interfaces;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{ 
	// Each ControlDef or VariableDef pattern uses {InternalName} as the placeholder for this
	// node's name. For a node named Customer, the Variable control pattern gives SDTVar_Customer
	// and the GridKeySDT pattern gives GridKey_Customer.
	[NodeDefinition(nodeType: "SDTVariable", 
				hasCaptionProperties: false, imageResourceType: typeof(LanviRa.Resources.Icons), 
				imageResourceName: "LanviRa.Resources.Icons, SDT",
				InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef(name: "Variable", 
				controlType: ControlType_Enum.TypedWebControl_Primitive, 
				visibility: ControlVisibilityType_Enum.VisibleAndUserDefined, 
				originalInternalName: "SDTVar_{InternalName}", isGeneric: true)]
	[ControlDef(name: "RequiredTextBlock", 
				controlType: ControlType_Enum.TypedWebControl_Primitive, 
				visibility: ControlVisibilityType_Enum.VisibleAndUserDefined, 
				originalInternalName: "TextBlock_var_Required_{InternalName}", isGeneric: true)]
	[ControlDef(name: "Label", 
				controlType: ControlType_Enum.TypedWebControl_Primitive, 
				visibility: ControlVisibilityType_Enum.VisibleAndUserDefined, 
				originalInternalName: "TextBlock_var_{InternalName}", isGeneric: true)]
	[ControlDef(name: "RightText", 
				controlType: ControlType_Enum.TypedWebControl_Primitive, 
				visibility: ControlVisibilityType_Enum.VisibleAndUserDefined, 
				originalInternalName: "{InternalName}_var_RightText", isGeneric: true)]
	[ControlDef(name: "ContextHelpImage", 
				controlType: ControlType_Enum.TypedWebControl_Primitive,
				visibility: ControlVisibilityType_Enum.VisibleAndUserDefined, 
				originalInternalName: "{InternalName}_var_ContextHelpImage", isGeneric: true)]
	[ControlDef(name: "LeftText", 
				controlType: ControlType_Enum.TypedWebControl_Primitive, 
				visibility: ControlVisibilityType_Enum.VisibleAndUserDefined, 
				originalInternalName: "{InternalName}_var_LeftText", isGeneric: true)]
	[ControlDef(name: "RunTimeSelectorTextBlock", 
				controlType: ControlType_Enum.TypedWebControl_Primitive, 
				visibility: ControlVisibilityType_Enum.VisibleAndUserDefined, 
				originalInternalName: "RunTimeSelector_TextBlock_{InternalName}", isGeneric: true)]
	[ControlDef(name: "TableContainer", 
				controlType: ControlType_Enum.TypedWebControl_Primitive, 
				visibility: ControlVisibilityType_Enum.VisibleAndUserDefined, 
				originalInternalName: "Table_Container_{InternalName}", isGeneric: true)]
	[VariableDef(name: "GridKeySDT", 
				 visibility: VariableVisibilityType_Enum.VisibleAndUserDefined, 
				 originalInternalName: "GridKey_{InternalName}", isGeneric: true)]
	[VariableDef(name: "SelectionSummaryVariable", 
				 visibility: VariableVisibilityType_Enum.VisibleAndUserDefined, 
				 originalInternalName: "SelectionSummary_{InternalName}", isGeneric: true)]
	[VariableDef(name: "RowSelectionVariable", 
				 visibility: VariableVisibilityType_Enum.VisibleAndUserDefined, 
				 originalInternalName: "S_{InternalName}", isGeneric: true)]
	[VariableDef(name: "IsVisibleSDTVariable", 
				visibility: VariableVisibilityType_Enum.VisibleAndUserDefined, 
				originalInternalName: "IsVisibleSDTVar_{InternalName}", isGeneric: true)]
	public partial class SDTVariableNode: BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, INoSkip, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses
	{
		// Walks up through parents until a node can name the structured-type variable. A grid
		// answers only if HasSDTVariable is set. An AttributesNode answers through VariableHelper
		// only when its VariableName is empty. A LayoutContentNode answers only when it has an
		// SDT. Any other node, a layout without an SDT, or a null argument (every `is` test fails)
		// returns string.Empty and ends the recursion.
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
			{
				BaseGridNode level = baseDesignerNode as BaseGridNode;
				if (level.HasSDTVariable)
					return level.InternalName;
				return GetVariableSDT((BaseDesignerNode)level.ParentNode);
			}

			if (baseDesignerNode is AttributesNode)
			{
				AttributesNode att = baseDesignerNode as AttributesNode;
				if (string.IsNullOrEmpty(att.VariableName))
					return VariableHelper.GetSDT(att);
				return GetVariableSDT((BaseDesignerNode)baseDesignerNode.ParentNode);
			}

			if (baseDesignerNode is LayoutContentNode)
			{
				LayoutContentNode layout = baseDesignerNode as LayoutContentNode;
				if (layout.SDT != null)
					return layout.BaseSDTVariableName;
			}

			return string.Empty;
		}

		// Returns the structured-type reference that scopes this node and puts the level name in
		// levelSDT. At the root it returns null with an empty level; every other branch fills both
		// values.
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.ParentNode == null)
			{
				levelSDT = string.Empty;
				return null;
			}

			// A column's parent is the columns collection, so the owning grid is two levels up and
			// supplies its NestedSDT and its InternalName as the level.
			if (node.ParentNode is GridColumnsNode)
			{
				BaseGridNode grid = node.ParentNode.ParentNode as BaseGridNode;
				levelSDT = grid.InternalName;
				return grid.NestedSDT;
			}

			if (node.ParentNode is AttributesNode)
			{
				AttributesNode att = node.ParentNode as AttributesNode;

				// An attributes group bound to its own SDT takes priority over any enclosing grid
				// or layout.
				if (att.SDT != null)
				{
					levelSDT = att.VariableName;
					return att.SDT;
				}

				// Inside a free-style section, the grid sits three levels above this node.
				if (node.ParentNode.ParentNode is FreeStyleSectionNode)
				{
					BaseGridNode grid = node.ParentNode.ParentNode.ParentNode as BaseGridNode;
					levelSDT = grid.InternalName;
					return grid.NestedSDT;
				}

				if (node.ParentNode.ParentNode is LayoutContentNode)
				{
					LayoutContentNode layout = node.ParentNode.ParentNode as LayoutContentNode;
					// A layout without its own SDT defers to the grid above it. A layout with an
					// SDT returns that SDT with an empty level name.
					if (layout.SDT == null)
					{
						BaseGridNode grid = node.ParentNode.ParentNode.ParentNode as BaseGridNode;
						levelSDT = grid.InternalName;
						return grid.NestedSDT;
					}
					levelSDT = string.Empty;
					return layout.SDT;
				}
			}
			// None of the cases matched, so the search restarts one level higher.
			return GetParentSDTAndLevel(node.ParentNode as BaseDesignerNode, out levelSDT);
		}

		// For the load event only contextual help is emitted; neither grid argument affects the
		// output.
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			AppendContextualHelpLoadEventInitializationCode(sb);
		}

		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
		{
			if (string.IsNullOrEmpty(ContextualHelpValue))
				return;

			// Only the KBNet generator receives help code in the load event.
			if ((UiHelper.GetTopVisualParentNode(this) as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.KBNet)
				return;

			AppendContextHelpUserControlLoadCode(sb);
		}

		// Visibility code is emitted before the help code. The help step itself emits nothing for
		// hidden nodes.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
		}
		
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			if (Visible)
				return;

			// Grid columns emit no hiding code here.
			if (this.ParentNode is GridColumnsNode)
				return;

			if ((UiHelper.GetTopVisualParentNode(this) as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.KBWeb)
			{
				sb.AppendLine(GetControlName("Variable") + ".Visible = False");
				return;
			}

			// Under KBWeb, a node inside a container control hides only its Variable control.
			// Otherwise the whole Table_Container control is hidden.
			if (UiHelper.IsInsideAContainerControl(this))
				sb.AppendLine(GetControlName("Variable") + ".Visible = False");
			else
				sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
		}

		// Grid columns and free-style sections get their help in the load event. The check below
		// uses this result so those nodes are not initialized twice.
		private bool ContextHelpIsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			if (string.IsNullOrEmpty(ContextualHelpValue))
				return;
			if (!Visible)
				return;

			WebFormGenerators_Enum generator = (UiHelper.GetTopVisualParentNode(this) as WebFormNode).WebFormGenerator;
			// KBWeb puts help straight into control properties. A grid column gets an HTML title
			// (TitleFormat 3) holding Description plus the encoded help. Anything else sets the
			// tooltip of the ContextHelpImage control.
			if (generator == WebFormGenerators_Enum.KBWeb)
			{
				if (this.ParentNode is GridColumnsNode)
				{
					sb.AppendLine(GetControlName("Variable") + ".TitleFormat = 3");
					// ContextualHelpValue is inserted as an expression, not as a literal. With
					// Description Amount and help &Help, the output is Title = '<div
					// class="LanviRaSection_FloatLeft">Amount</div><div class="SELDAZOContextHelp"
					// title="' + LanviRaEncodeForHtmlAttribute.Udp(&Help) + '"/>'.
					sb.AppendLine(GetControlName("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + Description + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
					return;
				}
				sb.AppendLine(GetControlName("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
				return;
			}

			if (ContextHelpIsInitializedInLoadEvent())
				return;

			if (generator == WebFormGenerators_Enum.KBNet)
				AppendContextHelpUserControlLoadCode(sb);
		}
		
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			// The item and list variable names come from the top form, so every node shares them.
			// Each call recreates the item before adding it, so items added earlier are not
			// overwritten.
			WebFormNode top = UiHelper.GetTopVisualParentNode(this) as WebFormNode;
			String helpName = top.GetVariableName("ContextualHelpControlsListItem");

			sb.AppendLine("&" + helpName + " = new SELDAZOControlsList.ControlsListItem()");	
			sb.AppendLine("&" + helpName + ".AttachedControl = " + GetControlName("Variable") + ".InternalName");
			// Dynamic controls and combo boxes place the help with Position "up"; other controls
			// keep the item's default.
			if (IsDynamicControlInfo || IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.ComboBox))
				sb.AppendLine("&" + helpName + ".Position = \"up\"");
			sb.AppendLine("&" + helpName + ".Html = " + ContextualHelpValue);
			sb.AppendLine("&" + top.GetVariableName("ContextualHelpControlsList") + ".Add(&" + helpName + ")");
		}
		
		// True for dynamic combo or list boxes. Otherwise it is true only for an Edit control
		// whose input type is Descriptions. That input type is read from the child ControlInfoNode
		// when one exists, and otherwise from the InputType property of the structured-type item's
		// domain.
		internal bool IsDynamicControlInfo
		{
			get
			{
				if (IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox) || IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.DynamicListBox))
					return true;
				if (!IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.Edit))
				{
					return false;
				}
				ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
				if(controlInfoNode != null)
					return controlInfoNode.InputType == ATT.InputType_Enum.Descriptions;
				SDTItem item = GetSDTFromReference(SDT).GetItemByFieldSpec(FieldSpecifier);
				KBObject domainOrTypeObj = KBObject.Get(Environment.KB, (EntityKey)item.DomainKey);
				return domainOrTypeObj.GetPropertyValue<int>("InputType") == (int)ATT.InputType_Enum.Descriptions;
			}
		}

		// A child ControlInfoNode overrides whatever the item's domain or attribute declares. The
		// comparison is made on the enum's integer value.
		internal bool IsControlInfo(ControlInfoNode.LanviRaControlType_Enum controlType)
		{
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
				return controlInfoNode.ControlType == controlType;
			
			// The fallback returns false when the item has no DomainKey, when the key does not
			// resolve to an object, or when the object is neither an Attribute nor a Domain.
			SDTItem item = GetSDTFromReference(SDT).GetItemByFieldSpec(FieldSpecifier);
			if (item.DomainKey != null)
			{
				KBObject domainOrTypeObj = KBObject.Get(Environment.KB, (EntityKey)item.DomainKey);
				if (domainOrTypeObj != null)
				{
					Jalnora.Genexus.Common.Objects.Attribute att = domainOrTypeObj as Jalnora.Genexus.Common.Objects.Attribute;
					if (att != null)
						return att.GetPropertyValue<int>("ControlType") == (int)controlType;
					Domain domain = domainOrTypeObj as Domain;
					if (domain != null)
						return domain.GetPropertyValue<int>("ControlType") == (int)controlType;
				}
			}
			return false;
		}
	}
}
