/*
 * Generates the abstract web form markup for a grid node. GetGridAbstractWebForm builds the grid's
 * attributes from designer settings and node flags, then writes the grid. When needed, it wraps
 * the grid in a one-row container table whose extra cells hold a check-all variable, an order-by
 * user control, a totals user control and column filter sections. Helper predicates decide which
 * cells appear, and each is evaluated once to decide on the container and again when its cell is
 * written. Column filter sections come from the FiltersNode child, with one nested section per
 * grid item that has filters.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects.Actions;
using Jalnora.Genexus.Common.Objects.Patterns;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Data;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Incremental;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebCustomizations;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The class attributes declare the variables, events and controls for this node, with names
	// templated on {InternalName} so that several grids in one panel get distinct names.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.EditableAndPublicAttribute, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.EditableAndPublicAttribute, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.EditableAndPublicAttribute, "GridTotal_{InternalName}", true)]

	[VariableDef("GridColumns", VariableVisibilityType_Enum.EditableAndPublicAttribute, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.EditableAndPublicAttribute, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.EditableAndPublicAttribute, "GridColumn_{InternalName}", true)]


	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.EditableAndPublicAttribute, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnlyAndPublicAttribute, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.EditableAndPublicAttribute, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.EditableAndPublicAttribute, "OrderByUC_{InternalName}.OrderByChanged", true)]

	[ControlDef("GridTotalsUC", ControlType_Enum.Write, ControlVisibilityType_Enum.EditableAndPublicAttribute, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Write, ControlVisibilityType_Enum.EditableAndPublicAttribute, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.Write, ControlVisibilityType_Enum.EditableAndPublicAttribute, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Write, ControlVisibilityType_Enum.EditableAndPublicAttribute, "SELDAZOSelectColumns{InternalName}", false)]

	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Method, MethodVisibilityType_Enum.ReadOnlyAndPrivateAttribute, "'U_OnLineActivate({InternalName})'", true)]

	[MethodDef("HideShowColumns", MethodType_Enum.Method, MethodVisibilityType_Enum.EditableAndPublicAttribute, "'E_HideShowColumns({InternalName})'", true)]

	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.EditableAndPublicAttribute, "{InternalName}.OnLineActivate", true)]

	[ControlDef("OrderByUC", ControlType_Enum.Write, ControlVisibilityType_Enum.EditableAndPublicAttribute, "OrderByUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.EditableAndPublicAttribute, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.EditableAndPublicAttribute, "GridOrder_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.Write, ControlVisibilityType_Enum.EditableAndPublicAttribute, "Export_{InternalName}", false)]

	[VariableDef("GridOrders", VariableVisibilityType_Enum.EditableAndPublicAttribute, "GridOrders_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Output order is: container opening, optional check-all cell, the grid (an optional
		// row-selection column, then the columns from the GridColumnsNode child), then the
		// trailing cells. Each trailing cell closes the previous cell before opening its own, so
		// the single EndCell at the end always balances the last BeginCell.
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			// The capacity of 2 is only an initial size, since more entries are added below.
			Dictionary<string, object> attributes = new Dictionary<string, object>(2);

			// Row selection takes precedence: sorting is turned off and BackStyle is set to 3.
			// When the order-by user control is used, the grid itself is not sortable. Otherwise
			// sorting follows the AllowGridSorting setting.
			if (ShouldIncludeRowSelection())
			{
				attributes.Add("Sortable", false);
				attributes.Add("BackStyle", 3);
			}
			else if (settings.UseOrderByUserControl)
			{
				attributes.Add("Sortable", false);
			}
			else
			{
				attributes.Add("Sortable", settings.AllowGridSorting);
			}

			// AllowSelection and MaxRows are always passed, whatever the grid type.
			attributes.Add("AllowSelection", AllowSelection);

			// Only SDT grids get a collection, and only base-table grids with a known base
			// transaction get a physical table name.
			if (GridType == GridType_Enum.SDTGrid)
			{
				attributes.Add("collection", GetSDTCollection());
			}

			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				attributes.Add("ControlBaseTable", BaseTrn.GetPhysicalName(Model));
			}
			attributes.Add("MaxRows", maxRows);

			// Multiple-selection drag and drop forces both flags on. Otherwise each flag is added
			// only when true, so a false flag leaves the key absent rather than set to false.
			if (HasMultipleSelectionDragAndDrop())
			{
				attributes.Add("AllowDrag", true);
				attributes.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
				{
					attributes.Add("AllowDrag", true);
				}
				if (AllowDrop)
				{
					attributes.Add("AllowDrop", true);
				}
			}

			StringBuilder sb = new StringBuilder();

			string gridClass = GridClass.ToString();
			// For example, a GridClass of "Grid" with AllowSelection set becomes
			// "Grid_AllowSelection Grid".
			if (AllowSelection)
			{
				gridClass = "Grid_AllowSelection " + gridClass;
			}

			// The container is needed only if something besides the grid must sit next to it; when
			// this is false, the grid is emitted bare.
			bool generateContainer = IncludeCheckAll || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters();

			if (generateContainer)
			{
				sb.Append(WebLayoutHelper.BeginTable(GetControlName("TableGridContainer"), settings.GridContainerTableClass));
				sb.Append(WebLayoutHelper.BeginRow());
				sb.Append(WebLayoutHelper.BeginCell());

				// The check-all variable takes the first cell with its label hidden. That cell is
				// then closed and a new one opened, so the grid gets a cell of its own.
				if (IncludeCheckAll)
				{
					var localVariable = new Dictionary<string, object>();
					localVariable["labelPosition"] = "None";
					sb.Append(WebLayoutHelper.Variable(GetVariableName("CheckAll"), settings.CheckAllClass, "", null, localVariable));
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());
				}
			}

			sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlName("Grid"), gridClass, conditions, orders, attributes));

			// The checkbox column is written before the user-defined columns, so it is always the
			// first column, with a fixed width of 20.
			if (ShouldIncludeRowSelection())
			{
				Dictionary<string, object> itemSelectedOptions = new Dictionary<string, object>();
				itemSelectedOptions["ColAutoResize"] = false;
				itemSelectedOptions["ColWidth"] = 20;
				itemSelectedOptions["Height"] = 17;
				itemSelectedOptions["ColVisible"] = true;
				itemSelectedOptions["ColumnClass"] = settings.ColumnClass;
				sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, itemSelectedOptions));
			}

			sb.Append(GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));
			sb.Append(WebLayoutHelper.EndSimpleGrid());

			if (generateContainer)
			{
				// These predicates are the same ones that made generateContainer true, so at least
				// one of the three cells, or the check-all cell, exists whenever this block runs.
				if (ShouldGenerateOrderByUserControl())
				{
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());

					Dictionary<string, object> orderByUCControlAttributes = new Dictionary<string, object>();
					// The & prefix makes each user control property refer to the grid's variable
					// of that name.
					orderByUCControlAttributes["GridOrders"] = "&" + GetVariableName("GridOrders");
					orderByUCControlAttributes["SelectedOrderBy"] = "&" + GetVariableName("SelectedOrderBy");
					sb.Append(WebLayoutHelper.UserControl(Model, GetControlName("OrderByUC"), "SELDAZOOrderBy", orderByUCControlAttributes));
				}

				if (GridContainsAggregations())
				{
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());

					Dictionary<string, object> gridTotalsUC = new Dictionary<string, object>();
					gridTotalsUC["GridTotals"] = "&" + GetVariableName("GridTotals");
					sb.Append(WebLayoutHelper.UserControl(Model, GetControlName("GridTotalsUC"), "SELDAZOGridTotals", gridTotalsUC));
				}

				if (GridContainsColumnFilters())
				{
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
		
		// Returns false when the grid has no FiltersNode child; otherwise returns true if at least
		// one filter is attached to the given item.
		internal bool ColumnFiltersExistForColumn(IGridItem item)
		{
			FiltersNode filters = this.GetChildByType<FiltersNode>();
			if (filters == null)
				return false;
			return !filters.GetColumnFiltersForColumn(item).IsEmpty();
		}

		// Only called after GridContainsColumnFilters returned true, which guarantees the
		// FiltersNode child exists. The outer responsive table's first cell holds the filters user
		// control bound to GridColumns. After it, each grid item with filters gets a nested table,
		// named by its IdGeneratedItemName, with one cell per filter. Items without filters add
		// nothing.
		void AppendColumnFilterSections(StringBuilder sb)
		{
			FiltersNode filters = this.GetChildByType<FiltersNode>();

			sb.Append(WebLayoutHelper.BeginResponsiveTable(GetControlName("ColumnFilterSections"), null));
			sb.Append(WebLayoutHelper.BeginResponsiveCell());

			Dictionary<string, object> userControlAttributes = new Dictionary<string, object>();
			userControlAttributes["GridColumns"] = "&" + GetVariableName("GridColumns");
			sb.Append(WebLayoutHelper.UserControl(Model, GetControlName("GridFiltersUC"), "SELDAZOGridFilters", userControlAttributes));
			sb.Append(WebLayoutHelper.EndResponsiveCell());

			foreach (IGridItem columnItem in GridItems)
			{
				IEnumerable<VariableNode> filtersForColumn = filters.GetColumnFiltersForColumn(columnItem);
				if (!filtersForColumn.IsEmpty())
				{
					sb.Append(WebLayoutHelper.BeginResponsiveCell());
					sb.Append(WebLayoutHelper.BeginResponsiveTable(columnItem.IdGeneratedItemName, "K2BT_GridColumnFilterSection"));
					foreach (VariableNode filterNode in filtersForColumn)
					{
						sb.Append(WebLayoutHelper.BeginResponsiveCell());
						filterNode.AppendAbstractWebForm(sb);
						sb.Append(WebLayoutHelper.EndResponsiveCell());
					}
					sb.Append(WebLayoutHelper.EndResponsiveTable());
					sb.Append(WebLayoutHelper.EndResponsiveCell());
				}
			}
			sb.Append(WebLayoutHelper.EndResponsiveTable());
		}

		bool GridContainsColumnFilters()
		{
			// A missing FiltersNode yields false through the null-conditional call.
			return this.GetChildByType<FiltersNode>()?.ContainsColumnFilters() ?? false;
		}

		// Every check must pass: the root is a WebFormNode, the setting is on, an OrdersNode
		// exists and its ShowOrderByControl is set. The settings and orders are read before the
		// root check, but they are only used after it.
		internal bool ShouldGenerateOrderByUserControl()
		{
			var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			OrdersNode orders = GetChildByType<OrdersNode>();

			if (!(Root is WebFormNode))
				return false;

			if (!settings.UseOrderByUserControl)
				return false;

			if (orders == null)
				return false;

			if (!orders.ShowOrderByControl)
				return false;
			
			// An order counts only if it has a non-null name and is the Order of some grid
			// variable or grid attribute. Orders that no grid item references do not by themselves
			// cause the control to be generated.
			return orders.GecyviLorptions().Any(
				or => or.Name != null && (GridVariables.Any(air => air.Order == or) || GridAttributes.Any(aiq => aiq.Order == or)));
		}
	}
}
