/*
 * Generates the abstract web form markup for a grid node and declares, through attributes, the
 * variables, controls and events that go with it. The attribute name templates carry an
 * {InternalName} placeholder, so each grid gets its own names. GetGridAbstractWebForm builds the
 * grid properties from the designer settings and the node's flags. When a check-all, order-by,
 * totals or column-filter feature is present, it places the grid inside a one-row container table
 * and puts each of those controls in its own cell around the grid. Column filter sections are read
 * from the FiltersNode child.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Icons = LanviRa.Resources.Icons;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each name template embeds {InternalName}, so the names for one grid stay apart from those of
    // another grid on the same panel.
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}")]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}")]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}")]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}")]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}")]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}")]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}")]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}")]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}")]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'")]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'")]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate")]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'")]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged")]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}")]
    [ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}")]
    [ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}")]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'")]  // name of event is based on event in ExportControl 
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "'ToggleContentView_{InternalName}'")]
    [ControlDef("SelectColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}")]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {
        // The checks run in a fixed order. If the base class asks for settings, the result is
        // true. Otherwise every one of these must pass: the toolbar runtime-options setting is
        // enabled, the root form uses the Generators version, and runtime column selection is
        // allowed.
        public override bool ShouldGenerateGridSettings()
        {
            WebPanelDesignerSettings gridSettings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
            if (base.ShouldGenerateGridSettings()) return true;
            if (!gridSettings.AllRuntimeOptionsInGridToolbarEnabled) return false;

            // Only a root web form generated with the Generators version reaches the
            // column-selection check. Any other version returns false here.
            if ((this.Part.RootNode as WebFormNode).GridAlgFormGeneratorVersion != WebFormGenerators_Enum.Generators)
            {
                return false;
            }
            return GetAllowRuntimeColumnSelectionValue();
        }

        // Returns markup, not an object. The properties dictionary built first is passed to
        // BeginSimpleGrid. The StringBuilder then gets, in order: the container opening, the grid,
        // and the container's trailing cells.
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
            Dictionary<string, object> properties = new Dictionary<string, object>(2);

            // Row selection takes priority over the sorting settings. For example, with row
            // selection on and settings.Sortable true, the grid still gets Sortable false, plus
            // BackStyle 3. settings.Sortable is used only when neither row selection nor
            // DisableSorting applies.
            if (this.ShouldIncludeRowSelection())
            {
                properties.Add("Sortable", false);
                properties.Add("BackStyle", 3);
            }
            else if (settings.DisableSorting)
            {
                properties.Add("Sortable", false);
            }
            else
            {
                properties.Add("Sortable", settings.Sortable);
            }
            // Paging properties are added to the same dictionary, so they reach BeginSimpleGrid
            // together with everything else.
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, properties);
            properties.Add("AllowSelection", AllowSelection);
            // The SDT collection is added only for SDT grids. A base table is added only when a
            // base transaction exists and the grid type is WithBaseTable. A grid matching neither
            // case gets neither property.
            if (GridType == BaseGridNode.GridType_Enum.SDTGrid) { properties.Add("collection", this.GetSDTCollection()); }
            if (BaseTrn != null && GridType == BaseGridNode.GridType_Enum.WithBaseTable)
            {
                properties.Add("ControlBaseTable", BaseTrn.GetBaseTable(Part.Model));
            }
            properties.Add("MaxRows", maxRows);

            // Multiple-selection drag and drop forces both AllowDrag and AllowDrop. Otherwise each
            // flag is added on its own and only when true, so a false flag leaves that key absent.
            if (HasMultipleSelectionDragAndDrop())
            {
                properties.Add("AllowDrag", true);
                properties.Add("AllowDrop", true);
            }
            else
            {
                if (AllowDrag)
                {
                    properties.Add("AllowDrag", true);
                }
                if (AllowDrop)
                {
                    properties.Add("AllowDrop", true);
                }
            }

            StringBuilder sb = new StringBuilder();
            // With AllowSelection set, the generated events get a "Grid_AllowSelection " prefix.
            // For example, events "X" become "Grid_AllowSelection X".
            string rowSelectionEvent = this.GetGridGeneratedEvents().ToString();
            if (AllowSelection)
            {
                rowSelectionEvent = "Grid_AllowSelection " + rowSelectionEvent;
            }

            // Computed once so the table opened here and the table closed after the grid always
            // match. Each feature's own check is called again where its cell is written.
            bool hasGridContainer = ShouldAddGridCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters();
            if (hasGridContainer)
            {
                sb.Append(WebLayoutHelper.BeginTable(Controls.Get(this, "TableGridContainer"), settings.GridContainerClass));
                sb.Append(WebLayoutHelper.BeginRow());
                sb.Append(WebLayoutHelper.BeginCell());
                // The check-all variable takes the first cell. That cell is then closed and a new
                // one opened, so the grid always lands in the cell after it.
                if (ShouldAddGridCheckAll())
                {
                    Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
                    checkAllProperties["labelPosition"] = "None";
                    sb.Append(WebLayoutHelper.Variable(Variables.Get(this, "CheckAll"), settings.GridCheckAllType, "", null, checkAllProperties));
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.BeginCell());
                }
            }

            // The grid is always emitted. When a container exists, it sits inside the container's
            // currently open cell.
            sb.Append(WebLayoutHelper.BeginSimpleGrid(Controls.Get(this, "Grid"), rowSelectionEvent, conditions, orders, properties));

            // The row-selection checkbox column is written before the regular columns, so it comes
            // first. It is fixed at 20 wide and 17 high, with auto-resize turned off.
            if (this.ShouldIncludeRowSelection())
            {
                Dictionary<string, object> rowSelectionProperties = new Dictionary<string, object>();
                rowSelectionProperties.Add("ColAutoResize", false);
                rowSelectionProperties.Add("ColWidth", 20);
                rowSelectionProperties.Add("Height", 17);
                rowSelectionProperties.Add("ColVisible", true);
                rowSelectionProperties.Add("ColumnClass", settings.ColumnClass);
                sb.Append(WebLayoutHelper.SimpleGridVariable(Variables.Get(this, "ItemSelected"), "CheckBoxInGrid", "", null, rowSelectionProperties));
            }

            // Column markup comes from the GridColumnsNode child, which this call expects to be
            // present.
            sb.Append(this.GetChildByType<GridColumnsNode>().GenerateGridColumns(webFormPart));
            sb.Append(WebLayoutHelper.EndSimpleGrid());

            if (hasGridContainer)
            {
                // Each trailing control closes the current cell and opens a new one. For example,
                // check-all plus totals gives three cells: check-all, grid, totals. The EndCell
                // after the last block closes whichever cell is still open.
                if (ShouldGenerateOrderByUserControl())
                {
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.BeginCell());

                    Dictionary<string, object> collProperties = new Dictionary<string, object>();
                    // The "&" prefix makes the property value a reference to the named variable
                    // rather than a literal.
                    collProperties["GridOrders"] = "&" + Variables.Get(this, "GridOrders");
                    collProperties["SelectedOrderBy"] = "&" + Variables.Get(this, "SelectedOrderBy");

                    sb.Append(WebLayoutHelper.UserControl(Part.Model, Controls.Get(this, "OrderByUC"), "K2BOrderBy", collProperties));
                }

                if (GridContainsAggregations())
                {
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.BeginCell());

                    Dictionary<string, object> collProperties = new Dictionary<string, object>();
                    collProperties["GridTotals"] = "&" + Variables.Get(this, "GridTotals");

                    sb.Append(WebLayoutHelper.UserControl(Part.Model, Controls.Get(this, "GridTotalsUC"), "K2BGridTotals", collProperties));
                }

                if (GridContainsColumnFilters())
                {
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.BeginCell());
                    AppendColumnFilterSections(sb);
                }

                sb.Append(WebLayoutHelper.EndCell());
                sb.Append(WebLayoutHelper.EndRow());

                sb.Append(WebLayoutHelper.EndTable()); // Grid Container Table
            }

            return sb.ToString();
        }

        // Returns false when the grid has no FiltersNode child. Otherwise it returns true only if
        // at least one column filter targets this item.
        internal bool ColumnFiltersExistForColumn(IGridItem item)
        {
            var filtersNode = this.GetChildByType<FiltersNode>();
            if (filtersNode == null)
            {
                return false;
            }

            return !filtersNode.GetColumnFiltersForColumn(item).IsEmpty();
        }

        // Called only after GridContainsColumnFilters has returned true, so the FiltersNode looked
        // up here is present. The output is an outer flex table: first a cell holding the
        // K2BGridFilters control bound to the grid-columns variable, then one cell per filtered
        // column.
        private void AppendColumnFilterSections(StringBuilder sb)
        {
            var filtersNode = this.GetChildByType<FiltersNode>();
            sb.Append(WebLayoutHelper.BeginFlexTable(Controls.Get(this, "ColumnFilterSections"), null));
            sb.Append(WebLayoutHelper.BeginFlexCell());
            var filtersProperties = new Dictionary<string, object>();
            filtersProperties["GridColumns"] = "&" + Variables.Get(this, "GridColumns");
            sb.Append(WebLayoutHelper.UserControl(Part.Model, Controls.Get(this, "GridFiltersUC"), "K2BGridFilters", filtersProperties));
            sb.Append(WebLayoutHelper.EndFlexCell());
            // Columns without column filters get no section. Each section table is named from the
            // column's EventsPrefix, and each filter expression gets its own flex cell in
            // declaration order.
            foreach (var gridItem in this.GridItems)
            {
                var columnFiltersForColumn = filtersNode.GetColumnFiltersForColumn(gridItem);
                if (!columnFiltersForColumn.IsEmpty())
                {
                    sb.Append(WebLayoutHelper.BeginFlexCell());
                    sb.Append(WebLayoutHelper.BeginFlexTable(gridItem.EventsPrefix, "K2BT_GridColumnFilterSection"));
                    foreach (VariableNode columnFilterExpression in columnFiltersForColumn)
                    {
                        sb.Append(WebLayoutHelper.BeginFlexCell());
                        columnFilterExpression.AppendColumnFilterExpressionGenerationToStringBuilder(sb);
                        sb.Append(WebLayoutHelper.EndFlexCell());
                    }
                    sb.Append(WebLayoutHelper.EndFlexTable());
                    sb.Append(WebLayoutHelper.EndFlexCell());
                }
            }
            sb.Append(WebLayoutHelper.EndFlexTable());
        }
        // With no FiltersNode child, the null-conditional call yields null, which becomes false.
        // The container and the filter sections are then skipped.
        private bool GridContainsColumnFilters()
        {
            return GetChildByType<FiltersNode>()?.ContainsColumnFilters() ?? false;
        }
    }
}
