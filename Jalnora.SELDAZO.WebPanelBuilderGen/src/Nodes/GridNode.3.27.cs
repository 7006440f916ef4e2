/*
 * Produces the abstract web-form text for a grid node and decides whether grid settings are
 * generated for it. GetGridAbstractWebForm first fills a property dictionary with sorting, paging,
 * selection, data source, row limit and drag-and-drop entries. It then writes the grid markup
 * through AppendGridLine into one StringBuilder. When a select-all checkbox, an order-by control,
 * a totals control or column filters are needed, the grid is wrapped in a one-row table and each
 * extra control gets its own cell. Column filters come from the child FiltersNode and are emitted
 * as nested complex properties.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Properties.Other;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using LanviRa.Resources;
using Artech.Genexus.Common.Helpers.Patterns;
using Artech.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Helpers.Types;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.Emptyable;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Several logical names passed below to GetChildVariableName and GetChildControlName, such as
    // "GridOrders", "OrderByUC", "GridTotalsUC" and "GridFiltersUC", appear in these attributes,
    // each with a name pattern that contains {InternalName}.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.OnlyFunctional, "GridTotal_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.OnlyFunctional, "GridTotals_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.OnlyFunctional, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.OnlyFunctional, "GridOrder_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.OnlyFunctional, "GridColumns_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.OnlyFunctional, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.OnlyFunctional, "GridColumn_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.OnlyFunctional, "ExcelFileName_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.OnlyFunctional, "SelectedOrderBy_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Control, ControlVisibilityType_Enum.OnlyFunctional, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.Control, ControlVisibilityType_Enum.OnlyFunctional, "Export_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.OnlyFunctional, "OrderByUC_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.OnlyFunctional, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.Control, ControlVisibilityType_Enum.OnlyFunctional, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.Control, ControlVisibilityType_Enum.OnlyFunctional, "K2BSelectColumns{InternalName}", false)]
    [MethodDef("HideShowColumns", MethodType_Enum.ActionHandler, MethodVisibilityType_Enum.OnlyFunctional, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.ActionHandler, MethodVisibilityType_Enum.OnlyImplementation, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyFunctional, "{InternalName}.OnLineActivate", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyFunctional, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyFunctional, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyImplementation | MethodVisibilityType_Enum.OnlyFunctional, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyFunctional, "'Export_{InternalName}'", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {
        #region BaseGridNode instance members overridden

        // When the base class declines, settings are generated only if designer settings exist and
        // the generator type is exactly WebForm. In that case the runtime column selection flag
        // decides the result.
        public override bool ShouldGenerateGridSettings()
        {
            if (base.ShouldGenerateGridSettings())
            {
                return true;
            }
            else
            {
                // This is a direct cast, so a part that is not a FormDesignerPart throws
                // InvalidCastException here rather than returning false.
                FormDesignerPart formDesignerPart = (FormDesignerPart)((Jalnora.Common.Nodes.IPart)this).Part;
                WebPanelDesignerSettings formDesignerSettings = formDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                if (formDesignerSettings != null)
                {
                    // Any generator other than WebForm returns false without consulting the
                    // column-selection setting.
                    if (GetWebFormGeneratorType(formDesignerPart as WebFormNode) != WebFormGenerators_Enum.WebForm)
                    {
                        return false;
                    }
                    else
                    {
                        return GetAllowRuntimeColumnSelectionValue();
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        // The orders and conditions strings go unchanged into BeginSimpleGrid, and maxRows becomes
        // the grid's MaxRows property. The returned text is the whole grid block, including any
        // wrapping table.
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            FormDesignerPart part = (FormDesignerPart)((Jalnora.Common.Nodes.IPart)this).Part;
            WebPanelDesignerSettings webFormDesignerSettings = part.GetSettingsProperties<WebPanelDesignerSettings>();

            // The capacity of 2 is only an initial size; the dictionary grows as later entries are
            // added.
            Dictionary<string, object> gridProperties = new Dictionary<string, object>(2);

            // The branches are checked in order and the first match wins. For example, with row
            // selection on and sorting enabled in the settings, Sortable is still false and
            // BackStyle is set to 3. "Sortable" is added in exactly one branch, because
            // Dictionary.Add throws ArgumentException on a duplicate key.
            if (ShouldIncludeRowSelection())
            {
                gridProperties.Add("Sortable", false);
                gridProperties.Add("BackStyle", 3);
            }
            else if (GridSortingDisabled(webFormDesignerSettings))
            {
                gridProperties.Add("Sortable", false);
            }
            else
            {
                gridProperties.Add("Sortable", GridSortableValue(webFormDesignerSettings));
            }

            // Keys added after this call must not already be added by it, since a repeated Add
            // would throw.
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, gridProperties);

            gridProperties.Add("AllowSelection", AllowSelection);

            if (GridType == GridType_Enum.SDTGrid)
            {
                // Only SDT grids get a collection entry; grids of other types have no "collection"
                // key at all.
                gridProperties.Add("collection", GetSDTCollection());
            }

            // The base table reference is added only for base-table grids that have a BaseTrn. It
            // is resolved against the KBModel of the node's part.
            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
            {
                gridProperties.Add("ControlBaseTable", BaseTrn.GetReference(((Jalnora.Architecture.Common.Objects.IKBObject)((Jalnora.Common.Nodes.IPart)this).Part).KBModel));
            }

            gridProperties.Add("MaxRows", maxRows);

            // Multiple-selection drag and drop forces both flags on. Otherwise each flag is added
            // independently, and a false flag leaves its key absent instead of writing false.
            if (HasMultipleSelectionDragAndDrop())
            {
                gridProperties.Add("AllowDrag", true);
                gridProperties.Add("AllowDrop", true);
            }
            else
            {
                // si la grilla es arrastrable:
                if (AllowDrag)
                {
                    gridProperties.Add("AllowDrag", true);
                }

                // Si la grilla es un área válida para soltar:
                if (AllowDrop)
                {
                    gridProperties.Add("AllowDrop", true);
                }
            }

            StringBuilder formGenerationInfo = new StringBuilder();

            // With selection allowed, a reference named "X" becomes "Grid_AllowSelection X", the
            // prefix ending with a space.
            string contentReferenceName = GetContentReferenceName().ToString();
            if (AllowSelection)
            {
                contentReferenceName = "Grid_AllowSelection " + contentReferenceName;
            }

            // This condition and the one further down must stay identical; otherwise BeginTable,
            // BeginRow and BeginCell would not be balanced by the closing calls.
            if (ShouldIncludeSelectAllRows() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters())
            {
                AppendGridLine(formGenerationInfo, WebLayoutHelper.BeginTable(GetChildControlName("TableGridContainer"), GridContainerClass(webFormDesignerSettings)));
                AppendGridLine(formGenerationInfo, WebLayoutHelper.BeginRow());
                AppendGridLine(formGenerationInfo, WebLayoutHelper.BeginCell());

                // The select-all checkbox takes the first cell, which is then closed and a new
                // cell opened, so the grid lands in the second cell. Without it, the grid sits in
                // the first cell.
                if (ShouldIncludeSelectAllRows())
                {
                    Dictionary<string, object> selectAllProperties = new Dictionary<string, object>
                    {
                        {"labelPosition", "None" }
                    };

                    // labelPosition None keeps the checkbox from rendering a caption beside it.
                    AppendGridLine(formGenerationInfo, WebLayoutHelper.Variable(GetChildVariableName("CheckAll"), GetGridCssClass(webFormDesignerSettings), "", properties: selectAllProperties));
                    AppendGridLine(formGenerationInfo, WebLayoutHelper.EndCell());
                    AppendGridLine(formGenerationInfo, WebLayoutHelper.BeginCell());
                }
            }

            AppendGridLine(formGenerationInfo, WebLayoutHelper.BeginSimpleGrid(GetChildControlName("Grid"), contentReferenceName, conditions, orders, gridProperties));

            // With row selection, a narrow checkbox column (width 20, no auto-resize) is written
            // before every other column, so it is the grid's first column.
            if (ShouldIncludeRowSelection())
            {
                Dictionary<string, object> colProperties = new Dictionary<string, object>
                {
                    {"ColAutoResize", false },
                    {"ColWidth", 20},
                    {"Height", 17},
                    {"ColVisible", true},
                    {"ColumnClass", GridTextBlocksClass(webFormDesignerSettings) }
                };

                AppendGridLine(formGenerationInfo, WebLayoutHelper.SimpleGridVariable(GetChildVariableName("ItemSelected"), "CheckBoxInGrid", "", properties: colProperties));
            }

            // The columns text comes from the child GridColumnsNode and follows the optional
            // selection column.
            AppendGridLine(formGenerationInfo, base.GetChildByType<GridColumnsNode>().GetColumnsAbstractWebForm(webFormPart));
            AppendGridLine(formGenerationInfo, WebLayoutHelper.EndSimpleGrid());

            // Each extra control closes the current cell and opens a new one, in this order:
            // order-by, totals, filters. With only totals and filters, for example, the row holds
            // the grid cell, then the totals cell, then the filters cell.
            if (ShouldIncludeSelectAllRows() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters())
            {
                if (ShouldGenerateOrderByUserControl())
                {
                    AppendGridLine(formGenerationInfo, WebLayoutHelper.EndCell());
                    AppendGridLine(formGenerationInfo, WebLayoutHelper.BeginCell());

                    // The "&" prefix makes each value a reference to the named grid variable
                    // rather than a literal string.
                    Dictionary<string, object> orderByProperties = new Dictionary<string, object>
                    {
                        {"GridOrders", "&" + GetChildVariableName("GridOrders") },
                        {"SelectedOrderBy", "&" + GetChildVariableName("SelectedOrderBy") }
                    };

                    AppendGridLine(formGenerationInfo, WebLayoutHelper.UserControl(((Jalnora.Architecture.Common.Objects.IKBObject)((Jalnora.Common.Nodes.IPart)this).Part).KBModel, GetChildControlName("OrderByUC"), "K2BOrderBy", orderByProperties));
                }
                if (GridContainsAggregations())
                {
                    AppendGridLine(formGenerationInfo, WebLayoutHelper.EndCell());
                    AppendGridLine(formGenerationInfo, WebLayoutHelper.BeginCell());

                    Dictionary<string, object> gridTotalsProperties = new Dictionary<string, object>
                    {
                        {"GridTotals", "&" + GetChildVariableName("GridTotals") }
                    };

                    AppendGridLine(formGenerationInfo, WebLayoutHelper.UserControl(((Jalnora.Architecture.Common.Objects.IKBObject)((Jalnora.Common.Nodes.IPart)this).Part).KBModel, GetChildControlName("GridTotalsUC"), "K2BGridTotals", gridTotalsProperties));
                }
                if (GridContainsColumnFilters())
                {
                    AppendGridLine(formGenerationInfo, WebLayoutHelper.EndCell());
                    AppendGridLine(formGenerationInfo, WebLayoutHelper.BeginCell());
                    AppendColumnFilterSections(formGenerationInfo);
                }

                // This closes the last cell, whichever control opened it, and then the row and the
                // table opened above.
                AppendGridLine(formGenerationInfo, WebLayoutHelper.EndCell());
                AppendGridLine(formGenerationInfo, WebLayoutHelper.EndRow());
                AppendGridLine(formGenerationInfo, WebLayoutHelper.EndTable());
            }

            return formGenerationInfo.ToString();
        }

        // Returns false when the grid has no FiltersNode child; otherwise returns true if at least
        // one filter is attached to the given item.
        internal bool ColumnFiltersExistForColumn(IGridItem item)
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            if (filtersNode == null)
            {
                return false;
            }
            else
            {
                return !Jalnora.Common.Collections.Enumerable.IsEmpty(filtersNode.GetColumnFiltersForColumn(item));
            }
        }

        // This is reached only when GridContainsColumnFilters is true, so a FiltersNode child
        // exists and filtersNode is not null in the loop. The output is one outer complex property
        // whose first value holds the filters user control.
        private void AppendColumnFilterSections(StringBuilder sb)
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();

            Dictionary<string, object> colFilterProperties;
            // A null second argument here gives the outer property no type name, while each
            // per-column section below passes "K2BT_GridColumnFilterSection".
            AppendGridLine(sb, WebLayoutHelper.ComplexProperty(GetChildControlName("ColumnFilterSections"), null));
            AppendGridLine(sb, WebLayoutHelper.BeginValue());

            colFilterProperties = new Dictionary<string, object>
            {
                { "GridColumns", "&" + GetChildVariableName("GridColumns") }
            };

            // The K2BGridFilters control is bound to the GridColumns variable through the "&"
            // reference.
            AppendGridLine(sb, WebLayoutHelper.UserControl(((Jalnora.Architecture.Common.Objects.IKBObject)((Jalnora.Common.Nodes.IPart)this).Part).KBModel, GetChildControlName("GridFiltersUC"), "K2BGridFilters", colFilterProperties));
            AppendGridLine(sb, WebLayoutHelper.EndValue());

            // Grid items without filters are skipped. Each remaining item gets a value that holds
            // a section named by its GridItemIdMaker id, and every filter variable in that section
            // is wrapped in its own value.
            foreach (IGridItem item in GridItems)
            {
                IEnumerable<VariableNode> columnFilters = filtersNode.GetColumnFiltersForColumn(item);
                if (!Jalnora.Common.Collections.Enumerable.IsEmpty(columnFilters))
                {
                    AppendGridLine(sb, WebLayoutHelper.BeginValue());
                    AppendGridLine(sb, WebLayoutHelper.ComplexProperty(GridItemIdMaker.GetGridItemId(item), "K2BT_GridColumnFilterSection"));
                    foreach (VariableNode columnFilter in columnFilters)
                    {
                        AppendGridLine(sb, WebLayoutHelper.BeginValue());
                        // The filter variable writes its own markup straight into the shared
                        // builder, between the BeginValue and EndValue lines.
                        columnFilter.AppendAbstractWebForm(sb);
                        AppendGridLine(sb, WebLayoutHelper.EndValue());
                    }
                    AppendGridLine(sb, WebLayoutHelper.EndComplexProperty());
                    AppendGridLine(sb, WebLayoutHelper.EndValue());
                }
            }
            // This closes the outer property opened before the user control, after all column
            // sections.
            AppendGridLine(sb, WebLayoutHelper.EndComplexProperty());
        }

        private bool GridContainsColumnFilters()
        {
            // A missing FiltersNode yields false through the null-conditional call and the ??
            // fallback.
            return GetChildByType<FiltersNode>()?.ContainsColumnFilters() ?? false;
        }
        #endregion


    }
}
