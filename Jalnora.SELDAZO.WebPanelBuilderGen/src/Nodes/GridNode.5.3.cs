/*
 * Builds the abstract web form text for a grid node and answers questions about the node's
 * children that decide what is placed around the grid. GetGridAbstractWebForm collects grid
 * properties into a dictionary from the designer settings and the node's own flags. It may open a
 * container table and writes the simple grid, with an optional selection column followed by the
 * columns node's output. It then closes the container, adding footer and per-column filter
 * sections. The predicate methods look up the FiltersNode and GridColumnsNode children and return
 * false when the child they need is absent.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Interaction;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each generated control, method and variable name substitutes the node's InternalName into
    // its pattern, so an InternalName of Orders renders the ExtendedGridUC control as
    // ExtendedGridUC_Orders and the SelectedOrderBy variable as SelectedOrderBy_Orders.
    [NodeDefinition("Grid", false,
            "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
            ManagesChildrenSet = true,
            InternalNameVisible = true,
            InternalNameDescription = "Name",
            CaptionProperties = "InternalName"
    )]

    //ControlDef
    [ControlDef("SelectColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]

    //MethodDef
    [MethodDef("SwitchToGridView", MethodType_Enum.HandlerMethod, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NoAccess, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.HandlerMethod, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.HandlerMethod, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.HandlerMethod, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.HandlerMethod, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.HandlerMethod, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.HandlerMethod, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.HandlerMethod, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]

    //VariableDef
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.NoAccess, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.NoAccess, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.NoAccess, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.NoAccess, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.NoAccess, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.NoAccess, "GridOrder_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.NoAccess, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.NoAccess, "GridMetadata_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.NoAccess, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.NoAccess, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.NoAccess, "ExcelErr_{InternalName}", true)]
    [ControlDef("ExtendedGridUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("OrderByUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    public partial class GridNode : BaseGridNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.Common.IGrid, Jalnora.SELDAZO.Common.IStandardActionsSecurity, Jalnora.SELDAZO.Common.Interop.IGenerateObject, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator
    {
        // The orders and conditions strings are passed unchanged to BeginSimpleGrid, and maxRows
        // becomes the grid's MaxRows property. The result is every appended fragment concatenated
        // in order.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {            
            // This is an explicit cast, so a WebPart that is not a FormDesignerPart throws
            // InvalidCastException before any output is built.
            WebPanelDesignerSettings settings = ((FormDesignerPart)WebPart).GetSettingsProperties<WebPanelDesignerSettings>();
            // The capacity of 2 is only an initial size, and the dictionary grows as the
            // properties below are added.
            Dictionary<string, object> grid = new Dictionary<string, object>(2);

            // Row selection takes priority over the designer settings: it turns sorting off and
            // sets BackStyle to 3. Otherwise DisableGridSorting forces sorting off, and only when
            // neither applies does SortableGrids decide.
            if (ShouldIncludeRowSelection())
            {
                grid.Add("Sortable", false);
                grid.Add("BackStyle", 3);
            }
            else if (settings.DisableGridSorting)
            {
                grid.Add("Sortable", false);
            }
            else
            {
                grid.Add("Sortable", settings.SortableGrids);
            }

            // The helper writes paging keys into the same dictionary, and the Add calls after it
            // throw ArgumentException if the helper has already added one of their keys.
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, grid);
            grid.Add("AllowSelection", AllowSelection);

            // Only an SDTGrid gets a collection property, and only a WithBaseTable grid with a
            // non-null BaseTrn gets ControlBaseTable, so other grid types carry neither key.
            if (GridType == GridType_Enum.SDTGrid)
            {
                grid.Add("collection", GetSDTCollection());
            }
            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
            {
                grid.Add("ControlBaseTable", LegacyDSCreatorInfo.GetObjectWithNamespaceOrPackageFromQualifiedTableName(BaseTrn, WebPart.KnowledgeBase));
            }
            grid.Add("MaxRows", maxRows);

            // Multiple-selection drag and drop forces both keys on. Otherwise each key is added
            // only when its own flag is true, so a false flag leaves the key out rather than
            // setting it to false.
            if (HasMultipleSelectionDragAndDrop())
            {
                grid.Add("AllowDrag", true);
                grid.Add("AllowDrop", true);
            }
            else
            {
                if (AllowDrag)
                {
                    grid.Add("AllowDrag", true);
                }
                if (AllowDrop)
                {
                    grid.Add("AllowDrop", true);
                }
            }

            StringBuilder sb = new StringBuilder();
            // With AllowSelection the prefix is added in front, so a GridClass of Grid becomes
            // "Grid_AllowSelection Grid".
            string gridClass = GridClass.ToString();
            if (AllowSelection)
            {
                gridClass = "Grid_AllowSelection " + gridClass;
            }

            // This condition opens a container table and a first row around the grid. The matching
            // EndRow and EndTable are written only in the block after EndSimpleGrid, which runs
            // under the same condition. The two conditions must be kept in step when
            // either one changes.
            if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters()
                || ContainsOverflowActionMenu() || ContainsActionGroups() || ShouldAppendGridFooter())
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetRenderedName("TableGridContainer"), settings.GridOddRow));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginRow());

                // The check-all variable gets a row of its own, and a fresh row is then opened for
                // the grid. It can only appear inside the container because ShouldIncludeCheckAll
                // is one of the conditions that opens it.
                if (ShouldIncludeCheckAll())
                {
                    Dictionary<string, object> checkAll = new Dictionary<string, object>();
                    checkAll["labelPosition"] = "None";
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableName("CheckAll"), settings.CheckBoxOutsideGridClass, "", null, checkAll));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndRow());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginRow());
                }
            }

            // The unique property is added after the container rows are opened but before
            // BeginSimpleGrid, which is the call that reads this dictionary.
            if (GridType == GridType_Enum.WithBaseTable)
            {
                Jalnora.SELDAZO.Common.ExtendProperties.UniqueHelper.AddUniquePropertyIfNeeded(Unique, grid);
            }

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(GetRenderedName("Grid"), gridClass, conditions, orders, grid));

            // The selection checkbox column is written before the columns node's output, so it
            // precedes every other column in the generated grid.
            if (ShouldIncludeRowSelection())
            {
                Dictionary<string, object> columnAttributes = new Dictionary<string, object>();
                columnAttributes["ColAutoResize"] = false;
                columnAttributes["ColWidth"] = 20;
                columnAttributes["Height"] = 17;
                columnAttributes["ColVisible"] = true;
                columnAttributes["ColumnClass"] = settings.TitleClass;
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, columnAttributes));
            }

            // The result of GetChildByType is used without a null check here, so this method
            // requires a GridColumnsNode child.
            sb.Append(GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSimpleGrid());

            // All seven predicates are evaluated again here, walking the children a second time.
            if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters()
                || ContainsOverflowActionMenu() || ContainsActionGroups() || ShouldAppendGridFooter())
            {
                // This closes the row opened just before the grid, which is either the first
                // container row or the one reopened after the check-all row.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndRow());
                // The footer gets its own row after the grid row, inside the same container table.
                if (ShouldAppendGridFooter())
                {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginRow());
                    AppendGridFooter(sb);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndRow());
                }
                // Filter sections are written only inside this block, which always runs when
                // column filters exist.
                if (GridContainsColumnFilters())
                {
                    AppendColumnFilterSections(sb);
                }
                // This closes the container table opened by BeginTable in the matching block
                // above.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
            }
            return sb.ToString();
        }

        // Returns false when the node has no FiltersNode child; otherwise it returns true when at
        // least one filter variable is bound to the given column.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ColumnFiltersExistForColumn(IGridItem item)
        {
            FiltersNode filterNode = GetChildByType<FiltersNode>();
            if (filterNode == null) return false;
            return !filterNode.GetColumnFiltersForColumn(item).IsEmpty<VariableNode>();
        }

        // Each grid column that has filters gets one row holding a table named after the column,
        // with one row per filter control inside it. Columns without filters add nothing.
        // filterNode is not null-checked, because the only caller runs this after
        // GridContainsColumnFilters has returned true, and that requires a FiltersNode child.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendColumnFilterSections(StringBuilder sb)
        {
            FiltersNode filterNode = GetChildByType<FiltersNode>();
            foreach (IGridItem item in GridItems)
            {
                // The same sequence is read twice, first by IsEmpty and then by the foreach that
                // writes the filter rows.
                IEnumerable<VariableNode> filtersForColumn = filterNode.GetColumnFiltersForColumn(item);

                if (!filtersForColumn.IsEmpty())
                {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginRow());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetColumnFiltersSectionName(item), "K2BT_GridColumnFilterSection K2BT_EditableForm"));
                    foreach (VariableNode filter in filtersForColumn)
                    {
                        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginRow());
                        AppendFilterControl(filter, sb);
                        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndRow());
                    }
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndRow());
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GridContainsColumnFilters()
        {
            // A missing FiltersNode makes the null-conditional call yield null, which the
            // coalescing operator turns into false.
            return GetChildByType<FiltersNode>()?.ContainsColumnFilters() ?? false;
        }

        // Returns true when any action directly under the grid columns has an overflow-menu
        // setting other than exactly "Never". A null value also counts, because null compared with
        // "Never" using != is true.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ContainsOverflowActionMenu()
        {
            var gridColumns = GetChildByType<GridColumnsNode>();
            if (gridColumns == null) return false;

            var actions = gridColumns.GetChildrenByType<ActionNode>();
            if (actions == null) return false;

            return actions.Any(a => a.Props.GetValue<string>(ActionNode.PROP_DDM_SHOW_OVERFLOW_MENU) != "Never");
        }

        // Returns true when the grid columns node has at least one ActionGroupNode child. A
        // missing columns node or a null child list gives false.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ContainsActionGroups()
        {
            var gridColumns = GetChildByType<GridColumnsNode>();
            if (gridColumns == null) return false;

            var actionGroups = gridColumns.GetChildrenByType<ActionGroupNode>();
            if (actionGroups == null) return false;

            return actionGroups.Any();
        }
    }
}
