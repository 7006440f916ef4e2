/*
 * Produces the abstract web form markup for a grid node and reports whether a column has column
 * filters. GetGridAbstractWebForm first collects grid attributes from the designer settings and
 * the node's flags. It then appends the grid, an optional row selection column and the markup of
 * the GridColumnsNode child into one StringBuilder. When any of six features is active, the grid
 * sits inside a one-row table container, and each feature control gets its own cell before or
 * after the grid. ColumnFiltersExistForColumn asks the FiltersNode child whether column filters
 * target a given item.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Exceptions;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Common.Structures;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Expressions;
using Jalnora.Genexus.Common.Expressions.Visitors;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Sdt;
using Jalnora.Genexus.Common.Objects.TemplateInterface;
using Jalnora.Genexus.Common.Objects.WebPanel;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Data;
using Jalnora.SELDAZO.Common.Expressions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Data;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Properties.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.TypeEditors;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Reporting;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Wires;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Navigate;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Structures;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils.UI;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Grid node
    /// </summary>
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [ControlDef("OrderByUC", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.Default, "OrderByUC_{InternalName}")]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedOverride, "'ToggleContentView_{InternalName}'")]
    [ControlDef("GridTotalsUC", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.Default, "GridTotalsUC_{InternalName}")]
    [ControlDef("SelectColumns", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.Default, "SELDAZOSelectColumns{InternalName}")]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.Default, "FreezeColumnTitlesContainer_{InternalName}")]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.WebPanelOnly, "GridOrders_{InternalName}", true)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.Default, "ImportFromCsvControl_{InternalName}")]
    [ControlDef("ColumnFilterSections", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.Default, "ColumnFilterSections_{InternalName}")]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.WebPanelOnly, "GridTotal_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.Default, "Export_{InternalName}")]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.WebPanelOnly, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.WebPanelOnly, "GridTotals_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.WebPanelOnly, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.WebPanelOnly, "GridColumn_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.WebPanelOnly, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.WebPanelOnly, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.WebPanelOnly, "GridColumns_{InternalName}", true)]
    [ControlDef("OverflowMenuUC", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.Default, "OverflowMenuUC_{InternalName}")]
    [ControlDef("ExportToCsvControl", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.Default, "ExportToCsv_{InternalName}")]
    [ControlDef("GridFiltersUC", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.Default, "GridFiltersUC_{InternalName}")]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Protected, MethodVisibilityType_Enum.WebPanelOnly, "'E_ApplyGridConfiguration({InternalName})'")]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Protected, MethodVisibilityType_Enum.WebPanelOnly, "'E_ApplyFreezeColumnTitles({InternalName})'")]
    [MethodDef("HideShowColumns", MethodType_Enum.Protected, MethodVisibilityType_Enum.WebPanelOnly, "'E_HideShowColumns({InternalName})'")]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.WebPanelOnly, "GridOrder_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.WebPanelOnly, "{InternalName}.OnLineActivate")]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Protected, MethodVisibilityType_Enum.PrivateWebPanelOnly, "'U_OnLineActivate({InternalName})'")]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.WebPanelOnly, "'Export_{InternalName}'")]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.WebPanelOnly, "'ExportToCsv_{InternalName}'")]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.WebPanelOnly, "'ImportFromCsv_{InternalName}'")]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.WebPanelOnly, "'E_SelectColumns({InternalName})'")]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.WebPanelOnly, "OrderByUC_{InternalName}.OrderByChanged")]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
    {
        // Builds the grid markup as one string. The orders and conditions pass unchanged into
        // BeginSimpleGrid, and maxRows becomes the MaxRows attribute. Each layout Begin call is
        // matched by an End call further down, so any edit must keep the begin and end calls
        // paired.
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            // Casts Part to FormDesignerPart, so a part of any other type throws
            // InvalidCastException here. The same settings object supplies sorting, alignment,
            // check style and column class for the rest of the method.
            WebPanelDesignerSettings webPanelSettings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
            // The capacity of 2 is only an initial size. Dictionary.Add throws on a duplicate key,
            // so the branches below add each key at most once.
            Dictionary<string, object> attributesAndValues = new Dictionary<string, object>(2);

            // Row selection overrides the designer settings. Sorting is always turned off and
            // BackStyle is set to 3 whatever Sortable or GridSortable say.
            if (this.ShouldIncludeRowSelection())
            {
                attributesAndValues.Add("Sortable", false);
                attributesAndValues.Add("BackStyle", 3);
            }
            else
            {
                // The general Sortable setting acts as a master switch. For example, Sortable true
                // with GridSortable false gives false, and Sortable false gives false whatever
                // GridSortable is.
                if (webPanelSettings.Sortable == false)
                {
                    attributesAndValues.Add("Sortable", false);
                }
                else
                {
                    attributesAndValues.Add("Sortable", webPanelSettings.GridSortable);
                }
            }

            // The paging mode attributes are added by a shared helper into the same dictionary, so
            // they reach BeginSimpleGrid together with the rest.
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, attributesAndValues);

            attributesAndValues.Add("AllowSelection", this.AllowSelection);

            // Only SDT grids carry a collection attribute, taken from the node's SDT collection.
            if (this.GridType == GridType_Enum.SDTGrid)
            {
                attributesAndValues.Add("collection", this.GetSDTCollection());
            }

            // The null check must come first, because GetTable is called on BaseTrn. A grid with a
            // base table type but no BaseTrn gets no ControlBaseTable attribute.
            if (this.BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
            {
                attributesAndValues.Add("ControlBaseTable", this.BaseTrn.GetTable(((FormDesignerPart)this.Part).KBModel));
            }

            attributesAndValues.Add("MaxRows", maxRows);

            // Multiple selection drag and drop forces both AllowDrag and AllowDrop. Otherwise each
            // flag is honoured on its own, and a false flag leaves its key absent rather than
            // adding false.
            if (this.HasMultipleSelectionDragAndDrop())
            {
                attributesAndValues.Add("AllowDrag", true);
                attributesAndValues.Add("AllowDrop", true);
            }
            else
            {
                if (this.AllowDrag)
                {
                    attributesAndValues.Add("AllowDrag", true);
                }
                if (this.AllowDrop)
                {
                    attributesAndValues.Add("AllowDrop", true);
                }
            }

            StringBuilder eventFlow = new StringBuilder();

            // Holds the CSS class list for the grid rows. For example, a GridClass that renders as
            // "Grid" becomes "Grid_AllowSelection Grid" when selection is allowed, so the extra
            // class comes first.
            string gridRowAttributes = this.GridClass.ToString();

            if (this.AllowSelection)
            {
                gridRowAttributes = string.Concat("Grid_AllowSelection ", gridRowAttributes);
            }

            // Any one of these six features wraps the grid in a table container. The result is
            // computed once and used both to open the container and to close it, so the opening
            // and closing markup cannot get out of step.
            bool includeContainer = this.ShouldIncludeCheckAll()
                || this.ShouldGenerateOrderByUserControl()
                || this.GridContainsAggregations()
                || this.GridContainsColumnFilters()
                || this.ContainsOverflowActionMenu()
                || this.ContainsActionGroups();

            if (includeContainer)
            {
                // Opens the container with the TableGridContainer control and column alignment,
                // then a single row and its first cell. The grid or the check-all variable goes
                // into that cell.
                eventFlow.Append(
                    Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.AddControls(
                        this.GetChildCodeParseValue("TableGridContainer"), webPanelSettings.ColumnAlign));
                eventFlow.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginRow());
                eventFlow.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginCell());

                // The check-all variable takes the first cell with no label. That cell is then
                // closed and a new one opened, so the grid sits in a cell of its own.
                if (this.ShouldIncludeCheckAll())
                {
                    Dictionary<string, object> checkAttributeCol = new Dictionary<string, object>();

                    checkAttributeCol["labelPosition"] = "None";

                    eventFlow.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetChildVariableName("CheckAll"), webPanelSettings.Checkstyle, string.Empty, null, checkAttributeCol));
                    eventFlow.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndCell());
                    eventFlow.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginCell());
                }
            }

            // The grid begins inside the current cell when there is a container, and at the top
            // level otherwise. The row class list and the attribute dictionary built above are
            // applied here.
            eventFlow.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(this.GetChildCodeParseValue("Grid"), gridRowAttributes, conditions, orders, attributesAndValues));

            // The selection column is emitted before any other grid columns, so it is the first
            // column. The ItemSelected variable is shown as CheckBoxInGrid with a fixed width of
            // 20, a height of 17, no auto-resize, and the column class from the settings.
            if (this.ShouldIncludeRowSelection())
            {
                Dictionary<string, object> selectedColumnAttributesCol = new Dictionary<string, object>();

                selectedColumnAttributesCol["ColAutoResize"] = false;

                selectedColumnAttributesCol["ColWidth"] = 20;

                selectedColumnAttributesCol["Height"] = 17;

                selectedColumnAttributesCol["ColVisible"] = true;

                selectedColumnAttributesCol["ColumnClass"] = webPanelSettings.ColumnClass;

                eventFlow.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(this.GetChildVariableName("ItemSelected"), "CheckBoxInGrid", string.Empty, null, selectedColumnAttributesCol));
            }

            // Grid Columns
            eventFlow.Append(this.GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));

            // The grid is closed before any trailing cells, so the order-by, totals, filter and
            // overflow controls sit beside the grid, not inside it.
            eventFlow.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSimpleGrid());

            // Each trailing feature closes the current cell and opens a new one, giving it its own
            // cell in the same row. For example, with check-all and totals active, the row holds
            // three cells: check-all, grid, totals.
            if (includeContainer)
            {
                if (this.ShouldGenerateOrderByUserControl())
                {
                    eventFlow.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndCell());
                    eventFlow.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginCell());

                    Dictionary<string, object> OrderByToUseAttributesDic = new Dictionary<string, object>();
                    // User control attributes receive variable references, so each name is
                    // prefixed with "&". Both the order list and the selected order are bound to
                    // this grid's own variables.
                    OrderByToUseAttributesDic["GridOrders"] = "&" + this.GetChildVariableName("GridOrders");

                    OrderByToUseAttributesDic["SelectedOrderBy"] = "&" + this.GetChildVariableName("SelectedOrderBy");

                    eventFlow.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.UserControl(this.Part.KBModel, this.GetChildCodeParseValue("OrderByUC"), "SELDAZOOrderBy", OrderByToUseAttributesDic));
                }

                if (this.GridContainsAggregations())
                {
                    eventFlow.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndCell());
                    eventFlow.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginCell());

                    Dictionary<string, object> gridTotalsAttributes = new Dictionary<string, object>();
                    // The totals control is bound to this grid's GridTotals variable through the
                    // same "&" reference form.
                    gridTotalsAttributes["GridTotals"] = "&" + this.GetChildVariableName("GridTotals");

                    eventFlow.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.UserControl(this.Part.KBModel, this.GetChildCodeParseValue("GridTotalsUC"), "SELDAZOGridTotals", gridTotalsAttributes));
                }

                if (this.GridContainsColumnFilters())
                {
                    eventFlow.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndCell());
                    eventFlow.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginCell());

                    // The filter sections are written straight into the same builder by a helper,
                    // inside the cell just opened.
                    this.AppendColumnFilterSections(eventFlow);
                }

                // One overflow cell serves both overflow actions and action groups. Its
                // ActionGroups variable name comes from the GridColumnsNode child, not from this
                // node.
                if (this.ContainsOverflowActionMenu() || this.ContainsActionGroups())
                {
                    eventFlow.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndCell());
                    eventFlow.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginCell());

                    Dictionary<string, object> overflowAttributesAndValues = new Dictionary<string, object>();
                    overflowAttributesAndValues["ActionGroups"] = "&" + this.GetChildByType<GridColumnsNode>().GetChildVariableName("InGridActionGroups");
                    eventFlow.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.UserControl(this.Part.KBModel, this.GetChildCodeParseValue("OverflowMenuUC"), "SELDAZOGridOverflowActions", overflowAttributesAndValues));
                }

                // Closes the last cell, the row and the container in the reverse order of opening.
                // When there is no container, none of these closing calls are made.
                eventFlow.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndCell());
                eventFlow.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndRow());
                eventFlow.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndControls());
            }

            return eventFlow.ToString();
        }

        // Returns false when the grid has no FiltersNode child. Otherwise it returns true only
        // when the filters node finds at least one column filter for the given item.
        internal bool ColumnFiltersExistForColumn(IGridItem item)
        {
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();

            if (filtersNode == null)
            {
                return false;
            }

            return !filtersNode.GetColumnFiltersForColumn(item).IsEmpty();
        }
    }

}
