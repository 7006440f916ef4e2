/*
 * Supplies the form variables that one grid node adds to the web panel it is generated into.
 * GetVariables is a lazy iterator: it yields the node's default variables first, then extra groups
 * for each grid feature that is switched on (order-by control, totals, column filters, export
 * generators, frozen titles). The logical names it yields ("SelectedOrderBy", "GridOrders",
 * "GridTotals", "GridColumns", "FreezeColumnTitles" and so on) match VariableDef attributes on the
 * class. Those attributes turn each name into a per-grid name through the {InternalName}
 * placeholder, so two grids on one panel get different variables.
 */
using System;
using System.Collections.Generic;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every VariableDef, ControlDef and MethodDef template contains {InternalName}, so each
    // generated name gets the grid's internal name. For example, a grid named Orders yields
    // GridOrders_Orders and ExportToCsv_Orders.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), CaptionProperties = "InternalName", InternalNameVisible = true, InternalNameDescription = "Name", ManagesChildrenSet = true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Local, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Local, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Local, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Local, "GridColumns_{InternalName}", true)]
    [ControlDef("SelectColumns", ControlType_Enum.InteractionControl, ControlVisibilityType_Enum.Local, "K2BSelectColumns{InternalName}", false)]
    [ControlDef("OverflowMenuUC", ControlType_Enum.InteractionControl, ControlVisibilityType_Enum.Local, "OverflowMenuUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.InteractionControl, ControlVisibilityType_Enum.Local, "OrderByUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.InteractionControl, ControlVisibilityType_Enum.Local, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.InteractionControl, ControlVisibilityType_Enum.Local, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.InteractionControl, ControlVisibilityType_Enum.Local, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.InteractionControl, ControlVisibilityType_Enum.Local, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.InteractionControl, ControlVisibilityType_Enum.Local, "Export_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.InteractionControl, ControlVisibilityType_Enum.Local, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.InteractionControl, ControlVisibilityType_Enum.Local, "ImportFromCsvControl_{InternalName}", false)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local, "{InternalName}.OnLineActivate", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Local, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Local, "GridOrders_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Local, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Local, "GridColumn_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Local, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Local, "GridTotal_{InternalName}", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
    {
        #region Variable generation

        // This is an iterator, so none of the body runs until a caller enumerates the result. The
        // feature checks are therefore made at enumeration time, not when the method is called,
        // and each new enumeration makes new Variable objects in varPart. The order of results is
        // fixed: defaults first, then order-by, totals, column filters, export variables and the
        // freeze flag.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // The base defaults come first so the feature-specific variables below are added to
            // them, not in place of them.
            foreach (var baseVariable in this.GetDefaultVariables(varPart))
            {
                yield return baseVariable;
            }

            if (ShouldGenerateOrderByUserControl())
            {
                // This holds the selected ordering as a plain integer, which is why the order-by
                // feature needs no structured type for this variable.
                yield return new FormVariable(new Variable(varPart) { Type = eDBType.INT }, "SelectedOrderBy");

                Variable gridOrdersType = new Variable(varPart);
                // The type is parsed by name against the designer's model, and the result is
                // written into gridOrdersType instead of being set through Type.
                DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridOrders", gridOrdersType);
                yield return new FormVariable(gridOrdersType, "GridOrders");

                Variable gridOrderType = new Variable(varPart);
                // The dotted name gives the single-item variable that goes with the GridOrders
                // collection above. Both are only made when the order-by control is generated.
                DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", gridOrderType);
                yield return new FormVariable(gridOrderType, "GridOrder");
            }

            // The totals pair (collection plus one column entry) exists only when some column
            // aggregates, so grids without aggregations get no unused totals variables.
            if (GridContainsAggregations())
            {
                Variable gridTotalsType = new Variable(varPart);
                DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridTotals", gridTotalsType);
                yield return new FormVariable(gridTotalsType, "GridTotals");

                Variable gridTotalType = new Variable(varPart);
                DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridTotals.Column", gridTotalType);
                yield return new FormVariable(gridTotalType, "GridTotal");
            }

            // The column-info pair is tied to column filters in the same way as the totals pair
            // above.
            if (GridContainsColumnFilters())
            {
                Variable gridColumnInfoType = new Variable(varPart);
                DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridColumnInfo", gridColumnInfoType);
                yield return new FormVariable(gridColumnInfoType, "GridColumns");

                Variable gridColumnInfoColumnType = new Variable(varPart);
                DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridColumnInfo.Column", gridColumnInfoColumnType);
                yield return new FormVariable(gridColumnInfoColumnType, "GridColumn");
            }

            // Each export generator brings its own variables. Generators whose ShouldBeGenerated
            // is false are skipped completely, so a disabled export adds nothing to the panel.
            foreach (var generator in this.ExportGenerators.List)
            {
                if (!generator.ShouldBeGenerated)
                {
                    continue;
                }

                foreach (var var in generator.CallerObjectVariables)
                {
                    // Item1 is the VariableDefinition that describes the variable. Item2 is passed
                    // through unchanged as the third FormVariable argument.
                    VariableDefinition definition = var.Item1;
                    Variable variable = new Variable(varPart);
                    // ToVariable copies the definition onto a fresh Variable in varPart. The name
                    // used for the FormVariable is NameNoAmp, so it has no leading ampersand.
                    definition.ToVariable(variable);
                    FormVariable fv = new FormVariable(variable, definition.NameNoAmp, var.Item2);

                    yield return fv; 
                }
            }

            // The Boolean freeze flag is added last and only when frozen column titles are
            // generated. It is the variable behind the FreezeColumnTitles VariableDef.
            if (ShouldGenerateFreezeColumnTitles())
            {
                yield return new FormVariable(new Variable(varPart) { Type = eDBType.Boolean }, "FreezeColumnTitles");
            }
        }
        #endregion
    }
}
