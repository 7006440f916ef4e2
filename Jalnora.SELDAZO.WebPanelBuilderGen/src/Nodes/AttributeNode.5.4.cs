/*
 * Registers the attribute node for the web panel designer and lists what it contributes inside a
 * grid: designer commands, generated form variables, names of variables produced on a full unload,
 * and conditional column classes and styles. Class-level ControlDef and VariableDef attributes
 * declare the controls and variables the node owns, each with a name template that includes
 * {InternalName}. Most of the logic asks the enclosing BaseGridNode, or the node's own control
 * type, whether a feature is enabled, and then yields the matching item. Every method here except
 * GetVariablesGeneratedWhenFullUnload is an iterator, so its checks run only when the caller
 * enumerates the result, and they run again on each enumeration.
 */
using Artech.Architecture.Common.Collections;
using Artech.Common.Connectivity;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Importing;
using Jalnora.SELDAZO.ObjectDesigner.Common.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Structs;
using Jalnora.SELDAZO.ObjectDesigner.VersionController.Memento;
using Jalnora.SELDAZO.Panels.Runtime;
using Jalnora.SELDAZO.Platform.Helpers;
using Jalnora.SELDAZO.Resources.Help;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.ExporterHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The Id values used below, such as Id.GridKey, Id.RowSelectionVariable and
	// Id.SelectionSummaryVariable, go through GetVariableNameFromId and GetControlName to reach
	// the entries declared here.
	[ControlDef("Label", ControlType_Enum.TextBox, ControlVisibilityType_Enum.General, "TextBlock_var_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TextBox, ControlVisibilityType_Enum.General, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBox, ControlVisibilityType_Enum.General, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBox, ControlVisibilityType_Enum.General, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBox, ControlVisibilityType_Enum.General, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.TextBox, ControlVisibilityType_Enum.General, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.TextBox, ControlVisibilityType_Enum.General, "{InternalName}_var_LeftText", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBox, ControlVisibilityType_Enum.General, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBox, ControlVisibilityType_Enum.General, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.General, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.General, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.General, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.General, "IsVisible_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.General, "SelectionSummary_{InternalName}", true)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameReadonly = true, InternalNameVisible = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	public partial class AttributeNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, Jalnora.SELDAZO.Common.Report.IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		// Yields designer commands only when the node sits somewhere inside a BaseGridNode. Each
		// command is offered only if the feature it adds is not already present, so a fully set-up
		// column yields nothing.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			AttributeNode optionNode = this;
			if (optionNode.IsInsideParentType<BaseGridNode>())
			{
				if (!optionNode.ShouldGenerateOrderOnColumnTitle())
				{
					yield return new AddOrderFromAttributeCommand();
				}
				if (!optionNode.DetailedSectionFilterExistsForAttribute())
				{
					yield return new AddFilterFromAttributeCommand();
				}
				if (!optionNode.ColumnFilterExistsForAttribute())
				{
					yield return new AddColumnFilterFromAttributeCommand();
				}
			}
		}
		// Yields up to four variables in a fixed order: Orderedby, GridKey, the row selection
		// variable, then the selection summary variable. Each one depends on its own independent
		// check.
		public IEnumerable<FormVariable> GetVariables()
		{
			// Only a direct GridNode parent can turn this on; any other parent makes
			// ShouldGenerateOrderByUserControl return false.
			if (ShouldGenerateOrderByUserControl())
			{
				yield return new FormVariable()
				{
					Name = "Orderedby",
					Type = "Numeric",
					Role = "TableUserControl"
				};
			}

			CommonHelpers.DescriptionLayout(this);

			if (NeedGenerateGridKey)
				yield return new FormVariable()
				{
					Name = GetVariableNameFromId(Id.GridKey),
					Type = "SDT"
				};

			// Only the type is taken from the helper; the variable name comes from this node's
			// RowSelectionVariable definition.
			if (ShouldGenerateNewRowSelection())
			{
				GridNamespaceHelper.GetNewRowSelectionSdtVariable(out string name, out string type);
				yield return new FormVariable()
				{
					Name = GetVariableNameFromId(Id.RowSelectionVariable),
					Type = type
				};
			}

			// True for any of the five selector control types checked in IsDataSelectorControl,
			// and the result is a Character variable.
			if (this.IsDataSelectorControl())
			{
				yield return new FormVariable()
				{
					Name = GetVariableNameFromId(Id.SelectionSummaryVariable),
					Type = "Character"
				};
			}
		}

		// Returns variable names, one per line. For an attribute named Price the result is always
		// ErrorsPrice. If the attribute's data type does not support selection and the control is
		// a data selector, S_AttributeAutPrice and SPrice follow it.
		public string GetVariablesGeneratedWhenFullUnload()
		{
			var sb = new StringBuilder();
			sb.AppendLine("Errors" + Name);
			if (EDBTypeHelper.IsSelectionUnsupportedDataType(GetReferencedObject<Jalnora.Genexus.Common.Objects.Attribute>(AttributeAttrib.AttributeName), Model))
			{
				if (IsDataSelectorControl())
				{
					sb.AppendLine("S_AttributeAut" + Name);
					sb.AppendLine("S" + Name);
				}
			}

			return sb.ToString();
		}

		// Yields at most one class name: the conditional selection-type constant, then SDT, then
		// the node name. It yields nothing when the grid does not generate grid settings.
		public IEnumerable<string> GetAvailableConditionalColumnClasses()
		{
			if (ShouldGenerateGridSettings())
				yield return Constants.GRID_SELECTIONTYPE_CONDITIONAL + "SDT" + Name;
		}

		// Always yields exactly one style, which maps the definesNull key to the null-value CSS
		// constant.
		public IEnumerable<ConditionalThemeClass> GetAvailableConditionalStyles()
		{
			yield return new ConditionalThemeClass("definesNull", Constants.NULL_VALUE_CSS);
		}
	}
}
