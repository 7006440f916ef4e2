/*
 * Builds the abstract web-form markup for a grid node as one string. GetGridAbstractWebForm first
 * fills a property mapping for the grid element, then decides from several checks whether to wrap
 * the grid in a container table. Some of those checks are the public predicates at the end of the
 * file. It then writes the grid, an optional row-selection column and the columns child's markup,
 * and finally the action bar and per-column filter sections. AppendColumnFilterSections asks the
 * filters child for the filters of each grid item. The class attributes declare the variables,
 * controls and events that belong to this grid.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Options;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Parts.Structure;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each declared name carries an {InternalName} placeholder tied to this grid's internal name,
    // so for a grid named Orders, GridOrder_{InternalName} would become GridOrder_Orders and two
    // grids on one panel do not share names.
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.HTML, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.HTML, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.HTML, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.HTML, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.HTML, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.HTML, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.HTML, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.HTML, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, Jalnora.SELDAZO.Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
    {
        // Returns the grid markup with its container, selection column, columns, action bar and
        // column filter sections, in that order; orders, conditions and maxRows are passed into
        // the grid element unchanged.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            // The cast requires Part to be a FormDesignerPart; any other part type makes the cast
            // throw InvalidCastException.
            WebPanelDesignerSettings designerSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
            Dictionary<string, object> parentNodeBuilderMapping = new Dictionary<string, object>(2);
            Dictionary<string, object> columnNodeBuilderMapping = new Dictionary<string, object>(2);
            // Row selection takes precedence: it forces sorting off whatever the designer settings
            // say. DisableSorting is consulted only without row selection, and SortableRows only
            // when neither applies.
            if (ShouldIncludeRowSelection())
            {
                parentNodeBuilderMapping.Add("Sortable", false);
                parentNodeBuilderMapping.Add("BackStyle", 3);
                columnNodeBuilderMapping.Add("ColAutoResize", false);
                columnNodeBuilderMapping.Add("ColWidth", 20);
            }
            else if (designerSettings.DisableSorting)
            {
                parentNodeBuilderMapping.Add("Sortable", false);
            }
            else
            {
                parentNodeBuilderMapping.Add("Sortable", designerSettings.SortableRows);
            }
            // Every entry goes through Dictionary.Add, which throws on a duplicate key, so no key
            // this helper writes may also be added later in this method.
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, parentNodeBuilderMapping);
            parentNodeBuilderMapping.Add("AllowSelection", AllowSelection);
            if (GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                parentNodeBuilderMapping.Add("collection", GetSDTCollection());
            }
            // The base-table reference is added only when a base transaction is set and the grid
            // is of the WithBaseTable type; otherwise the key is absent.
            if (BaseTrn != null && GridType == BaseGridNode.GridType_Enum.WithBaseTable)
            {
                parentNodeBuilderMapping.Add("ControlBaseTable", BaseTrn.GetBaseTableReference(Part.Model));
            }
            parentNodeBuilderMapping.Add("MaxRows", maxRows);
            // Multiple-selection drag-and-drop turns on both flags. Otherwise each flag is added
            // only when true, so a disabled flag leaves the key out rather than storing false.
            if (HasMultipleSelectionDragAndDrop())
            {
                parentNodeBuilderMapping.Add("AllowDrag", true);
                parentNodeBuilderMapping.Add("AllowDrop", true);
            }
            else
            {
                if (AllowDrag)
                {
                    parentNodeBuilderMapping.Add("AllowDrag", true);
                }
                if (AllowDrop)
                {
                    parentNodeBuilderMapping.Add("AllowDrop", true);
                }
            }

            StringBuilder sb = new StringBuilder();
            string gridClass = GetGridClass().ToString();
            if (AllowSelection)
            {
                // The class is prefixed, so a grid class of "Grid" becomes "Grid_AllowSelection
                // Grid".
                gridClass = "Grid_AllowSelection " + gridClass;
            }

            // Any single true check opens the container. The || chain stops at the first true
            // result, so later checks are not evaluated once one succeeds.
            bool generateContainer = IsFreeStyle()
                || ShouldGenerateOrderByUserControl()
                || GridContainsAggregations()
                || GridContainsColumnFilters()
                || ContainsOverflowActionMenu()
                || ContainsActionGroups()
                || ShouldGenerateActionBar();
            if (generateContainer)
            {
                sb.Append(WebLayoutHelper.BeginTable(GetControlName("TableGridContainer"), designerSettings.GridContainerClass));
                sb.Append(WebLayoutHelper.BeginRow());
                // A free-style grid gets a CheckAll variable with its label hidden, in a row of
                // its own above the grid; that row is closed and a fresh one opened for the grid.
                if (IsFreeStyle())
                {
                    Dictionary<string, object> labelAttributes = new Dictionary<string, object>();
                    labelAttributes["labelPosition"] = "None";
                    sb.Append(WebLayoutHelper.Variable(GetVariableName("CheckAll"), designerSettings.CheckAllVariableClass, string.Empty, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, labelAttributes));
                    sb.Append(WebLayoutHelper.EndRow());
                    sb.Append(WebLayoutHelper.BeginRow());
                }
            }

            if (GridType == BaseGridNode.GridType_Enum.WithBaseTable)
            {
                // The Unique property is considered only for base-table grids and is added to the
                // same mapping before it is passed to the grid element.
                Jalnora.SELDAZO.Common.ExtendProperties.UniqueHelper.AddUniquePropertyIfNeeded(Unique, parentNodeBuilderMapping);
            }
            sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlName("Grid"), gridClass, conditions, orders, parentNodeBuilderMapping));
            // The selection column is written before the columns child's markup, so it becomes the
            // first grid column, with a fixed width of 20 and a height of 17.
            if (ShouldIncludeRowSelection())
            {
                Dictionary<string, object> selectionColumnProperties = new Dictionary<string, object>();
                selectionColumnProperties["ColAutoResize"] = false;
                selectionColumnProperties["ColWidth"] = 20;
                selectionColumnProperties["Height"] = 17;
                selectionColumnProperties["ColVisible"] = true;
                selectionColumnProperties["ColumnClass"] = designerSettings.SelectionColumnClass;
                sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableName("ItemSelected"), "CheckBoxInGrid", string.Empty, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, selectionColumnProperties));
            }
            // The columns child is used without a null check, so the grid must have a
            // GridColumnsNode; a null child would throw NullReferenceException here.
            sb.Append(base.GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));
            sb.Append(WebLayoutHelper.EndSimpleGrid());

            // The grid's row and the container table are closed whenever the container was
            // opened. The action bar and the column filter sections are written only
            // inside this branch.
            if (generateContainer)
            {
                // Closes the row opened for the grid, whether it was opened with the table or
                // after the CheckAll row.
                sb.Append(WebLayoutHelper.EndRow());
                if (ShouldGenerateActionBar())
                {
                    sb.Append(WebLayoutHelper.BeginRow());
                    // The action bar sits in its own row beneath the grid row, inside the
                    // container table.
                    AppendActionBar(sb);
                    sb.Append(WebLayoutHelper.EndRow());
                }
                if (GridContainsColumnFilters())
                {
                    // GridContainsColumnFilters is also one of the container conditions, so
                    // whenever filters exist the container is open and this branch is reached.
                    AppendColumnFilterSections(sb);
                }
                sb.Append(WebLayoutHelper.EndTable());
            }
            return sb.ToString();
        }
        // Returns false when the grid has no filters child. Otherwise it returns true only if the
        // filters child yields at least one filter for the given item.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool ColumnFiltersExistForColumn(IGridItem item)
        {
            var filtersNode = base.GetChildByType<FiltersNode>();
            if (filtersNode == null)
            {
                return false;
            }
            return !Jalnora.Common.Collections.Enumerable.IsEmpty<VariableNode>(filtersNode.GetColumnFiltersForColumn(item));
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendColumnFilterSections(StringBuilder sb)
        {
            // No null check is done here: the only call shown comes after
            // GridContainsColumnFilters returned true, which needs a filters child.
            FiltersNode filtersNode = base.GetChildByType<FiltersNode>();
            foreach (IGridItem item in GridItems)
            {
                IEnumerable<VariableNode> columnFilters = filtersNode.GetColumnFiltersForColumn(item);
                // Items without column filters produce no output, so sections appear only for
                // filtered columns and in GridItems order.
                if (!Jalnora.Common.Collections.Enumerable.IsEmpty<VariableNode>(columnFilters))
                {
                    sb.Append(WebLayoutHelper.BeginRow());
                    // Each section table is named after the item's ColumnFilterSectionName and
                    // uses a fixed CSS class. Every filter inside it gets its own row.
                    sb.Append(WebLayoutHelper.BeginTable(item.ColumnFilterSectionName, "K2BT_GridColumnFilterSection"));
                    foreach (VariableNode filter in columnFilters)
                    {
                        sb.Append(WebLayoutHelper.BeginRow());
                        filter.AppendAbstractWebForm(sb);
                        sb.Append(WebLayoutHelper.EndRow());
                    }
                    sb.Append(WebLayoutHelper.EndTable());
                    sb.Append(WebLayoutHelper.EndRow());
                }
            }
        }
        // The null-conditional chain returns false when there is no filters child, rather than
        // throwing.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool GridContainsColumnFilters() => base.GetChildByType<FiltersNode>()?.ContainsColumnFilters() ?? false;
        // True when any action under the columns child has an OverflowActions value other than
        // "Never". The comparison is an exact, case-sensitive string match, and a missing columns
        // child gives false.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool ContainsOverflowActionMenu() => (base.GetChildByType<GridColumnsNode>()?.GetChildrenByType<ActionNode>()?.Any((a) => a.OverflowActions != "Never")) ?? false;
        // True when the columns child holds at least one ActionGroupNode; a missing columns child
        // gives false.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool ContainsActionGroups() => (base.GetChildByType<GridColumnsNode>()?.GetChildrenByType<ActionGroupNode>()?.Any()) ?? false;
    }
}
