/*
 * Lists the variables a Grid node contributes to a generated panel, based on which grid features
 * are turned on. The class attributes declare the grid's controls, variables and events, each with
 * a name pattern. GetVariables first passes through the base grid variables. It then adds one
 * group for each enabled feature: order-by control, aggregations, column filters, or export to a
 * file. Each yielded variable carries a key that matches one of those declarations. The class
 * generates no extra objects of its own.
 */
using System;
using System.Collections.Generic;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each attribute declares a control, variable or method by key, together with a name pattern
    // that contains {InternalName}. The keys passed to FormVariable in GetVariables, such as
    // "GridTotals" or "ErrorMesasge", have to match a VariableDef key here exactly, including its
    // spelling.
    [ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        // This is an iterator, so the feature checks run when the caller enumerates the result,
        // not when the method is called. Each enumeration builds fresh Variable instances bound to
        // varPart.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
        {
            GridNode grid = this;

            // The base variables come first, and the feature-specific groups follow in a fixed
            // order.
            foreach (FormVariable baseVariable in grid.GetBaseGridVariables(varPart))
                yield return baseVariable;

            // The selected order is numeric. The two order variables are typed from the named
            // model type and its item type, so the collection and the single entry stay
            // consistent.
            if (grid.ShouldGenerateOrderByUserControl())
            {
                Variable varSelectedOrderBy = new Variable(varPart);
                varSelectedOrderBy.Type = eDBType.NUMERIC;

                yield return new FormVariable(varSelectedOrderBy, "SelectedOrderBy");

                Variable varGridOrders = new Variable(varPart);
                // The type is not set directly; it comes from parsing the type name against the
                // panel's model. That model is also used for the later collection types.
                DataType.ParseInto(grid.FormDesignerPart.Model, "K2BGridOrders", varGridOrders);

                yield return new FormVariable(varGridOrders, "GridOrders");

                Variable varGridOrder = new Variable(varPart);
                DataType.ParseInto(grid.FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", varGridOrder);

                yield return new FormVariable(varGridOrder, "GridOrder");
            }

            // Aggregation totals come as a pair: the collection type plus its Column item type,
            // which is used for one entry.
            if (grid.GridContainsAggregations())
            {
                Variable varGridTotals = new Variable(varPart);
                DataType.ParseInto(grid.FormDesignerPart.Model, "K2BGridTotals", varGridTotals);

                yield return new FormVariable(varGridTotals, "GridTotals");

                Variable varGridTotal = new Variable(varPart);
                DataType.ParseInto(grid.FormDesignerPart.Model, "K2BGridTotals.Column", varGridTotal);

                yield return new FormVariable(varGridTotal, "GridTotal");
            }

            // Column filters follow the same collection-plus-item pattern, using the column info
            // type and its Column item.
            if (grid.GridContainsColumnFilters())
            {
                Variable varGridColumns = new Variable(varPart);
                DataType.ParseInto(grid.FormDesignerPart.Model, "K2BGridColumnInfo", varGridColumns);

                yield return new FormVariable(varGridColumns, "GridColumns");

                Variable varGridColumn = new Variable(varPart);
                DataType.ParseInto(grid.FormDesignerPart.Model, "K2BGridColumnInfo.Column", varGridColumn);

                yield return new FormVariable(varGridColumn, "GridColumn");
            }

            // The file-name and error variables are emitted only when export is enabled and the
            // spreadsheet is not included in the HTTP response. If either condition fails, neither
            // variable is added.
            if (grid.ShouldGenerateExport() && !grid.ExportGenerator.ExportSpreadSheet.IncludeInHttpResponse)
            {
                Variable varExcelFileName = new Variable(varPart);
                // The file-name variable gets its type through a domain looked up by qualified
                // name in the "GeneXus" module, not through an explicit eDBType.
                varExcelFileName.DomainBasedOn = Jalnora.Genexus.Common.Objects.Domain.Get(grid.FormDesignerPart.Model, new Jalnora.Architecture.Common.Objects.QualifiedName("GeneXus", "Url"));

                yield return new FormVariable(varExcelFileName, "ExcelFileName");

                // The error variable is a plain VARCHAR capped at 512 characters.
                Variable varExcelErr = new Variable(varPart);
                varExcelErr.Type = eDBType.VARCHAR;
                varExcelErr.Length = 512;

                yield return new FormVariable(varExcelErr, "ErrorMesasge");
            }
        }

        // The getter contains only yield break, so enumerating it always gives an empty sequence.
        IEnumerable<IObjectGenerator> IGenerateObject.GeneratedObjects
        {
            get
            {
                yield break;
            }
        }
    }
}
