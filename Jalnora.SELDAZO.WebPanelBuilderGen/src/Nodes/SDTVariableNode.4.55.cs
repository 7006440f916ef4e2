/*
 * Generates code text for a designer node bound to a field of a structured data type (SDT),
 * appending visibility and contextual-help initialization lines to a StringBuilder. The node finds
 * which SDT and level apply by walking up its ancestors. Help text is emitted either at
 * initialization or in the load event: nodes under grid columns or free-style sections take the
 * load-event path under the K2BridgeStandard generator. Control-type checks use a child
 * ControlInfoNode when present and otherwise read the SDT field's domain object from the KB model.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Windows.Forms;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Exceptions;
using Artech.Common.Framework;
using Artech.Common.Helpers.Structure;
using Artech.Common.Objects;
using Artech.Architecture.Common.Client;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Sources;
using Artech.Architecture.Common.UI.ComponentModel;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Dynamic;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Main;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Linting;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Control and variable names are templates filled with the node's internal name, so internal
	// name "Price" yields controls such as "SDTVar_Price" and "TextBlock_var_Price".
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("Variable", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Variable, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Variable, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Variable, "SelectionSummary_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Variable, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "{InternalName}_var_ContextHelpImage", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
		IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Recurses upward through AttributesNode and BaseGridNode ancestors until one supplies an
		// SDT name. Any other node type, or a LayoutContentNode without an SDT, stops the walk
		// with an empty string rather than continuing to its parent.
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is AttributesNode)
			{
				AttributesNode nd = baseDesignerNode as AttributesNode;
				// An AttributesNode with an empty SDT is taken to name its source by its external
				// object. One that does have an SDT defers to its parent.
				if (string.IsNullOrEmpty(nd.SDT))
				{
					return nd.ExternalObjectName;
				}
				return GetVariableSDT((BaseDesignerNode)nd.Parent);
			}
			else if (baseDesignerNode is BaseGridNode)
			{
				BaseGridNode nd = baseDesignerNode as BaseGridNode;
				if (nd.IsSDTTypeDefined())
				{
					return nd.SDT;
				}
				return GetVariableSDT((BaseDesignerNode)nd.Parent);
			}
			else if (baseDesignerNode is LayoutContentNode && (baseDesignerNode as LayoutContentNode).SDT != null)
			{
				return (baseDesignerNode as LayoutContentNode).SDTName;
			}
			return string.Empty;
		}

		// Returns the SDT reference governing this node and, through levelSDT, the level name
		// within it. At the root, the reference is null and the level is empty.
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.Parent == null)
			{
				levelSDT = string.Empty;
				return null;
			}
			else if (node.Parent is GridColumnsNode)
			{
				// A grid column's parent is the columns node, so the grid that owns the SDT sits
				// two levels up.
				BaseGridNode bg2 = node.Parent.Parent as BaseGridNode;
				levelSDT = bg2.SDT;
				return bg2.SDTReference;
			}
			else if (node.Parent is AttributesNode)
			{
				AttributesNode att = node.Parent as AttributesNode;
				if (att.ExternalObject != null)
				{
					levelSDT = att.SDT;
					return att.ExternalObject;
				}
				else if (node.Parent.Parent is FreeStyleSectionNode)
				{
					BaseGridNode grid = node.Parent.Parent.Parent as BaseGridNode;
					levelSDT = grid.SDT;
					return grid.SDTReference;
				}
				else if (node.Parent.Parent is LayoutContentNode layoutContentNode)
				{
					if (layoutContentNode.SDT == null)
					{
						BaseGridNode grid = node.Parent.Parent.Parent as BaseGridNode;
						levelSDT = grid.SDT;
						return grid.SDTReference;
					}
					// A layout content node's own SDT is used at its top level, so no level name
					// applies.
					levelSDT = string.Empty;
					return layoutContentNode.SDT;
				}
			}

			// No matching parent shape was found, so the search repeats from the parent.
			return GetParentSDTAndLevel((BaseDesignerNode)node.Parent, out levelSDT);
		}

		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			AppendContextualHelpLoadEventInitializationCode(sb);
		}

		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
		{
			// Runs only when help text exists and the enclosing web form uses the K2BridgeStandard
			// generator.
			if (!ContextualHelpValue.IsNullOrEmpty() && GenExPanelNodeBase.GetGeneratorType(this.FindAscendant<WebFormNode>()) == WebFormGenerators_Enum.K2BridgeStandard)
			{
				AppendContextHelpUserControlLoadCode(sb);
			}
		}

		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
		}

		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Visible nodes and grid columns emit nothing here.
			if (Visible || this.Parent is GridColumnsNode)
				return;

			if (GenExPanelNodeBase.GetGeneratorType(this.FindAscendant<WebFormNode>()) == WebFormGenerators_Enum.K2BridgeDynamicTab)
			{
				// Outside a grid, the DynamicTab generator hides the whole table container, so the
				// label and side texts disappear with the variable. Inside a grid, only the
				// variable is hidden.
				if (IsInsideGrid)
				{
					sb.AppendLine(GetControlName("Variable") + ".Visible = False");
				}
				else
				{
					sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
				}
			}
			else
			{
				sb.AppendLine(GetControlName("Variable") + ".Visible = False");
			}
		}

		// Nodes in grid columns or free-style sections are repeated per row, so their help is
		// attached in the load event instead.
		private bool ContextHelpIsInitializedInLoadEvent()
		{
			return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
		}
		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			// Hidden nodes get no help text.
			if (ContextualHelpValue.IsNullOrEmpty() || !Visible)
				return;

			WebFormGenerators_Enum generatorType = GenExPanelNodeBase.GetGeneratorType(this.FindAscendant<WebFormNode>());
			if (generatorType == WebFormGenerators_Enum.K2BridgeDynamicTab)
			{
				if (this.Parent is GridColumnsNode)
				{
					// ContextualHelpValue is inserted as expression text, not as a quoted literal,
					// so it must already be valid in the generated code. Title format 3 lets the
					// column title carry the HTML with the help icon.
					sb.AppendLine(GetControlName("Variable") + ".TitleFormat = 3");
					sb.AppendLine(GetControlName("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + Description + "</div>" +
						"<div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
				}
				else
				{
					sb.AppendLine(GetControlName("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
				}
			}
			else if (!ContextHelpIsInitializedInLoadEvent())
			{
				if (generatorType == WebFormGenerators_Enum.K2BridgeStandard)
				{
					AppendContextHelpUserControlLoadCode(sb);
				}
			}
		}

		// Builds a controls-list item attached to the variable control and adds it to the list.
		// Both variable names are read from properties of the enclosing WebFormNode, so one must
		// exist.
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			var webPanelNode =  this.FindAscendant<WebFormNode>();
			string tooltipVar = (string)webPanelNode.GetProperty("ContextualHelpControlsListItem");
			sb.AppendLine("&" + tooltipVar + " = new K2BControlsList.ControlsListItem()");
			sb.AppendLine("&" + tooltipVar + ".AttachedControl = " + GetControlName("Variable") + ".InternalName");
			// Dynamic controls and combo boxes get their help positioned "up".
			if (IsDynamicControlInfo || IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.ComboBox))
			{
				sb.AppendLine("&" + tooltipVar + ".Position = \"up\"");
			}
			sb.AppendLine("&" + tooltipVar + ".Html = " + ContextualHelpValue);
			sb.AppendLine("&" + (string)webPanelNode.GetProperty("ContextualHelpControlsList") + ".Add(&" + tooltipVar + ")");
		}

		// True for dynamic combo and list boxes, and for edit controls whose input type is
		// Descriptions.
		internal bool IsDynamicControlInfo
		{
			get
			{
				if (IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox) ||
					IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.DynamicListBox))
					return true;

				if (!IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.Edit))
					return false;

				// A child ControlInfoNode overrides the domain's settings, so its input type is
				// checked first.
				var controlInfoNode = this.GetChildByType<ControlInfoNode>();
				if (controlInfoNode != null)
					return controlInfoNode.InputType == ATT.InputType_Enum.Descriptions;

				// Otherwise the SDT field's domain object supplies the InputType property,
				// compared as an integer against the enum value.
				SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).GetField(FieldSpecifier);
				return GetWebPanelNode().KBModel.Objects.Get(sdtItem.Domain.Key).GetPropertyValue<int>("InputType") == (int)ATT.InputType_Enum.Descriptions;
			}
		}

		// Compares the requested control type with the child ControlInfoNode's type if one exists,
		// else with the ControlType property of the field's domain.
		internal bool IsControlInfo(ControlInfoNode.LanviRaControlType_Enum controlType)
		{
			var controlInfoNode = this.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
				return controlInfoNode.ControlType == controlType;

			SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).GetField(FieldSpecifier);
			// A field with no domain, a domain key not found in the model, or an object that is
			// neither an Attribute nor a Domain all give false.
			if (sdtItem.Domain == null)
				return false;

			KBObject basedOn = GetWebPanelNode().KBModel.Objects.Get(sdtItem.Domain.Key);
			if (basedOn == null)
				return false;

			if (basedOn is Jalnora.Genexus.Common.Objects.Attribute sdtAttribute)
				return sdtAttribute.GetPropertyValue<int>("ControlType") == (int)controlType;

			if (basedOn is Domain sdtType)
				return sdtType.GetPropertyValue<int>("ControlType") == (int)controlType;

			return false;
		}
	}
}
