/*
 * Builds generated-code text for a designer grid by appending lines to a StringBuilder: row and
 * cell class assignments, refresh-time setup, and aggregation totals. It also exposes the grid's
 * variables, runtime-selectable columns, object generators and a lazily built export helper.
 * During refresh, AppendSpecificGridRefreshCode writes order-by and column-visibility lines, then
 * hands off to the class-initialization and filter steps. Class initialization runs only when
 * HasConditionalRowOrCellClasses finds a non-empty class list on the grid or on one of its
 * columns. Export code is produced only when the Export flag is set and the generator and grid
 * type pass IsExportSupported.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using Jalnora.Architecture.UI.Framework.Controls;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Data;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Data.ColumnSelection;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridEventDescriptors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Designer;
using Jalnora.SELDAZO.ObjectDesigner.Enums;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework.Commands;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Parts;
using SELDAZO.Packages.Editors.UI.Actions;
using SELDAZO.Packages.Editors.UI.Actions.Group;
using Jalnora.Genexus.Common;
using Jalnora.Common.Framework.Services;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Genexus.Common.View;
using System.Collections;
using Jalnora.SELDAZO.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name pattern in these definitions embeds the {InternalName} placeholder, so the
	// events, controls and variables declared for one grid get names distinct from those of
	// another grid on the same form.
	[MethodDef("HideShowColumns", MethodType_Enum.Variable, MethodVisibilityType_Enum.Editable, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Variable, MethodVisibilityType_Enum.Declared, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Editable, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Editable, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Editable, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Invisible, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Editable, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("OrderByUC", ControlType_Enum.Variable, ControlVisibilityType_Enum.Declared, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Variable, ControlVisibilityType_Enum.Declared, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.Variable, ControlVisibilityType_Enum.Declared, "GridFiltersUC_{InternalName}", false)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Declared, "GridTotal_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Declared, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Declared, "GridOrders_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Variable, ControlVisibilityType_Enum.Declared, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Declared, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Declared, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Declared, "GridColumns_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Declared, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Declared, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Declared, "ExcelFileName_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.Declared, "Export_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Variable, ControlVisibilityType_Enum.Declared, "SELDAZOSelectColumns{InternalName}", false)]
	public class GridNode : BaseGridNode, IGrid, IVariablesGenerator, IGenerateObject
	{
		// Writes the per-row class assignments. When row selection is on, the selection column
		// gets the theme's default row class, joined with rowClass if one is given. Then each
		// combo and action column under the GridColumnsNode child is passed on, followed by the
		// attribute, variable and SDT variable columns.
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			if (ShouldIncludeRowSelection())
			{
				List<string> classValues = new List<string>();
				classValues.Add(((WebPanelDesignerSettings)((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>()).GetDefaultGridRowClass());
				if (rowClass.IsNotEmpty()) 
					classValues.Add(rowClass);

				// The values are inserted as expressions and chained with a literal space. For
				// example, a default class D and a rowClass &R become D + !" " + &R. With an empty
				// rowClass, only D is written.
				string valuesArray = string.Join(" + !\" \" + ", classValues.Select(v => v).ToArray());
				sb.AppendLine($"&{ItemSelected.NodeName}.ColumnClass = {valuesArray}");
			}

			// The GridColumnsNode child is dereferenced without a check, so a grid is expected to
			// always have one.
			GridColumnsNode gridColumnsChild = GetChildByType<GridColumnsNode>();
			IEnumerable<ComboNode> rowSelectNodes = gridColumnsChild.GetChildrenByType<ComboNode>();
			foreach (ComboNode col in rowSelectNodes)
			{
				AppendConditionalClassOnSingleRowSelectionNode(col, sb, rowClass);
			}
			foreach (ActionNode actionChild in gridColumnsChild.GetChildrenByType<ActionNode>())
			{
				AppendConditionalCellClassFromSingleClassNode(actionChild, sb, rowClass);
			}
			foreach (IGridAttributeNode col in GridAttributes)
			{
				AppendConditionalClassOnSingleColNode((AttributeNode)col, sb, rowClass);
			}
			foreach (IGridVariableNode colVar in GridVariables)
			{
				AppendConditionalClassOnSingleGridVarNode((VariableNode)colVar, sb, rowClass);
			}
			foreach (IGridSDTVariableNode sdtVarCols in GridSDTVariables)
			{
				AppendConditionalClassOnSingleGridSDTVarNode((SDTVariableNode)sdtVarCols, sb, rowClass);
			}
		}

		// Returns true as soon as either the grid's own row classes or any one column has a
		// non-empty conditional class list. If neither holds, every refresh-time class
		// initialization is skipped.
		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			if (HasConditionalRowClasses())
				return true;
			foreach (BaseDesignerNode col in cols.GetChildren())
			{
				if (col is AttributeNode)
				{
					if (((AttributeNode)col).ConditionalClasses != null && !((AttributeNode)col).ConditionalClasses.ConditionalClasses.IsEmpty()) 
						return true;
				}
				// Variable nodes flagged as SDT variables are excluded here, so a column counts
				// only as a plain variable or as an SDTVariableNode.
				if (col is VariableNode && !((VariableNode)col).IsSDTVariable)
				{
					if (((VariableNode)col).ConditionalClasses != null && ((VariableNode)col).ConditionalClasses.ConditionalClasses.IsEmpty() == false)
						return true;
				}
				if (col is SDTVariableNode)
				{
					if (((SDTVariableNode)col).ConditionalClasses != null && ((SDTVariableNode)col).ConditionalClasses.ConditionalClasses.IsEmpty() == false)
						return true;
				}
			}
			return false;
		}

		private bool HasConditionalRowClasses()
		{
			// Each level is null-checked first, so an absent container or list counts as "no row
			// classes".
			return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && ConditionalRowClasses.ConditionalClasses.IsEmpty() == false;
		}

		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			// Copies the current ordering into the order-by control's selection variable before
			// the grid is drawn again.
			if (ShouldGenerateOrderByUserControl())
			{
				sb.AppendLine($"&{SelectedOrderBy} = &{OrderedBy}");
			}
			if (GetAllowRuntimeColumnSelectionValue())
			{
				sb.AppendLine($"Do {HideShowColumns}");
			}
			// Class setup comes after the order-by and column-visibility lines, and the filters
			// control is initialized last.
			AppendConditionalRowClassesInitializationCode(sb);
			AppendGridFiltersUCInitializationCode(sb);
		}

		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			GridColumnsNode columns = GetChildByType<GridColumnsNode>();
			// If there is no conditional class anywhere, this returns before writing anything,
			// including the selection-column header class.
			if (!HasConditionalRowOrCellClasses(columns))
				return;

			if (ShouldIncludeRowSelection())
			{
				sb.AppendLine($"&{ItemSelected.NodeName}.ColumnHeaderClass = ThemeClass:{((WebPanelDesignerSettings)((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>()).GetDefaultGridRowClass()}");
			}
			// Unlike the per-row pass, this walks the column children directly by node type
			// instead of using the GridAttributes, GridVariables and GridSDTVariables collections.
			foreach (AttributeNode col in columns.GetChildrenByType<AttributeNode>())
			{
				AppendConditionalClassInitializationOnSingleColNode(col, sb);
			}
			foreach (VariableNode colVar in columns.GetChildrenByType<VariableNode>())
			{
				AppendConditionalClassInitializationOnSingleGridVarNode(colVar, sb);
			}
			foreach (SDTVariableNode sdtVarCol in columns.GetChildrenByType<SDTVariableNode>())
			{
				AppendConditionalClassInitializationOnSingleGridSDTVarNode(sdtVarCol, sb);
			}
			foreach (ActionNode actionChild in columns.GetChildrenByType<ActionNode>())
			{
				AppendConditionalClassInitializationFromSingleActionNode(actionChild, sb);
			}
		}

		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
			sb.AppendLine(String.Format("&{0}.TitleFormat = 1", ItemSelected.NodeName));
			// Both {0} placeholders become the selection column name, so the header checkbox
			// passes that name to checkallgrid. The class placeholder {1} is always filled with an
			// empty string.
			sb.AppendLine(String.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", ItemSelected.NodeName, string.Empty));
		}

		internal override void AppendGridRefreshAggregationSpecificCode(StringBuilder sb)
		{
			base.AppendGridRefreshAggregationSpecificCode(sb);
			// Links the totals control to this grid by name, and clears the totals collection so
			// that entries from an earlier refresh are not kept.
			sb.AppendLine($"{GridTotalsUC}.GridControlName = {Grid}.InternalName");
			sb.AppendLine($"&{GridTotals}.Clear()");
			// When row selection is included, it occupies the first column, so data columns start
			// at index 2; otherwise they start at 1.
			int colIndex = ShouldIncludeRowSelection() ? 2 : 1;
			foreach (BaseDesignerNode column in GetChildByType<GridColumnsNode>().GetChildren())
			{
				if (column is IGridItem && ((IGridItem)column).Aggregation != IncludeAggregation_Enum.NONE)
				{
					// SUM maps to the sum caption; every other aggregation except NONE falls
					// through to the average caption.
					string column_Aggregation = ((IGridItem)column).Aggregation == IncludeAggregation_Enum.SUM ? "K2BT_ColumnAggregation_Sum" : "K2BT_ColumnAggregation_Average";
					sb.AppendLine($"&{GridTotal} = new()");
					sb.AppendLine(String.Format("&{0}.ColumnIndex = {1}", GridTotal, colIndex));
					sb.AppendLine($"&{GridTotal}.Caption = \"{column_Aggregation}\"");
					sb.AppendLine($"&{GridTotal}.Value = &{((IGridItem)column).AggregationVariableName}.ToFormattedString()");
					sb.AppendLine($"&{GridTotals}.Add(&{GridTotal})");
				}
				// The index advances for every child, including columns without aggregation, so it
				// tracks the visual position. Example: with row selection, columns A (none) and B
				// (SUM) give B the ColumnIndex 3.
				colIndex++;
			}
		}

		#region IVariablesGenerator

		// Only the control variables of the given part are passed through; nothing else is added.
		public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			foreach (FormVariable v in GetControlVariables(varPart))
			{
				yield return v;
			}
		}
		#endregion
		protected override IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns()
		{
			// Columns are offered for runtime selection when the grid has a base table. A grid
			// without a base table qualifies only once IsForEachDone reports true; otherwise the
			// sequence is empty.
			if (GridType == GridType_Enum.WithBaseTable || (GridType != GridType_Enum.WithBaseTable && IsForEachDone()))
			{
				foreach (BaseColumnNode col in GridColumns.GetChildren())
				{
					yield return col;
				}
			}
		}
		public IBaseReportHelper ExportHelperCode
		{
			get
			{
				// Built on first access and cached in _exportObject, so later calls return the
				// same instance.
				if (_exportObject == null)
				{
					_exportObject = new ExportObject(this);
				}
				return (IBaseReportHelper)_exportObject;
			}
		}
		public bool ShouldGenerateExport()
		{
			// Export needs both the user's Export setting and generator support; either alone
			// yields false.
			return (Export && IsExportSupported());
		}
		public bool IsExportSupported()
		{
			// Supported only when the root node's web form generator is the one value checked here
			// and the grid either has a base table or is the inferred for-each kind without one.
			return (Part.RootNode as WebFormNode).GetWebFormGenerator() == WebFormGenerators_Enum.AngularOutSystems &&
				 (GridType == GridType_Enum.WithBaseTable || GridType == BaseGridNode.GridType_Enum.WithoutBaseTableForEachInfered);
		}
		public IEnumerable<IObjectGenerator> GetObjectGenerators()
		{
			// Passes through the variable generators unchanged, so this node contributes no object
			// generators of its own.
			foreach (IObjectGenerator variableGenerator in this.GetVariableGenerators())
			{
				yield return variableGenerator;
			}
		}
    }
}
