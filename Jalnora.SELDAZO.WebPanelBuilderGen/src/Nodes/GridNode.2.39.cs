/*
 * Defines the designer node for a grid on a web form and decides how its runtime column settings
 * are generated. The class attributes declare the controls, variables and events that go with each
 * grid. Every generated name carries the grid's own internal name through the {InternalName}
 * placeholder. ShouldGenerateGridSettings decides whether a settings section is needed.
 * AppendGridContentSettingsAbstractForm then writes that section's content, adding one row per
 * hideable column. Each row has a caption cell and a visibility-variable cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef pairs a logical key with a name template. For a
	// grid whose InternalName is Orders, the GridTotal variable template gives GridTotal_Orders.
	[NodeDefinition(
		"Grid",
		false,
		"LanviRa.Resources.Icons, Grid",
		typeof(Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName")]
	[ControlDef("GridFiltersUC", ControlType_Enum.Native, ControlVisibilityType_Enum.ToUser, "GridFiltersUC_{InternalName}")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.ToUser, "ExcelErr_{InternalName}", isInnerUse: true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.ToUser, "ExcelFileName_{InternalName}", isInnerUse: true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.ToUser, "GridTotal_{InternalName}", isInnerUse: true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.ToUser, "GridColumns_{InternalName}", isInnerUse: true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.ToUser, "GridTotals_{InternalName}", isInnerUse: true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.ToUser, "GridColumn_{InternalName}", isInnerUse: true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ToUser, "'Export_{InternalName}'", isInnerUse: true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.ToUserDev, "'ToggleContentView_{InternalName}'", isInnerUse: true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.ToUser, "'E_SelectColumns({InternalName})'", isInnerUse: true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.ToUser, "OrderByUC_{InternalName}.OrderByChanged", isInnerUse: true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Native, ControlVisibilityType_Enum.ToUser, "GridTotalsUC_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Native, ControlVisibilityType_Enum.ToUser, "ColumnFilterSections_{InternalName}")]
	[ControlDef("SelectColumns", ControlType_Enum.Native, ControlVisibilityType_Enum.ToUser, "SELDAZOSelectColumns{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.Native, ControlVisibilityType_Enum.ToUser, "OrderByUC_{InternalName}")]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.ToUser, "SelectedOrderBy_{InternalName}", isInnerUse: true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.ToUser, "GridOrder_{InternalName}", isInnerUse: true)]
	[ControlDef("ExportControl", ControlType_Enum.Native, ControlVisibilityType_Enum.ToUser, "Export_{InternalName}")]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", isInnerUse: true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ToUser, "'E_HideShowColumns({InternalName})'", isInnerUse: true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ToUser, "{InternalName}.OnLineActivate", isInnerUse: true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.ToUser, "GridOrders_{InternalName}", isInnerUse: true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Returns true when the base class already wants settings. Otherwise all three conditions
		// must hold: the designer setting allows runtime column selection, the root form uses the
		// WebPanel generator, and this grid enables AllowRuntimeColumnSelection. For example, if
		// the setting is on and the generator is WebPanel but the grid flag is off, the result is
		// false.
		public override bool ShouldGenerateGridSettings()
		{
			// The settings are read before the base check, so Part must be a FormDesignerPart even
			// when the base alone would decide.
			WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			if (base.ShouldGenerateGridSettings())
			{
				return true;
			}
			// The designer-wide switch overrides the grid's own flag, so a grid cannot turn
			// selection on when the form settings disallow it.
			if (!settings.AllowRuntimeColumnSelection)
			{
				return false;
			}
			// The root node has to be a WebFormNode here; for any other root the as-cast gives
			// null and reading Generator throws.
			if ((Part.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.WebPanel)
			{
				return false;
			}
			return AllowRuntimeColumnSelection;
		}

		// Writes the base grid content first and then appends the column-selection rows to the
		// same builder, so those rows always follow the base content.
		protected override void AppendGridContentSettingsAbstractForm(WebFormPart webFormPart, StringBuilder sb)
		{
			base.AppendGridContentSettingsAbstractForm(webFormPart, sb);
			if (AllowRuntimeColumnSelection)
			{
				IEnumerable<AttributeNode> hideableAttributes;
				IEnumerable<VariableNode> hideableVariables;
				IEnumerable<SDTVariableNode> hideableSDTVariables;
				// Splits the grid's columns into hideable attributes, plain variables and SDT
				// variables. Only columns in these sets get a row below.
				GetHideableColumns(out hideableAttributes, out hideableVariables, out hideableSDTVariables);

				// Walks the column container's children in their stored order, so the rows appear
				// in grid column order. Children that are in no hideable set are skipped silently.
				foreach (BaseDesignerNode node in GetChildByType<GridColumnsNode>().Children)
				{
					if (node is AttributeNode && hideableAttributes.Contains(node as AttributeNode))
					{
						AttributeNode gridAttribute = (AttributeNode)node;
						// Each row has two cells: the first holds the column's caption text block
						// and the second holds its visibility variable.
						sb.Append(WebLayoutHelper.BeginRow());
						sb.Append(WebLayoutHelper.BeginCell());
						sb.Append(WebLayoutHelper.GetVariableGridResourceAbtractForm(gridAttribute.GetVariable("RunTimeSelectionTextBlock"), null, gridAttribute.AttributeInternalName));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.BeginCell());
						Dictionary<string, object> properties = new Dictionary<string, object>();
						// The label is hidden here because the first cell already shows the
						// caption, so repeating it would duplicate the text.
						properties["labelPosition"] = "None";
						sb.Append(WebLayoutHelper.Variable(gridAttribute.GetVariableName("IsVisibleVariable"), (string)null, gridAttribute.AttributeInternalName, (ControlInfo)null, properties));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.EndRow());
					}
					if (node is VariableNode && hideableVariables.Contains(node as VariableNode))
					{
						// Plain variables look up their caption under VarRunTimeSelectorTextBlock
						// rather than the attribute key. The key must match what VariableNode
						// defines, or the lookup returns another variable or none.
						VariableNode variable = node as VariableNode;
						sb.Append(WebLayoutHelper.BeginRow());
						sb.Append(WebLayoutHelper.BeginCell());
						sb.Append(WebLayoutHelper.GetVariableGridResourceAbtractForm(variable.GetVariable("VarRunTimeSelectorTextBlock"), null, variable.Name));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.BeginCell());
						Dictionary<string, object> properties = new Dictionary<string, object>();
						properties["labelPosition"] = "None";
						sb.Append(WebLayoutHelper.Variable(variable.GetVariableName("IsVisibleVariable"), (string)null, variable.Name, (ControlInfo)null, properties));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.EndRow());
					}
					if (node is SDTVariableNode && hideableSDTVariables.Contains(node as SDTVariableNode))
					{
						// SDT variables use their own keys, RunTimeSelectorTextBlock and
						// IsVisibleSDTVariable. They are named by Name like plain variables, not
						// by an attribute internal name.
						SDTVariableNode variableSDT = node as SDTVariableNode;
						sb.Append(WebLayoutHelper.BeginRow());
						sb.Append(WebLayoutHelper.BeginCell());
						sb.Append(WebLayoutHelper.GetVariableGridResourceAbtractForm(variableSDT.GetVariable("RunTimeSelectorTextBlock"), null, variableSDT.Name));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.BeginCell());
						Dictionary<string, object> properties = new Dictionary<string, object>();
						properties["labelPosition"] = "None";
						sb.Append(WebLayoutHelper.Variable(variableSDT.GetVariableName("IsVisibleSDTVariable"), (string)null, variableSDT.Name, (ControlInfo)null, properties));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.EndRow());
					}
				}
			}
		}
	}
}
