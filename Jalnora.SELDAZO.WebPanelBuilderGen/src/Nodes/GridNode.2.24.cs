/*
 * Builds the abstract web-form markup for a grid node on a web panel as a string assembled from
 * WebLayoutHelper calls. GetGridAbstractWebForm first fills a property dictionary from the
 * designer settings and the node's flags. It then writes the grid, an optional row-selection
 * checkbox column and the columns of its GridColumnsNode child. When any companion control is
 * needed (check-all, order-by, totals, column filters, overflow actions), it wraps all of this in
 * a one-row container table. GetRuntimeColumnSelectionAbstractWebForm separately yields an image
 * control for column selection or null, and ColumnFiltersExistForColumn asks the FiltersNode child
 * whether a column has filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Nodes.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Artech.Genexus.Common.Helpers;
using Artech.Architecture.Common;
using Artech.Genexus.Common;
using LanviRa.Utils;
using Artech.Common.Framework.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each attribute pairs a key with a name pattern containing {InternalName}. Keys such as
	// "GridOrders", "SelectedOrderBy", "GridTotals", "OrderByUC", "GridTotalsUC", "OverflowMenuUC"
	// and "SelectColumns" are the same strings passed to Get and UC in the methods below, so a key
	// changed here must be changed there too. "SelectColumns" is declared both as a control and as
	// a method.
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ExportToCsvEvent", (Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum)0, (Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum)2, "'ExportToCsv_{InternalName}'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ErrorMesasge", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)2, "ExcelErr_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ExcelFileName", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)2, "ExcelFileName_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridTotal", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)2, "GridTotal_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumns", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)2, "GridColumns_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("FreezeColumnTitles", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)2, "FreezeColumnTitles_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumn", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)2, "GridColumn_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ColumnFilterSections", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)1, (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)2, "ColumnFilterSections_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ImportFromCsvCtl", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)1, (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)2, "ImportFromCsvControl_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ExportToCsvControl", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)1, (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)2, "ExportToCsv_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("FreezeColumnTitlesControlContainer", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)1, (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)2, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedOrderBy", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)2, "SelectedOrderBy_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridOrder", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)2, "GridOrder_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridOrders", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)2, "GridOrders_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("GridTotalsUC", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)1, (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)2, "GridTotalsUC_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("GridFiltersUC", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)1, (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)2, "GridFiltersUC_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("OverflowMenuUC", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)1, (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)2, "OverflowMenuUC_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("OrderByUC", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)1, (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)2, "OrderByUC_{InternalName}", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ImportFromCsv", (Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum)0, (Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum)2, "'ImportFromCsv_{InternalName}'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("SwitchToGridView", (Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum)0, (Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum)3, "'ToggleContentView_{InternalName}'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("SelectColumns", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)1, (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)2, "K2BSelectColumns{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ExportControl", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)1, (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)2, "Export_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ApplyGridConfiguration", (Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum)1, (Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum)2, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ApplyFreezeColumnTitles", (Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum)1, (Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum)2, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OnLineActivateSubroutine", (Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum)1, (Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum)1, "'U_OnLineActivate({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridTotals", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)2, "GridTotals_{InternalName}", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OnLineActivateEvent", (Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum)0, (Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum)2, "{InternalName}.OnLineActivate", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OrderByUCClick", (Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum)0, (Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum)2, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ExportEvent", (Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum)0, (Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum)2, "'Export_{InternalName}'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("SelectColumns", (Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum)0, (Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum)2, "'E_SelectColumns({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("HideShowColumns", (Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum)1, (Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum)2, "'E_HideShowColumns({InternalName})'", true)]

	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
        // Emits the column-selection image only when both the AllowRuntimeColumnSelection flag and
        // GetAllowRuntimeColumnSelectionValue() are true. If either check fails, or the image
        // object is not found, the method returns null instead of markup.
        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            if (AllowRuntimeColumnSelection && GetAllowRuntimeColumnSelectionValue())
            {
                Dictionary<string, object> properties = new Dictionary<string, object>();
                // The same UC("SelectColumns") value serves as the image control's name and as its
                // eventGX property.
                properties.Add("eventGX", this.UC("SelectColumns"));

                // The "as" cast turns a result that is not an Image into null, so both a missing
                // object and one of another class lead to the null return below.
                Image image = webFormPart.Model.Objects.Get(ObjClass.Image, new QualifiedName("K2BSelectColumn")) as Image;
                if (image != null)
                {
                    // The image is referenced by its Guid string, not by its name, in the emitted
                    // markup.
                    return WebLayoutHelper.Image(UC("SelectColumns"), "K2BActionGridImage", image.Guid.ToString(), properties);
                }
                return null;
            }
            else
            {
                return null;
            }

        }
        // orders and conditions go straight into BeginSimpleGrid, while maxRows becomes the
        // "MaxRows" property. Properties are collected first because BeginSimpleGrid needs the
        // complete dictionary when the grid is opened.
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            // The capacity of 2 is only an initial size, because many more keys are added below.
            // Dictionary.Add throws on a duplicate key, so each key may be added only once across
            // this method and AddPagingModeProperties.
            Dictionary<string, object> properties = new Dictionary<string, object>(2);

            // Sorting follows a precedence: row selection forces Sortable to false and also sets
            // BackStyle to 3; otherwise DisableSorting forces false; otherwise settings.Sortable
            // is used. For example, with DisableSorting true and Sortable true and no row
            // selection, the grid gets Sortable false.
            if (ShouldIncludeRowSelection())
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

            // Paging properties go into the same dictionary before the keys below, which is why
            // those later keys must not repeat any key this helper adds.
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, properties);

            properties.Add("AllowSelection", AllowSelection);

            // Only SDT-based grids receive a "collection" property; the other grid types never
            // carry this key.
            if (GridType == GridType_Enum.SDTGrid)
            {
                properties.Add("collection", GetSDTCollection());
            }

            // ControlBaseTable needs both a base transaction and the WithBaseTable grid type; a
            // base-table grid without BaseTrn gets no such property.
            if (base.BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
            {
                properties.Add("ControlBaseTable", base.BaseTrn.ControlPart(FormDesignerPart.Model));
            }

            properties.Add("MaxRows", maxRows);

            // Multiple-selection drag and drop turns on both AllowDrag and AllowDrop regardless of
            // the individual flags. Otherwise each key is added only when its flag is set, so a
            // false flag leaves the key absent rather than false.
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

            StringBuilder abstractBuilder = new StringBuilder();
            // The CSS class comes from the enum member name. For example, GridType SDTGrid with
            // AllowSelection true gives "Grid_AllowSelection SDTGrid".
            string gridClass = this.GridType.ToString();

            if (AllowSelection)
            {
                gridClass = "Grid_AllowSelection " + gridClass;
            }

            // This condition must stay identical to the one after EndGrid. Otherwise the
            // BeginTable, BeginRow and BeginCell written here would be left unclosed, or EndCell,
            // EndRow and EndTable would be written without openers.
            if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters() || ContainsOverflowActionMenu() || ContainsActionGroups())
            {
                abstractBuilder.Append(WebLayoutHelper.BeginTable(UC("TableGridContainer"), settings.TableGridContainerClass));
                abstractBuilder.Append(WebLayoutHelper.BeginRow());
                abstractBuilder.Append(WebLayoutHelper.BeginCell());

                // The check-all variable gets its own first cell. That cell is closed and a fresh
                // one opened so that the grid lands in the second cell.
                if (ShouldIncludeCheckAll())
                {
                    Dictionary<string, object> variableProperties = new Dictionary<string, object>();

                    // With labelPosition None, only the check-all input is shown, with no caption
                    // beside it.
                    variableProperties["labelPosition"] = "None";
                    abstractBuilder.Append(WebLayoutHelper.Variable(Get("CheckAll"), settings.EditFormTemplateClass, "", null, variableProperties));
                    abstractBuilder.Append(WebLayoutHelper.EndCell());
                    abstractBuilder.Append(WebLayoutHelper.BeginCell());
                }
            }

            string gridAbstractWebForm = WebLayoutHelper.BeginSimpleGrid(UC("Grid"), gridClass, conditions, orders, properties);

            abstractBuilder.Append(gridAbstractWebForm);

            // The selection checkbox is written after the grid opens and before the child columns,
            // so it always becomes the first grid column.
            if (ShouldIncludeRowSelection())
            {
                Dictionary<string, object> checkBoxProperties = new Dictionary<string, object>();
                checkBoxProperties.Add("ColumnClass", settings.EditItemTemplateClass);
                checkBoxProperties.Add("ColVisible", true);
                checkBoxProperties.Add("ColAutoResize", false);

                // A fixed width of 20 and height of 17 apply because ColAutoResize is false, which
                // keeps the column from resizing to its content.
                checkBoxProperties.Add("ColWidth", 20);
                checkBoxProperties.Add("Height", 17);
                abstractBuilder.Append(WebLayoutHelper.SimpleGridVariable(Get("ItemSelected"), "CheckBoxInGrid", "", null, checkBoxProperties));
            }

            // The GridColumnsNode child is used without a null check, so a grid node must have
            // one. Its markup fills the grid between BeginSimpleGrid and EndGrid.
            abstractBuilder.Append(base.GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));
            abstractBuilder.Append(WebLayoutHelper.EndGrid());

            // Each section below closes the current cell and opens a new one. The single row
            // therefore holds, left to right: check-all, grid, order-by, totals, column filters
            // and overflow actions, with each included only when its condition holds.
            if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters() || ContainsOverflowActionMenu() || ContainsActionGroups())
            {
                if (ShouldGenerateOrderByUserControl())
                {
                    abstractBuilder.Append(WebLayoutHelper.EndCell());
                    abstractBuilder.Append(WebLayoutHelper.BeginCell());

                    Dictionary<string, object> orderByPoperties = new Dictionary<string, object>();
                    // The "&" prefix makes the user-control property refer to the GeneXus variable
                    // named by Get, rather than to a literal string.
                    orderByPoperties["GridOrders"] = "&" + Get("GridOrders");
                    orderByPoperties["SelectedOrderBy"] = "&" + Get("SelectedOrderBy");

                    abstractBuilder.Append(WebLayoutHelper.UserControl(this.FormDesignerPart.Model, this.UC("OrderByUC"), "K2BOrderBy", orderByPoperties));
                }

                if (GridContainsAggregations())
                {
                    abstractBuilder.Append(WebLayoutHelper.EndCell());
                    abstractBuilder.Append(WebLayoutHelper.BeginCell());

                    Dictionary<string, object> variableProperties = new Dictionary<string, object>();
                    variableProperties["GridTotals"] = "&" + Get("GridTotals");
                    abstractBuilder.Append(WebLayoutHelper.UserControl(this.FormDesignerPart.Model, this.UC("GridTotalsUC"), "K2BGridTotals", variableProperties));
                }

                if (GridContainsColumnFilters())
                {
                    abstractBuilder.Append(WebLayoutHelper.EndCell());
                    abstractBuilder.Append(WebLayoutHelper.BeginCell());

                    // AppendColumnFilterSections writes straight into abstractBuilder instead of
                    // returning a string, so it must run after the new cell is opened.
                    AppendColumnFilterSections(abstractBuilder);
                }

                // A single overflow-menu control serves both the overflow actions and the action
                // groups, so it is added once if either is present.
                if (ContainsOverflowActionMenu() || ContainsActionGroups())
                {
                    abstractBuilder.Append(WebLayoutHelper.EndCell());
                    abstractBuilder.Append(WebLayoutHelper.BeginCell());

                    Dictionary<string, object> overflowProperties = new Dictionary<string, object>();
                    // The ActionGroups variable comes from the GridColumnsNode child's
                    // "InGridActionGroups" entry, not from this node's own variables.
                    overflowProperties["ActionGroups"] = "&" + base.GetChildByType<GridColumnsNode>().Get("InGridActionGroups");

                    abstractBuilder.Append(WebLayoutHelper.UserControl(this.FormDesignerPart.Model, this.UC("OverflowMenuUC"), "K2BGridOverflowActions", overflowProperties));
                }

                // This closes whichever cell was opened last: the grid's cell if no trailing
                // section ran, or else the last section's cell.
                abstractBuilder.Append(WebLayoutHelper.EndCell());
                abstractBuilder.Append(WebLayoutHelper.EndRow());
                abstractBuilder.Append(WebLayoutHelper.EndTable());
            }

            // Without companion controls, the result is only the grid markup, from BeginSimpleGrid
            // through EndGrid, plus the optional checkbox column.
            return abstractBuilder.ToString();
        }

        // Returns false when the node has no FiltersNode child. Otherwise it returns true only
        // when GetColumnFiltersForColumn(item) yields at least one entry.
        internal bool ColumnFiltersExistForColumn(IGridItem item)
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            return filtersNode == null ? false : !filtersNode.GetColumnFiltersForColumn(item).IsEmpty<VariableNode>();
        }

    }
}
