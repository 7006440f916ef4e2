/*
 * Builds the web form layout text for a grid node. The output is a simple grid control with its
 * properties, an optional row-selection checkbox column, and the columns supplied by the child
 * columns node. When any extra is needed, the grid is wrapped in a one-row container table whose
 * cells hold a check-all variable, an order-by user control, a totals user control and column
 * filter sections. Predicate methods decide which extras appear, reading the designer settings and
 * the filters and orders child nodes. The class attributes declare controls, variables and methods
 * whose names embed the node's internal name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Common;
using Jalnora.Genexus.Common.Objects.WebPanel;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region ControlDef Attributes

    // The keys declared here, such as "OrderByUC", "GridTotalsUC", "GridFiltersUC" and
    // "ColumnFilterSections", are the same keys passed to GetMultipleDesignerControlName below
    // when those controls are written into the layout.
    [ControlDef("GridFiltersUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "Export_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "OrderByUC_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "GridTotalsUC_{InternalName}", false)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    #endregion

    #region VariableDef Attributes

    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Protected, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Protected, "ExcelFileName_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Protected, "GridTotals_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Protected, "GridTotal_{InternalName}", true)]

    #endregion

    #region MethodDef Attributes

    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "{InternalName}.OnLineActivate", true)]

    #endregion
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        // Assembles the layout as one string. It first fills the grid property dictionary, then
        // opens the optional container, then writes the grid itself, and finally appends the
        // extras in separate cells. The orders, conditions and maxRows values come from the caller
        // and are passed through unchanged.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            // These settings control sorting and supply the class names for the container table,
            // the check-all variable and the selection column.
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.GetWebformDesignerPart()).GetSettingsProperties<WebPanelDesignerSettings>();
            Dictionary<string, object> dict;
            Dictionary<string, object> simpleGridVariableDict;
            StringBuilder gridText;

            ////SimpleGrid
            dict = new Dictionary<string, object>(2);

            // Row selection takes priority: it turns sorting off and also sets BackStyle.
            // Otherwise ForceOrderByController turns sorting off, and only when neither applies
            // does the AllowSorting setting decide.
            if (ShouldIncludeRowSelection())
            {
                dict.Add("Sortable", false);
                dict.Add("BackStyle", 3);
            }
            else if (settings.ForceOrderByController)
            {
                dict.Add("Sortable", false);
            }
            else
            {
                dict.Add("Sortable", settings.AllowSorting);
            }

            dict.Add("AllowSelection", AllowSelection);

            if (GridType == GridType_Enum.SDTGrid)
            {
                // Only SDT-based grids get a collection entry.
                dict.Add("collection", GetSDTCollection());
            }

            // The base table name is added only when a base transaction exists and the grid type
            // is WithBaseTable, so both conditions must hold.
            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
                dict.Add("ControlBaseTable", BaseTrn.GetBaseTableName(this.GetKBModel()));

            dict.Add("MaxRows", maxRows);

            // Multiple-selection drag and drop turns both flags on whatever AllowDrag and
            // AllowDrop say. Otherwise each key is added only when its own flag is true, so a
            // false flag leaves the key out rather than setting it to false.
            if (HasMultipleSelectionDragAndDrop())
            {
                dict.Add("AllowDrag", true);
                dict.Add("AllowDrop", true);
            }
            else
            {
                if (AllowDrag)
                {
                    dict.Add("AllowDrag", true);
                }
                if (AllowDrop)
                {
                    dict.Add("AllowDrop", true);
                }
            }

            gridText = new StringBuilder();

            // Selection adds a class in front of the option classes. For example, options text "X"
            // becomes "Grid_AllowSelection X".
            string gridClass = GetGridOptions().ToString();
            if (AllowSelection)
            {
                gridClass = "Grid_AllowSelection " + gridClass;
            }

            // The same four predicates are called again below to decide which cells to emit. They
            // must therefore agree with this combined result, or the cells opened here would not
            // match the ones closed at the end.
            bool useGridContainer = ShouldGenerateCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters();

            // Opens the table, its single row and the first cell. The grid goes into this first
            // cell, or into the second cell when the check-all variable takes the first one.
            if (useGridContainer)
            {
                gridText.Append(WebLayoutHelper.BeginTable(GetMultipleDesignerControlName("TableGridContainer"), settings.GridContainerClass));
                gridText.Append(WebLayoutHelper.BeginEmptyGridRow());
                gridText.Append(WebLayoutHelper.BeginEmptyGridCell());

                if (ShouldGenerateCheckAll())
                {
                    Dictionary<string, object> checkAllVariableDict = new Dictionary<string, object>
                    {
                        {
                            "labelPosition", "None"
                        }
                    };

                    // The check-all variable is written with its label hidden through the
                    // labelPosition entry. Its cell is then closed and a fresh cell opened for the
                    // grid.
                    gridText.Append(WebLayoutHelper.Variable(GetVariableName("CheckAll"), settings.CheckAllClass, "", null, checkAllVariableDict));
                    gridText.Append(WebLayoutHelper.EndEmptyGridCell());
                    gridText.Append(WebLayoutHelper.BeginEmptyGridCell());
                }
            }

            // The grid opens with the property dictionary built above. Every column appended
            // before EndSimpleGrid belongs to this grid.
            gridText.Append(WebLayoutHelper.BeginSimpleGrid(GetMultipleDesignerControlName("Grid"), gridClass, conditions, orders, dict));

            //Selection Column Variable
            if (ShouldIncludeRowSelection())
            {
                // Written before the other columns, so the selection checkbox is always the first
                // grid column, with a fixed width of 20 and no auto-resize.
                simpleGridVariableDict = new Dictionary<string, object>
                {
                    {
                        "ColAutoResize", false
                    },
                    {
                        "ColWidth", 20
                    },
                    {
                        "Height", 17
                    },
                    {
                        "ColVisible", true
                    },
                    {
                        "ColumnClass", settings.RowSelectionColumnClass
                    }
                };

                gridText.Append(WebLayoutHelper.SimpleGridVariable(GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, simpleGridVariableDict));
            }

            ////Columns
            gridText.Append(GetChildByType<GridColumnsNode>().GetGridColumns(webFormPart));

            gridText.Append(WebLayoutHelper.EndSimpleGrid());

            // With no container, no cell, row or table is open, so the bare grid text is the
            // complete result.
            if (!useGridContainer)
            {
                return gridText.ToString();
            }

            ////Order By
            if (ShouldGenerateOrderByUserControl())
            {
                // Each extra closes the current cell and opens a new one. The extras therefore sit
                // side by side after the grid in this order: order-by, totals, column filters.
                gridText.Append(WebLayoutHelper.EndEmptyGridCell());
                gridText.Append(WebLayoutHelper.BeginEmptyGridCell());
                Dictionary<string, object> param = new Dictionary<string, object>
                {
                };
                // Each user-control property value is the variable name returned by
                // GetVariableName with "&" placed in front.
                param["GridOrders"] = "&" + GetVariableName("GridOrders");
                param["SelectedOrderBy"] = "&" + GetVariableName("SelectedOrderBy");
                gridText.Append(WebLayoutHelper.UserControl(this.GetKBModel(), GetMultipleDesignerControlName("OrderByUC"), "SELDAZOOrderBy", param));
            }

            ////Column Filters or Totals
            if (GridContainsAggregations())
            {
                // Gets its own cell only when the grid has aggregations, and binds the totals
                // control to the GridTotals variable.
                gridText.Append(WebLayoutHelper.EndEmptyGridCell());
                gridText.Append(WebLayoutHelper.BeginEmptyGridCell());
                Dictionary<string, object> param = new Dictionary<string, object>
                {
                };
                param["GridTotals"] = "&" + GetVariableName("GridTotals");
                gridText.Append(WebLayoutHelper.UserControl(this.GetKBModel(), GetMultipleDesignerControlName("GridTotalsUC"), "SELDAZOGridTotals", param));
            }

            if (GridContainsColumnFilters())
            {
                gridText.Append(WebLayoutHelper.EndEmptyGridCell());
                gridText.Append(WebLayoutHelper.BeginEmptyGridCell());
                AppendColumnFilterSections(gridText);
            }

            // Closes the last open cell, then the row and table opened when useGridContainer was
            // true.
            gridText.Append(WebLayoutHelper.EndEmptyGridCell());
            gridText.Append(WebLayoutHelper.EndEmptyGridRow());
            gridText.Append(WebLayoutHelper.EndTable());

            return gridText.ToString();
        }

        // Returns false when the node has no FiltersNode child, and otherwise true when at least
        // one column filter targets the given grid item.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool ColumnFiltersExistForColumn(IGridItem item)
        {
            var filtersNode = GetChildByType<FiltersNode>();
            if (filtersNode == null)
                return false;
            return !filtersNode.GetColumnFiltersForColumn(item).IsEmpty();
        }

        // Writes an outer block whose first row holds the filters user control bound to the
        // GridColumns variable. After that comes one nested block per grid item that has column
        // filters, named after the item, with one row per filter. It is called only after
        // GridContainsColumnFilters returned true, which requires a FiltersNode child, so filters
        // is set on that path.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendColumnFilterSections(StringBuilder sb)
        {
            var filters = GetChildByType<FiltersNode>();

            sb.Append(WebLayoutHelper.BeginBlock(GetMultipleDesignerControlName("ColumnFilterSections"), null));
            sb.Append(WebLayoutHelper.BeginBlockRow());

            Dictionary<string, object> param = new Dictionary<string, object> { };
            param["GridColumns"] = "&" + GetVariableName("GridColumns");
            sb.Append(WebLayoutHelper.UserControl(this.GetKBModel(), GetMultipleDesignerControlName("GridFiltersUC"), "SELDAZOGridFilters", param));

            sb.Append(WebLayoutHelper.EndBlockRow());

            // Sections follow the order of GridItems, and items without column filters produce no
            // output.
            foreach (var item in GridItems)
            {
                var columnfilters = filters.GetColumnFiltersForColumn(item);
                if (!columnfilters.IsEmpty())
                {
                    sb.Append(WebLayoutHelper.BeginBlockRow());
                    // Each filter adds its own variable definition inside its row.
                    sb.Append(WebLayoutHelper.BeginBlock(item.Name, "K2BT_GridColumnFilterSection"));

                    foreach (var columnfilter in columnfilters)
                    {
                        sb.Append(WebLayoutHelper.BeginBlockRow());
                        columnfilter.AppendVariableDefinition(sb);
                        sb.Append(WebLayoutHelper.EndBlockRow());
                    }

                    sb.Append(WebLayoutHelper.EndBlock());
                    sb.Append(WebLayoutHelper.EndBlockRow());
                }
            }

            sb.Append(WebLayoutHelper.EndBlock());
        }

       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool GridContainsColumnFilters()
        {
            // A missing FiltersNode gives false through the null-conditional call and the ??
            // default.
            return GetChildByType<FiltersNode>()?.ContainsColumnFilters() ?? false;
        }

        // Returns true only when all of these hold: the main object is a master page or web panel,
        // ForceOrderByController is set, an orders node exists that allows changing the order, and
        // at least one order option refers to a grid item.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool ShouldGenerateOrderByUserControl()
        {
            var settings = ((FormDesignerPart)this.GetWebformDesignerPart()).GetSettingsProperties<WebPanelDesignerSettings>();
            var orders = GetChildByType<OrdersNode>();

            // Main objects other than master pages and web panels never get the order-by control.
            if (!(this.GetWebformDesignerPart().MainObject as WebFormNode).IsMasterPageOrWebPanel)
                return false;

            if (settings.ForceOrderByController)
            {
                if (orders != null && orders.AllowChangingOrder)
                {
                    // An entry from GecyviLorptions qualifies only when its Attribute is set and
                    // ReferencesGridItem matches some grid attribute or grid variable. Entries
                    // with a null Attribute are skipped.
                    return orders.GecyviLorptions().Any(or =>
                    {
                        if (or.Attribute == null)
                            return false;
                        return GridAttributes.Any(attribute => or.ReferencesGridItem(attribute))
                            || GridVariables.Any(variable => or.ReferencesGridItem(variable));
                    });
                }
            }
            // This covers ForceOrderByController being off as well. When it is on but no option
            // qualifies, header sorting is still disabled by the Sortable choice and no order-by
            // control is emitted.
            return false;
        }
    }
}
