/*
 * Builds the abstract web form text for a grid node, as one partial piece of the GridNode class.
 * GetGridAbstractWebForm collects grid properties into one dictionary and opens the grid. It then
 * writes either a select column or the columns child's own output, followed by optional column
 * filter sections, order-by, overflow-menu and totals user controls, and selection variables,
 * before closing the grid. The column filter helpers all read from the child FiltersNode, and each
 * returns false or skips work when that child is absent or empty. The text is appended to a single
 * StringBuilder in a fixed order, so moving a step changes where its markup lands inside the grid.
 */
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CatalogEntries;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Types;
using Artech.GXplorer.Common;
using Artech.Common.Helpers.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebComponents;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Patterns;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // These attributes declare the private and public variables, controls and methods this node
    // uses. Each name template carries an {InternalName} placeholder, so two grid nodes in one
    // panel get differently named members. The GetProperty calls below with matching keys such as
    // GridTotals, OrderByUC or ColumnFilterSections read these entries.
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.PRIVATE, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.PRIVATE, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.PRIVATE, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.PRIVATE, "GridColumns_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.PRIVATE, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.PRIVATE, "GridColumn_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.NONE, ControlVisibilityType_Enum.PRIVATE,
        "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.NONE, ControlVisibilityType_Enum.PRIVATE,
        "ImportFromCsvControl_{InternalName}", false)]

    [ControlDef("ExportToCsvControl", ControlType_Enum.NONE, ControlVisibilityType_Enum.PRIVATE,
        "ExportToCsv_{InternalName}", false)]

    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.NONE, ControlVisibilityType_Enum.PRIVATE,
        "FreezeColumnTitlesContainer_{InternalName}", false)]

    [MethodDef("ExportToCsvEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'ExportToCsv_{InternalName}'", true)]

    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.PRIVATE, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.PRIVATE, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.PRIVATE, "GridOrders_{InternalName}", true)]
    [ControlDef("GridTotalsUC", ControlType_Enum.NONE, ControlVisibilityType_Enum.PRIVATE,
        "GridTotalsUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.NONE, ControlVisibilityType_Enum.PRIVATE,
        "GridFiltersUC_{InternalName}", false)]
    [ControlDef("OverflowMenuUC", ControlType_Enum.NONE, ControlVisibilityType_Enum.PRIVATE,
        "OverflowMenuUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.NONE, ControlVisibilityType_Enum.PRIVATE,
        "OrderByUC_{InternalName}", false)]

    [MethodDef("ImportFromCsv", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'ImportFromCsv_{InternalName}'", true)]

    [MethodDef("SwitchToGridView", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "'ToggleContentView_{InternalName}'", true)]

    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition(
        "Grid",
        false,
        "LanviRa.Resources.Icons, Grid",
        typeof(Icons),
        InternalNameVisible = true,
        InternalNameDescription = "Name",
        CaptionProperties = "InternalName",
        ManagesChildrenSet = true
        )]
    [ControlDef("SelectColumns", ControlType_Enum.NONE, ControlVisibilityType_Enum.PRIVATE,
        "K2BSelectColumns{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.NONE, ControlVisibilityType_Enum.PRIVATE,
        "Export_{InternalName}", false)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.FUNCTION, MethodVisibilityType_Enum.PRIVATE,
        "'E_ApplyGridConfiguration({InternalName})'", true)]

    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.FUNCTION, MethodVisibilityType_Enum.PRIVATE,
        "'E_ApplyFreezeColumnTitles({InternalName})'", true)]

    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.FUNCTION, MethodVisibilityType_Enum.PUBLIC,
        "'U_OnLineActivate({InternalName})'", true)]

    [VariableDef("GridTotals", VariableVisibilityType_Enum.PRIVATE, "GridTotals_{InternalName}", true)]


    [MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE,
       "{InternalName}.OnLineActivate", true)]
    [MethodDefAttribute("OrderByUCClick", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE,
       "OrderByUC_{InternalName}.OrderByChanged", true)]

    [MethodDefAttribute("ExportEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'Export_{InternalName}'", true)]
    [MethodDefAttribute("SelectColumns", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'E_SelectColumns({InternalName})'", true)]
    [MethodDefAttribute("HideShowColumns", MethodType_Enum.FUNCTION, MethodVisibilityType_Enum.PRIVATE, "'E_HideShowColumns({InternalName})'", true)]

    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
    {
        // Returns the grid as layout text. The orders, conditions and maxRows arguments are passed
        // through to the grid's begin and end markers, and maxRows is also stored as the MaxRows
        // property.
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();
            // The panel-level designer settings are read once here and used later for the
            // check-all caption and the Sortable decision.
            WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();

            var gridProperties = new Dictionary<string, object>();
            // The base table is set only when a base transaction exists and the grid type is
            // WithBaseTable. An SDT grid or a grid without a transaction gets no ControlBaseTable
            // entry.
            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
            {
                gridProperties.Add("ControlBaseTable", BaseTrn.FormDesignerFileBaseTable(Model));
            }

            // Paging properties go into the same dictionary before MaxRows is added, and
            // Dictionary.Add throws on a duplicate key, so the paging helper must not add MaxRows
            // itself.
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, gridProperties);
            gridProperties.Add("MaxRows", maxRows);

            if (GridType == GridType_Enum.SDTGrid)
            {
                // SDT grids take their rows from a collection rather than a base table, so that
                // collection is recorded as a grid property.
                gridProperties.Add("collection", GetSDTCollection());
            }


            var stickyColumnProperties = new Dictionary<string, object>(2);
            stickyColumnProperties.Add("ColWidth", 20);
            stickyColumnProperties.Add("ColAutoResize", false);

            // The grid type text is computed once and passed to both BeginSimpleGrid and
            // EndSimpleGrid, so the two markers always agree.
            string gridType = GetGridtype().ToString();


            // When the grid has aggregations, the grid is opened under the name held in the
            // TableGridContainer property instead of Grid. The totals user control further down is
            // emitted under the same condition.
            if (GridContainsAggregations())
            {

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(
                    (string)this.GetProperty("TableGridContainer"), // ControlName
                    gridType,
                    conditions,
                    orders,
                    gridProperties));
            }
            else
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(
                    (string)this.GetProperty("Grid"), // ControlName
                    gridType,
                    conditions,
                    orders,
                    gridProperties));
            }
            sb.Append(LayoutGenerationUtilities.NewLine());
            // With row selection, GetSelectColumn supplies the column output, and the
            // GridColumnsNode child's GenerateObject is not called in that branch.
            if (ShouldIncludeRowSelection())
            {
                sb.Append(GetSelectColumn(webFormPart));
            }
            else
            {
                sb.Append(base.GetChildByType<GridColumnsNode>().GenerateObject(webFormPart));
            }
            sb.Append(LayoutGenerationUtilities.NewLine());
            // The filter sections are written just after the columns, so they sit inside the grid
            // block, before the user controls and the end marker.
            if (GridContainsColumnFilters())
            {
                AppendColumnFilterSections(sb);
            }

            // The order-by control is bound to two variables whose names come from this node's
            // GridOrders and SelectedOrderBy properties, each passed with a leading &.
            if (ShouldGenerateOrderByUserControl())
            {

                var orderBy = new Dictionary<string, object>();
                orderBy["GridOrders"] = "&" + this.GetProperty("GridOrders");
                orderBy["SelectedOrderBy"] = "&" + this.GetProperty("SelectedOrderBy");
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.UserControl(
                    this.Part.Model, (string)this.GetProperty("OrderByUC"), "K2BOrderBy", orderBy));
                sb.Append(LayoutGenerationUtilities.NewLine());
            }


            // The overflow menu's action groups come from the InGridActionGroups property of the
            // columns child, not from this node.
            if (ContainsOverflowActionMenu())
            {
                var actions = new Dictionary<string, object>();
                actions["ActionGroups"] = "&" + this.GetChildByType<GridColumnsNode>().GetProperty("InGridActionGroups");

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.UserControl(
                    this.Part.Model, (string)this.GetProperty("OverflowMenuUC"), "K2BGridOverflowActions", actions));

                sb.Append(LayoutGenerationUtilities.NewLine());
            }
            // Same condition as the grid opening above: an aggregating grid always gets both the
            // container name and the totals control bound to the GridTotals variable.
            if (GridContainsAggregations())
            {
                var gridTotals = new Dictionary<string, object>();
                gridTotals["GridTotals"] = "&" + GetProperty("GridTotals");

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.UserControl(
                    this.Part.Model, (string)this.GetProperty("GridTotalsUC"), "K2BGridTotals", gridTotals));

                sb.Append(LayoutGenerationUtilities.NewLine());
            }

            // When the grid has action groups, a per-row checkbox variable named by the
            // ItemSelected property is added with a fixed height of 17.
            if (ContainsActionGroups())
            {
                var columnProperties = new Dictionary<string, object>();
                columnProperties.Add("ColWidth", 20);
                columnProperties.Add("ColumnClass", GetStyleNameForSafeHTML());

                var checkBoxProperties = new Dictionary<string, object>();
                checkBoxProperties.Add("Height", 17);
                sb.Append(WebLayoutHelper.SimpleGridVariable((string)this.GetProperty("ItemSelected"), "CheckBoxInGrid", "", null, checkBoxProperties));
                sb.Append(LayoutGenerationUtilities.NewLine());

            }

            // The check-all variable uses the caption from the designer settings, with its label
            // hidden and its column visible.
            if (ShouldIncludeRowSelection())
            {
                var labelProperties = new Dictionary<string, object>();
                labelProperties["labelPosition"] = "None";
                labelProperties.Add("ColVisible", true);
                sb.Append(WebLayoutHelper.Variable((string)this.GetProperty("CheckAll"), webPanelDesignerSettings.CheckAllDescription, "", null, labelProperties));
                sb.Append(LayoutGenerationUtilities.NewLine());
            }

            // These keys are added after BeginSimpleGrid has already been called, so they reach
            // only EndSimpleGrid. For example, AllowSelection true with AllowDrag false adds just
            // AllowSelection.
            if (AllowDrag || AllowDrop || AllowSelection)
            {
                if (AllowSelection)
                {
                    gridProperties.Add("AllowSelection", AllowSelection);
                }
                if (HasMultipleSelectionDragAndDrop() && !this.GridContainsColumnFilters())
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
                else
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
            }

            // Sorting is turned off only when the designer setting Sortable is on and the owning
            // pattern applies EditMaster. For example, Sortable true on a panel without EditMaster
            // still yields Sortable true, and Sortable false always yields true.
            if (webPanelDesignerSettings.Sortable && WebPatternsHelper.AppliesTo(GetWebPattern().Owner, WebPattern_EditMaster.Id))
            {
                gridProperties.Add("Sortable", false);
            }
            else
            {
                gridProperties.Add("Sortable", true);
            }
            sb.Append(LayoutGenerationUtilities.NewLine());
            // The end marker receives the same conditions, orders and type as the begin marker,
            // plus the selection, drag/drop and Sortable keys added since then.
            sb.Append(WebLayoutHelper.EndSimpleGrid((string)this.GetProperty("Grid"), gridType, conditions, orders, gridProperties));
            sb.Append(LayoutGenerationUtilities.NewLine());

            return sb.ToString();
        }

        // Returns false when the grid has no FiltersNode child. Otherwise it returns true if at
        // least one column filter is attached to the given item.
        internal bool ColumnFiltersExistForColumn(IGridItem item)
        {
            var filtersNode = base.GetChildByType<FiltersNode>();
            if (filtersNode == null)
            {
                return false;
            }
            return !filtersNode.GetColumnFiltersForColumn(item).IsEmpty();
        }

        // Called only after GridContainsColumnFilters returned true, which requires a FiltersNode
        // child, so filtersNode is not null here.
        private void AppendColumnFilterSections(StringBuilder sb)
        {
            var filtersNode = base.GetChildByType<FiltersNode>();

            var columnFilterSectionProperties = new Dictionary<string, object>();
            // The filters user control is bound to the variable named by this node's GridColumns
            // property.
            columnFilterSectionProperties["GridColumns"] = "&" + GetProperty("GridColumns");


            // An outer div named by the ColumnFilterSections property wraps one inner div per
            // filtered column.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginDiv((string)this.GetProperty("ColumnFilterSections"), null));
            sb.Append(LayoutGenerationUtilities.NewLine());

            // Columns with no filters produce no section at all, so the number of inner divs
            // equals the number of filtered columns, not the number of grid items.
            foreach (var item in GridItems)
            {
                var childColumnFilters = filtersNode.GetColumnFiltersForColumn(item);
                if (!childColumnFilters.IsEmpty())
                {
                    sb.Append(LayoutGenerationUtilities.NewLine());
                    // Each section id joins the column's ItemId and the node's InternalName. For
                    // example, ItemId 3 on a node named Orders gives ColumnFilterSection_3_Orders,
                    // so ids stay unique across grids.
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginDiv("ColumnFilterSection_" + item.GetProperty("ItemId")+ "_" + base.GetProperty("InternalName"), "K2BT_GridColumnFilterSection"));
                    foreach (var childfilter in childColumnFilters)
                    {
                        sb.Append(LayoutGenerationUtilities.NewLine());
                        (childfilter as IExportableAsWebControl).GenerateObject(sb);
                        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BR());
                    }
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndDiv());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BR());
                }
            }
            // This closes the outer ColumnFilterSections div. The filters user control is appended
            // after it, outside the wrapper.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndDiv());


            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.UserControl(
                        this.Part.Model, (string)this.GetProperty("GridFiltersUC"), "K2BGridFilters", columnFilterSectionProperties));
            sb.Append(LayoutGenerationUtilities.NewLine());
        }

        private bool GridContainsColumnFilters()
        {
            // A missing FiltersNode child makes the null-conditional yield null, which becomes
            // false, so grids without filters skip the filter sections.
            return base.GetChildByType<FiltersNode>()?.ContainsColumnFilters() ?? false;
        }
    }
}
