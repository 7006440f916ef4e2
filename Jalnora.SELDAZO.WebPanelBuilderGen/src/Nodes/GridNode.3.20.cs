/*
 * Generates the abstract web-form markup for a grid node as a string, built from the designer
 * settings and the node's own properties. An options dictionary is filled first and handed to the
 * grid's begin element. The grid itself, an optional row-selection checkbox column and the columns
 * from the GridColumnsNode child are then written in that order. When any of seven extras is
 * present, everything is wrapped in an outer container table: check-all, order-by control,
 * aggregations, column filters, overflow action menu, action groups or footer. The closing part of
 * that table also holds the footer and the per-column filter sections. The public predicates at
 * the end inspect the FiltersNode and GridColumnsNode children to decide which of these parts
 * appear.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Common.Framework.Commands;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebPanel;
using Jalnora.Genexus.Common.Objects.UserControls;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.CodeGenerator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Registers the node type and declares its controls, methods and variables with name templates
    // that use {InternalName} as the placeholder, so each grid instance's generated names carry
    // its own internal name.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true,
        InternalNameDescription = "Name",
        CaptionProperties = "InternalName",
        ManagesChildrenSet = true)]
    [ControlDef("SelectColumns", ControlType_Enum.Html, ControlVisibilityType_Enum.Passive, "SELDAZOSelectColumns{InternalName}")]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Passive, "'ImportFromCsv_{InternalName}'", true)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Html, ControlVisibilityType_Enum.Passive, "ImportFromCsvControl_{InternalName}")]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Passive, "'ExportToCsv_{InternalName}'", true)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Html, ControlVisibilityType_Enum.Passive, "ExportToCsv_{InternalName}")]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Html, ControlVisibilityType_Enum.Passive, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.Html, ControlVisibilityType_Enum.Passive, "Export_{InternalName}")]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Passive, "GridOrders_{InternalName}")]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Passive, "GridMetadata_{InternalName}")]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Passive, "GridMetadataActionGroup_{InternalName}")]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Passive, "GridMetadataColumn_{InternalName}")]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Passive, "SelectedColumnOrder_{InternalName}")]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Passive, "GridMetadataColumnGroup_{InternalName}")]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Passive, "'E_HideShowColumns({InternalName})'")]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Passive, "ExtendedGridUC_{InternalName}.OrderByChanged")]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Html, ControlVisibilityType_Enum.Passive, "ExtendedGridUC_{InternalName}")]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Passive, "'Export_{InternalName}'")]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Passive, "ExtendedGridUC_{InternalName}.ColumnOrderChanged")]
    [ControlDef("OrderByUC", ControlType_Enum.Html, ControlVisibilityType_Enum.Passive, "ExtendedGridUC_{InternalName}")]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Passive, "'E_SelectColumns({InternalName})'")]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Passive, "ExcelErr_{InternalName}")]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Passive, "GridOrder_{InternalName}")]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Passive, passiveNameOverride: "FreezeColumnTitles_{InternalName}")]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Passive, passiveNameOverride: "SelectedOrderBy_{InternalName}")]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Passive, passiveNameOverride: "ExcelFileName_{InternalName}")]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Passive, "'E_ApplyGridConfiguration({InternalName})'")]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Passive, "'E_ApplyFreezeColumnTitles({InternalName})'")]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Html, ControlVisibilityType_Enum.Passive, "FreezeColumnTitlesContainer_{InternalName}")]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'")]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Passive, "{InternalName}.OnLineActivate")]

    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
    {
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            // The cast requires Part to be a FormDesignerPart; any other part type makes it throw
            // InvalidCastException before any markup is built.
            WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
            // The capacity of 2 is only an initial size hint; the dictionary grows as the later
            // options are added.
            Dictionary<string, object> options = new Dictionary<string, object>(2);

            // Sorting is settled in priority order: row selection always turns it off and also
            // sets BackStyle, then the settings' disable switch, and otherwise the settings decide
            // the Sortable value.
            if (ShouldIncludeRowSelection())
            {
                options.Add("Sortable", false);
                options.Add("BackStyle", 3);
            }
            else if (settingsProperties.ShouldDisableGridSorting())
                options.Add("Sortable", false);
            else
                options.Add("Sortable", settingsProperties.ShouldDefineGridSortableAttribute());

            // The helper writes paging options into the same dictionary, and Dictionary.Add throws
            // on a repeated key. Keys added here and by the helper therefore must not overlap.
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, options);
            options.Add("AllowSelection", AllowSelection);

            if (GridType == GridType_Enum.SDTGrid)
                options.Add("collection", GetSDTCollection());

            // The base-table data view is added only when a base transaction is set and the grid
            // is of the base-table type; either condition alone adds nothing.
            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
                options.Add("ControlBaseTable", ((FormDesignerPart)Part).WorkingPattern.DataViewWithBaseTable(BaseTrn));

            options.Add("MaxRows", maxRows);

            // Multiple-selection drag-and-drop forces both drag options on. Otherwise each option
            // is added only when its flag is true, so a false flag leaves the key absent rather
            // than set to false.
            if (HasMultipleSelectionDragAndDrop())
            {
                options.Add("AllowDrag", true);
                options.Add("AllowDrop", true);
            }
            else
            {
                if (AllowDrag)
                    options.Add("AllowDrag", true);
                if (AllowDrop)
                    options.Add("AllowDrop", true);
            }

            StringBuilder html = new StringBuilder();
            // With AllowSelection, a GridClass of "Grid" becomes "Grid_AllowSelection Grid", with
            // the selection class placed first.
            string gridClass = GridClass.ToString();
            if (AllowSelection)
                gridClass = "Grid_AllowSelection " + gridClass;

            // This seven-part condition decides whether the outer container table is opened. The
            // same expression is negated further down to decide whether it is closed, so the two
            // must be changed together.
            if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters()
                || ContainsOverflowActionMenu() || ContainsActionGroups() || ShouldIncludeGridFooter())
            {
                WriteHtmlLine(html, WebLayoutHelper.BeginTable((string)BackendFunctions.GetControlName(this, "TableGridContainer"), settingsProperties.GetGridContainerClass()));
                WriteHtmlLine(html, WebLayoutHelper.BeginRow());
                // Check-all gets a row of its own above the grid: its row is closed and a fresh
                // row is opened to hold the grid.
                if (ShouldIncludeCheckAll())
                {
                    Dictionary<string, object> checkAllOptions = new Dictionary<string, object>();
                    checkAllOptions["labelPosition"] = "None";
                    WriteHtmlLine(html, WebLayoutHelper.Variable((string)BackendFunctions.GetPropertyValue(this, "CheckAll"), (string)settingsProperties.ImageUncheckedAttribute(), "", null, checkAllOptions));
                    WriteHtmlLine(html, WebLayoutHelper.EndRow());
                    WriteHtmlLine(html, WebLayoutHelper.BeginRow());
                }
            }

            // Unique is added only for base-table grids, and only here, before BeginSimpleGrid
            // reads the options dictionary.
            if (GridType == GridType_Enum.WithBaseTable)
                UniqueHelper.AddUniquePropertyIfNeeded(this.Unique, options);

            WriteHtmlLine(html, WebLayoutHelper.BeginSimpleGrid((string)BackendFunctions.GetControlName(this, "Grid"), gridClass, conditions, orders, options));

            // The row-selection checkbox column is written before the regular columns, so it
            // appears first, with a fixed width of 20 and height of 17.
            if (ShouldIncludeRowSelection())
            {
                Dictionary<string, object> gridOptions = new Dictionary<string, object>();
                gridOptions["ColAutoResize"] = false;
                gridOptions["ColWidth"] = 20;
                gridOptions["Height"] = 17;
                gridOptions["ColVisible"] = true;
                gridOptions["ColumnClass"] = settingsProperties.GetNormalGridStyle();
                WriteHtmlLine(html, WebLayoutHelper.SimpleGridVariable((string)BackendFunctions.GetPropertyValue(this, "ItemSelected"), "CheckBoxInGrid", "", null, gridOptions));
            }

            // GetChildByType is dereferenced without a null check, so a GridColumnsNode child must
            // exist when this method runs.
            WriteHtmlLine(html, GetChildByType<GridColumnsNode>().GetColumnsAbstractWebForm(webFormPart));
            WriteHtmlLine(html, WebLayoutHelper.EndGrid());

            // Without the outer container table, the markup is returned here, so the row end,
            // footer, filter sections and table end below are only written when that table was
            // opened.
            if (!(ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters()
                || ContainsOverflowActionMenu() || ContainsActionGroups() || ShouldIncludeGridFooter()))
                return html.ToString();

            // Closes the row opened for the grid, either right after the table began or after the
            // check-all row.
            WriteHtmlLine(html, WebLayoutHelper.EndRow());
            // The footer is placed in its own row after the grid row and before the column filter
            // sections.
            if (ShouldIncludeGridFooter())
            {
                WriteHtmlLine(html, WebLayoutHelper.BeginRow());
                AppendGridFooter(html);
                WriteHtmlLine(html, WebLayoutHelper.EndRow());
            }

            // This guard ensures a FiltersNode exists, which AppendColumnFilterSections relies on
            // without checking.
            if (GridContainsColumnFilters())
                AppendColumnFilterSections(html);

            // Closes the container table opened by the matching seven-part condition above.
            WriteHtmlLine(html, WebLayoutHelper.EndTable());
            return html.ToString();
        }

        // Returns false when the grid has no FiltersNode child, and otherwise true only if that
        // node lists at least one filter for the given column.
        internal bool ColumnFiltersExistForColumn(IGridItem item)
        {
            var filter = GetChildByType<FiltersNode>();
            if (filter == null) return false;
            return !filter.GetColumnFiltersForColumn(item).IsEmpty();
        }

        // For each grid item in GridItems order that has column filters, adds a row holding a
        // table with the item's section id and one row per filter. Items without filters produce
        // no markup. The caller must ensure a FiltersNode child exists.
        private void AppendColumnFilterSections(StringBuilder sb)
        {
            var filtersNode = GetChildByType<FiltersNode>();
            foreach (var gridItem in GridItems)
            {
                var columnFilters = filtersNode.GetColumnFiltersForColumn(gridItem);
                if (!columnFilters.IsEmpty())
                {
                    WriteHtmlLine(sb, WebLayoutHelper.BeginRow());
                    WriteHtmlLine(sb, WebLayoutHelper.BeginTable(gridItem.ColumnSectionDivId(), "K2BT_GridColumnFilterSection"));
                    foreach (var node in columnFilters)
                    {
                        WriteHtmlLine(sb, WebLayoutHelper.BeginRow());
                        node.AppendRendering(sb);
                        WriteHtmlLine(sb, WebLayoutHelper.EndRow());
                    }

                    WriteHtmlLine(sb, WebLayoutHelper.EndTable());
                    WriteHtmlLine(sb, WebLayoutHelper.EndRow());
                }
            }
        }

        // Returns false when there is no FiltersNode child instead of failing, so it is safe to
        // call from the container-table conditions.
        public bool GridContainsColumnFilters()
        {
            var filters = GetChildByType<FiltersNode>();
            return filters != null && filters.ContainsColumnFilters();
        }

        // True when at least one ActionNode under the columns node has a ShowInGridAsString value
        // other than "Never". A missing columns node, a null list or an empty list all give false.
        public bool ContainsOverflowActionMenu()
        {
            var column = GetChildByType<GridColumnsNode>();
            if (column == null) return false;

            var actions = column.GetChildrenByType<ActionNode>();
            if (actions == null) return false;

            return actions.Any(a => a.ShowInGridAsString() != "Never");
        }

        // True when the columns node has at least one ActionGroupNode child; a missing columns
        // node or a null list gives false.
        public bool ContainsActionGroups()
        {
            var column = GetChildByType<GridColumnsNode>();
            if (column == null) return false;

            var actions = column.GetChildrenByType<ActionGroupNode>();
            return actions != null && actions.Any();
        }
    }
}
