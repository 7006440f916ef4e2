/*
 * Declares, through class attributes, the controls, events, subroutines and variables a grid node
 * produces, each named from a template containing {InternalName}, and supplies the object
 * generators and form variables for that grid. GenerateVariables yields the base grid variables
 * first, then adds one group of variables per optional feature: the order-by control, column
 * aggregations, column filters, and export without an HTTP response. Each variable is paired with
 * a logical name that matches a VariableDef attribute above the class, so the attributes and the
 * method must stay in step.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.WorkWithDevices;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Common.Events;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Report;
using Artech.Packages.UI.UDM;
using Jalnora.SELDAZO.ObjectDesigner.DataProvider;
using Jalnora.SELDAZO.Common.Q;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each VariableDef is the logical name that GenerateVariables passes to
	// FormVariable, so "ErrorMesasge" must be spelled identically in both places or the variable
	// will not match its definition.
	[ControlDef("GridFiltersUC", ControlType_Enum.PlaceholderControl, ControlVisibilityType_Enum.VisibleControl, "GridFiltersUC_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.IgnoreVariable, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.IgnoreVariable, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.IgnoreVariable, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.IgnoreVariable, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.IgnoreVariable, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.IgnoreVariable, "GridColumn_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.IgnoreEvent, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PrivateMethod, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.EVENT, MethodVisibilityType_Enum.IgnoreEvent, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.EVENT, MethodVisibilityType_Enum.IgnoreEvent, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.PlaceholderControl, ControlVisibilityType_Enum.VisibleControl, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.PlaceholderControl, ControlVisibilityType_Enum.VisibleControl, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.PlaceholderControl, ControlVisibilityType_Enum.VisibleControl, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.PlaceholderControl, ControlVisibilityType_Enum.VisibleControl, "OrderByUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.IgnoreVariable, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.IgnoreVariable, "GridOrder_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.PlaceholderControl, ControlVisibilityType_Enum.VisibleControl, "Export_{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PublicMethod, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.IgnoreEvent, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.IgnoreVariable, "GridOrders_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.IgnoreEvent, "{InternalName}.OnLineActivate", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		#region Export

		// Yields ExportGenerator unconditionally, so callers always receive exactly one generator
		// whether or not export is enabled for this grid.
		public IEnumerable<IObjectGenerator> GetObjectGenerators()
		{
			yield return ExportGenerator;
		}

		#endregion
		
		#region IVariablesGenerator
		
		// Lazy iterator: the Variable objects are only built when the caller enumerates, and each
		// is created against the same varPart. Base variables come first, then each feature group
		// in a fixed order, and a group is skipped entirely when its condition is false.
		public IEnumerable<FormVariable> GenerateVariables(object varPart)
		{
			GridNode gridNode = this;

			foreach (FormVariable formVariable in gridNode.GenerateBaseVariables(varPart))
			{
				yield return formVariable;
			}

			// The order-by control needs three variables: the selected option as text, plus the
			// collection of orders and a single item used to fill it.
			if (gridNode.ShouldGenerateOrderByUserControl())
			{
				var selectedOrderByVariable = new Variable(varPart);
				// Only the type is set here; no length is assigned in this code.
				selectedOrderByVariable.Type = eDBType.CHARACTER;
				yield return new FormVariable(selectedOrderByVariable, "SelectedOrderBy");

				Variable vGridOrders = new Variable(varPart);
				// The collection and its item type must resolve to the same SDT. If
				// "SELDAZOGridOrders" is renamed, the item path on the next variable has to
				// change with it.
				DataType.ParseInto(gridNode.FormDesignerPart.Model, "SELDAZOGridOrders", vGridOrders);
				yield return new FormVariable(vGridOrders, "GridOrders");

				Variable vGridOrder = new Variable(varPart);
				// The dotted path names the item type inside the collection SDT, so this variable
				// holds one element of the collection declared just above.
				DataType.ParseInto(gridNode.FormDesignerPart.Model, "SELDAZOGridOrders.SELDAZOGridOrdersItem", vGridOrder);
				yield return new FormVariable(vGridOrder, "GridOrder");
			}

			// Totals variables exist only when some column aggregates, which keeps grids without
			// totals free of unused variables.
			if (gridNode.GridContainsAggregations())
			{
				Variable vGridTotals = new Variable(varPart);
				DataType.ParseInto(gridNode.FormDesignerPart.Model, "SELDAZOGridTotals", vGridTotals);
				yield return new FormVariable(vGridTotals, "GridTotals");

				Variable vGridTotal = new Variable(varPart);
				// Same collection.item pattern as the order variables: the collection SDT and one
				// of its "Column" items.
				DataType.ParseInto(gridNode.FormDesignerPart.Model, "SELDAZOGridTotals.Column", vGridTotal);
				yield return new FormVariable(vGridTotal, "GridTotal");
			}

			// Column filters reuse the column-info SDT, both as the full collection and as a
			// single column entry.
			if (gridNode.GridContainsColumnFilters())
			{
				Variable vGridColumnInfo = new Variable(varPart);
				DataType.ParseInto(gridNode.FormDesignerPart.Model, "SELDAZOGridColumnInfo", vGridColumnInfo);
				yield return new FormVariable(vGridColumnInfo, "GridColumns");

				// The variable SELDAZOGridColumnInfo.Column is used to know which column to filter over
				Variable vGridColumn = new Variable(varPart);
				DataType.ParseInto(gridNode.FormDesignerPart.Model, "SELDAZOGridColumnInfo.Column", vGridColumn);
				yield return new FormVariable(vGridColumn, "GridColumn");
			}

			// Export variables are needed only when the spreadsheet is not written into the HTTP
			// response. For example, with export enabled and IncludeInHttpResponse true, the
			// condition is false and neither variable is produced; with IncludeInHttpResponse
			// false, both are.
			if (gridNode.ShouldGenerateExport() && !gridNode.ExportGenerator.ExportSpreadSheet.IncludeInHttpResponse)
			{
				Variable vExcelFileName = new Variable(varPart);
				// Basing the file-name variable on the GeneXus Url domain gives it that domain's
				// type instead of setting a type by hand.
				vExcelFileName.DomainBasedOn = Domain.Get(gridNode.FormDesignerPart.Model, new QualifiedName("GeneXus", "Url"));
				yield return new FormVariable(vExcelFileName, "ExcelFileName");

				Variable vExcelErr = new Variable(varPart);
				vExcelErr.Type = eDBType.VARCHAR;
				// A 512-character VARCHAR holds the export error message text.
				vExcelErr.Length = 512;
				yield return new FormVariable(vExcelErr, "ErrorMesasge");
			}
		}
		#endregion
	}
}
