/*
 * Builds the server-side variables that a grid node contributes to a web panel. StaticVariables
 * first passes through the variables of the grid's children. It then adds the grid's own
 * variables, most of them only when the matching feature is switched on: the order-by control,
 * aggregations, column filters, export to a file, or the freeze-column-titles UI. Each yielded
 * FormVariable carries a key that equals the first argument of one of the VariableDef attributes
 * on the class. Structured variables get their types by parsing type names against the model of
 * the form designer part.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes declare this node's variables, controls and methods under logical names. Each
    // generated name is a pattern that contains the {InternalName} placeholder, which ties the
    // generated names to this node's internal name. The logical names of the variables are the
    // keys that StaticVariables yields.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.SERVER, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.SERVER, "GridOrder_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.SERVER, "GridTotals_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.SERVER, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.SERVER, "GridTotal_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.SERVER, "GridOrders_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.SERVER, "GridColumn_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.SERVER, "GridColumns_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.SERVER, "ExcelFileName_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.SERVER, "FreezeColumnTitles_{InternalName}", true)]

    [ControlDef("OverflowMenuUC", ControlType_Enum.USER_CONTROL, ControlVisibilityType_Enum.CLIENT, "OverflowMenuUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.USER_CONTROL, ControlVisibilityType_Enum.CLIENT, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.USER_CONTROL, ControlVisibilityType_Enum.CLIENT, "Export_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.USER_CONTROL, ControlVisibilityType_Enum.CLIENT, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.USER_CONTROL, ControlVisibilityType_Enum.CLIENT, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.USER_CONTROL, ControlVisibilityType_Enum.CLIENT, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.USER_CONTROL, ControlVisibilityType_Enum.CLIENT, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.USER_CONTROL, ControlVisibilityType_Enum.CLIENT, "OrderByUC_{InternalName}", false)]

    [MethodDef("HideShowColumns", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.CLIENT, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.EVENT, MethodVisibilityType_Enum.CLIENT_NO_BO, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.EVENT, MethodVisibilityType_Enum.CLIENT, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.EVENT, MethodVisibilityType_Enum.CLIENT, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.CLIENT, "'Export_{InternalName}'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.CLIENT, "{InternalName}.OnLineActivate", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.CLIENT, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.CLIENT, "'E_ApplyGridConfiguration({InternalName})'", true)]

    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.SERVER, "'U_OnLineActivate({InternalName})'", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {
        // This is an iterator, so no Variable is built until a caller enumerates the result, and
        // each enumeration builds new instances. The order is fixed: children first, then
        // SelectedOrderBy, GridOrders/GridOrder, GridTotals/GridTotal, GridColumns/GridColumn,
        // ExcelFileName/ErrorMesasge, and FreezeColumnTitles. For example, take a grid with
        // aggregations but no order-by control, column filters, export or freeze UI. It yields its
        // children's variables, then GridOrders, GridOrder, GridTotals and GridTotal.
        public IEnumerable<FormVariable> StaticVariables(VariablesPart varPart)
        {
            // The column variables come before the grid's own variables, so a consumer that reads
            // in order sees them first.
            foreach (FormVariable columnVariable in ChildrenStaticVariables(varPart))
                yield return columnVariable;

            // SelectedOrderBy is added only when the order-by user control is generated. Its type
            // is a plain INT, so no SDT lookup is needed.
            if (ShouldGenerateOrderByUserControl())
            {
                Variable selectedOrderBy = new Variable(varPart) { Type = eDBType.INT };
                yield return new FormVariable(selectedOrderBy, "SelectedOrderBy");
            }

            // GridOrders and GridOrder are the two grid variables that are yielded whatever the
            // grid's feature flags are.
            Variable gridOrdersStruct = new Variable(varPart);
            // The SDT name is resolved against the model of the form designer part, so the
            // SELDAZOGridOrders type must exist in that knowledge base or no usable type is
            // parsed into the variable.
            DataType.ParseInto(((KBObjectPart)FormDesignerPart).Model, "SELDAZOGridOrders", gridOrdersStruct);
            yield return new FormVariable(gridOrdersStruct, "GridOrders");

            Variable gridOrdersStructSingle = new Variable(varPart);
            // The dotted path selects the SELDAZOGridOrdersItem member of SELDAZOGridOrders, so
            // GridOrder holds one item while GridOrders holds the whole structure.
            DataType.ParseInto(((KBObjectPart)FormDesignerPart).Model, "SELDAZOGridOrders.SELDAZOGridOrdersItem", gridOrdersStructSingle);
            yield return new FormVariable(gridOrdersStructSingle, "GridOrder");

            // The totals pair follows the same pattern: the structure SELDAZOGridTotals for
            // GridTotals, and its Column member for GridTotal.
            if (this.GridContainsAggregations())
            {
                Variable gridTotalsStruct = new Variable(varPart);
                DataType.ParseInto(((KBObjectPart)FormDesignerPart).Model, "SELDAZOGridTotals", gridTotalsStruct);
                yield return new FormVariable(gridTotalsStruct, "GridTotals");

                Variable gridTotalsStructSingle = new Variable(varPart);
                DataType.ParseInto(((KBObjectPart)FormDesignerPart).Model, "SELDAZOGridTotals.Column", gridTotalsStructSingle);
                yield return new FormVariable(gridTotalsStructSingle, "GridTotal");
            }

            // The column-info pair is added only when column filters are present. GridColumns
            // takes SELDAZOGridColumnInfo and GridColumn takes its Column member.
            if (this.GridContainsColumnFilters())
            {
                Variable gridColumnInfoStruct = new Variable(varPart);
                DataType.ParseInto(((KBObjectPart)FormDesignerPart).Model, "SELDAZOGridColumnInfo", gridColumnInfoStruct);
                yield return new FormVariable(gridColumnInfoStruct, "GridColumns");

                Variable gridColumnInfoStructSingle = new Variable(varPart);
                DataType.ParseInto(((KBObjectPart)FormDesignerPart).Model, "SELDAZOGridColumnInfo.Column", gridColumnInfoStructSingle);
                yield return new FormVariable(gridColumnInfoStructSingle, "GridColumn");
            }

            // Both variables are needed only when export is generated and the spreadsheet is not
            // set to be included in the HTTP response. If either condition fails, neither variable
            // is yielded.
            if (ShouldGenerateExport() && !ExportGenerator.ExportSpreadSheet.IncludeInHttpResponse)
            {
                Variable exportFileStruct = new Variable(varPart);
                // The variable takes its type from the GeneXus.Url domain rather than from an
                // explicit eDBType, and that domain is looked up in the form designer part's
                // model.
                exportFileStruct.DomainBasedOn = Domain.Get(((KBObjectPart)FormDesignerPart).Model, new QualifiedName("GeneXus", "Url"));
                yield return new FormVariable(exportFileStruct, "ExcelFileName");

                // The error text is stored as a VARCHAR limited to 512 characters.
                Variable errorMessageStruct = new Variable(varPart) { Type = eDBType.VARCHAR, Length = 512 };
                yield return new FormVariable(errorMessageStruct, "ErrorMesasge");
            }

            // FreezeColumnTitles is a Boolean that is added only when the freeze-column-titles UI
            // is included.
            if (this.IncludeFreezeColumnTitlesUI)
            {
                Variable freezeColumnsTitlesStruct = new Variable(varPart) { Type = eDBType.Boolean };
                yield return new FormVariable(freezeColumnsTitlesStruct, "FreezeColumnTitles");
            }
        }
    }
}
