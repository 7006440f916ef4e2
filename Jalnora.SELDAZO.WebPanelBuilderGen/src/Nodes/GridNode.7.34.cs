/*
 * Yields the form variables that a Grid node adds to the generated panel. Column variables always
 * come first, then up to four optional groups: order-by, totals, column filters and export. Each
 * variable is wrapped in a FormVariable whose key matches one of the VariableDef attributes on the
 * class, and that attribute supplies the final name. Whether a group appears depends on the node's
 * own predicate methods, and the yield order follows the order of the if-blocks below.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using CP = Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes bind each key used in AddVariables, and each control and method key, to a
    // name template with {InternalName}, so a grid named Grid1 gets "GridOrders_Grid1" and two
    // grids on one panel never share a name.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDef("GridTotal", VariableVisibilityType.Private, "GridTotal_{InternalName}", defaultItem: true)]
    [VariableDef("GridTotals", VariableVisibilityType.Private, "GridTotals_{InternalName}", defaultItem: true)]
    [VariableDef("GridOrders", VariableVisibilityType.Private, "GridOrders_{InternalName}", defaultItem: true)]
	[ControlDef("ColumnFilterSections", ControlType.Button, ControlVisibilityType.Private, "ColumnFilterSections_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType.Private, "SelectedOrderBy_{InternalName}", defaultItem: true)]
    [VariableDef("GridOrder", VariableVisibilityType.Private, "GridOrder_{InternalName}", defaultItem: true)]
    [VariableDef("GridColumns", VariableVisibilityType.Private, "GridColumns_{InternalName}", defaultItem: true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType.Private, "ExcelErr_{InternalName}", defaultItem: true)]
    [VariableDef("GridColumn", VariableVisibilityType.Private, "GridColumn_{InternalName}", defaultItem: true)]
    [VariableDef("ExcelFileName", VariableVisibilityType.Private, "ExcelFileName_{InternalName}", defaultItem: true)]
    [ControlDef("ExportControl", ControlType.Button, ControlVisibilityType.Private, "Export_{InternalName}", false)]
    [CP.MethodDef("HideShowColumns", CP.MethodType.Subroutine, CP.MethodVisibilityType.Private, "'E_HideShowColumns({InternalName})'", true)]
    [CP.MethodDef("OnLineActivateSubroutine", CP.MethodType.Subroutine, CP.MethodVisibilityType.Public, "'U_OnLineActivate({InternalName})'", true)]
    [CP.MethodDef("OnLineActivateEvent", CP.MethodType.Event, CP.MethodVisibilityType.Private, "{InternalName}.OnLineActivate", true)]
    [CP.MethodDef("SelectColumns", CP.MethodType.Event, CP.MethodVisibilityType.Private, "'E_SelectColumns({InternalName})'", true)]
    [CP.MethodDef("OrderByUCClick", CP.MethodType.Event, CP.MethodVisibilityType.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("OrderByUC", ControlType.Button, ControlVisibilityType.Private, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType.Button, ControlVisibilityType.Private, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType.Button, ControlVisibilityType.Private, "GridFiltersUC_{InternalName}", false)]
	[CP.MethodDef("ExportEvent", CP.MethodType.Event, CP.MethodVisibilityType.Private, "'Export_{InternalName}'", true)]
	[CP.MethodDef("SwitchToGridView", CP.MethodType.Event, CP.MethodVisibilityType.Protected, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType.Button, ControlVisibilityType.Private, "K2BSelectColumns{InternalName}", false)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {
        // This is an iterator, so none of the body runs, and no predicate is evaluated, until the
        // caller enumerates the result. Every new Variable is created with the same varPart the
        // caller passes in.
        public override IEnumerable<FormVariable> AddVariables(string varPart)
        {
            GridNode node = this;
            // Column variables come first, and they are yielded whether or not any optional group
            // follows.
            foreach (FormVariable columnVariable in node.GetColumnVariables(varPart))
            {
                yield return columnVariable;
            }
            // The order-by group yields three variables: a LONGVARCHAR under key
            // "SelectedOrderBy", a collection type parsed by name under "GridOrders", and that
            // collection's item type under "GridOrder".
            if (node.ShouldGenerateOrderByUserControl())
            {
                // Each yield gets its own new Variable. Reassigning the local afterwards does not
                // change the instance that was already handed to the caller.
                Variable variable = new Variable(varPart);
                variable.Type = eDBType.LONGVARCHAR;
                yield return new FormVariable(variable, "SelectedOrderBy");
                variable = new Variable(varPart);
                // ParseInto resolves the type name against the node's model and writes the result
                // into the variable. The dotted form on the next parse names the item type inside
                // that collection.
                DataType.ParseInto(node.FormDesignerPart.Model, "K2BGridOrders", variable);
                yield return new FormVariable(variable, "GridOrders");
                variable = new Variable(varPart);
                DataType.ParseInto(node.FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", variable);
                yield return new FormVariable(variable, "GridOrder");
            }
            // When the grid has aggregations, a totals collection and its Column item are added,
            // using the same collection-then-item pattern as the order-by group.
            if (node.GridContainsAggregations())
            {
                Variable variable2 = new Variable(varPart);
                DataType.ParseInto(node.FormDesignerPart.Model, "K2BGridTotals", variable2);
                yield return new FormVariable(variable2, "GridTotals");
                variable2 = new Variable(varPart);
                DataType.ParseInto(node.FormDesignerPart.Model, "K2BGridTotals.Column", variable2);
                yield return new FormVariable(variable2, "GridTotal");
            }
            // Column filters add a column-info collection under "GridColumns" and one of its
            // Column items under "GridColumn".
            if (node.GridContainsColumnFilters())
            {
                Variable column = new Variable(varPart);
                DataType.ParseInto(node.FormDesignerPart.Model, "K2BGridColumnInfo", column);
                yield return new FormVariable(column, "GridColumns");
                column = new Variable(varPart);
                DataType.ParseInto(node.FormDesignerPart.Model, "K2BGridColumnInfo.Column", column);
                yield return new FormVariable(column, "GridColumn");
            }
            // Export variables are added only when export is enabled and the spreadsheet is not
            // included in the HTTP response. If either condition fails, the method yields nothing
            // more.
            if (node.ShouldGenerateExport() && !node.ExportGenerator.ExportSpreadSheet.IncludeInHttpResponse)
            {
                Variable var = new Variable(varPart);
                // The Url domain is looked up in the "GeneXus" namespace of the model, and the
                // variable takes its type from that domain through DomainBasedOn.
                var url = Domain.Get(node.FormDesignerPart.Model, new QualifiedName("GeneXus", "Url"));
                var.DomainBasedOn = url;
                yield return new FormVariable(var, "ExcelFileName");
                var = new Variable(varPart);
                var.Type = eDBType.VARCHAR;
                // The message is a 512-character VARCHAR. Its key, "ErrorMesasge", must match the
                // VariableDef spelling exactly, and that attribute names it
                // "ExcelErr_{InternalName}".
                var.Length = 512;
                yield return new FormVariable(var, "ErrorMesasge");
            }
        }
    }
}
