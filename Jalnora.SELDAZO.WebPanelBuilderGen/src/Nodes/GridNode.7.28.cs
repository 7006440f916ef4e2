/*
 * GridNode is a designer node for a grid. Its attributes declare the variables, controls and
 * events the grid needs, each named after the node's internal name. GenerateVariables yields the
 * base class's variables and then adds extra groups, one for each grid feature that is turned on:
 * order-by control, totals, column filters and file export. IGrid.Columns gives the grid's columns
 * by filtering the children of ColumnList. Both members are lazy iterators, so the checks and
 * filters run only as a caller enumerates.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Report;
using Artech.Genexus.Common.Types;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every generated-name template contains {InternalName}, so each grid node gets its own
	// variables, controls and events. The first argument of each VariableDef is the logical name
	// that GenerateVariables passes to FormVariable, such as "GridTotals" or "ErrorMesasge". A
	// variable created there must use exactly the same spelling as its attribute here.
	[VariableDef("GridTotal", VariableVisibilityType.MainCompletionLocalVar, "GridTotal_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName",
		ManagesChildrenSet = true)]
	[VariableDef("GridTotals", VariableVisibilityType.MainCompletionLocalVar, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType.MainCompletionLocalVar, "GridOrders_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType.DivControl, ControlVisibilityType.MainCompletionLocalVar, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType.MainCompletionLocalVar, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType.MainCompletionLocalVar, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType.MainCompletionLocalVar, "GridColumns_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType.MainCompletionLocalVar, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType.MainCompletionLocalVar, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType.MainCompletionLocalVar, "ExcelFileName_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType.DivControl, ControlVisibilityType.MainCompletionLocalVar, "Export_{InternalName}", false)]
	[MethodDef("HideShowColumns", MethodType.Sub, MethodVisibilityType.MainCompletionLocalVar, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType.Sub, MethodVisibilityType.MainCompletionPublic, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType.Event, MethodVisibilityType.MainCompletionLocalVar, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SelectColumns", MethodType.Event, MethodVisibilityType.MainCompletionLocalVar, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType.Event, MethodVisibilityType.MainCompletionLocalVar, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("OrderByUC", ControlType.DivControl, ControlVisibilityType.MainCompletionLocalVar, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType.DivControl, ControlVisibilityType.MainCompletionLocalVar, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType.DivControl, ControlVisibilityType.MainCompletionLocalVar, "GridFiltersUC_{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType.Event, MethodVisibilityType.MainCompletionLocalVar, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType.Event, MethodVisibilityType.MainCompletionProtectedVar, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType.DivControl, ControlVisibilityType.MainCompletionLocalVar, "K2BSelectColumns{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		// Base variables come first, and then the feature groups always follow in the same order:
		// order-by, totals, column filters, export. Every new Variable is built from varPart and
		// then has its type changed. A feature check runs only when enumeration reaches it, so a
		// caller that stops early never evaluates the later checks.
		public override IEnumerable<FormVariable> GenerateVariables(Variable varPart)
		{
			foreach (FormVariable baseVariable in base.GenerateVariables(varPart))
			{
				yield return baseVariable;
			}

			if (this.ShouldGenerateOrderByUserControl())
			{
				// Numeric variable that holds the order-by option chosen in the OrderByUC control.
				Variable orderByPart = new Variable(varPart);
				orderByPart.Type = eDBType.NUMERIC;
				FormVariable orderByVariable = new FormVariable(orderByPart, "SelectedOrderBy");
				yield return orderByVariable;

				Variable columnFilterSectionPart = new Variable(varPart);
				// The types are resolved by name against the designer model. The next pair is
				// typed with the collection name and with its dotted item name, which gives one
				// variable for the whole list and one for a single entry.
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridOrders", columnFilterSectionPart);
				FormVariable gridOrdersVariable = new FormVariable(columnFilterSectionPart, "GridOrders");
				yield return gridOrdersVariable;

				Variable columnfilterSectionItemPart = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", columnfilterSectionItemPart);
				FormVariable gridOrderVariable = new FormVariable(columnfilterSectionItemPart, "GridOrder");
				yield return gridOrderVariable;
			}

			// Totals variables are produced only when the grid has aggregations, and they follow
			// the same pairing: GridTotals for the collection and GridTotal for a single column.
			if (this.GridContainsAggregations())
			{
				Variable totalsPart = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridTotals", totalsPart);
				FormVariable totalsVariable = new FormVariable(totalsPart, "GridTotals");
				yield return totalsVariable;

				Variable totalsItemPart = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridTotals.Column", totalsItemPart);
				FormVariable totalItemVariable = new FormVariable(totalsItemPart, "GridTotal");
				yield return totalItemVariable;
			}

			// GridColumns and GridColumn hold the column-info structure used by the column-filter
			// and column-selection features.
			if (this.GridContainsColumnFilters())
			{
				Variable gridColumnsVariablePart = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridColumnInfo", gridColumnsVariablePart);
				FormVariable gridColumnsVariable = new FormVariable(gridColumnsVariablePart, "GridColumns");
				yield return gridColumnsVariable;

				Variable gridColumnsVariableItemPart = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridColumnInfo.Column", gridColumnsVariableItemPart);
				FormVariable gridColumnVariable = new FormVariable(gridColumnsVariableItemPart, "GridColumn");
				yield return gridColumnVariable;
			}

			// Export variables are needed only when export is enabled and the spreadsheet is not
			// written into the HTTP response. In that case the file name and any error message
			// have to be carried back in variables.
			if (this.ShouldGenerateExport() && !this.ExportGenerator.ExportSpreadSheet.IncludeInHttpResponse)
			{
				Variable exportPart = new Variable(varPart);
				// ExcelFileName takes the standard GeneXus Url domain.
				exportPart.DomainBasedOn = Domain.Get(this.FormDesignerPart.Model, new QualifiedName("GeneXus", "Url"));
				FormVariable urlVariable = new FormVariable(exportPart, "ExcelFileName");
				yield return urlVariable;

				Variable errorMessagePart = new Variable(varPart);
				errorMessagePart.Type = eDBType.VARCHAR;
				// The error text is a VARCHAR limited to 512 characters.
				errorMessagePart.Length = 512;
				FormVariable errorMessageVariable = new FormVariable(errorMessagePart, "ErrorMesasge");
				yield return errorMessageVariable;
			}
		}

		#region IGrid Members

		// Because this is an explicit interface implementation, the property is reachable only
		// through an IGrid reference and not on GridNode itself.
		IEnumerable<ICustomizableColumn> IGrid.Columns
		{
			get
			{
				// Children of ColumnList that are not GridColumn instances are skipped, so other
				// node kinds placed under the column list never appear as customizable columns.
				foreach (DesignerNode col in this.ColumnList.Children)
				{
					if (col is GridColumn)
						yield return (GridColumn)col;
				}
			}
		}

		#endregion
	}
}
