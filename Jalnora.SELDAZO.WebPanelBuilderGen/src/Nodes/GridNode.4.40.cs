/*
 * Generates the code lines that a grid node contributes to a web panel: grid start-event
 * initialization for the column-filter and order-by user controls, and the export event with its
 * call parameters. Each piece is written into a StringBuilder through AppendCode, or returned as a
 * string, with control and variable names resolved through GetPropertyValueStr. The start-event
 * override runs the base code first and then the filters and order-by setup. The export event
 * builds its argument list from GetExportParameters, which extends GetReportBaseParameters, so the
 * variables it tests after the call are the same ones passed into it.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Core;
using Jalnora.Core.Dialogs;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Services;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Resources;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services.ViewTypeServices;
using Jalnora.Architecture.Common.Services;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The names declared here by ControlDef, VariableDef and MethodDef are the keys later passed
    // to GetPropertyValueStr, such as "GridColumns", "GridOrder" and "ExcelFileName". Renaming a
    // declaration without changing those lookups breaks the generated code.
    [ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Data, "GridFiltersUC_{InternalName}", false)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
        InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Data, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Data, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Data, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Data, "GridColumns_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Data, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Data, "GridColumn_{InternalName}", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Data, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.MultipleViews, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Data, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Data, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Data, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Data, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Data, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Data, "OrderByUC_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Data, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Data, "GridOrder_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Data, "Export_{InternalName}", false)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Always, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Data, "'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Data, "GridOrders_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Data, "{InternalName}.OnLineActivate", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        // Base grid start code is emitted first, then the filters user control setup, then the
        // order-by user control setup, all into the same builder.
        internal override void AppendGridStartEventCode(StringBuilder sb)
        {
            base.AppendGridStartEventCode(sb);

            AppendGridFiltersUCInitializationCode(sb);
            AppendOrderByUCInitializationCode(sb);
        }

        private void AppendGridFiltersUCInitializationCode(StringBuilder sb)
        {
            // Nothing is emitted when the grid has no column filters, so no filters control wiring
            // or column collection is generated.
            if (!GridContainsColumnFilters())
            {
                return;
            }
            var filters = GetChildByType<FiltersNode>();
            var grid = GetPropertyValueStr("Grid");
            var gridFiltersUC = GetPropertyValueStr("GridFiltersUC");
            sb.AppendCode("{0}.GridControlName = {1}.InternalName", gridFiltersUC, grid);
            sb.AppendCode("&{0} = new()", GetPropertyValueStr("GridColumns"));
            // The counter is incremented before use, so generated GridColumnIndex values start at
            // 1. Only columns that implement IGridColumnTypeValidator and report IsValid are
            // counted. For example, columns A (invalid), B and C (valid) produce indices 1 for B
            // and 2 for C.
            int i = 0;
            foreach (IGridItem gridColumn in GetChildByType<GridColumnsNode>()
                .Cast<BaseDesignerNode>().Where(c => c is IGridColumnTypeValidator && ((IGridColumnTypeValidator)c).IsValid()))
            {
                i++;
                // One shared column variable is re-created for every column, filled in, and then
                // added to the collection. The new() must come first so each Add receives a fresh
                // item.
                sb.AppendCode("&{0} = new()", GetPropertyValueStr("GridColumn"));
                sb.AppendCode("&{0}.ColumnFilterSectionInternalName = {1}.InternalName", GetPropertyValueStr("GridColumn"), gridColumn.InternalName);
                sb.AppendCode("&{0}.GridColumnIndex = {1}", GetPropertyValueStr("GridColumn"), i);
                sb.AppendCode("&{0}.ContainsActiveFilter = {1}", GetPropertyValueStr("GridColumn"), filters.ContainsColumnFilter(gridColumn));
                sb.AppendCode("&{0}.Add(&{1})", GetPropertyValueStr("GridColumns"), GetPropertyValueStr("GridColumn"));
            }
        }

        private void AppendOrderByUCInitializationCode(StringBuilder sb)
        {
            // The whole block is skipped unless ShouldGenerateOrderByUserControl allows it,
            // leaving GridOrders uninitialized in the generated code.
            if (ShouldGenerateOrderByUserControl())
            {
                string orderByUCPropertyName = GetPropertyValueStr("OrderByUC");
                string gridVariableName = GetPropertyValueStr("Grid");

                sb.AppendCode("{0}.GridControlName = {1}.InternalName", orderByUCPropertyName, gridVariableName);

                string gridOrdersVariableName = GetPropertyValueStr("GridOrders");
                sb.AppendCode("&{0} = new()", gridOrdersVariableName);

                // The counter advances only for columns that appear in at least one order. It
                // therefore numbers ordered columns, not every grid column.
                int i = 0;

                foreach (BaseDesignerNode node in GetChildByType<GridColumnsNode>())
                {
                    // Both indices default to -1, which is also what FindIndex returns when no
                    // entry matches. A column that is neither a variable nor an attribute keeps -1
                    // for both and is skipped below.
                    int ascendingOrderIndex = -1;
                    int descendingOrderIndex = -1;
                    if (node is VariableNode var)
                    {
                        // This lookup for variables matches on equality and requires !Descending,
                        // like the attribute branch below.
                        ascendingOrderIndex = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(o => o.Element == var && !o.Descending);
                        descendingOrderIndex = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(o => ReferenceEquals(o.Element, var) && o.Descending);
                    }
                    else if (node is AttributeNode att)
                    {
                        // For attributes, both lookups compare by reference, and the Descending
                        // flag separates the ascending entry from the descending one in the same
                        // list.
                        ascendingOrderIndex = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(o => ReferenceEquals(o.Element, att) && !o.Descending);
                        descendingOrderIndex = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(o => ReferenceEquals(o.Element, att) && o.Descending);
                    }
                    // Columns with no ascending or descending order entry are skipped. For
                    // example, if column A has no order and column B has only a descending order
                    // at position 2, B gets GridColumnIndex 1, AscendingOrder -1 and
                    // DescendingOrder 2.
                    if (ascendingOrderIndex == -1 && descendingOrderIndex == -1)
                    {
                        continue;
                    }

                    i++;

                    string gridOrderVariableName = GetPropertyValueStr("GridOrder");
                    sb.AppendCode("&{0} = new()", gridOrderVariableName);
                    sb.AppendCode("&{0}.AscendingOrder = {1}", gridOrderVariableName, ascendingOrderIndex);
                    sb.AppendCode("&{0}.DescendingOrder = {1}", gridOrderVariableName, descendingOrderIndex);
                    sb.AppendCode("&{0}.GridColumnIndex = {1}", gridOrderVariableName, i);
                    sb.AppendCode("&{0}.Add(&{1})", gridOrdersVariableName, gridOrderVariableName);
                }
            }
        }

        // Binds this method to the "ExportEvent" MethodDef declared on the class. A null return
        // means no export event is generated.
        [BaseDesignerNodeMethodImplementer("ExportEvent")]
        public string GenerateExportEvent()
        {
            if (!ShouldGenerateExport())
            {
                return null;
            }

            StringBuilder exportCode = new StringBuilder();

            // Tracks whether the optional outer If has been closed. It starts true and becomes
            // false only when a condition is written, so exactly one closing EndIf follows a
            // conditional export.
            bool endIfAppended = true;

            if (ExportGenerator.Settings.HasCondition)
            {
                exportCode.AppendCode($"If {ExportGenerator.Settings.Condition}");

                endIfAppended = false;
            }

            // GeneratedExportObjectName is a property key whose value names the object to call.
            // Its parameters come from GetExportParameters.
            string varToCall = this.GetPropertyValueStr(GeneratedExportObjectName);
            exportCode.AppendCode($"{varToCall}.Call({GetExportParameters()})");

            // When the export does not produce its own output, the call returns a file name and an
            // error message through the last two parameters. The generated code links to the file
            // when the name is non-empty and shows the message otherwise.
            if (!ExportGenerator.Settings.GeneratesOwnOutput)
            {
                exportCode.AppendCode($"If &{GetPropertyValueStr("ExcelFileName")} <> ''");
                exportCode.AppendCode($"Link(&{GetPropertyValueStr("ExcelFileName")})");

                exportCode.AppendCode("Else");
                exportCode.AppendCode($"msg(&{GetPropertyValueStr("ErrorMesasge")})");

                exportCode.AppendCode("EndIf");
            }

            if (!endIfAppended)
            {
                exportCode.AppendCode("EndIf");
            }

            return exportCode.ToString();
        }

        public string GetExportParameters()
        {
            // Filter arguments and the order variable come first. The file name and error
            // variables are appended last, matching the order in which GetExportParameters adds
            // them.
            BaseCollection<string> getParamsParms = GetReportBaseParameters();

            if (!ExportGenerator.Settings.GeneratesOwnOutput)
            {
                getParamsParms.Add($"&{this.GetPropertyValueStr("ExcelFileName")}");

                getParamsParms.Add($"&{this.GetPropertyValueStr("ErrorMesasge")}");
            }

            // With no parameters the result is an empty string, producing a call with empty
            // parentheses.
            if (getParamsParms.Count <= 0)
            {
                return string.Empty;
            }

            return string.Join(", ", getParamsParms.ToArray<string>());
        }

        // Builds a new collection on every call, so callers such as GetExportParameters can append
        // to it without affecting later calls.
        public BaseCollection<string> GetReportBaseParameters()
        {
            BaseCollection<string> getParams = new BaseCollection<string>();

            // Filter arguments, including the generic filter variable when
            // ShouldIncludeGenericFilter allows it, are added only when a filters node exists.
            if (FiltersNode != null)
            {
                FilterHelper.AddFilterRelatedArguments(((IGrid)this).FilterAttributes, getParams, false);

                if (FiltersNode.ShouldIncludeGenericFilter())
                {
                    getParams.Add($"&{((IGrid)this).GenericFilterVariableName}");
                }
            }

            // The order-by variable is added last, and only when the grid has an order selection.
            if (HasOrderSelection)
            {
                getParams.Add(OrderByVariableName);
            }

            return getParams;
        }
    }
}
