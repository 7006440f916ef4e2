/*
 * Builds the abstract web form text for a grid in a generated web panel by filling a property
 * dictionary and appending WebLayoutHelper fragments to a StringBuilder. Multi-select columns, an
 * order-by user control, aggregations or column filters each make the grid sit inside a one-row
 * container table, where each extra component gets its own cell. Column filters come from the
 * FiltersNode child and are looked up per grid item. ShouldGenerateGridSettings separately decides
 * whether runtime column selection settings are produced. The class attributes declare the
 * generated variables, controls and methods this node contributes.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms.Design;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Navigation;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Parts.DataView;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.KBObjects;
using LanviRa.Resources;
using System.Linq;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Object;
using Jalnora.SELDAZO.Common.WebForm;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.KBObjects.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region variable definitions
    // The first argument of each definition is the key later passed to GetVariableName, as with
    // "GridOrders" and "GridColumns" below; the controls that follow are looked up the same way
    // through GetControlName.
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Generated, "GridTotal_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Generated, "GridTotals_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Generated, "GridOrders_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Generated, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Generated, "GridOrder_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Generated, "GridColumns_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Generated, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Generated, "GridColumn_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Generated, "ExcelFileName_{InternalName}", true)]
    #endregion

    #region control definitions
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Generated, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Generated, "Export_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Generated, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Generated, "OrderByUC_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Generated, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Generated, "GridFiltersUC_{InternalName}", false)]
    #endregion
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Generated, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Available, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "{InternalName}.OnLineActivate", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "'Export_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Skeleton, "'ToggleContentView_{InternalName}'", true)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {
        #region Generation

        // Returns true as soon as the base class asks for grid settings. Otherwise all three must
        // hold: the designer setting AllowRuntimeColumnSelection is on, the root node's generator
        // is WebPanel, and this grid's own AllowRuntimeColumnSelection value is true.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool ShouldGenerateGridSettings()
        {
            var settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
            if (base.ShouldGenerateGridSettings())
                return true;
            if (!settings.AllowRuntimeColumnSelection)
                return false;
            WebFormNode webFormNode = ((FormDesignerPart)Part).RootNode as WebFormNode;
            if (webFormNode.Generator != WebFormGenerators_Enum.WebPanel)
                return false;
            return GetAllowRuntimeColumnSelectionValue();
        }

        /// <summary>
        /// geneara el codigo del grid
        /// </summary>
        /// <param name="orders">orden por el que se ordena la grilla</param>
        /// <param name="conditions">condiciones que incluye la grilla</param>
        /// <param name="maxRows">cantidad de filas a incluir en la grilla</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            // Settings are read once and consulted for sorting, CSS classes and check-all layout
            // throughout the method.
            var settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

            // The capacity of 2 is only an initial size; the dictionary grows as paging, selection
            // and drag properties are added.
            Dictionary<String, Object> gridEvents = new Dictionary<string, object>(2);

            // Row selection takes precedence over the sorting settings: it always turns sorting
            // off and also sets BackStyle, whatever the sortable configuration says.
            if (ShouldIncludeRowSelection())
            {
                gridEvents.Add("Sortable", false);
                gridEvents.Add("BackStyle", 3);
            }
            else if (settings.IsSortingDisabled())
            {
                gridEvents.Add("Sortable", false);
            }
            else
            {
                // Reached only when sorting is not disabled, so the column-sortable setting
                // decides the value.
                gridEvents.Add("Sortable", settings.IsColumnSortable());
            }

            // Paging mode properties are written into the same dictionary that is handed to
            // BeginSimpleGrid.
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, gridEvents);

            gridEvents.Add("AllowSelection", AllowSelection);

            if (GridType == GridType_Enum.SDTGrid)
            {
                // SDT grids are bound to a collection instead of a base table.
                gridEvents.Add("collection", this.GetSDTCollection());
            }

            // A base table is declared only when a base transaction exists and the grid type is
            // WithBaseTable, so SDT grids never get one.
            if (this.BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
            {
                gridEvents.Add("ControlBaseTable", BaseTrn.GetBaseTableName(Part.Model));
            }

            gridEvents.Add("MaxRows", maxRows);

            // Multiple-selection drag and drop forces both flags on; otherwise AllowDrag and
            // AllowDrop are added independently, and each is omitted rather than set to false when
            // off.
            if (HasMultipleSelectionDragAndDrop())
            {
                gridEvents.Add("AllowDrag", true);
                gridEvents.Add("AllowDrop", true);
            }
            else
            {
                if (AllowDrag)
                    gridEvents.Add("AllowDrag", true);
                if (AllowDrop)
                    gridEvents.Add("AllowDrop", true);
            }

            StringBuilder sb = new StringBuilder();

            string generateVariable = GetGridVariables().ToString();
            // With selection enabled, the grid variable text goes through Util.Catenate with a
            // "Grid_AllowSelection " prefix before it reaches BeginSimpleGrid.
            if (this.AllowSelection)
                generateVariable = Util.Catenate("Grid_AllowSelection ", generateVariable);

            // Computed once so the table is opened and closed under the same condition. The later
            // checks call the same predicates again, so those predicates must return the same
            // values within one call, or the cell open and close fragments will not pair up.
            bool usesContainerTable = Jalnora.SELDAZO.Common.GridExtensions.WebPanelUsesMultiSelectColumns(this) || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters();

            if (usesContainerTable)
            {
                // Opens the table, its single row and the first cell; the grid lands in this first
                // cell unless a check-all cell comes first.
                sb.Append(WebLayoutHelper.BeginTable(this.GetControlName("TableGridContainer"), settings.GetGridColumnClass()));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                // With multi-select columns, the check-all variable gets its own leading cell with
                // no label, and a fresh cell is then opened for the grid.
                if (Jalnora.SELDAZO.Common.GridExtensions.WebPanelUsesMultiSelectColumns(this))
                {
                    Dictionary<String, Object> checkAllProps = new Dictionary<string, object>();
                    checkAllProps["labelPosition"] = "None";
                    sb.Append(WebLayoutHelper.Variable(this.GetVariableName("CheckAll"), settings.GetCheckAllClass(), String.Empty, null, checkAllProps));
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                }
            }

            // The grid block receives the conditions and orders passed in, plus the property
            // dictionary built above.
            sb.Append(WebLayoutHelper.BeginSimpleGrid(this.GetControlName("Grid"), generateVariable, conditions, orders, gridEvents));

            // The selection checkbox column is written before the GridColumnsNode columns, so it
            // appears as the first column, with a fixed width of 20 and a height of 17.
            if (ShouldIncludeRowSelection())
            {
                Dictionary<string, Object> gridVarProps = new Dictionary<string, object>();
                gridVarProps["ColAutoResize"] = false;
                gridVarProps["ColWidth"] = 20;
                gridVarProps["Height"] = 17;
                gridVarProps["ColVisible"] = true;
                gridVarProps["ColumnClass"] = settings.GetColumnClasses();

                sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableName("ItemSelected"), "CheckBoxInGrid", String.Empty, null, gridVarProps));
            }

            // The regular columns come from the GridColumnsNode child and must be appended before
            // EndGrid closes the grid block.
            sb.Append(GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));
            sb.Append(WebLayoutHelper.EndGrid());

            // Each trailing component closes the current cell and opens a new one, so the single
            // EndTableCell at the end closes whichever cell was opened last. For example, with
            // only aggregations the output is table, row, grid cell, end cell, totals cell, end
            // cell, end row, end table.
            if (usesContainerTable)
            {
                if (ShouldGenerateOrderByUserControl())
                {
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    // The order-by control is bound to the GridOrders and SelectedOrderBy
                    // variables, each written with an "&" prefix through Util.Catenate.
                    sb.Append(WebLayoutHelper.UserControl(Part.Model, this.GetControlName("OrderByUC"), "SELDAZOOrderBy", new Dictionary<string, object>
                    {
                      { "GridOrders", Util.Catenate("&", this.GetVariableName("GridOrders")) },
                      { "SelectedOrderBy", Util.Catenate("&", this.GetVariableName("SelectedOrderBy")) }
                    }));
                }

                if (GridContainsAggregations())
                {
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    // The totals control is bound to the GridTotals variable in the same "&" form.
                    sb.Append(WebLayoutHelper.UserControl(Part.Model, this.GetControlName("GridTotalsUC"), "SELDAZOGridTotals", new Dictionary<string, object>
                    {
                      { "GridTotals", Util.Catenate("&", this.GetVariableName("GridTotals")) }
                    }));
                }

                if (GridContainsColumnFilters())
                {
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    // Only reached when GridContainsColumnFilters found a FiltersNode, which
                    // AppendColumnFilterSections relies on.
                    AppendColumnFilterSections(sb);
                }

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
            }

            return sb.ToString();
        }

        // Returns false when the grid has no FiltersNode child; otherwise returns whether any
        // filter variable is attached to the given item.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ColumnFiltersExistForColumn(IGridItem item)
        {
            FiltersNode filterNode = GetChildByType<FiltersNode>();
            if (filterNode == null)
                return false;

            return !filterNode.GetColumnFiltersForColumn(item).IsEmpty();
        }

        /// <summary>
        /// agrega al codigo de la grilla la definicion de cada secion para filtrar por columnas
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendColumnFilterSections(StringBuilder sb)
        {
            // Not null-checked here because the only caller runs inside the
            // GridContainsColumnFilters branch, which is true only when this child exists.
            FiltersNode filterNode = GetChildByType<FiltersNode>();

            // The outer section has no CSS class. Its first row holds the GridFiltersUC control
            // bound to &GridColumns, ahead of the per-column sections.
            sb.Append(WebLayoutHelper.BeginGridColumnFilterSection(this.GetControlName("ColumnFilterSections"), null));
            sb.Append(WebLayoutHelper.BeginGridColumnFilterRow());

            Dictionary<String, Object> gridFilterColumnsProps = new Dictionary<string, object>();
            gridFilterColumnsProps["GridColumns"] = Util.Catenate("&", this.GetVariableName("GridColumns"));
            sb.Append(WebLayoutHelper.UserControl(Part.Model, this.GetControlName("GridFiltersUC"), "SELDAZOGridFilters", gridFilterColumnsProps));

            sb.Append(WebLayoutHelper.EndGridColumnFilterRow());

            // Every grid item is visited, but only items with at least one filter produce output:
            // a row containing a nested section named by the item's ColumnFilterSectionName.
            foreach (IGridItem item in GridItems)
            {
                IEnumerable<VariableNode> columnFilters = filterNode.GetColumnFiltersForColumn(item);

                if (!columnFilters.IsEmpty())
                {
                    sb.Append(WebLayoutHelper.BeginGridColumnFilterRow());
                    sb.Append(WebLayoutHelper.BeginGridColumnFilterSection(item.ColumnFilterSectionName, "K2BT_GridColumnFilterSection"));
                    {
                        // Each filter variable gets its own row inside the column's section, and
                        // the variable writes its control layout into the shared builder.
                        foreach (VariableNode variable in columnFilters)
                        {
                            sb.Append(WebLayoutHelper.BeginGridColumnFilterRow());
                            variable.AppendColumnFilterControlLayout(sb);
                            sb.Append(WebLayoutHelper.EndGridColumnFilterRow());
                        }
                    }
                    // Closes the nested section before its enclosing row, the reverse of the order
                    // in which they were opened.
                    sb.Append(WebLayoutHelper.EndGridColumnFilterSection());
                    sb.Append(WebLayoutHelper.EndGridColumnFilterRow());
                }
            }

            // Closes the outer section opened at the start, after all per-column rows.
            sb.Append(WebLayoutHelper.EndGridColumnFilterSection());
        }
        #endregion

        // Returns false when there is no FiltersNode child; otherwise the child decides whether
        // any column filters exist.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GridContainsColumnFilters()
        {
            FiltersNode filterNode = GetChildByType<FiltersNode>();
            return filterNode == null ? false : filterNode.ContainsColumnFilters();
        }
    }
}
