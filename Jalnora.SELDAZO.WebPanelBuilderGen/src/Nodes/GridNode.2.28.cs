/*
 * Builds the web form markup for a grid node in the panel generator. GetGridAbstractWebForm
 * gathers grid properties from the designer settings and the node's own flags. It then writes the
 * grid, an optional selection column and the columns rendered by the child columns node. When a
 * select-all checkbox, an order-by control, totals or column filters are needed, it wraps
 * everything in a one-row responsive table, giving each extra its own cell. The same four-part
 * condition opens and closes that wrapper, so the begin and end tags stay paired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each name pattern embeds {InternalName}, so the generated variables, controls and events
	// such as GridOrders_{InternalName} carry this grid node's internal name.
	[VariableDefAttribute("GridTotal", VariableVisibilityType_Enum.Public, "GridTotal_{InternalName}", true)]
	[NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible=true, InternalNameDescription="Name", CaptionProperties="InternalName", ManagesChildrenSet=true)]
	[VariableDefAttribute("GridTotals", VariableVisibilityType_Enum.Public, "GridTotals_{InternalName}", true)]
	[VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	[ControlDefAttribute("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
	[VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns_{InternalName}", true)]
	[VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn_{InternalName}", true)]
	[VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
	[ControlDefAttribute("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
	[MethodDefAttribute("HideShowColumns", MethodType_Enum.Call, MethodVisibilityType_Enum.PrivateStatic, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.Call, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateStatic, "{InternalName}.OnLineActivate", true)]
	[MethodDefAttribute("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateStatic, "'E_SelectColumns({InternalName})'", true)]
	[MethodDefAttribute("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateStatic, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDefAttribute("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}", false)]
	[ControlDefAttribute("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "GridTotalsUC_{InternalName}", false)]
	[ControlDefAttribute("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "GridFiltersUC_{InternalName}", false)]
	[MethodDefAttribute("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateStatic, "'Export_{InternalName}'", true)]
	[MethodDefAttribute("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	[ControlDefAttribute("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BSelectColumns{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		// Returns true whenever the base class already requires grid settings. Otherwise the
		// node's runtime column selection value decides, but only when the designer allows runtime
		// column selection and the top web form uses a server-side grid.
		public override bool ShouldGenerateGridSettings()
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

			if (base.ShouldGenerateGridSettings())
				return true;

			// The settings flag is tested first, so GetTopParent is only reached when runtime
			// column selection is enabled.
			if (settings.AllowRuntimeColumnSelection && (GetTopParent<WebFormNode>().GridRadio == WebFormGenerators_Enum.ServerSideGrid))
				return GetAllowRuntimeColumnSelectionValue();

			return false;
		}

		// Returns the grid markup as one string, built in document order, so the begin and end
		// calls on WebLayoutHelper must stay balanced.
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

			// The capacity of 2 is only a starting size; the dictionary grows as more properties
			// are added below.
			Dictionary<string, object> dynParams2 = new Dictionary<string, object>(2);
			// Row selection takes precedence over the sort settings and always turns Sortable off.
			// With no row selection, runtime sorting also turns it off; only otherwise does the
			// designer's GridSortable value apply.
			if (ShouldIncludeRowSelection())
			{
				dynParams2.Add("Sortable", false);
				dynParams2.Add("BackStyle", 3);
			}
			else if (settings.AllowRuntimeSort)
				dynParams2.Add("Sortable", false);
			else
				dynParams2.Add("Sortable", settings.GridSortable);

			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, dynParams2);
			dynParams2.Add("AllowSelection", AllowSelection);

			if (GridType == GridType_Enum.SDTGrid)
				dynParams2.Add("collection", GetSDTCollection());

			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
				dynParams2.Add("ControlBaseTable", BaseTrn.GetBaseTable(Part.Model));

			dynParams2.Add("MaxRows", maxRows);

			// Multiple-selection drag and drop forces both flags on. Otherwise each flag is added
			// only when set, so an unset flag leaves its key absent rather than false.
			// Dictionary.Add throws on a repeated key, so each key may be added at most once.
			if (HasMultipleSelectionDragAndDrop())
			{
				dynParams2.Add("AllowDrag", true);
				dynParams2.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
					dynParams2.Add("AllowDrag", true);
				if (AllowDrop)
					dynParams2.Add("AllowDrop", true);
			}

			StringBuilder sb = new StringBuilder();
			string gridClass = GridClass.ToString();

			// For example, a GridClass of "Grid" becomes "Grid_AllowSelection Grid".
			if (AllowSelection)
				gridClass = "Grid_AllowSelection " + gridClass;

			// Opens the wrapper table, its single row and a first cell. When select-all applies,
			// the checkbox fills that first cell and a fresh cell is opened for the grid.
			if (ShouldIncludeSelectAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters())
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(GetControlName("TableGridContainer"), settings.GridContainerClass));
				sb.Append(WebLayoutHelper.BeginRow());
				sb.Append(WebLayoutHelper.BeginCell());

				if (ShouldIncludeSelectAll())
				{
					Dictionary<string, object> dynControlParams1 = new Dictionary<string, object>();
					dynControlParams1["labelPosition"] = "None";
					sb.Append(WebLayoutHelper.Variable(GetVariableName("CheckAll"), settings.SelectionColumnDefaultControl, "", null, dynControlParams1));
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());
				}
			}

			sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlName("Grid"), gridClass, conditions, orders, dynParams2));

			// The selection checkbox column is written inside the grid before the child columns,
			// so it renders as the first column.
			if (ShouldIncludeRowSelection())
			{
				Dictionary<string, object> dynColParams = new Dictionary<string, object>();
				dynColParams["ColAutoResize"] = false;
				dynColParams["ColWidth"] = 20;
				dynColParams["Height"] = 17;
				dynColParams["ColVisible"] = true;
				dynColParams["ColumnClass"] = settings.SelectionColumnClass;
				sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, dynColParams));
			}

			sb.Append(GetChildByType<GridColumnsNode>().Render(webFormPart));
			sb.Append(WebLayoutHelper.EndSimpleGrid());

			// Each extra control closes the previous cell and opens its own, and the final EndCell
			// closes whichever cell was opened last.
			if (ShouldIncludeSelectAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters())
			{
				if (ShouldGenerateOrderByUserControl())
				{
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());

					Dictionary<string, object> orderDynParams = new Dictionary<string, object>();
					// The values are variable references, written with a leading ampersand in
					// front of the generated variable names.
					orderDynParams["GridOrders"] = "&" + GetVariableName("GridOrders");
					orderDynParams["SelectedOrderBy"] = "&" + GetVariableName("SelectedOrderBy");
					sb.Append(WebLayoutHelper.UserControl(Part.Model, GetControlName("OrderByUC"), "K2BOrderBy", orderDynParams));
				}

				if (GridContainsAggregations())
				{
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());

					Dictionary<string, object> totalsUCDynParams = new Dictionary<string, object>();
					totalsUCDynParams["GridTotals"] = "&" + GetVariableName("GridTotals");
					sb.Append(WebLayoutHelper.UserControl(Part.Model, GetControlName("GridTotalsUC"), "K2BGridTotals", totalsUCDynParams));
				}

				if (GridContainsColumnFilters())
				{
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());
					AppendColumnFilterSections(sb);
				}

				sb.Append(WebLayoutHelper.EndCell());
				sb.Append(WebLayoutHelper.EndRow());
				sb.Append(WebLayoutHelper.EndResponsiveTable());
			}

			return sb.ToString();
		}

		// True only when a filters child node exists and has at least one filter for the given
		// column.
		internal bool ColumnFiltersExistForColumn(IGridItem item)
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			return filtersNode != null && !filtersNode.GetColumnFiltersForColumn(item).IsEmpty();
		}

		// Writes an outer table whose first row holds the filters user control, bound to the
		// GridColumns variable. It then adds one row per grid item that has filters, each holding
		// a nested table named after the item's FQName with one row per filter. filtersNode is not
		// null-checked here; the only caller reaches this after GridContainsColumnFilters returned
		// true, which requires the child to exist.
		private void AppendColumnFilterSections(StringBuilder sb)
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();

			sb.Append(WebLayoutHelper.BeginTable(GetControlName("ColumnFilterSections"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());

			Dictionary<string, object> dynParams2 = new Dictionary<string, object>();

			dynParams2["GridColumns"] = "&" + GetVariableName("GridColumns");

			sb.Append(WebLayoutHelper.UserControl(Part.Model, GetControlName("GridFiltersUC"), "K2BGridFilters", dynParams2));
			sb.Append(WebLayoutHelper.EndTableRow());

			foreach (IGridItem item in GridItems)
			{
				IEnumerable<VariableNode> filters = filtersNode.GetColumnFiltersForColumn(item);
				if (!filters.IsEmpty())
				{
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTable(item.FQName, "K2BT_GridColumnFilterSection"));
					foreach (VariableNode filter in filters)
					{
						sb.Append(WebLayoutHelper.BeginTableRow());
						filter.RenderFilter(sb);
						sb.Append(WebLayoutHelper.EndTableRow());
					}
					sb.Append(WebLayoutHelper.EndTable());
					sb.Append(WebLayoutHelper.EndTableRow());
				}
			}
			sb.Append(WebLayoutHelper.EndTable());
		}

		// Yields false when the node has no filters child.
		private bool GridContainsColumnFilters() => GetChildByType<FiltersNode>()?.ContainsColumnFilters() ?? false;

		// Requires every condition: the top web form supports the order-by control, runtime
		// sorting is allowed, an orders child exists and has order options. At least one of
		// GecyviLorptions must also have an expression that mentions the name of a grid attribute
		// or grid variable.
		internal bool ShouldGenerateOrderByUserControl()
		{
			var settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			var orders = GetChildByType<OrdersNode>();
			return GetTopParent<WebFormNode>().SupportsOrderByControl
				&& settings.AllowRuntimeSort
				&& !(orders is null)
				&& orders.HasOrderOptions
				&& orders.GecyviLorptions()
						.Any(or => or.Expression != null
							&& (GridAttributes.Any(a => or.Expression.Contains(a.Node.Name))
								|| GridVariables.Any(v => or.Expression.Contains(v.Node.Name))));
		}
	}
}
