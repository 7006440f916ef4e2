/*
 * Generates script text for an SDT-bound variable node in the designer tree, appending lines to a
 * StringBuilder that the caller owns. GetVariableSDT and GetParentSDTAndLevel find the SDT
 * variable, SDT reference and level that a node belongs to by walking up its ParentNode chain. The
 * other members emit initialization code. AppendInitializationCode writes visibility lines and
 * then contextual help lines, while the load-event entry point writes only controls-list help.
 * Which help lines are produced depends on the ContextualHelpPosition of the WebFormNode two
 * levels up, and on the control type resolved from a ControlInfoNode child or from the SDT item's
 * attribute or domain.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Builders;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.UdmFramework;
using Artech.UdmFramework.Nodes;
using Artech.UdmFramework.Services.Query;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using SELDAZO.Packages.Editors.UI.Utils;
using System;
using System.ComponentModel;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Generated variable and control names come from these patterns with {InternalName}
	// substituted, so an InternalName of Customer gives SDTVar_Customer for the Variable control
	// and TextBlock_var_Customer for the Label.
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Generated, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Generated, "S_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Generated, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "Table_Container_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "SDTVar_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false,
		@"LanviRa.Resources.Icons, SDT",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "{InternalName}_var_LeftText", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Generated, "GridKey_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator,
		INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem , IGetAvailableConditionalColumnClasses
	{
		// Recurses upward until it finds a node that names the SDT variable. A grid that is not
		// SDT-based, or an attributes group with a non-empty PublicVariableSDT, defers to its
		// parent. Any other node type ends the walk with an empty string, and so does a null
		// parent, because null matches none of the type tests.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
			{
				BaseGridNode gridNode = (BaseGridNode)baseDesignerNode;
				if (gridNode.IsSDTBased)
					return gridNode.VariableSDT;
				return GetVariableSDT((BaseDesignerNode)gridNode.ParentNode);
			}
			if (baseDesignerNode is AttributesNode)
			{
				AttributesNode attributesNode = (AttributesNode)baseDesignerNode;
				if (string.IsNullOrEmpty(attributesNode.PublicVariableSDT))
					return attributesNode.Variable;
				return GetVariableSDT((BaseDesignerNode)baseDesignerNode.ParentNode);
			}
			if (baseDesignerNode is LayoutContentNode && ((LayoutContentNode)baseDesignerNode).SDT != null)
				return ((LayoutContentNode)baseDesignerNode).PublicVariableSDT;

			return string.Empty;
		}

		// Returns the SDT reference governing the node, and sets levelSDT to the level variable to
		// use with it. At the root both are empty: null and an empty string.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.ParentNode == null)
			{
				levelSDT = string.Empty;
				return null;
			}
			// Grid columns sit directly under their grid, so the grid is two levels above the
			// node.
			if (node.ParentNode is GridColumnsNode)
			{
				var gridNode = node.ParentNode.ParentNode as BaseGridNode;
				levelSDT = gridNode.PublicVariableSDT;
				return gridNode.BaseSDT;
			}
			if (node.ParentNode is AttributesNode)
			{
				AttributesNode attributesNode = (AttributesNode)node.ParentNode;
				if (attributesNode.BaseSDT != null)
				{
					levelSDT = attributesNode.PublicVariableSDT;
					return attributesNode.BaseSDT;
				}
				// An attributes group without its own SDT inside a free-style section takes the
				// grid three levels above the node.
				if (node.ParentNode.ParentNode is FreeStyleSectionNode)
				{
					var gridNode = node.ParentNode.ParentNode.ParentNode as BaseGridNode;
					levelSDT = gridNode.PublicVariableSDT;
					return gridNode.BaseSDT;
				}
				if (node.ParentNode.ParentNode is LayoutContentNode)
				{
					LayoutContentNode layoutContentNode = (LayoutContentNode)node.ParentNode.ParentNode;
					// A layout content node without an SDT falls back to the enclosing grid. A
					// layout with an SDT returns that SDT with an empty level.
					if (layoutContentNode.SDT == null)
					{
						var gridNode = node.ParentNode.ParentNode.ParentNode as BaseGridNode;
						levelSDT = gridNode.PublicVariableSDT;
						return gridNode.BaseSDT;
					}
					levelSDT = string.Empty;
					return layoutContentNode.SDT;
				}
			}

			// Parents that matched no case, including attributes groups under other containers,
			// continue the search from the parent node.
			return GetParentSDTAndLevel((BaseDesignerNode)node.ParentNode, out levelSDT);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb) 
		{
			// Visibility is handle by Preview Init so it is NOT required to do this in the load event
			AppendContextualHelpLoadEventInitializationCode(sb);
		}

		// Emits code only when contextual help has a value and the form uses controls-list help.
		// The other help mode is handled entirely in AppendContextualHelpInitializationCode.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
		{
			if (!string.IsNullOrEmpty(ContextualHelpValue))
			{
				WebFormNode form = Parent.ParentNode as WebFormNode;
				if (form.ContextualHelpPosition == WebFormGenerators_Enum.UseControlsListContextHelp)
				{
					AppendContextHelpUserControlLoadCode(sb);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void AppendInitializationCode(StringBuilder sb)
		{
			// Visibility is written before help. Help itself returns early for hidden nodes, so a
			// hidden node gets only the Visible = False line.
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Only hidden nodes need a line. Grid columns are skipped here entirely.
			if (Visible)
				return;

			if (ParentNode is GridColumnsNode)
				return;

			WebFormNode form = Parent.ParentNode as WebFormNode;
			if (form.ContextualHelpPosition == WebFormGenerators_Enum.UseLanviRaContextHelp)
			{
				// In this help mode a node outside a grid layout is hidden through its table
				// container control instead of the variable alone. Inside a grid layout, only the
				// variable is hidden.
				if (IsInsideGridLayout)
					sb.AppendLine(GetControlName("Variable") + ".Visible = False");
				else
					sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
				return;
			}

			sb.AppendLine(GetControlName("Variable") + ".Visible = False");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool ContextHelpIsInitializedInLoadEvent()
		{
			// True when any ancestor is a grid-columns or free-style section node. For these
			// nodes, AppendContextualHelpInitializationCode does not emit controls-list code and
			// leaves it to the load-event path.
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			if (string.IsNullOrEmpty(ContextualHelpValue) || !Visible)
				return;

			WebFormGenerators_Enum generator_type = (Parent.ParentNode as WebFormNode).ContextualHelpPosition;

			if (generator_type == WebFormGenerators_Enum.UseLanviRaContextHelp)
			{
				// In a grid column, the help is folded into the column title. TitleFormat 3 is
				// set, and the title is a generated expression whose HTML holds the Description
				// and an attribute built by passing ContextualHelpValue to
				// LanviRaEncodeForHtmlAttribute.Udp.
				if (ParentNode is GridColumnsNode)
				{
					sb.AppendLine(GetControlName("Variable") + ".TitleFormat = 3");
					sb.AppendLine(GetControlName("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + Description + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
				}
				else
				{
					// Outside grids, the help becomes the tooltip of the separate ContextHelpImage
					// control.
					sb.AppendLine(GetControlName("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
				}
				return;
			}

			if (!ContextHelpIsInitializedInLoadEvent() && generator_type == WebFormGenerators_Enum.UseControlsListContextHelp)
			{
				AppendContextHelpUserControlLoadCode(sb);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			WebFormNode form = Parent.ParentNode as WebFormNode;
			string item_ref = form.GetVariableName("ContextualHelpControlsListItem");
			sb.AppendLine("&" + item_ref + " = new SELDAZOControlsList.ControlsListItem()");
			sb.AppendLine("&" + item_ref + ".AttachedControl = " + GetControlName("Variable") + ".InternalName");
			// Dynamic controls and combo boxes also get Position "up". All other controls keep the
			// default position.
			if (IsDynamicControlInfo || IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.ComboBox))
			{
				sb.AppendLine("&" + item_ref + ".Position = \"up\"");
			}

			sb.AppendLine("&" + item_ref + ".Html = " + ContextualHelpValue);
			sb.AppendLine("&" + form.GetVariableName("ContextualHelpControlsList") + ".Add(&" + item_ref + ")");
		}

		// Dynamic combo and list boxes are dynamic outright. Any control type other than Edit is
		// not. An Edit is dynamic when its value input type is descriptions.
		internal bool IsDynamicControlInfo
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				if (IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox))
				{
					return true;
				}
				else if (IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.DynamicListBox))
				{
					return true;
				}
				else if (!IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.Edit))
				{
					return false;
				}

				// A ControlInfoNode child overrides the settings of the SDT item's type.
				ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
				if (controlInfo != null)
				{
					return (controlInfo.ValueInputType == ATT.InputType_Enum.Descriptions);
				}

				// Without a ControlInfoNode, the SDT item named by FieldSpecifier is found, and
				// the InputType property of the object its QualifiedType resolves to is compared
				// with 1.
				Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = GetSDTFromReference(SDT).GetItemByFullyQualifiedName(FieldSpecifier);
				PropertiesObject attProperties = (PropertiesObject)Model.Get(sdtItem.QualifiedType);
				return attProperties.GetPropertyValue<int>("InputType") == 1;
			}
		}

		// Checks whether the node's control type equals the given type. A ControlInfoNode child
		// decides if present. Otherwise the ControlType property of the attribute or domain behind
		// the SDT field is compared as an integer with the enum value.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal bool IsControlInfo(ControlInfoNode.LanviRaControlType_Enum controlType)
		{
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
			{
				return (controlInfo.ControlType == controlType);
			}
			else
			{
				Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = GetSDTFromReference(SDT).GetItemByFullyQualifiedName(FieldSpecifier);
				KBObject item = null;
				// A field with no QualifiedType, a type that cannot be resolved, or an object that
				// is neither an attribute nor a domain gives false.
				if (sdtItem.QualifiedType != null)
				{
					item = Model.Get(sdtItem.QualifiedType);
					if (item == null)
					{
						return false;
					}
					if ((item is Jalnora.Genexus.Common.Objects.Attribute))
					{
						Jalnora.Genexus.Common.Objects.Attribute attr = item as Jalnora.Genexus.Common.Objects.Attribute;
						PropertiesObject attProperties = (PropertiesObject)attr;
						return attProperties.GetPropertyValue<int>("ControlType") == ((int)controlType);
					}
					else if ((item is Jalnora.Genexus.Common.Objects.Domain))
					{
						Jalnora.Genexus.Common.Objects.Domain domain = item as Jalnora.Genexus.Common.Objects.Domain;
						PropertiesObject attProperties = (PropertiesObject)domain;
						return attProperties.GetPropertyValue<int>("ControlType") == ((int)controlType);
					}
				}
			}
			return false;
		}
	}
}
