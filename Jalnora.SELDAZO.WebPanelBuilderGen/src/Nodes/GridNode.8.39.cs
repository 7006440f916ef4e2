/*
 * Extends the grid node of a web panel designer with the variables that the grid needs and the
 * child generators that it runs. The class attributes declare the named variables, methods and
 * controls for the grid, each with a name template containing {InternalName}. GetFormVariables
 * first passes on the variables of the child nodes. It then adds variables only for the features
 * this grid turns on: an order-by control, aggregations, column filters and export.
 * ChildrenGenerator exposes the export generator as a child of this node.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each VariableDef is the key that GetFormVariables passes to
	// FormVariable, so a key renamed here must be renamed there too. The key ErrorMesasge is
	// spelled that way in both places, and its template starts with ExcelErr_ rather than with the
	// key.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.WebPanel, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.WebPanel, "GridOrders_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.WebPanel, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.WebPanel, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.WebPanel, "GridColumn_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.WebPanel, "GridTotal_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.WebPanel, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.WebPanel, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.WebPanel, "ExcelFileName_{InternalName}", true)]
	[MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Form, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.WebPanel, "{InternalName}.OnLineActivate", true)]
	[MethodDefAttribute("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.WebPanel, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDefAttribute("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Deploy, "'ToggleContentView_{InternalName}'", true)]
	[MethodDefAttribute("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.WebPanel, "'Export_{InternalName}'", true)]
	[MethodDefAttribute("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.WebPanel, "'E_SelectColumns({InternalName})'", true)]
	[MethodDefAttribute("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.WebPanel, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.WebPanel, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.WebPanel, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.WebPanel, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.WebPanel, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.WebPanel, "OrderByUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.WebPanel, "Export_{InternalName}", false)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// This is an iterator, so no Variable is built until the caller enumerates it, and each
		// new enumeration builds fresh Variable objects. Child variables always come first, and
		// feature variables follow in a fixed order: order-by, totals, columns, then export.
		IEnumerable<FormVariable> IVariablesGenerator.GetFormVariables(VariablesPart varPart)
		{
			foreach (FormVariable childVariable in GetChildrenFormVariables(varPart))
			{
				yield return childVariable;
			}

			// The order-by control needs three variables: a VARCHAR for the chosen order, the
			// SELDAZOGridOrders collection, and a variable typed by the dotted name
			// SELDAZOGridOrders.SELDAZOGridOrdersItem.
			if (ShouldGenerateOrderByUserControl())
			{
				Variable selectedOrderByVariable = new Variable(varPart);
				selectedOrderByVariable.Type = eDBType.VARCHAR;
				yield return new FormVariable(selectedOrderByVariable, "SelectedOrderBy");

				Variable gridOrderByVariable = new Variable(varPart);
				// ParseInto sets the variable's type from the data type named by the string,
				// resolved against the model of the form designer part.
				DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridOrders", gridOrderByVariable);
				yield return new FormVariable(gridOrderByVariable, "GridOrders");

				Variable gridOrderByItemVari = new Variable(varPart);
				DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridOrders.SELDAZOGridOrdersItem", gridOrderByItemVari);
				yield return new FormVariable(gridOrderByItemVari, "GridOrder");
			}

			// Totals are only needed when some column aggregates, so a grid without aggregations
			// gets neither GridTotals nor GridTotal.
			if (GridContainsAggregations())
			{
				Variable gridTotalsVariable = new Variable(varPart);
				DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridTotals", gridTotalsVariable);
				yield return new FormVariable(gridTotalsVariable, "GridTotals");

				Variable gridTotalVariable = new Variable(varPart);
				DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridTotals.Column", gridTotalVariable);
				yield return new FormVariable(gridTotalVariable, "GridTotal");
			}

			// GridColumns and GridColumn are only added when the grid has column filters.
			if (GridContainsColumnFilters())
			{
				Variable gridColumnsVariable = new Variable(varPart);
				DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridColumnInfo", gridColumnsVariable);
				yield return new FormVariable(gridColumnsVariable, "GridColumns");

				Variable gridColumnVariab = new Variable(varPart);
				DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridColumnInfo.Column", gridColumnVariab);
				yield return new FormVariable(gridColumnVariab, "GridColumn");
			}

			if (ShouldGenerateExport())
			{
				// Export adds variables only when the spreadsheet is not included in the HTTP
				// response. In that case a file name typed by the GeneXus Url domain and an error
				// message text are needed. Otherwise export adds nothing here.
				ExportSpreadSheet e = ExportGenerator.ExportSpreadSheet;
				if (!e.IncludeInHttpResponse) {
					Variable excelFileNameVariabl = new Variable(varPart);
					excelFileNameVariabl.DomainBasedOn = Domain.Get(FormDesignerPart.Model, new QualifiedName("GeneXus", "Url"));
					yield return new FormVariable(excelFileNameVariabl, "ExcelFileName");

					Variable errMsgVariable = new Variable(varPart);
					// The error message is a LONGVARCHAR of length 512.
					errMsgVariable.Type = eDBType.LONGVARCHAR;
					errMsgVariable.Length = 512;
					yield return new FormVariable(errMsgVariable, "ErrorMesasge");
				}
			}
		}

		// This always yields exactly one generator, ExportGenerator, whether or not
		// ShouldGenerateExport is true for this grid.
		IEnumerable<IObjectGenerator> IGenerateObject.ChildrenGenerator
		{
			get
			{
				yield return ExportGenerator;
			}
		}
	}
}
