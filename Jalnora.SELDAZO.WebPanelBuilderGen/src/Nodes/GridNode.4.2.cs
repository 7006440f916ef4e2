/*
 * Produces the abstract web-form markup for a grid node and the checks that decide how much
 * surrounds it. GetGridAbstractWebForm builds a dictionary of grid properties from the designer
 * settings and the node's own flags, then writes the grid, its optional row-selection checkbox
 * column and the columns markup from the GridColumnsNode child. When check-all, order-by,
 * aggregations, column filters, overflow actions, action groups or paging apply, the grid is
 * wrapped in a container group whose rows are opened before the grid and closed after it. The
 * public predicates inspect the FiltersNode and GridColumnsNode children to answer that question.
 * AppendColumnFilterSections then emits one section per filtered column inside the container.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using DefaultValueConstants = Jalnora.SELDAZO.Common.DefaultValueConstants;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes declare the variables, controls, subroutines and events tied to this node,
    // each generated name built by substituting the node's InternalName into the template shown.
    [NodeDefinition("Grid", false, "Grid", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName:GridSDT:LevelGridSDT", ManagesChildrenSet = true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Protected, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Protected, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Protected, "GridMetadata_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Protected, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Protected, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Protected, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Protected, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Protected, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}", true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Readonly, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Readonly, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Readonly, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Readonly, "Export_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Readonly, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Readonly, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Readonly, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Readonly, "K2BSelectColumns{InternalName}", false)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    public class GridNode : BaseGridNode, IGrid, IStandardActionsSecurity, IFilterContext, ICollectionView, IGenerateObject, IVariablesDefinitionGenerator, IVariablesGenerator
    {
        #region Inherited
        // Builds the whole grid fragment into a StringBuilder and returns it as one string;
        // orders, conditions and maxRows pass straight through to the grid element.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            // The designer settings decide the sorting fallback, the check-all control type, the
            // container class and the row-selection column class used below.
            WebPanelDesignerSettings settings = (ContextInDesigner as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            // The capacity of 2 is only an initial size, and the dictionary grows as later
            // properties are added.
            Dictionary<string, object> generatorTableProperties = new Dictionary<string, object>(2);
            // Sorting is chosen in order of precedence: row selection turns sorting off and sets
            // BackStyle, DisableColumnSorting turns it off otherwise, and only when neither
            // applies does the server-side sorting setting decide.
            if (this.ShouldIncludeRowSelection())
            {
                generatorTableProperties.Add("Sortable", false);
                generatorTableProperties.Add("BackStyle", 3);
            }
            else if (settings.DisableColumnSorting)
            {
                generatorTableProperties.Add("Sortable", false);
            }
            else
            {
                generatorTableProperties.Add("Sortable", GetServerSideSortingForColumnProperty(settings));
            }
            // Paging-related properties are added by the shared helper before the remaining grid
            // properties.
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, generatorTableProperties);
            generatorTableProperties.Add("AllowSelection", AllowSelection);
            // Only SDT grids get a collection property, taken from the node's SDT collection.
            if (this.GridType == GridType_Enum.SDTGrid)
            {
                generatorTableProperties.Add("collection", GetSDTCollection());
            }
            // The control base table is resolved through BaseTrn, so it is added only when a base
            // transaction exists and the grid is base-table driven.
            if (BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
            {
                generatorTableProperties.Add("ControlBaseTable", BaseTrn.ControlBaseTable(((IGridWebFormAttributesContainer)ContextInDesigner).BaseTable));
            }
            generatorTableProperties.Add("MaxRows", maxRows);
            // Dictionary.Add throws on a repeated key, so the two branches keep each drag key
            // added at most once. Multiple-selection drag-and-drop forces both keys, and otherwise
            // each flag adds its own key only when set.
            if (this.HasMultipleSelectionDragAndDrop())
            {
                generatorTableProperties.Add("AllowDrag", true);
                generatorTableProperties.Add("AllowDrop", true);
            }
            else
            {
                if (this.AllowDrag)
                {
                    generatorTableProperties.Add("AllowDrag", true);
                }
                if (this.AllowDrop)
                {
                    generatorTableProperties.Add("AllowDrop", true);
                }
            }

            StringBuilder sb = new StringBuilder();
            // With AllowSelection the class list gains a prefix, e.g. a GridClass of "Grid"
            // becomes "Grid_AllowSelection Grid".
            string gridClass = this.GridClass.ToString();
            if (this.AllowSelection)
            {
                gridClass = "Grid_AllowSelection " + gridClass;
            }

            // This condition must match the one evaluated after the grid, because the group and
            // row opened here are closed there; if the two differ the markup is left unbalanced.
            if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters()
                || ContainsOverflowActionMenu() || ContainsActionGroups() || ShouldIncludePaging())
            {
                sb.AppendLine(LayoutItemsHelper.BeginGroup(GetControlName("TableGridContainer"), ContentPagePropertiesFunctions.GetTableGridContainerClass(settings)));
                sb.AppendLine(LayoutItemsHelper.BeginRow());
                // Check-all sits in a row of its own, so its row is closed and a fresh row is
                // opened for the grid itself.
                if (ShouldIncludeCheckAll())
                {
                    // The check-all variable is rendered without a label.
                    Dictionary<string, object> fieldProperties = new Dictionary<string, object> { { "labelPosition", "None" } };
                    sb.AppendLine(WebLayoutHelper.Variable(GetVariableName("CheckAll"), settings.CheckAllControlType, string.Empty, null, fieldProperties));
                    sb.AppendLine(LayoutItemsHelper.EndRow());
                    sb.AppendLine(LayoutItemsHelper.BeginRow());
                }
            }

            // The uniqueness property is considered only for base-table grids, and the helper
            // decides from Unique whether it is added.
            if (this.GridType == GridType_Enum.WithBaseTable)
            {
                UniqueHelper.AddUniquePropertyIfNeeded(Unique, generatorTableProperties);
            }
            // The grid element receives the full property dictionary built above, so every
            // property must be added before this call.
            sb.AppendLine(WebLayoutHelper.BeginSimpleGrid(GetControlName("Grid"), gridClass, conditions, orders, generatorTableProperties));

            // When row selection applies, a checkbox column for ItemSelected is written before the
            // regular columns, with a fixed width of 20, no auto-resize and the settings'
            // row-selection class.
            if (this.ShouldIncludeRowSelection())
            {
                Dictionary<string, object> controlProperties = new Dictionary<string, object>();
                controlProperties["ColAutoResize"] = false;
                controlProperties["ColWidth"] = 20;
                controlProperties["Height"] = 17;
                controlProperties["ColVisible"] = true;
                controlProperties["ColumnClass"] = settings.RowSelection;

                sb.AppendLine(WebLayoutHelper.SimpleGridVariable(GetVariableName("ItemSelected"), "CheckBoxInGrid", string.Empty, null, controlProperties));
            }
            // Column markup is delegated to the GridColumnsNode child, which writes the grid's
            // regular columns.
            sb.AppendLine(base.GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));
            sb.AppendLine(LayoutItemsHelper.EndSimpleGrid());

            // The row and group closed here are the ones opened above when the outer container
            // condition holds. Column filter sections are added only inside this branch, so they
            // go after paging and before the outer group closes.
            if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters()
                || ContainsOverflowActionMenu() || ContainsActionGroups() || ShouldIncludePaging())
            {
                // Closes the row that holds the grid, whichever of the container reasons opened
                // it.
                sb.AppendLine(LayoutItemsHelper.EndRow());
                // Paging gets its own row directly under the grid.
                if (ShouldIncludePaging())
                {
                    sb.AppendLine(LayoutItemsHelper.BeginRow());
                    AppendPaging(sb);
                    sb.AppendLine(LayoutItemsHelper.EndRow());
                }
                if (GridContainsColumnFilters())
                {
                    AppendColumnFilterSections(sb);
                }
                // Ends the TableGridContainer group begun before the grid.
                sb.AppendLine(LayoutItemsHelper.EndGroup());
            }
            return sb.ToString();
        }
        #endregion

        #region private methods

        // Reports whether the FiltersNode child holds any column filters for the given grid item;
        // with no FiltersNode child the answer is false.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ColumnFiltersExistForColumn(IGridItem item)
        {
            FiltersNode fltrs = base.GetChildByType<FiltersNode>();
            if (fltrs != null)
            {
                return !fltrs.GetColumnFiltersForColumn(item).IsEmpty();
            }
            return false;
        }

        // For each grid item that has column filters, writes a row holding a group named after the
        // item's internal name, with one row per filter variable. It is called only after
        // GridContainsColumnFilters returned true, which requires a FiltersNode child to exist.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendColumnFilterSections(StringBuilder sb)
        {
            var fltrs = GetChildByType<FiltersNode>();
            // Items without filters produce no markup, so sections follow the order of GridItems
            // and skip unfiltered columns.
            foreach (IGridItem item in GridItems)
            {
                var f = fltrs.GetColumnFiltersForColumn(item);   
                if (!f.IsEmpty())
                {
                    sb.AppendLine(LayoutItemsHelper.BeginRow());
                    sb.AppendLine(LayoutItemsHelper.BeginGroup(item.InternalName, "K2BT_GridColumnFilterSection K2BT_EditableForm"));
                    foreach (VariableNode vlr in f)
                    {
                        sb.AppendLine(LayoutItemsHelper.BeginRow());
                        // Each filter variable writes its own markup into the shared builder
                        // between the row markers.
                        vlr.AppendToSource(sb);
                        sb.AppendLine(LayoutItemsHelper.EndRow());
                    }
                    sb.AppendLine(LayoutItemsHelper.EndGroup());
                    sb.AppendLine(LayoutItemsHelper.EndRow());
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Get info about the existence of the Grid Column Filters
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GridContainsColumnFilters()
        {
            // With no FiltersNode child the grid is treated as having no column filters.
            FiltersNode fltrs = base.GetChildByType<FiltersNode>();
            if (fltrs != null)
                return fltrs.ContainsColumnFilters();
            return false;
        }

        // Returns true when at least one ActionNode under the GridColumnsNode child has a
        // DisplayMode other than the exact string "Never". It returns false when there is no
        // columns child or no action list.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ContainsOverflowActionMenu()
        {
            bool? isOverflowActionsMenu;
            GridColumnsNode gc;
            if ((gc=base.GetChildByType<GridColumnsNode>()) !=null)
            {
                var actions = gc.GetChildrenByType<ActionNode>();
                if (actions != null)
                {
                    // The comparison is an ordinal, case-sensitive string inequality, so any other
                    // value, including a differently cased "never", counts as shown.
                    isOverflowActionsMenu = actions.Any((ActionNode a) => a.DisplayMode != "Never");
                }
                else
                {
                    isOverflowActionsMenu = false;
                }
            }
            else
            {
                isOverflowActionsMenu = false;
            }
            // Every branch above assigns a value, so GetValueOrDefault returns that assigned
            // result.
            return isOverflowActionsMenu.GetValueOrDefault();
            
        }

        // Returns true when the GridColumnsNode child has at least one ActionGroupNode child. It
        // returns false when the columns child or the group list is missing, or when the list is
        // empty.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ContainsActionGroups()
        {

            bool? actioncount;
            GridColumnsNode gc;
            if ((gc=base.GetChildByType<GridColumnsNode>()) !=null )
            {
                var action= gc.GetChildrenByType<ActionGroupNode>();
                if (action != null)
                {
                    actioncount = action.Any();
                }
                else return false;
            }
            else
                return false;
            // Only the non-null branch reaches here with an assigned value, so the result is
            // exactly whether any action group exists.
            return actioncount.GetValueOrDefault();
     
        }
        #endregion
    }
}
