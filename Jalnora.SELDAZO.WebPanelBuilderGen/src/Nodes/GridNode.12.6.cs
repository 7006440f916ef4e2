/*
 * Grid designer node whose class attributes declare the user controls, variables and methods tied
 * to a grid, each with a name template containing {InternalName}. Its main logic generates script
 * text for grid totals: it calls the base class first, then appends lines that bind the totals
 * control, clear the totals collection and add one entry per aggregated column. Other members
 * resolve the freeze-column names, decide whether export applies, and hand out export generators
 * and their report helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using LanviRa.Resources;
using LanviRa.Utils;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Parts;

using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Common.Framework.Step;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Services;
using Artech.Common.Helpers;

using Artech.Udm.Framework;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Interfaces;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.SELDAZO.WebPanelBuilderGen.Designer;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each definition pairs an id with a name template. The ids "GridTotalsUC", "GridTotals",
	// "GridTotal", "FreezeColumnTitlesControlContainer" and "FreezeColumnTitles" are the ones
	// looked up below through GetControlNameFromId and GetVariableNameFromId.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet=true)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Field_Setter_Getter, "OrderByUC_{InternalName}", false)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Field_Setter_Getter, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Field_Setter_Getter, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Field_Setter_Getter, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Field_Setter_Getter, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Field_Setter_Getter, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Field_Setter_Getter, "Export_{InternalName}", false)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Field_Setter_Getter, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Field_Setter_Getter, "ExportToCsv_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Field_Setter_Getter, "GridFiltersUC_{InternalName}", false)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Field_Setter_Getter, "GridOrders_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Field_Setter_Getter, "GridTotal_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Field_Setter_Getter, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Field_Setter_Getter, "GridTotals_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Field_Setter_Getter, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Field_Setter_Getter, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Field_Setter_Getter, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Field_Setter_Getter, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Field_Setter_Getter, "GridColumns_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Field_Setter_Getter, "GridOrder_{InternalName}", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
		// Appends to sb after the base implementation's lines, so its totals code follows whatever
		// the base class writes for the grid refresh.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendGridRefreshAggregationSpecificCode(StringBuilder sb)
		{
			base.AppendGridRefreshAggregationSpecificCode(sb);
			// Links the totals control to the grid by name before any totals are added, then
			// empties the totals collection so totals are rebuilt on every refresh.
			sb.AppendLine($"{this.GetControlNameFromId("GridTotalsUC")}.GridControlName = {this.GetControlNameFromId("Grid")}.InternalName");
			sb.AppendLine($"&{this.GetVariableNameFromId("GridTotals")}.Clear()");

			// Column positions are 1-based. When ShouldIncludeRowSelection is true, counting
			// starts at 2, which leaves position 1 to the row selection.
			int index = 1;

			if (this.ShouldIncludeRowSelection())
			{
				index = 2;
			}

			// Walks the children of the GridColumnsNode child in order. The running index gives
			// each child its grid position.
			foreach (BaseDesignerNode col in GetChildByType<GridColumnsNode>().Children)
			{
				// Children that are not IGridItem, or whose aggregation is None, emit nothing.
				// They still advance the index, so later positions stay aligned. For example, with
				// row selection and columns A (None) then B (Sum), B gets ColumnIndex 3.
				if (col is IGridItem && ((IGridItem)col).IncludeAggregation != IncludeAggregation_Enum.None)
				{
					string totalType = string.Empty;

					// Only Sum is tested. Any other aggregation value besides None gets the
					// average caption.
					if (((IGridItem)col).IncludeAggregation == IncludeAggregation_Enum.Sum)
					{
						totalType = "K2BT_ColumnAggregation_Sum";
					}
					else
					{
						totalType = "K2BT_ColumnAggregation_Average";
					}

					// A new GridTotal value is created for each aggregated column before its
					// fields are set and it is appended to GridTotals.
					sb.AppendLine($"&{this.GetVariableNameFromId("GridTotal")} = new()");
					sb.AppendLine($"&{this.GetVariableNameFromId("GridTotal")}.ColumnIndex = {index}");
					sb.AppendLine($"&{this.GetVariableNameFromId("GridTotal")}.Caption = \"{totalType}\"");
					// The total is read from the column's own variable, formatted as text by the
					// generated code when it runs.
					sb.AppendLine($"&{this.GetVariableNameFromId("GridTotal")}.Value = &{((IGridItem)col).VariableName}.ToFormattedString()");
					sb.AppendLine($"&{this.GetVariableNameFromId("GridTotals")}.Add(&{this.GetVariableNameFromId("GridTotal")})");
				}

				// Runs for every child, aggregated or not.
				index++;
			}
		}

        // Gives the base class the control name for the freeze-column-titles container, resolved
        // from this node's control id.
        public override string FreezeGridColumnTitles => (string) this.GetControlNameFromId("FreezeColumnTitlesControlContainer");

		// Gives the base class the variable name for the freeze-column-titles setting, resolved
		// from this node's variable id.
		public override string FreezeGridColumnTitleVariableName => (string) this.GetVariableNameFromId("FreezeColumnTitles");

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsExportSupported()
		{
			// Export requires both conditions. The form's root WebFormNode must use the WorkUnit
			// generator, and the grid type must be WithBaseTable or
			// WithoutBaseTableForEachInfered.
			return (this.FormDesignerPart.RootNode as WebFormNode).Generator == WebFormGenerators_Enum.WorkUnit && (GridType == GridType_Enum.WithBaseTable || GridType == GridType_Enum.WithoutBaseTableForEachInfered);
		}

		public IEnumerable<IObjectGenerator> GetObjectGenerators()
		{
			// Returns the list held by ExportGenerators without consulting this node's state.
			return ExportGenerators.List;
		}

		public IBaseReportHelper GetReportHelper(Report.ReportTypes exportAction)
		{
			// Looks up the generator for the requested export action. When none is found, the
			// method returns null, so callers must check the result.
			CollectionProcessingGenerator reportGenerator = ExportGenerators.GetGenerator(exportAction);

			if (reportGenerator != null)
			{
				return reportGenerator.BaseReportHelper;
			}

			return null;
		}

		// An option with no attribute never counts as in the grid. Otherwise it is in the grid
		// when any grid attribute's OrderBy, or any grid variable's Value, equals it under ==.
		private bool IsOrderOptionInGrid(OrderOption or)
		{
			if (or.Attribute == null)
			{
				return false;
			}

			if (GridAttributes.Any(a => a.OrderBy == or))
			{
				return true;
			}

			return GridVariables.Any(v => v.Value == or);
		}
	}
}
