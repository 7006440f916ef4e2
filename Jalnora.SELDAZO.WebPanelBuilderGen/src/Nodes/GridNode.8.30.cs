/*
 * Describes a grid node for the web panel builder and supplies the variables that generating a
 * grid needs. The class attributes declare variables, controls and methods by logical name, each
 * with a name pattern built from the grid's InternalName. GenerateVariables yields the base grid
 * variables first. It then adds groups of extra variables only when the grid uses order-by,
 * aggregations, column filters or export. The second argument of each FormVariable is a logical
 * name that matches one of the VariableDef entries below.
 */
using System;
using System.Collections.Generic;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each pattern below embeds {InternalName}, so a grid named Orders gets names such as
	// GridTotals_Orders and SelectedOrderBy_Orders, and several grids on one panel get separate
	// names.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, ManagesChildrenSet = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]

	[VariableDef("GridTotals", VariableVisibilityType_Enum.None, "GridTotals_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.None, "GridTotal_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.None, "GridOrders_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.None, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.None, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.None, "GridColumns_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.None, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.None, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.None, "GridColumn_{InternalName}", true)]

	[ControlDef("ColumnFilterSections", ControlType_Enum.PanelControl, ControlVisibilityType_Enum.None, "ColumnFilterSections_{InternalName}", false)]

	[MethodDef("HideShowColumns", MethodType_Enum.Level0Subroutine, MethodVisibilityType_Enum.None, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Level0Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]

	[ControlDef("GridTotalsUC", ControlType_Enum.PanelControl, ControlVisibilityType_Enum.None, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.PanelControl, ControlVisibilityType_Enum.None, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.PanelControl, ControlVisibilityType_Enum.None, "OrderByUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.PanelControl, ControlVisibilityType_Enum.None, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.PanelControl, ControlVisibilityType_Enum.None, "Export_{InternalName}", false)]

	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		#region IVariablesGenerator Members

		// Lazy iterator: no variable is built until the caller enumerates, and each condition is
		// checked at that point. The order is base variables, then order-by, totals, column info
		// and export variables.
		public IEnumerable<FormVariable> GenerateVariables(VariablesPart varPart)
		{
			// The inherited variables are passed through unchanged before any grid-specific ones,
			// so every variable from the base class is kept.
			foreach (FormVariable baseVariable in base.GenerateVariables(varPart))
			{
				yield return baseVariable;
			}
			// The order-by group has three variables: a numeric SelectedOrderBy, the K2BGridOrders
			// collection and a single GridOrder item, all tied to the OrderByUC control.
			if (this.ShouldGenerateOrderByUserControl())
			{
				Variable selectedOrderBy = new Variable(varPart);
				selectedOrderBy.Type = eDBType.NUMERIC;
				yield return new FormVariable(selectedOrderBy, "SelectedOrderBy");

				Variable gridOrders = new Variable(varPart);
				// DataType.ParseInto resolves the type name against the model of FormDesignerPart
				// and writes the resulting type into gridOrders.
				DataType.ParseInto(FormDesignerPart.Model, "K2BGridOrders", gridOrders);
				yield return new FormVariable(gridOrders, "GridOrders");

				Variable gridOrder = new Variable(varPart);
				// The dotted name sets an item-level type, so this variable can hold one entry of
				// the GridOrders collection.
				DataType.ParseInto(FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", gridOrder);
				yield return new FormVariable(gridOrder, "GridOrder");
			}
			// Totals variables are only created when GridContainsAggregations reports at least one
			// aggregation; otherwise the panel gets no GridTotals variables.
			if (this.GridContainsAggregations())
			{
				Variable gridTotals = new Variable(varPart);
				DataType.ParseInto(FormDesignerPart.Model, "K2BGridTotals", gridTotals);
				yield return new FormVariable(gridTotals, "GridTotals");

				Variable gridTotal = new Variable(varPart);
				DataType.ParseInto(FormDesignerPart.Model, "K2BGridTotals.Column", gridTotal);
				yield return new FormVariable(gridTotal, "GridTotal");
			}
			// Column info variables follow the same pattern as the totals: a collection plus one
			// item variable, both keyed to the InternalName-based names.
			if (this.GridContainsColumnFilters())
			{
				Variable gridColumns = new Variable(varPart);
				DataType.ParseInto(FormDesignerPart.Model, "K2BGridColumnInfo", gridColumns);
				yield return new FormVariable(gridColumns, "GridColumns");

				Variable gridColumn = new Variable(varPart);
				DataType.ParseInto(FormDesignerPart.Model, "K2BGridColumnInfo.Column", gridColumn);
				yield return new FormVariable(gridColumn, "GridColumn");
			}
			// Export needs a file-name URL and an error text only when the spreadsheet is not put
			// into the HTTP response. With IncludeInHttpResponse true, neither variable is
			// generated.
			if (this.ShouldGenerateExport() && !ExportGenerator.ExportSpreadSheet.IncludeInHttpResponse)
			{
				Variable excelFileName = new Variable(varPart);
				// The file name takes the GeneXus Url domain instead of a plain type, so it
				// carries that domain's rules.
				excelFileName.DomainBasedOn = Domain.Get(FormDesignerPart.Model, new QualifiedName("GeneXus", "Url"));
				yield return new FormVariable(excelFileName, "ExcelFileName");

				Variable errorMessage = new Variable(varPart);
				errorMessage.Type = eDBType.VARCHAR;
				errorMessage.Length = 512;
				// The logical name must be written exactly as in the VariableDef above
				// ("ErrorMesasge") for the ExcelErr_{InternalName} name to apply.
				yield return new FormVariable(errorMessage, "ErrorMesasge");
			}
		}

		#endregion
	}
}
