/*
 * Supplies the extra variables a grid node adds to its web panel, as a lazily enumerated sequence
 * of FormVariable objects. The grid's base variables come first, then optional groups gated by
 * order-by, aggregation, column-filter and export checks, in that order. Each FormVariable pairs a
 * new Variable created in the given VariablesPart with a key that matches a VariableDef attribute
 * on the class. Collection types are parsed by SDT qualified name against the FormDesignerPart
 * model, while scalars get a type or domain set directly.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Report;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef, VariableDef and MethodDef attributes give each generated control, variable
    // and event a name template whose {InternalName} placeholder ties it to this grid, so two
    // grids on one panel get distinct names.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef("GridFiltersUC", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.HideFromRenderer, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.HideFromRenderer, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.HideFromRenderer, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.HideFromRenderer, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.HideFromRenderer, "OrderByUC_{InternalName}", false)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.HideFromRenderer, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.HideFromRenderer, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.HideFromRenderer, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.HideFromRenderer, "GridColumns_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.HideFromRenderer, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.HideFromRenderer, "GridColumn_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.HideFromRenderer, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.HideFromRenderer, "GridOrder_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.HideFromRenderer, "Export_{InternalName}", false)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.HideFromRenderer, "'Export_{InternalName}'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.HideFromUser, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.HideFromRenderer, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.HideFromRenderer, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.HideFromRenderer, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.HideFromRenderer, "GridOrders_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.HideFromRenderer, "{InternalName}.OnLineActivate", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        // As an iterator, nothing runs until the caller enumerates, and each condition is checked
        // at that moment rather than at call time. A caller that stops early never reaches the
        // later groups, and every full enumeration creates fresh Variable instances.
        public IEnumerable<FormVariable> GenerateVariables(VariablesPart varPart)
        {
            // The base grid variables are passed through unchanged and always precede the optional
            // groups.
            foreach (FormVariable gridVariable in GetGridVariables(varPart))
            {
                yield return gridVariable;
            }

            // The order-by group yields three variables: the selected order as an integer, the
            // orders collection, and one item of that collection to work with.
            if (ShouldGenerateOrderByUserControl())
            {
                Variable selectedOrderBy = new Variable(varPart);
                // This type is set directly as an integer instead of being parsed from an SDT
                // name.
                selectedOrderBy.Type = eDBType.INT;
                yield return new FormVariable(selectedOrderBy, "SelectedOrderBy");

                Variable gridOrders = new Variable(varPart);
                // The collection and its item type are parsed by qualified name, so GridOrder's
                // "SELDAZOGridOrders.SELDAZOGridOrdersItem" must stay in step with the SDT named
                // here.
                DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridOrders", gridOrders);
                yield return new FormVariable(gridOrders, "GridOrders");

                // The item is parsed from the nested item type of the same SDT used for
                // GridOrders, so the pair stays consistent.
                Variable gridOrder = new Variable(varPart);
                DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridOrders.SELDAZOGridOrdersItem", gridOrder);
                yield return new FormVariable(gridOrder, "GridOrder");
            }

            // With aggregations, the grid gets a totals collection plus a single Column item from
            // the same SDT.
            if (GridContainsAggregations())
            {
                Variable gridTotals = new Variable(varPart);
                DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridTotals", gridTotals);
                yield return new FormVariable(gridTotals, "GridTotals");

                Variable gridTotal = new Variable(varPart);
                DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridTotals.Column", gridTotal);
                yield return new FormVariable(gridTotal, "GridTotal");
            }

            // Column filters take their column info collection and item from the
            // SELDAZOGridColumnInfo type, used by the ColumnFilterSections control.
            if (GridContainsColumnFilters())
            {
                // The second key passed to FormVariable, here "GridColumns", must match a
                // VariableDef name on the class for the generated name template to apply.
                Variable gridColumns = new Variable(varPart);
                DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridColumnInfo", gridColumns);
                yield return new FormVariable(gridColumns, "GridColumns");

                Variable gridColumn = new Variable(varPart);
                DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridColumnInfo.Column", gridColumn);
                yield return new FormVariable(gridColumn, "GridColumn");
            }

            // Export variables are produced only when export is enabled and the spreadsheet is not
            // included in the HTTP response. If it is included, neither the file name nor the
            // error message variable is yielded.
            if (ShouldGenerateExport() && !ExportGenerator.ExportSpreadSheet.IncludeInHttpResponse)
            {
                Variable excelFileName = new Variable(varPart);
                // The file name gets its type from the GeneXus Url domain rather than a raw data
                // type.
                excelFileName.DomainBasedOn = Domain.Get(FormDesignerPart.Model, new QualifiedName("GeneXus", "Url"));
                yield return new FormVariable(excelFileName, "ExcelFileName");

                Variable errorMessage = new Variable(varPart);
                errorMessage.Type = eDBType.VARCHAR;
                // The error text is a VARCHAR that holds up to 512 characters.
                errorMessage.Length = 512;
                // The key keeps the exact spelling of the matching VariableDef attribute,
                // "ErrorMesasge", and must stay identical to it.
                yield return new FormVariable(errorMessage, "ErrorMesasge");
            }
        }
    }
}
