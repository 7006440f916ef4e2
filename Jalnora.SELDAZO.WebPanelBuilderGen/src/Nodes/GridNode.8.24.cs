/*
 * Lazily builds the list of form variables a grid node needs in its web panel. It starts with the
 * base grid variables, then adds groups only when the grid's configuration calls for them:
 * order-by selection, totals, column filters, export-generator variables and a
 * freeze-column-titles flag. The class attributes map logical names to generated names, and the
 * names yielded here (SelectedOrderBy, GridOrders, GridTotals, GridColumns, FreezeColumnTitles and
 * so on) match those VariableDef logical names. Each variable is created fresh against the
 * supplied VariablesPart, and the typed ones get their type by parsing a type name against the
 * form designer part's model.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System.Collections.Generic;
	using Artech.Architecture.Common.Objects;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Types;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using LanviRa.Resources;

	// Each template substitutes the node's internal name for {InternalName}, so a grid named
	// Orders yields a variable GridTotals_Orders and an event 'ExportToCsv_Orders'; grids with
	// different internal names in one panel therefore get distinct members.
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Public, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Public, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
			InternalNameVisible = true,
			InternalNameDescription = "Name",
			CaptionProperties = "InternalName",
			ManagesChildrenSet = true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Public, "GridTotals_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
		// As an iterator, no conditions are evaluated and no variables are created until the
		// caller enumerates the result. Enumerating twice re-runs every check and builds new
		// Variable instances each time.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			GridNode gridNode = this;
			// The base grid variables always come first, ahead of every conditional group, so
			// callers see a stable leading order.
			foreach (FormVariable baseVariable in gridNode.GetGridVariables(varPart))
			{
				yield return baseVariable;
			}
			// The order-by group pairs a plain VARCHAR for the selected order with two variables
			// typed from the model by name. The dotted name gives the second one a type beneath
			// K2BGridOrders.
			if (gridNode.ShouldGenerateOrderByUserControl())
			{
				var selectedOrderBy = new Jalnora.Genexus.Common.Variable(varPart);
				selectedOrderBy.Type = eDBType.VARCHAR;
				yield return new FormVariable(selectedOrderBy, "SelectedOrderBy");
				var gridOrders = new Jalnora.Genexus.Common.Variable(varPart);
				// FormDesignerPart is cast to KBObjectPart only to reach its Model, which
				// ParseInto needs to resolve the type name; ParseInto then sets the variable's
				// type in place.
				DataType.ParseInto(((KBObjectPart) gridNode.FormDesignerPart).Model, "K2BGridOrders", (ITypedObject) gridOrders);
				yield return new FormVariable(gridOrders, "GridOrders");
				var orderItem = new Jalnora.Genexus.Common.Variable(varPart);
				DataType.ParseInto(((KBObjectPart) gridNode.FormDesignerPart).Model, "K2BGridOrders.K2BGridOrdersItem", (ITypedObject) orderItem);
				yield return new FormVariable(orderItem, "GridOrder");
			}
			// Totals variables are added only when at least one aggregation exists. A grid with no
			// aggregations yields neither GridTotals nor GridTotal.
			if (gridNode.GridContainsAggregations())
			{
				var gridTotals = new Jalnora.Genexus.Common.Variable(varPart);
				DataType.ParseInto(((KBObjectPart) gridNode.FormDesignerPart).Model, "K2BGridTotals", (ITypedObject) gridTotals);
				yield return new FormVariable(gridTotals, "GridTotals");
				var gridTotal = new Jalnora.Genexus.Common.Variable(varPart);
				DataType.ParseInto(((KBObjectPart) gridNode.FormDesignerPart).Model, "K2BGridTotals.Column", (ITypedObject) gridTotal);
				yield return new FormVariable(gridTotal, "GridTotal");
			}
			// Column-filter variables follow the same pairing pattern, using the K2BGridColumnInfo
			// type and its dotted Column name.
			if (gridNode.GridContainsColumnFilters())
			{
				var gridColumns = new Jalnora.Genexus.Common.Variable(varPart);
				DataType.ParseInto(((KBObjectPart) gridNode.FormDesignerPart).Model, "K2BGridColumnInfo", (ITypedObject) gridColumns);
				yield return new FormVariable(gridColumns, "GridColumns");
				var gridColumn = new Jalnora.Genexus.Common.Variable(varPart);
				DataType.ParseInto(((KBObjectPart) gridNode.FormDesignerPart).Model, "K2BGridColumnInfo.Column", (ITypedObject) gridColumn);
				yield return new FormVariable(gridColumn, "GridColumn");
			}
			// Each export generator that will be generated contributes its own caller-side
			// variables. A generator with ShouldBeGenerated false adds nothing, and one with an
			// empty CallerObjectVariables list also adds nothing.
			foreach (var generator in gridNode.ExportGenerators.List)
			{
				if (!generator.ShouldBeGenerated)
				{
					continue;
				}
				foreach (var (varDef, mustCopy) in generator.CallerObjectVariables)
				{
					var variable = new Jalnora.Genexus.Common.Variable(varPart);
					// ToVariable copies the definition onto the fresh variable. The yielded name
					// comes from varDef.Name rather than a fixed string, and mustCopy is passed
					// through unchanged.
					varDef.ToVariable(variable);
					yield return new FormVariable(variable, varDef.Name, mustCopy);
				}
			}
			// This check is separate from the loop above, so the Boolean FreezeColumnTitles
			// variable depends only on GridContainsExportGenerators, not on whether any generator
			// had ShouldBeGenerated set.
			if (gridNode.GridContainsExportGenerators())
			{
				var freeze = new Jalnora.Genexus.Common.Variable(varPart);
				freeze.Type = eDBType.Boolean;
				yield return new FormVariable(freeze, "FreezeColumnTitles");
			}
		}
	}
}
