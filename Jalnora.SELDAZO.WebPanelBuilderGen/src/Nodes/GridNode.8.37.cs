/*
 * Declares through attributes the controls, variables, events and subroutines that a grid adds to
 * a generated web panel, and produces the form variables the grid needs. Each declared name is a
 * pattern containing {InternalName}, so two grids on one panel get different names.
 * SelectedGridVariables filters the grid's variables down to those shown in the selected grid.
 * GetVariables lazily yields checkbox variables first, then adds order-by, totals, column-filter
 * and export variables only when the grid uses that feature. Because the list is built lazily,
 * each feature check runs only when enumeration reaches it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Xml.XPath;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Elements;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("GridFiltersUC", ControlType_Enum.Grid, ControlVisibilityType_Enum.Control,
	"GridFiltersUC_{InternalName}", false)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Control, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Control, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Control, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Control, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Control, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Control, "GridColumn_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Control,
	"'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Parent,
	"'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Control,
	"'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Control,
	"OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Grid, ControlVisibilityType_Enum.Control,
	"GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Grid, ControlVisibilityType_Enum.Control,
	"ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Grid, ControlVisibilityType_Enum.Control,
	"K2BSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Grid, ControlVisibilityType_Enum.Control,
	"OrderByUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Control, "SelectedOrderBy_{InternalName}",
	true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Control, "GridOrder_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.Grid, ControlVisibilityType_Enum.Control,
	"Export_{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Object,
	"'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Control,
	"'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Control, "GridOrders_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Control,
	"{InternalName}.OnLineActivate", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true,
	InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Yields, in GridVariables order, each variable that is a selected key or that asks to be
		// shown in the selected grid. A variable meeting both tests is yielded once, because the
		// || stops at the first true test.
		public IEnumerable<IGridVariableNode> SelectedGridVariables
		{
			get
			{
				foreach (IGridVariableNode variable in GridVariables)
				{
					if (((IGridItem)variable).IsSelectedKey() || ((IGridVariableNode)variable).ShouldShowInSelectedGrid())
						yield return variable;
				}
			}
		}

		// An explicit interface implementation, so it is reachable only through an
		// IVariablesGenerator reference. The second argument of each FormVariable matches a name
		// in the VariableDef attributes above, which ties the created variable to its declared
		// name pattern.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
		{
			// Checkbox variables arrive as plain objects and are cast. Any element that is not a
			// FormVariable throws InvalidCastException during enumeration, not when the method is
			// called.
			foreach (object obj in GetCheckboxesVariables(varPart))
			{
				yield return ((FormVariable)obj);
			}

			if (ShouldGenerateOrderByUserControl())
			{
				// SelectedOrderBy is a long varchar, so the selected order text has no fixed
				// length.
				Jalnora.Genexus.Common.Variable varSelectedOrderBy = new Jalnora.Genexus.Common.Variable(varPart);
				varSelectedOrderBy.Type = eDBType.LONGVARCHAR;
				yield return new FormVariable(varSelectedOrderBy, "SelectedOrderBy");

				Jalnora.Genexus.Common.Variable varGridOrders = new Jalnora.Genexus.Common.Variable(varPart);
				// GridOrders and GridOrder are resolved against the design model by name. The
				// second name appends .K2BGridOrdersItem, so GridOrder pairs with a single entry
				// of the GridOrders collection.
				XpathHelper.GetRequiredNode(this.KBase.DesignModel, "K2BGridOrders", varGridOrders);
				yield return new FormVariable(varGridOrders, "GridOrders");

				Jalnora.Genexus.Common.Variable varGridOrder = new Jalnora.Genexus.Common.Variable(varPart);
				XpathHelper.GetRequiredNode(this.KBase.DesignModel, "K2BGridOrders.K2BGridOrdersItem", varGridOrder);
				yield return new FormVariable(varGridOrder, "GridOrder");
			}

			// Totals variables are added only when some column aggregates. GridTotal uses the
			// .Column entry of K2BGridTotals, in the same collection-and-item pairing as the order
			// variables.
			if (GridContainsAggregations())
			{
				Jalnora.Genexus.Common.Variable varGridTotals = new Jalnora.Genexus.Common.Variable(varPart);
				XpathHelper.GetRequiredNode(this.KBase.DesignModel, "K2BGridTotals", varGridTotals);
				yield return new FormVariable(varGridTotals, "GridTotals");

				Jalnora.Genexus.Common.Variable varGridTotal = new Jalnora.Genexus.Common.Variable(varPart);
				XpathHelper.GetRequiredNode(this.KBase.DesignModel, "K2BGridTotals.Column", varGridTotal);
				yield return new FormVariable(varGridTotal, "GridTotal");
			}

			// Column-filter variables follow the same pairing: GridColumns is resolved from
			// K2BGridColumnInfo and GridColumn from its .Column entry.
			if (GridContainsColumnFilters())
			{
				Jalnora.Genexus.Common.Variable varGridColumns = new Jalnora.Genexus.Common.Variable(varPart);
				XpathHelper.GetRequiredNode(this.KBase.DesignModel, "K2BGridColumnInfo", varGridColumns);
				yield return new FormVariable(varGridColumns, "GridColumns");

				Jalnora.Genexus.Common.Variable varGridColumn = new Jalnora.Genexus.Common.Variable(varPart);
				XpathHelper.GetRequiredNode(this.KBase.DesignModel, "K2BGridColumnInfo.Column", varGridColumn);
				yield return new FormVariable(varGridColumn, "GridColumn");
			}

			// Export variables need export switched on and an export procedure name. A null or
			// empty ExportProcedure skips the whole group even when export is enabled.
			if (ShouldGenerateExport() && !string.IsNullOrEmpty(ExportGenerator.ExportProcedure))
			{
				Jalnora.Genexus.Common.Variable varExcelFileName = new Jalnora.Genexus.Common.Variable(varPart);
				// The file name variable is based on the GeneXus Url domain, not on a raw type and
				// length.
				varExcelFileName.DomainBasedOn = Domain.Get(this.KBase.DesignModel, new QualifiedName("GeneXus", "Url"));
				yield return new FormVariable(varExcelFileName, "ExcelFileName");

				Jalnora.Genexus.Common.Variable varErrorMesasge = new Jalnora.Genexus.Common.Variable(varPart);
				varErrorMesasge.Type = eDBType.VARCHAR;
				// Messages are held in a VARCHAR of 512 characters. The name keeps the spelling
				// ErrorMesasge so that it matches the VariableDef attribute of the same spelling.
				varErrorMesasge.Length = 512;
				yield return new FormVariable(varErrorMesasge, "ErrorMesasge");
			}
		}
	}
}
