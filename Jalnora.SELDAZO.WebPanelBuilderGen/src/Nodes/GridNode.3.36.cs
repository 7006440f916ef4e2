/*
 * Generates the web-form markup for a grid node. GetGridAbstractWebForm first collects the grid's
 * properties in a dictionary, then writes the grid and, when needed, wraps it in a one-row table
 * whose extra cells hold a check-all variable, an order-by user control, a totals user control and
 * a column-filter section. The four-part wrapper test runs once to open the table and again to
 * close it, so the markup stays balanced only if both runs give the same answer. The helper checks
 * read the OrdersNode and FiltersNode children each time they are called.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The control, variable and method templates contain {InternalName}, so every name they
    // produce is tied to this node's InternalName, for example GridTotals_{InternalName} and
    // Export_{InternalName}.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "InternalName"
    , InternalNameDescription = "Name")]
    [ControlDef("GridFiltersUC", ControlType_Enum.Control, ControlVisibilityType_Enum.RequiredRuntimeOnly, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.RequiredRuntimeOnly, "GridTotalsUC_{InternalName}", false)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.RequiredRuntimeOnly, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.RequiredRuntimeOnly, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.RequiredRuntimeOnly, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.RequiredRuntimeOnly, "GridColumns_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.RequiredRuntimeOnly, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.RequiredRuntimeOnly, "GridColumn_{InternalName}", true)]
    [CodeParseHelper.MethodDef("ExportEvent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.RequiredRuntimeOnly,
        "'Export_{InternalName}'", true)]
    [CodeParseHelper.MethodDef("SwitchToGridView", CodeParseHelper.MethodType_Enum.Event, 
        CodeParseHelper.MethodVisibilityType_Enum.Optional, "'ToggleContentView_{InternalName}'", true)]
    [CodeParseHelper.MethodDef("SelectColumns", CodeParseHelper.MethodType_Enum.Event, 
        CodeParseHelper.MethodVisibilityType_Enum.RequiredRuntimeOnly, "'E_SelectColumns({InternalName})'", true)]
    [CodeParseHelper.MethodDef("OrderByUCClick", CodeParseHelper.MethodType_Enum.Event, 
        CodeParseHelper.MethodVisibilityType_Enum.RequiredRuntimeOnly, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Control, ControlVisibilityType_Enum.RequiredRuntimeOnly, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.Control, ControlVisibilityType_Enum.RequiredRuntimeOnly, "K2BSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.RequiredRuntimeOnly, "OrderByUC_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.RequiredRuntimeOnly, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.RequiredRuntimeOnly, "GridOrder_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.Control, ControlVisibilityType_Enum.RequiredRuntimeOnly, "Export_{InternalName}", false)]
    [CodeParseHelper.MethodDef("OnLineActivateSubroutine", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.RequiredDesigntimeOnly,
        "'U_OnLineActivate({InternalName})'", true)]
    [CodeParseHelper.MethodDef("HideShowColumns", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.RequiredRuntimeOnly,
        "'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.RequiredRuntimeOnly, "GridOrders_{InternalName}", true)]
    [CodeParseHelper.MethodDef("OnLineActivateEvent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.RequiredRuntimeOnly,
        "{InternalName}.OnLineActivate", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        // Builds the grid markup as one string by appending WebLayoutHelper fragments in document
        // order. The conditions, orders and maxRows arguments go straight into the grid
        // definition.
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder generatedCode;
            Dictionary<string, object> dictionary;
            Dictionary<string, object> dictionary2;
            WebPanelDesignerSettings webPanelSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
            // The capacity of 2 is only an initial size. The dictionary grows as needed, but a
            // second Add with the same key would throw, so each branch below adds each key at most
            // once.
            Dictionary<string, object> gridProperties = new Dictionary<string, object>(2);
            // Row selection is checked before order selection. When it applies, sorting is turned
            // off and BackStyle is set even if the settings would allow sorting. Only when neither
            // row selection nor order selection applies do the settings decide whether the grid is
            // sortable.
            if (ShouldIncludeRowSelection())
            {
                gridProperties.Add("Sortable", false);
                gridProperties.Add("BackStyle", 3);
            } else
                if (webPanelSettings.AllowGridOrderSelection())
            {
                gridProperties.Add("Sortable", false);
            } else
            {
                gridProperties.Add("Sortable", webPanelSettings.FloatingGridsAreSortable());
            }
            gridProperties.Add("AllowSelection", AllowSelection);
            // Only SDT grids get a collection, and only grids with a base table get
            // ControlBaseTable. For the base table, BaseTrn must also be non-null; otherwise the
            // key is left out.
            if (GridType == GridType_Enum.SDTGrid)
            {
                gridProperties.Add("collection", GetSDTCollection());
            }
            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
            {
                gridProperties.Add("ControlBaseTable", BaseTrn.GetBaseTable(Part.Model));
            }
            gridProperties.Add("MaxRows", maxRows);

            // Multiple-selection drag and drop turns on both AllowDrag and AllowDrop, whatever the
            // individual flags say. In the other branch each key is added only when its own flag
            // is true, and it is never written as false.
            if (HasMultipleSelectionDragAndDrop())
            {
                gridProperties.Add("AllowDrag", true);
                gridProperties.Add("AllowDrop", true);
            } else
            {
                if (AllowDrag)
                {
                    gridProperties.Add("AllowDrag", true);
                }
                if (AllowDrop)
                {
                    gridProperties.Add("AllowDrop", true);
                }
            }

            generatedCode = new StringBuilder();
            string gridClass = GridThemeClass.ToString();
            if (AllowSelection)
            {
                // The selection class is placed first in the class string. For a theme class "T",
                // the result is "Grid_AllowSelection T".
                gridClass = "Grid_AllowSelection " + gridClass;
            }

            // The wrapper opens a table, a row and a first cell. With multiple selection, the
            // CheckAll variable fills that first cell and a new cell is opened, so the grid lands
            // in the second cell.
            if (AllowMultipleSelection || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters())
            {
                generatedCode.Append(WebLayoutHelper.BeginTable(GetControlName("TableGridContainer"), webPanelSettings.GetGridContainerClass()));
                generatedCode.Append(WebLayoutHelper.BeginRow());
                generatedCode.Append(WebLayoutHelper.BeginCell());
                if (AllowMultipleSelection)
                {
                    dictionary = new Dictionary<string, object>();
                    dictionary["labelPosition"] = "None";
                    generatedCode.Append(WebLayoutHelper.Variable(GetVariableName("CheckAll"), webPanelSettings.GetCheckAllClass(), "", null, dictionary));
                    generatedCode.Append(WebLayoutHelper.EndCell());
                    generatedCode.Append(WebLayoutHelper.BeginCell());
                }
            }

            // The grid opens after any wrapper cells have been set up, and EndSimpleGrid below
            // closes it before any of the trailing user controls are written.
            generatedCode.Append(WebLayoutHelper.BeginSimpleGrid(GetControlName("Grid"), gridClass, conditions, orders, gridProperties));

            // The selection checkbox column is written before the column variables, so it appears
            // as the first grid column.
            if (ShouldIncludeRowSelection())
            {
                dictionary2 = new Dictionary<string, object>();
                dictionary2["ColAutoResize"] = false;
                dictionary2["ColWidth"] = 20;
                dictionary2["Height"] = 17;
                dictionary2["ColVisible"] = true;
                dictionary2["ColumnClass"] = webPanelSettings.GetSelectionColumnClass();
                generatedCode.Append(WebLayoutHelper.SimpleGridVariable(GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, dictionary2));
            }

            // The columns come from the GridColumnsNode child, which writes its own variable
            // definitions against webFormPart.
            generatedCode.Append(GetChildByType<GridColumnsNode>().GetColumnVariablesCode(webFormPart));
            generatedCode.Append(WebLayoutHelper.EndSimpleGrid());

            // Each optional control closes the cell that is currently open and opens a new one.
            // The final EndCell closes whichever cell was opened last. For example, with only
            // aggregations the sequence is table, row, cell, grid, end cell, cell, totals control,
            // end cell, end row, end table.
            if (AllowMultipleSelection || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters())
            {
                if (ShouldGenerateOrderByUserControl())
                {
                    generatedCode.Append(WebLayoutHelper.EndCell());
                    generatedCode.Append(WebLayoutHelper.BeginCell());
                    Dictionary<string, object> orderByParameters = new Dictionary<string, object>();
                    // Both parameters are variable references built from this grid's own variable
                    // names and written with a leading "&".
                    orderByParameters["GridOrders"] = "&" + GetVariableName("GridOrders");
                    orderByParameters["SelectedOrderBy"] = "&" + GetVariableName("SelectedOrderBy");
                    generatedCode.Append(WebLayoutHelper.UserControl(Part.Model, GetControlName("OrderByUC"), "K2BOrderBy", orderByParameters));
                }

                if (GridContainsAggregations())
                {
                    generatedCode.Append(WebLayoutHelper.EndCell());
                    generatedCode.Append(WebLayoutHelper.BeginCell());
                    Dictionary<string, object> totalsParameters = new Dictionary<string, object>();
                    totalsParameters["GridTotals"] = "&" + GetVariableName("GridTotals");
                    generatedCode.Append(WebLayoutHelper.UserControl(Part.Model, GetControlName("GridTotalsUC"), "K2BGridTotals", totalsParameters));
                }

                if (GridContainsColumnFilters())
                {
                    generatedCode.Append(WebLayoutHelper.EndCell());
                    generatedCode.Append(WebLayoutHelper.BeginCell());
                    AppendColumnFilterSections(generatedCode);
                }

                generatedCode.Append(WebLayoutHelper.EndCell());
                generatedCode.Append(WebLayoutHelper.EndRow());
                generatedCode.Append(WebLayoutHelper.EndTable());
            }
            return generatedCode.ToString();
        }

        // Returns false when there is no FiltersNode child. Otherwise it returns true only when at
        // least one filter variable is bound to the given column.
        internal bool ColumnFiltersExistForColumn(IGridItem item)
        {
            FiltersNode FilterClassGridNode = GetChildByType<FiltersNode>();
            if (FilterClassGridNode == null)
            {
                return false;
            }
            return !FilterClassGridNode.GetColumnFiltersForColumn(item).IsEmpty<VariableNode>();
        }

        // Writes an outer free-style table. Its first row holds the K2BGridFilters control, bound
        // to the GridColumns variable, and then each column that has filters gets one row
        // containing a nested section table. The only caller reaches this method after
        // GridContainsColumnFilters has returned true, so filtersNode is non-null on that path.
        private void AppendColumnFilterSections(StringBuilder sb)
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            sb.Append(WebLayoutHelper.BeginFreeStyleTable(GetControlName("ColumnFilterSections"), null));
            sb.Append(WebLayoutHelper.FreeStyleTableRowOpen());

            Dictionary<string, object> k2btGridFiltersParameters = new Dictionary<string, object>();
            k2btGridFiltersParameters["GridColumns"] = "&" + GetVariableName("GridColumns");
            sb.Append(WebLayoutHelper.UserControl(Part.Model, GetControlName("GridFiltersUC"), "K2BGridFilters", k2btGridFiltersParameters));
            sb.Append(WebLayoutHelper.FreeStyleTableRowClose());

            // Columns are visited in GridItems order, so the filter sections follow the column
            // order. Columns without filters produce no row at all.
            foreach (IGridItem column in GridItems)
            {
                IEnumerable<VariableNode> columnFiltersForIGridItem = filtersNode.GetColumnFiltersForColumn(column);
                if (!columnFiltersForIGridItem.IsEmpty<VariableNode>())
                {
                    sb.Append(WebLayoutHelper.FreeStyleTableRowOpen());
                    sb.Append(WebLayoutHelper.BeginFreeStyleTable(column.GetColumnFilterSectionName(), "K2BT_GridColumnFilterSection"));
                    // Each filter gets its own row in the column's section table, and the filter
                    // node writes its own content into that row.
                    foreach (VariableNode filter in columnFiltersForIGridItem)
                    {
                        sb.Append(WebLayoutHelper.FreeStyleTableRowOpen());
                        filter.AppendColumnFilterWebForm(sb);
                        sb.Append(WebLayoutHelper.FreeStyleTableRowClose());
                    }
                    sb.Append(WebLayoutHelper.EndFreeStyleTable());
                    sb.Append(WebLayoutHelper.FreeStyleTableRowClose());
                }
            }
            sb.Append(WebLayoutHelper.EndFreeStyleTable());
        }

        // Returns false when there is no FiltersNode child. Otherwise the answer comes from
        // ContainsColumnFilters on that node.
        private bool GridContainsColumnFilters()
        {
            var filtersNode = GetChildByType<FiltersNode>();
            return filtersNode?.ContainsColumnFilters() ?? false;
        }

        // Returns false at the first check that fails, in this order: the root web form allows
        // order selection, the panel settings allow it, an OrdersNode exists, and it has more than
        // one order. After that, at least one order must refer to something actually shown in the
        // grid.
        internal bool ShouldGenerateOrderByUserControl()
        {
            WebPanelDesignerSettings webPanelSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
            OrdersNode orders = GetChildByType<OrdersNode>();
            // Both this root-node flag and the panel setting must allow order selection; if either
            // one is off, no order-by control is generated.
            if (!(Part.RootNode as WebFormNode).AllowsOrderSelection)
            {
                return false;
            }
            if (!webPanelSettings.AllowGridOrderSelection())
            {
                return false;
            }
            if (orders == null)
            {
                return false;
            }
            if (!orders.HasMultipleOrders())
            {
                return false;
            }
            // An order counts only if its identifier is non-null and equals the AttRef of a grid
            // attribute or the VarRef of a grid variable. String.Equals compares ordinally, so the
            // match is case-sensitive: "CustomerId" matches an AttRef of "CustomerId" but not
            // "customerid".
            return orders.GecyviLorptions().Any(or =>
            {
                if (or.GetIdentifier() == null)
                {
                    return false;
                }
                if (GridAttributes.Any(a => String.Equals(or.GetIdentifier(), a.AttRef)))
                {
                    return true;
                }
                return GridVariables.Any(v => String.Equals(or.GetIdentifier(), v.VarRef));
            });
        }
    }
}
