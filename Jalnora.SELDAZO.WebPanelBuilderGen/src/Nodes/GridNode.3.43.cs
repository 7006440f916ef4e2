/*
 * Builds the abstract web form markup for a grid node. The output is a simple grid element whose
 * attributes come from the designer settings and the node's own properties. When needed, the grid
 * is wrapped in a one-row container table whose cells hold a check-all variable, an order-by user
 * control, a totals user control and per-column filter sections. GetGridAbstractWebForm drives
 * this, checking the same set of conditions before and after the grid so the container's opening
 * and closing tags match. Filter sections are read from the FiltersNode child. The grid start
 * event code appends order-by initialization after the base start code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.MetaModel.Extensions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
    // Several keys declared in these attributes, such as GridFiltersUC, OrderByUC, GridColumns,
    // GridTotals and GridOrders, are the same keys passed to GetControlName and GetVariableName
    // below.
    [ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.KOReference, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.KOReference, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.KOReference, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.KOReference, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.KOReference, "OrderByUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.KOReference, "Export_{InternalName}", false)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.KOReference, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.KOReference, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.KOReference, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.KOReference, "GridColumns_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.KOReference, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.KOReference, "GridColumn_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.KOReference, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.KOReference, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.KOReference, "GridOrders_{InternalName}", true)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.KOReference, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.KOLocal, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.KOReference, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event , MethodVisibilityType_Enum.KOReference, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.KOReference, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.KOReference, "OrderByUC_{InternalName}.OrderByChanged", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject {
        #region Code generation
        // Returns the grid markup as one string; orders and conditions go straight to
        // BeginSimpleGrid, while maxRows becomes the MaxRows attribute.
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows) {
            // The cast requires KBObject to be a FormDesignerPart; any other part type throws
            // InvalidCastException here.
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.KBObject).GetSettingsProperties<WebPanelDesignerSettings>();
            var attributesInfo = new Dictionary<string, object>(2);

            // Row selection takes precedence and always turns sorting off. Otherwise
            // DisableSortingAlternative turns it off, since that setting is also what lets
            // ShouldGenerateOrderByUserControl emit the order-by control. Only when neither
            // applies does SortOnClient decide.
            if (ShouldIncludeRowSelection()) {
                attributesInfo.Add("Sortable", false);
                attributesInfo.Add("BackStyle", 3);
            } else if (settings.DisableSortingAlternative) {
                attributesInfo.Add("Sortable", false);
            } else {
                attributesInfo.Add("Sortable", settings.SortOnClient);
            }
            attributesInfo.Add("AllowSelection", AllowSelection);

            // The collection attribute is added only for SDT grids, and the base table only when a
            // base transaction exists for a base-table grid.
            if (GridType == GridType_Enum.SDTGrid) {
                attributesInfo.Add("collection", GetSDTCollection());
            }
            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable) {
                attributesInfo.Add("ControlBaseTable", BaseTrn.GetMainTableQualifiedName(this.KBObject.Model));
            }
            attributesInfo.Add("MaxRows", maxRows);

            // Multiple-selection drag and drop forces both flags on; the else branch adds each key
            // at most once, so Add never sees a duplicate key.
            if (HasMultipleSelectionDragAndDrop()) {
                attributesInfo.Add("AllowDrag", true);
                attributesInfo.Add("AllowDrop", true);
            } else {
                if (AllowDrag) {
                    attributesInfo.Add("AllowDrag", true);
                }
                if (AllowDrop) {
                    attributesInfo.Add("AllowDrop", true);
                }
            }

            StringBuilder sb = new StringBuilder();
            string gridClass = this.GridClass.ToString();

            // Selectable grids get the extra class in front of the configured grid class, e.g.
            // "Grid_AllowSelection " followed by the GridClass value.
            if (AllowSelection) {
                gridClass = "Grid_AllowSelection " + gridClass;
            }

            // This condition must stay identical to the one repeated after the grid, or the
            // container table is opened without being closed, or closed without being opened.
            // Example: with only MultipleSelection true, the output is table, row, cell, CheckAll,
            // end cell, cell, grid, end cell, end row, end table.
            if (MultipleSelection || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters()) {
                sb.Append(WebLayoutHelper.BeginTable(GetControlName("TableGridContainer"), settings.TableGridContainerClass));
                sb.Append(WebLayoutHelper.BeginRow());
                sb.Append(WebLayoutHelper.BeginCell());

                if (MultipleSelection) {
                    Dictionary<string, object> checkAllInfo = new Dictionary<string, object> {
                        { "labelPosition", "None" }
                    };
                    // The check-all variable gets its own first cell, with no label, and a new
                    // cell is opened for the grid.
                    sb.Append(WebLayoutHelper.Variable(GetVariableName("CheckAll"), settings.CheckAllClass, String.Empty, null, checkAllInfo));
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.BeginCell());
                }
            }

            sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlName("Grid"), gridClass, conditions, orders, attributesInfo));

            // The ItemSelected checkbox column is emitted before the node's own columns, with a
            // fixed width of 20 and auto-resize off.
            if (ShouldIncludeRowSelection()) {
                sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableName("ItemSelected"), "CheckBoxInGrid", String.Empty, null, new Dictionary<string, object> {
                    { "ColAutoResize", false },
                    { "ColWidth", 20 },
                    { "Height", 17 },
                    { "ColVisible", true },
                    { "ColumnClass", settings.ColumnsClass }
                }));
            }

            // The columns come from the GridColumnsNode child, and that child is used without a
            // null check.
            sb.Append(GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));
            sb.Append(WebLayoutHelper.EndSimpleGrid());

            if (MultipleSelection || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters()) {
                // Each optional control closes the current cell and opens a new one, so every
                // control sits in its own cell of the same row. The shared EndCell after these
                // blocks closes whichever cell was opened last.
                if (ShouldGenerateOrderByUserControl()) {
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.BeginCell());

                    // The user control properties point at the node's own variables, written with
                    // the "&" prefix.
                    Dictionary<string, object> orderByUCAttr = new Dictionary<string, object> {
                        {"GridOrders", "&" + GetVariableName("GridOrders")},
                        {"SelectedOrderBy", "&" + GetVariableName("SelectedOrderBy")}
                    };

                    sb.Append(WebLayoutHelper.UserControl(this.KBObject.Model, GetControlName("OrderByUC"), "SELDAZOOrderBy", orderByUCAttr));
                }

                // The totals control is bound only to the GridTotals variable.
                if (GridContainsAggregations()) {
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.BeginCell());

                    Dictionary<string, object> gridTotalsUCAttr = new Dictionary<string, object>();
                    gridTotalsUCAttr["GridTotals"] = "&" + GetVariableName("GridTotals");
                    sb.Append(WebLayoutHelper.UserControl(this.KBObject.Model, GetControlName("GridTotalsUC"), "SELDAZOGridTotals", gridTotalsUCAttr));
                }

                // Column filter sections are added last, so they end up in the rightmost cell of
                // the container row.
                if (GridContainsColumnFilters()) {
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.BeginCell());
                    AppendColumnFilterSections(sb);
                }

                sb.Append(WebLayoutHelper.EndCell());
                sb.Append(WebLayoutHelper.EndRow());
                sb.Append(WebLayoutHelper.EndTable());
            }
            return sb.ToString();
        }

        // Returns false when there is no FiltersNode child. Otherwise it returns whether that node
        // reports any column filters for the given item.
        internal bool ColumnFiltersExistForColumn(IGridItem item) {
            FiltersNode filters = GetChildByType<FiltersNode>();
            if (filters == null) {
                return false;
            }
            return !filters.GetColumnFiltersForColumn(item).IsEmpty();
        }

        // Emits a div table with the GridFiltersUC control in its first row. For each grid item
        // that has column filters, it then adds a row holding a nested div table named after the
        // item's internal name, with one row per filter variable. Items without filters add
        // nothing.
        private void AppendColumnFilterSections(StringBuilder sb) {
            // The only caller reaches this through GridContainsColumnFilters returning true, which
            // cannot happen when this child is null.
            FiltersNode filters = GetChildByType<FiltersNode>();
            sb.Append(WebLayoutHelper.BeginDivTable(GetControlName("ColumnFilterSections"), null));
            sb.Append(WebLayoutHelper.BeginDivRow());

            Dictionary<string, object> gridFiltersUCAttr = new Dictionary<string, object> {
                { "GridColumns", "&" + GetVariableName("GridColumns") },
            };

            sb.Append(WebLayoutHelper.UserControl(this.KBObject.Model, GetControlName("GridFiltersUC"), "SELDAZOGridFilters", gridFiltersUCAttr));
            sb.Append(WebLayoutHelper.EndDivRow());

            // Sections follow the order of GridItems, not the order in which the filters were
            // defined.
            foreach (IGridItem item in this.GridItems) {
                IEnumerable<VariableNode> filtersForColumn = filters.GetColumnFiltersForColumn(item);
                if (!filtersForColumn.IsEmpty()) {
                    sb.Append(WebLayoutHelper.BeginDivRow());
                    sb.Append(WebLayoutHelper.BeginDivTable(item.InternalName, "K2BT_GridColumnFilterSection"));
                    foreach (VariableNode variable in filtersForColumn) {
                        sb.Append(WebLayoutHelper.BeginDivRow());
                        variable.AppendCodeGetHtmlCustomFilterDefinition(sb);
                        sb.Append(WebLayoutHelper.EndDivRow());
                    }
                    sb.Append(WebLayoutHelper.EndDivTable());
                    sb.Append(WebLayoutHelper.EndDivRow());
                }
            }
            sb.Append(WebLayoutHelper.EndDivTable());
        }

        // A missing FiltersNode gives false through the null-conditional and the null-coalescing
        // operators.
        private bool GridContainsColumnFilters() {
            return this.GetChildByType<FiltersNode>()?.ContainsColumnFilters() ?? false;
        }

        // True only when every condition holds: the root node is a web form,
        // DisableSortingAlternative is set, an OrdersNode child exists, that node allows user
        // ordering, and at least one of its options matches something shown in the grid.
        internal bool ShouldGenerateOrderByUserControl() {
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.KBObject).GetSettingsProperties<WebPanelDesignerSettings>();
            OrdersNode orders = GetChildByType<OrdersNode>();
            WebFormNode webForm = this.KBObject.RootNode as WebFormNode;
            // Each early return yields false, so any single missing condition suppresses the
            // control.
            if (webForm is null || !webForm.IsWebForm) {
                return false;
            }
            if (!settings.DisableSortingAlternative) {
                return false;
            }
            if (orders == null) {
                return false;
            }
            if (!orders.AllowUserOrdering) {
                return false;
            }
            // An option matches when it has a base order attribute and either that attribute is
            // one of the grid's attributes or the option's variable is one of the grid's
            // variables. An option with a null base order attribute never matches, even if its
            // variable appears in the grid.
            return orders.GecyviLorptions().Any(or => {
                if (or.GetBaseOrderAttribute() != null) {
                    if (this.GridAttributes.Any(i => i.GridAttribute == or.GetBaseOrderAttribute())) {
                        return true;
                    }
                    return this.GridVariables.Any(vari => vari.Variable == or.Variable);
                }
                return false;
            });
        }

        // Runs the base grid start code first, then a blank line, then the order-by
        // initialization, so the generated order-by setup comes after the base start code.
        internal override void AppendGridStartEventCode(StringBuilder sb) {
            base.AppendGridStartEventCode(sb);
            sb.AppendLine();

            AppendOrderByUCInitializationCode(sb);
        }

        #endregion

    }
}
