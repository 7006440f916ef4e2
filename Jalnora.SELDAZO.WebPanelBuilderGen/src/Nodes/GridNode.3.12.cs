/*
 * Builds the abstract web form markup for a grid node in a web panel designer.
 * GetGridAbstractWebForm fills a property dictionary for the grid control from designer settings
 * and node flags. It then writes, in one StringBuilder, an optional container table holding a
 * check-all variable, the grid, a paging bar and per-column filter sections. Column markup comes
 * from the GridColumnsNode child and filter markup from the FiltersNode child. The public
 * predicates below decide whether the container table is written.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;

using Artech.Udm.Framework;

using Artech.Architecture.Common.Properties;

using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Common.Helpers.Types;
using Artech.Common.Helpers.Structure;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.References;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Design;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Description;
using Jalnora.SELDAZO.Common.Helpers.Structure;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every variable, method and control definition pattern on this class contains the
    // {InternalName} placeholder.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [MethodDef("ExportEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.HelperMethod, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("ExportControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // Returns the grid markup as one string; orders, conditions and maxRows are passed through
        // to the grid itself.
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            // Designer-wide settings supply the CSS classes and the sorting defaults used
            // throughout this method.
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.GetEditorFormDesigner()).GetSettingsProperties<WebPanelDesignerSettings>();

            // The capacity of 2 is only an initial size; the dictionary grows as further
            // properties are added below.
            Dictionary<string, object> gridProps = new Dictionary<string, object>(2);

            // Sorting is chosen in priority order: row selection disables it, then NoSorting
            // disables it, and only otherwise does GridSortable decide. BackStyle is set only in
            // the row-selection branch.
            if (ShouldIncludeRowSelection())
            {
                gridProps.Add("Sortable", false);
                gridProps.Add("BackStyle", 3);
            }
            else if (settings.NoSorting)
            {
                gridProps.Add("Sortable", false);
            }
            else
            {
                gridProps.Add("Sortable", settings.GridSortable);
            }

            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, gridProps);
            gridProps.Add("AllowSelection", AllowSelection);

            // Only SDT grids get a collection property, and only base-table grids with a BaseTrn
            // get ControlBaseTable.
            if (GridType == GridType_Enum.SDTGrid)
            {
                gridProps.Add("collection", GetSDTCollection());
            }

            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
            {
                gridProps.Add("ControlBaseTable", BaseTrn.GetName(this.GetEditorFormDesigner().Model));
            }

            gridProps.Add("MaxRows", maxRows);

            // Multiple-selection drag and drop forces both flags on. Otherwise each flag is added
            // only when true, so a false flag leaves its key absent rather than writing false.
            if (HasMultipleSelectionDragAndDrop())
            {
                gridProps.Add("AllowDrag", true);
                gridProps.Add("AllowDrop", true);
            }
            else
            {
                if (AllowDrag)
                {
                    gridProps.Add("AllowDrag", true);
                }

                if (AllowDrop)
                {
                    gridProps.Add("AllowDrop", true);
                }
            }

            StringBuilder sb = new StringBuilder();
            string gridClass = this.GetGridClass().ToString();

            // With selection on, the class becomes "Grid_AllowSelection " followed by the grid's
            // own class.
            if (AllowSelection)
            {
                gridClass = "Grid_AllowSelection " + gridClass;
            }

            // This seven-part test must stay identical to the one that closes the wrapper below;
            // if they differ, BeginTable/BeginCell and EndCell/EndTable no longer pair up.
            if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters()
                || ContainsOverflowActionMenu() || ContainsActionGroups() || ShouldGeneratePagingBar())
            {
                sb.Append(WebLayoutHelper.BeginTable(this.GetControlName("TableGridContainer"), settings.GridContainerClass));
                sb.Append(WebLayoutHelper.BeginCell());

                // The check-all variable takes the first cell, which is then closed and a new cell
                // opened, so the grid always sits in the cell that follows it.
                if (ShouldIncludeCheckAll())
                {
                    Dictionary<string, object> checkAllProps = new Dictionary<string, object>();
                    // Setting labelPosition to None places no caption beside the check-all
                    // variable.
                    checkAllProps["labelPosition"] = "None";

                    sb.Append(WebLayoutHelper.Variable(this.GetVariableName("CheckAll"), settings.CheckAllClass, string.Empty, null, checkAllProps));
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.BeginCell());
                }
            }

            // The Unique property is considered only for base-table grids and is added to
            // gridProps before the grid is opened, so it reaches BeginSimpleGrid.
            if (GridType == GridType_Enum.WithBaseTable)
            {
                UniqueHelper.AddUniquePropertyIfNeeded(Unique, gridProps);
            }

            // Everything appended until EndSimpleGrid becomes grid content, in order: the optional
            // selection checkbox column, then the configured columns.
            sb.Append(WebLayoutHelper.BeginSimpleGrid(this.GetControlName("Grid"), gridClass, conditions, orders, gridProps));

            if (ShouldIncludeRowSelection())
            {
                // The selection checkbox column has a fixed width of 20 and height of 17 with
                // auto-resize off, and is added ahead of every configured column.
                Dictionary<string, object> selectionControlProps = new Dictionary<string, object>();
                selectionControlProps["ColAutoResize"] = false;
                selectionControlProps["ColWidth"] = 20;
                selectionControlProps["Height"] = 17;
                selectionControlProps["ColVisible"] = true;
                selectionControlProps["ColumnClass"] = settings.SelectionColumnClass;

                sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableName("ItemSelected"), "CheckBoxInGrid", string.Empty, null, selectionControlProps));
            }

            // The call is made directly on the GridColumnsNode child, so that child must exist for
            // this method to complete.
            sb.Append(GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));

            sb.Append(WebLayoutHelper.EndSimpleGrid());

            // Closes the grid's cell, then adds the paging bar and the filter sections as cells
            // after it, then closes the table.
            if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters()
                || ContainsOverflowActionMenu() || ContainsActionGroups() || ShouldGeneratePagingBar())
            {
                sb.Append(WebLayoutHelper.EndCell());

                if (ShouldGeneratePagingBar())
                {
                    sb.Append(WebLayoutHelper.BeginCell());
                    this.AppendPagingBar(sb);
                    sb.Append(WebLayoutHelper.EndCell());
                }

                if (GridContainsColumnFilters())
                {
                    // Reached only when GridContainsColumnFilters returned true, which requires a
                    // FiltersNode child; AppendColumnFilterSections relies on that.
                    AppendColumnFilterSections(sb);
                }

                sb.Append(WebLayoutHelper.EndTable());
            }

            return sb.ToString();
        }

        // Reports whether a single grid item has at least one column filter.
        internal bool ColumnFiltersExistForColumn(IGridItem item)
        {
            FiltersNode filters = this.GetChildByType<FiltersNode>();
            // Comparing with false turns a null from either null-conditional step into false, so a
            // missing FiltersNode or a null filter list both give false.
            return filters?.GetColumnFiltersForColumn(item)?.IsEmpty() == false;
        }

        // Writes one cell per grid item that has filters; each cell holds a table whose id is the
        // item's column ID and whose cells each hold one filter variable. Items without filters
        // add nothing.
        private void AppendColumnFilterSections(StringBuilder sb)
        {
            // Not null-checked here; the only caller runs this after GridContainsColumnFilters has
            // confirmed a FiltersNode child.
            FiltersNode filters = this.GetChildByType<FiltersNode>();

            // Sections follow the order of GridItems, not the order of the filters.
            foreach (IGridItem item in this.GridItems)
            {
                var columnFilters = filters.GetColumnFiltersForColumn(item);
                if (!columnFilters.IsEmpty())
                {
                    sb.Append(WebLayoutHelper.BeginCell());
                    sb.Append(WebLayoutHelper.BeginTable(item.GetColumnID(), "K2BT_GridColumnFilterSection"));
                    foreach (VariableNode filterChild in columnFilters)
                    {
                        sb.Append(WebLayoutHelper.BeginCell());
                        filterChild.AppendVariableAbstractWebForm(sb);
                        sb.Append(WebLayoutHelper.EndCell());
                    }

                    sb.Append(WebLayoutHelper.EndTable());
                    sb.Append(WebLayoutHelper.EndCell());
                }
            }
        }

        // With no FiltersNode child the answer is false.
        public bool GridContainsColumnFilters()
        {
            return this.GetChildByType<FiltersNode>()?.ContainsColumnFilters() ?? false;
        }

        // Only ActionNode children directly under GridColumnsNode are checked; with no
        // GridColumnsNode the answer is false.
        public bool ContainsOverflowActionMenu()
        {
            // Note: at the moment, GroupMode = Never used to indicate overflow actions.
            return this.GetChildByType<GridColumnsNode>()?.GetChildrenByType<ActionNode>()?.Any(a => a.GroupMode == "Never") ?? false;
        }

        // Any ActionGroupNode child counts, whatever it contains; with no GridColumnsNode the
        // answer is false.
        public bool ContainsActionGroups()
        {
            return this.GetChildByType<GridColumnsNode>()?.GetChildrenByType<ActionGroupNode>()?.Any() ?? false;
        }
    }
}
