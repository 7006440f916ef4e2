/*
 * Generates script text for a grid node in a web panel: initialization code for the grid's start
 * event, and an export event that calls a generated export object. AppendGridStartEventCode runs
 * the base start code and then two helpers, each of which checks its own condition and may add
 * nothing. The order-by helper builds a GridOrders collection from the grid's column children and
 * the OrdersNode options. The filters helper builds a GridColumns collection using the
 * FiltersNode. GenerateExportEvent builds its call from GetExportParameters, which extends the
 * list from GetReportBaseParameters.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Serialization;
using Jalnora.Architecture.Common.Designer;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Design;
using Jalnora.Udm.Framework.Writers.Definition;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first string of each attribute is the same key that the methods below pass to Variable,
    // Control or BaseDesignerNodeMethodImplementer, for example "ExcelFileName", "GridOrders" and
    // "ExportEvent"; the spelling "ErrorMesasge" is used both here and in the export code.
    [VariableDefAttribute("ErrorMesasge",VariableVisibilityType_Enum.THREAD , "ExcelErr_{InternalName}", true)]
    [VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.THREAD, "ExcelFileName_{InternalName}", true)]
    [NodeDefinitionAttribute("Grid",
        false,
        "LanviRa.Resources.Icons, Grid",
        typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true,
        InternalNameDescription = "Name",
        CaptionProperties = "InternalName",
        ManagesChildrenSet = true)]

    [ControlDefAttribute("ExportControl", ControlType_Enum.CSS, ControlVisibilityType_Enum.THREAD, "Export_{InternalName}", false)]
    [MethodDefAttribute("ExportEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.THREADGENERATED, "'Export_{InternalName}'", true)]

    [VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.THREAD, "GridOrders_{InternalName}", true)]
    [ControlDefAttribute("OrderByUC", ControlType_Enum.CSS, ControlVisibilityType_Enum.THREAD, "OrderByUC_{InternalName}", false)]
    [MethodDefAttribute("OrderByUCClick", MethodType_Enum.EVENT, MethodVisibilityType_Enum.THREADGENERATED, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.THREAD, "SelectedOrderBy_{InternalName}", true)]

    [VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.THREAD, "GridOrder_{InternalName}", true)]

    [VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.THREAD, "GridColumns_{InternalName}", true)]
    [VariableDefAttribute("GridTotal", VariableVisibilityType_Enum.THREAD, "GridTotal_{InternalName}", true)]
    [VariableDefAttribute("GridTotals", VariableVisibilityType_Enum.THREAD, "GridTotals_{InternalName}", true)]
    [ControlDefAttribute("GridTotalsUC", ControlType_Enum.CSS, ControlVisibilityType_Enum.THREAD, "GridTotalsUC_{InternalName}", false)]
    [VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.THREAD, "GridColumn_{InternalName}", true)]

    [ControlDefAttribute("GridFiltersUC", ControlType_Enum.CSS, ControlVisibilityType_Enum.THREAD, "GridFiltersUC_{InternalName}", false)]

    [ControlDefAttribute("SelectColumns", ControlType_Enum.CSS, ControlVisibilityType_Enum.THREAD, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDefAttribute("ColumnFilterSections", ControlType_Enum.CSS, ControlVisibilityType_Enum.THREAD, "ColumnFilterSections_{InternalName}", false)]

    [MethodDefAttribute("SelectColumns", MethodType_Enum.EVENT, MethodVisibilityType_Enum.THREADGENERATED, "'E_SelectColumns({InternalName})'", true)]
    [MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.THREAD, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.THREADGENERATED, "{InternalName}.OnLineActivate", true)]

    [MethodDefAttribute("HideShowColumns", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.THREADGENERATED, "'E_HideShowColumns({InternalName})'", true)]

    [MethodDefAttribute("SwitchToGridView", MethodType_Enum.EVENT, MethodVisibilityType_Enum.THREADGENERATEDOBSOLETE, "'ToggleContentView_{InternalName}'", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {
        // Returns true only when the root object is a WebFormNode, the GenerateOrderByUserControl
        // setting is on, an OrdersNode child exists with Include true, and at least one of its
        // options matches a grid attribute or grid variable.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ShouldGenerateOrderByUserControl()
        {
            // Settings are read before the WebFormNode check, so the cast of
            // RootParentDesignerNode to FormDesignerPart runs on every call.
            WebPanelDesignerSettings settings = ((FormDesignerPart)RootParentDesignerNode).GetSettingsProperties<WebPanelDesignerSettings>();
            OrdersNode ordersNode = GetChildByType<OrdersNode>();
            if (RootParentDesignerNode.RootObject as WebFormNode == null) return false;
            if (!settings.GenerateOrderByUserControl) return false;
            // With no OrdersNode child, or with Include not true, the method falls through to the
            // final false.
            if (ordersNode != null && ordersNode.Include == true)
            {
                // An order option counts when its Attribute is set and is a grid attribute, or
                // when its Variable names a grid variable. One such option is
                // enough to need the control.
                return ((IEnumerable<OrderOption>)ordersNode.GecyviLorptions()).Any(or => (or.Attribute != null
                    && ((IEnumerable<IGridAttributeNode>)GridAttributes).Any(gridAttribute => gridAttribute.Attribute.Name == or.Attribute))
                        || ((IEnumerable<IGridVariableNode>)GridVariables).Any(gridVariable => gridVariable.Name == or.Variable));
            }
            return false;
        }

        // The base start code comes first, then a blank line, then the order-by block and then the
        // filters block; either block may be empty.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendGridStartEventCode(StringBuilder sb)
        {
            base.AppendGridStartEventCode(sb);
            sb.AppendLine();
            AppendOrderByUCInitializationCode(sb);
            AppendGridFiltersUCInitializationCode(sb);
        }

        // Emits script that fills the GridColumns variable with one GridColumn entry per grid
        // item, giving each entry its filter-section name, its position and its active-filter
        // expression.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendGridFiltersUCInitializationCode(StringBuilder sb)
        {
            if (GridContainsColumnFilters())
            {
                FiltersNode filtersNode = GetChildByType<FiltersNode>();
                sb.AppendLine($"{Control("GridFiltersUC")}.GridControlName = {Control("Grid")}.InternalName");
                sb.AppendLine($"&{Variable("GridColumns")} = new()");
                int columnIndex = 0;
                // Children that are not IGridItem are skipped before columnIndex is incremented,
                // so the index counts grid items only and starts at 1; for the children [item,
                // other, item] the indexes are 1 and 2.
                foreach (IGridItem column in GetChildByType<GridColumnsNode>().Children.Where((BaseDesignerNode bd) => bd is IGridItem))
                {
                    columnIndex++;
                    sb.AppendLine($"&{Variable("GridColumn")} = new()");
                    sb.AppendLine($"&{Variable("GridColumn")}.ColumnFilterSectionInternalName = {column.InternalName}.InternalName");
                    sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", Variable("GridColumn"), columnIndex));
                    sb.AppendLine($"&{Variable("GridColumn")}.ContainsActiveFilter = {filtersNode.GetContainsActiveFilterExpression(column)}");
                    sb.AppendLine($"&{Variable("GridColumns")}.Add(&{Variable("GridColumn")})");
                }
            }
        }

        // Emits script that fills the GridOrders variable with one GridOrder entry per column that
        // has at least one matching order option.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendOrderByUCInitializationCode(StringBuilder sb)
        {
            if (ShouldGenerateOrderByUserControl())
            {
                sb.AppendLine($"{Control("OrderByUC")}.GridControlName = {Control("Grid")}.InternalName");
                sb.AppendLine($"&{Variable("GridOrders")} = new()");
                int columnIndex = 0;
                // This loop reaches GetChildByType<OrdersNode>() only after
                // ShouldGenerateOrderByUserControl returned true, which needs a non-null
                // OrdersNode.
                foreach (BaseDesignerNode column in GetChildByType<GridColumnsNode>().Children)
                {
                    // -1 is the FindIndex result for no match; any other value is the zero-based
                    // position of the option in the GecyviLorptions list.
                    int asc = -1;
                    int desc = -1;
                    if (column is AttributeNode)
                    {
                        AttributeNode att = column as AttributeNode;
                        asc = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.Attribute == att.Name && !or.Descending);
                        desc = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.Attribute == att.Name && or.Descending);
                    }
                    else if (column is VariableNode)
                    {
                        VariableNode var = column as VariableNode;
                        // Hidden variable columns keep both indexes at -1 and are dropped, while
                        // attribute columns are matched whatever their visibility.
                        if (var.Visible)
                        {
                            asc = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.Variable == var.Name && !or.Descending);
                            desc = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.Variable == var.Name && or.Descending);
                        }
                    }
                    // Example: for the options [A ascending, A descending, B descending], column A
                    // gets asc 0 and desc 1, column B gets asc -1 and desc 2 and is still emitted,
                    // and a column C with no options is skipped without advancing columnIndex.
                    // This index therefore counts only orderable columns, not the same set that
                    // the filters code counts.
                    if (asc == -1 && desc == -1) continue;
                    columnIndex++;
                    sb.AppendLine($"&{Variable("GridOrder")} = new()");
                    sb.AppendLine(string.Format("&{0}.AscendingOrder = {1}", Variable("GridOrder"), asc));
                    sb.AppendLine(string.Format("&{0}.DescendingOrder = {1}", Variable("GridOrder"), desc));
                    sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", Variable("GridOrder"), columnIndex));
                    sb.AppendLine($"&{Variable("GridOrders")}.Add(&{Variable("GridOrder")})");
                }
            }
        }

        // Returns null when no export is generated. Otherwise it returns the call to the export
        // object, wrapped in an If block when ExportGenerator is configured.
        [BaseDesignerNodeMethodImplementer("ExportEvent")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateExportEvent()
        {
            if (!ShouldGenerateExport()) return null;
            StringBuilder generatedEvent = new StringBuilder();
            bool hasCondition = false;
            if (ExportGenerator.IsConfigured())
            {
                // The condition is the attribute or variable value expression from
                // ExportGenerator, and the If it opens is closed at the end of the method.
                generatedEvent.AppendLine("If " + this.ExportGenerator.AttributeOrVariableValue());
                hasCondition = true;
            }
            string exportObjectName = KBObjectHelper.GetQualifiedName(RootParentDesignerNode.KBObject, GeneratedExportObjectName);
            generatedEvent.AppendLine(exportObjectName + ".Call(" + GetExportParameters() + ")");
            // When the output variables are passed, the emitted code links to the file if the
            // returned file name is not empty, and otherwise shows the returned error message.
            if (ShouldReceiveErrorAndFileVariables() == true)
            {
                generatedEvent.AppendLine("If &" + Variable("ExcelFileName") + " <> ''");
                generatedEvent.AppendLine("Link(&" + Variable("ExcelFileName") + ")");
                generatedEvent.AppendLine("Else");
                generatedEvent.AppendLine("msg(&" + Variable("ErrorMesasge") + ")");
                generatedEvent.AppendLine("EndIf");
            }
            // This EndIf comes after the inner If/Else/EndIf, so the conditional wrapper encloses
            // both the call and the result handling.
            if (hasCondition)
            {
                generatedEvent.AppendLine("EndIf");
            }
            return generatedEvent.ToString();
        }
        
        // Joins the parameters with ", "; an empty list gives string.Empty, so the emitted call
        // becomes "Name.Call()".
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetExportParameters()
        {
            BaseCollection<string> parameters = GetReportBaseParameters();
            // The file-name and error variables are appended after all the base parameters, in
            // that order, and they match the variables that GenerateExportEvent reads after the
            // call.
            if (ShouldReceiveErrorAndFileVariables() == true)
            {
                parameters.Add("&" + Variable("ExcelFileName"));
                parameters.Add("&" + Variable("ErrorMesasge"));
            }
            if (parameters.Count > 0) return string.Join(", ", parameters.ToArray());
            return string.Empty;
        }

        // Builds the base argument list in a fixed order: filter-related arguments, then the
        // generic filter variable, then the order-by variable. With no FiltersNode and no order
        // selection, the list is empty.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseCollection<string> GetReportBaseParameters()
        {
            BaseCollection<string> parameters = new BaseCollection<string>();

            if (FiltersNode !=null)
            {
                FilterHelper.AddFilterRelatedArguments(((IGrid)this).FilterAttributes, parameters, false);
                if (this.FiltersNode.ShouldIncludeGenericFilter())
                {
                    // The generic filter name gets a "&" prefix here, while OrderByVariableName
                    // below is added as it stands.
                    parameters.Add("&" + ((IGrid)this).GenericFilterVariableName);
                }
            }

            if (HasOrderSelection)
            {
                parameters.Add(OrderByVariableName);
            }

            return parameters;
        }
    }
}
