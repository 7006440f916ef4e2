/*
 * Generates the web form markup for a grid and the companion controls placed around it.
 * GetGridAbstractWebForm builds a property dictionary from the designer settings and the node's
 * flags, then writes the grid. When needed, it wraps the grid in a one-row container table whose
 * cells hold a check-all variable, the order-by user control, the totals user control and the
 * column filter sections. The same four predicates are evaluated before and after the grid is
 * written, so the container's opening and closing tags match only while those predicates give the
 * same answer within one call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Nodes.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The control, variable and method templates below all embed {InternalName}, which ties every
    // generated name to this node's internal name.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true,
        InternalNameDescription = "Name", CaptionProperties = nameof(Node.InternalName))]
    [ControlDef("GridFiltersUC", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Protected,
        "GridFiltersUC_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Protected,
        "GridTotalsUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Protected,
        "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Protected,
        "K2BSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Protected, "OrderByUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Protected, "Export_{InternalName}", false)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Protected, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Protected, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Protected, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Protected, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}", true)]
    [MethodDef("ExportEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected,
        "'Export_{InternalName}'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected,
        "{InternalName}.OnLineActivate", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public,
        "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private,
        "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected,
        "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected,
        "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected,
        "OrderByUC_{InternalName}.OrderByChanged", true)]

    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions,
            int maxRows)
        {
            // The cast requires Part to be a FormDesignerPart; any other part type throws
            // InvalidCastException here.
            WebPanelDesignerSettings gridSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
            
            // The capacity of 2 is only a starting size, since up to seven keys can be added. Add
            // throws on a duplicate key, so the branches below must stay mutually exclusive for
            // each key.
            var gridClassicExtraProperties = new Dictionary<string, object>(2);
            // Row selection takes precedence and turns sorting off. Sorting is also off whenever
            // the UseOrderByUserControl setting is on, even if ShouldGenerateOrderByUserControl
            // later returns false and no order-by control is written. Only when neither applies
            // does AllowSorting decide.
            if (ShouldIncludeRowSelection())
            {
                gridClassicExtraProperties.Add("Sortable", false);
                gridClassicExtraProperties.Add("BackStyle", 3);
            }
            else if (gridSettings.UseOrderByUserControl)
            {
                gridClassicExtraProperties.Add("Sortable", false);
            }
            else
            {
                gridClassicExtraProperties.Add("Sortable", gridSettings.AllowSorting);
            }

            gridClassicExtraProperties.Add("AllowSelection", AllowSelection);

            // Only SDT grids get a collection property; other grid types leave the key absent.
            if (GridType == GridType_Enum.SDTGrid)
            {
                gridClassicExtraProperties.Add("collection", GetSDTCollection());
            }

            // ControlBaseTable is set only when a base transaction exists and the grid is
            // WithBaseTable. Its value reports whether that transaction is defined in another KB
            // model.
            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
            {
                gridClassicExtraProperties.Add("ControlBaseTable", BaseTrn.IsDefinedInOtherKB(Part.KBModel));
            }

            gridClassicExtraProperties.Add("MaxRows", maxRows);

            // Multiple-selection drag and drop forces both flags on. Otherwise each flag is added
            // separately, and only when true, so a false flag leaves the key absent rather than
            // setting it to false.
            if (HasMultipleSelectionDragAndDrop())
            {
                gridClassicExtraProperties.Add("AllowDrag", true);
                gridClassicExtraProperties.Add("AllowDrop", true);
            }
            else
            {
                if (AllowDrag)
                {
                    gridClassicExtraProperties.Add("AllowDrag", true);
                }

                if (AllowDrop)
                {
                    gridClassicExtraProperties.Add("AllowDrop", true);
                }
            }
        
            var sb = new StringBuilder();

            string gridClass = GridClass.ToString();
            // The selection class is prefixed, so a grid class of X becomes "Grid_AllowSelection
            // X".
            if (AllowSelection)
            {
                gridClass = "Grid_AllowSelection " + gridClass;
            }
            
            // A container table is opened only when at least one companion control will be
            // emitted. When check-all is included, it takes the first cell, and a fresh cell is
            // opened for the grid.
            if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters())
            {
                sb.Append(WebLayoutHelper.BeginTable(GetControlName("TableGridContainer"), gridSettings.GridContainerClass));
                sb.Append(WebLayoutHelper.BeginRow());
                sb.Append(WebLayoutHelper.BeginCell());
                if (ShouldIncludeCheckAll())
                {
                    var checkAllProperties = new Dictionary<string, object>();
                    checkAllProperties["labelPosition"] = "None";
                    sb.Append(WebLayoutHelper.Variable(GetVariableName("CheckAll"), gridSettings.CheckAll, "",
                        null, checkAllProperties));
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.BeginCell());
                }
            }
            
            // The filtering conditions and sort orders passed in by the caller are attached
            // directly to the grid element.
            sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlName("Grid"), gridClass, conditions, orders, gridClassicExtraProperties));

            // The checkbox column is written before the user-defined columns, so it appears as the
            // grid's first column, fixed at width 20 with auto-resize off.
            if (ShouldIncludeRowSelection())
            {
                var itemSelectedProperties = new Dictionary<string, object>();
                itemSelectedProperties["ColAutoResize"] = false;
                itemSelectedProperties["ColWidth"] = 20;
                itemSelectedProperties["Height"] = 17;
                itemSelectedProperties["ColVisible"] = true;
                itemSelectedProperties["ColumnClass"] = gridSettings.CheckBoxColumnClass;
                sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableName("ItemSelected"), "CheckBoxInGrid", "",
                    null, itemSelectedProperties));
            }

            // The column markup is produced by the GridColumnsNode child, using the same web form
            // part.
            sb.Append(GetChildByType<GridColumnsNode>().ToString(webFormPart));
            sb.Append(WebLayoutHelper.EndSimpleGrid());

            // This closing sequence must mirror the condition at 123. Each optional control closes
            // the current cell and opens its own, giving the cell order check-all, grid, order-by,
            // totals, filters. The final EndCell closes whichever cell is still open.
            if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters())
            {
                if (ShouldGenerateOrderByUserControl())
                {
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.BeginCell());
                    var orderByUCProperties = new Dictionary<string, object>();
                    // The "&" prefix binds each property to a variable rather than a literal
                    // value. Both variables are declared in the class attributes with this node's
                    // name substituted.
                    orderByUCProperties["GridOrders"] = "&" + GetVariableName("GridOrders");
                    orderByUCProperties["SelectedOrderBy"] = "&" + GetVariableName("SelectedOrderBy");
                    sb.Append(WebLayoutHelper.UserControl(Part.KBModel, GetControlName("OrderByUC"), "K2BOrderBy", orderByUCProperties));
                }

                if (GridContainsAggregations())
                {
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.BeginCell());
                    var gridTotalsUCProperties = new Dictionary<string, object>();
                    // The totals control reads its data from the GridTotals variable of this grid.
                    gridTotalsUCProperties["GridTotals"] = "&" + GetVariableName("GridTotals");
                    sb.Append(WebLayoutHelper.UserControl(Part.KBModel, GetControlName("GridTotalsUC"), "K2BGridTotals", gridTotalsUCProperties));
                }

                if (GridContainsColumnFilters())
                {
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.BeginCell());
                    AppendColumnFilterSections(sb);
                }

                sb.Append(WebLayoutHelper.EndCell());
                sb.Append(WebLayoutHelper.EndRow());
                sb.Append(WebLayoutHelper.EndTable());
            }

            return sb.ToString();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ColumnFiltersExistForColumn(IGridItem item)
        {
            // A grid with no FiltersNode child has no column filters, so false is returned rather
            // than throwing.
            var filters = GetChildByType<FiltersNode>();

            if (filters == null)
                return false;

            return !filters.GetColumnFiltersForColumn(item).IsEmpty();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendColumnFilterSections(StringBuilder sb)
        {
            // There is no null check here, because this method is reached only after
            // GridContainsColumnFilters returned true, which requires a FiltersNode child.
            FiltersNode filters = GetChildByType<FiltersNode>();
            
            // The result is one responsive table. Its first cell holds the filters user control,
            // followed by one cell per grid item that has column filters, each nesting a table
            // with one cell per filter. For example, columns A (two filters), B (none) and C (one)
            // produce cells UC, A[2 inner cells] and C[1 inner cell].
            sb.Append(WebLayoutHelper.BeginResponsiveTable(GetControlName("ColumnFilterSections"), null));
            sb.Append(WebLayoutHelper.BeginResponsiveCell());
            var gridFiltersUCProperties = new Dictionary<string, object>();
            gridFiltersUCProperties["GridColumns"] = "&" + GetVariableName("GridColumns");
            sb.Append(WebLayoutHelper.UserControl(Part.KBModel, GetControlName("GridFiltersUC"), "K2BGridFilters", gridFiltersUCProperties));
            sb.Append(WebLayoutHelper.EndResponsiveCell());
            // Items are visited in GridItems order, so the filter sections follow the column
            // order. Columns without filters are skipped entirely.
            foreach (var item in GridItems)
            {
                var filtersForColumn = filters.GetColumnFiltersForColumn(item);
                if (!filtersForColumn.IsEmpty())
                {
                    sb.Append(WebLayoutHelper.BeginResponsiveCell());
                    sb.Append(WebLayoutHelper.BeginResponsiveTable(item.Node, "K2BT_GridColumnFilterSection"));
                    foreach (var filter in filtersForColumn)
                    {
                        sb.Append(WebLayoutHelper.BeginResponsiveCell());
                        filter.AppendSimpleObjectReference(sb);
                        sb.Append(WebLayoutHelper.EndResponsiveCell());
                    }
                    sb.Append(WebLayoutHelper.EndResponsiveTable());
                    sb.Append(WebLayoutHelper.EndResponsiveCell());
                }
            }

            sb.Append(WebLayoutHelper.EndResponsiveTable());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GridContainsColumnFilters()
        {
            // A missing FiltersNode child short-circuits to false through the null-conditional
            // operator.
            return GetChildByType<FiltersNode>()?.ContainsColumnFilters() ?? false;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ShouldGenerateOrderByUserControl()
        {
            // The checks run from cheapest to most specific, and any failure returns false:
            // ordering enabled on the root form, the order-by user control setting, an OrdersNode
            // child present, at least one order option, then a matching option.
            WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
            var orders = GetChildByType<OrdersNode>();
            // Comparing with != true treats a root that is not a WebFormNode, or a null
            // OrdersEnabled, the same as ordering disabled.
            if ((Part.RootNode as WebFormNode)?.OrdersEnabled != true)
                return false;

            if (!settings.UseOrderByUserControl)
                return false;

            if (orders == null)
                return false;

            if (!orders.HasAnyOrderOption())
                return false;

            // Options with a null Attribute are ignored. An option qualifies only if its attribute
            // name equals the name of a grid attribute or a grid variable. For example, an option
            // on CustomerName counts only if the grid shows a CustomerName attribute or variable.
            return orders.GecyviLorptions().Any(orderOption => orderOption.Attribute != null
                && (GridAttributes.Any(gridAttribute => gridAttribute.Name == orderOption.Attribute.Name)
                    || GridVariables.Any(gridVariable => gridVariable.Name == orderOption.Attribute.Name)));
        }
    }
}
