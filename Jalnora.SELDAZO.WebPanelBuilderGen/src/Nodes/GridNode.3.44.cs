/*
 * Generates the abstract web-form markup for a grid node as one string: the grid itself, its
 * optional row-selection column, its columns and a set of optional user controls laid out around
 * it. GetGridAbstractWebForm builds the grid's parameter dictionary from the designer settings and
 * the node's own flags. It wraps the grid in a one-row container table when check-all, the
 * order-by control, totals or column filters apply, and each optional part goes in its own cell.
 * The helper predicates read the FiltersNode and OrdersNode children, and the same four-part test
 * decides both where the container opens and where it closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Text;

using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.SDT.Expressions;
using Jalnora.Architecture.UI.Framework.ComboBoxTypeEditors;
using Jalnora.Architecture.UI.Framework.Controls;
using Jalnora.Architecture.UI.Framework.Helper;
using Jalnora.Architecture.UI.Framework.Localization;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Constraints;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Exceptions;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Layout;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Forms.Controls;
using Jalnora.SELDAZO.Common.Forms.Controls.FormDesigner;
using Jalnora.SELDAZO.Common.Forms.Controls.OrderBy;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each attribute is the key passed to ControlName or VariableName below
    // (for example GridOrders, SelectedOrderBy, GridTotals, GridFiltersUC), and the fourth is a
    // name pattern built around {InternalName}.
    [ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.GenerateOnly, "GridFiltersUC_{InternalName}", false)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.GenerateOnly, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.GenerateOnly, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.GenerateOnly, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.GenerateOnly, "GridColumns_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.GenerateOnly, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.GenerateOnly, "GridColumn_{InternalName}", true)]
    [MethodDef("ExportEvent", MethodType_Enum.SubroutineEvent, MethodVisibilityType_Enum.GenerateOnly, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.SubroutineEvent, MethodVisibilityType_Enum.Local, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.SubroutineEvent, MethodVisibilityType_Enum.GenerateOnly, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.SubroutineEvent, MethodVisibilityType_Enum.GenerateOnly, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.GenerateOnly, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.GenerateOnly, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.GenerateOnly, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.GenerateOnly, "OrderByUC_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.GenerateOnly, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.GenerateOnly, "GridOrder_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.GenerateOnly, "Export_{InternalName}", false)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Private, MethodVisibilityType_Enum.GenerateOnly, "'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.GenerateOnly, "GridOrders_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.SubroutineEvent, MethodVisibilityType_Enum.GenerateOnly, "{InternalName}.OnLineActivate", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {       
        // Fills one StringBuilder in document order: container opening, optional check-all cell,
        // grid with selection column and columns, then order-by, totals and filter cells, then
        // container closing; orders, conditions and maxRows are handed straight to the grid.
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            // The designer settings decide sorting, the container table class, the check-all class
            // and the selection column class used below.
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.DesignSurface).GetSettingsProperties<WebPanelDesignerSettings>();
            Dictionary<string, object> parameters = new Dictionary<string, object>(2);

            // Dictionary.Add throws on a repeated key, so Sortable sits in three exclusive
            // branches; row selection wins over the order-by setting, and only the last branch
            // honours AllowSortable.
            if (this.ShouldIncludeRowSelection())
            {
                parameters.Add("Sortable", false);
                parameters.Add("BackStyle", 3);
            }
            else if (settings.UseOrderByUserControl)
            {
                parameters.Add("Sortable", false);
            }
            else
            {
                parameters.Add("Sortable", settings.AllowSortable);
            }

            parameters.Add("AllowSelection", this.AllowSelection);

            // The collection parameter is added only for SDT grids and ControlBaseTable only for
            // base-table grids with a BaseTrn, so other grid types emit neither.
            if (this.GridType == GridType_Enum.SDTGrid)
            {
                parameters.Add("collection", this.GetSDTCollection());
            }

            if (this.BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
            {
                parameters.Add("ControlBaseTable", this.BaseTrn.GetBaseTableName(this.DesignSurface.KBModel));
            }

            parameters.Add("MaxRows", maxRows);

            // Multiple-selection drag and drop turns on both AllowDrag and AllowDrop; otherwise
            // each key is added only when its own flag is set, so each key is added at most once.
            if (this.HasMultipleSelectionDragAndDrop())
            {
                parameters.Add("AllowDrag", true);
                parameters.Add("AllowDrop", true);
            }
            else
            {
                if (this.AllowDrag)
                {
                    parameters.Add("AllowDrag", true);
                }

                if (this.AllowDrop)
                {
                    parameters.Add("AllowDrop", true);
                }
            }

            StringBuilder sb = new StringBuilder();

            // Selection adds a class in front of the configured one, e.g. a GridClass of "Grid"
            // with AllowSelection set yields "Grid_AllowSelection Grid".
            string gridClass = this.GridClass.ToString();
            if (this.AllowSelection)
            {
                gridClass = "Grid_AllowSelection " + gridClass;
            }

            // This test must match the one before the closing cells, or the begin and end table,
            // row and cell calls no longer pair up.
            if (this.ShouldIncludeCheckAll() || this.ShouldGenerateOrderByUserControl() || this.GridContainsAggregations() || this.GridContainsColumnFilters())
            {
                sb.Append(WebLayoutHelper.BeginTable(this.ControlName("TableGridContainer"), settings.GridContainerTableClass));
                sb.Append(WebLayoutHelper.BeginRow());
                sb.Append(WebLayoutHelper.BeginCell());

                // The check-all variable takes the first cell and a new cell is opened, so the
                // grid lands in the second cell; without check-all the grid sits in the first.
                if (this.ShouldIncludeCheckAll())
                {
                    Dictionary<string, object> checkAllProperties = new Dictionary<string, object>
                    {
                        { "labelPosition", "None" }
                    };

                    sb.Append(WebLayoutHelper.Variable(this.VariableName("CheckAll"), settings.CheckAllClass, "", null, checkAllProperties));
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.BeginCell());
                }
            }

            sb.Append(WebLayoutHelper.BeginSimpleGrid(this.ControlName("Grid"), gridClass, conditions, orders, parameters));

            // The selection checkbox column is fixed at 20 wide and is not auto-resized, and it
            // precedes the regular columns.
            if (this.ShouldIncludeRowSelection())
            {
                Dictionary<string, object> selectionProperties = new Dictionary<string, object>
                {
                    { "ColAutoResize", false },
                    { "ColWidth", 20 },
                    { "Height", 17 },
                    { "ColVisible", true },
                    { "ColumnClass", settings.SelectionColumnClass }
                };

                sb.Append(WebLayoutHelper.SimpleGridVariable(this.VariableName("ItemSelected"),
                    "CheckBoxInGrid", "", null, selectionProperties));
            }

            // The regular columns come from the GridColumnsNode child and are placed between the
            // grid's begin and end markers.
            sb.Append(this.GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));
            sb.Append(WebLayoutHelper.EndSimpleGrid());

            // Each optional control below closes the current cell and opens a new one, so they
            // follow the grid as cells in the same row, in the order order-by, totals, filters.
            if (this.ShouldIncludeCheckAll() || this.ShouldGenerateOrderByUserControl() || this.GridContainsAggregations() || this.GridContainsColumnFilters())
            {
                if (this.ShouldGenerateOrderByUserControl())
                {
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.BeginCell());

                    // A leading "&" makes each property value a reference to the generated
                    // variable, here the GridOrders and SelectedOrderBy variables declared on the
                    // class.
                    Dictionary<string, Object> properties = new Dictionary<string, object>
                    {
                        { "GridOrders", "&" + this.VariableName("GridOrders") },
                        { "SelectedOrderBy", "&" + this.VariableName("SelectedOrderBy") }
                    };

                    sb.Append(WebLayoutHelper.UserControl(this.DesignSurface.KBModel, this.ControlName("OrderByUC"), "SELDAZOOrderBy", properties));
                }

                if (this.GridContainsAggregations())
                {
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.BeginCell());

                    Dictionary<string, object> totalsProperties = new Dictionary<string, object>
                    {
                        { "GridTotals", "&" + this.VariableName("GridTotals") }
                    };

                    sb.Append(WebLayoutHelper.UserControl(this.DesignSurface.KBModel, this.ControlName("GridTotalsUC"), "SELDAZOGridTotals", totalsProperties));
                }

                if (this.GridContainsColumnFilters())
                {
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.BeginCell());
                    AppendColumnFilterSections(sb);
                }

                // One closing cell, row and table here balances the one begin row and the cell
                // that is open at this point.
                sb.Append(WebLayoutHelper.EndCell());
                sb.Append(WebLayoutHelper.EndRow());
                sb.Append(WebLayoutHelper.EndTable());
            }

            return sb.ToString();
        }

		// Returns false when the grid has no FiltersNode child, otherwise true only if that node
		// returns a non-empty set of column filters for the given item.
		internal bool ColumnFiltersExistForColumn(IGridItem item)
		{
			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
			if (filtersNode == null)
			{ 
				return false;
			}

			return !filtersNode.GetColumnFiltersForColumn(item).IsEmpty();
		}

		// Runs only after GridContainsColumnFilters returned true, so a FiltersNode child exists
		// here. The first row holds the GridFiltersUC control bound to the GridColumns variable,
		// then each grid item with filters gets its own row.
		private void AppendColumnFilterSections(StringBuilder sb)
		{
			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();

			sb.Append(WebLayoutHelper.BeginResponsiveTable(this.ControlName("ColumnFilterSections"), null));
			sb.Append(WebLayoutHelper.BeginResponsiveRow());

			var properties = new Dictionary<string, object>
			{
				{ "GridColumns", "&" + this.VariableName("GridColumns") }
			};

			sb.Append(WebLayoutHelper.UserControl(this.DesignSurface.KBModel, this.ControlName("GridFiltersUC"), "SELDAZOGridFilters", properties));
			sb.Append(WebLayoutHelper.EndResponsiveRow());

            foreach (IGridItem item in this.GridItems)
			{
				// Items without filters are skipped and produce no markup.
				var filters = filtersNode.GetColumnFiltersForColumn(item);

				if (!filters.IsEmpty())
				{
					sb.Append(WebLayoutHelper.BeginResponsiveRow());
					// Each section is a nested table named after the item's control name, with one
					// row per filter variable in the order the filters are returned.
					sb.Append(WebLayoutHelper.BeginResponsiveTable(item.ControlName(), "K2BT_GridColumnFilterSection"));
					foreach (VariableNode filter in filters)
					{
						sb.Append(WebLayoutHelper.BeginResponsiveRow());
						filter.AppendAbstractWebForm(sb);
						sb.Append(WebLayoutHelper.EndResponsiveRow());
					}
					sb.Append(WebLayoutHelper.EndResponsiveTable());
					sb.Append(WebLayoutHelper.EndResponsiveRow());
				}
            }

			sb.Append(WebLayoutHelper.EndResponsiveTable());
		}
		
		// The null-conditional call yields false when there is no FiltersNode child.
		private bool GridContainsColumnFilters()
		{
			return this.GetChildByType<FiltersNode>()?.ContainsColumnFilters() ?? false;
		}

		// True only when all of these hold: the root form is responsive, the order-by control
		// setting is on, an OrdersNode child with order options exists, and at least one option
		// from GecyviLorptions has an orderable attribute node. That node must also equal a grid
		// attribute's Attribute or a grid variable's Variable. The order null check precedes
		// HasOrderOptions, so short-circuiting avoids calling through a missing node.
		internal bool ShouldGenerateOrderByUserControl()
        {
			WebPanelDesignerSettings settings = ((FormDesignerPart)DesignSurface)
				.GetSettingsProperties<WebPanelDesignerSettings>();

			var order = this.GetChildByType<OrdersNode>();
			return (this.DesignSurface.RootNode as WebFormNode).IsResponsive &&
				   settings.UseOrderByUserControl &&
				   order != null &&
				   order.HasOrderOptions() &&
				   order.GecyviLorptions().Any(or => or.GetOrderableAttributeNode() != null &&
				   (GridAttributes.Any(aiq => aiq.Attribute.Equals(or.GetOrderableAttributeNode())) ||
				    GridVariables.Any(air => air.Variable.Equals(or.GetOrderableAttributeNode()))));
		}
	}
}
