/*
 * Builds the abstract web form markup for a grid node and the code for its start event.
 * GetGridAbstractWebForm gathers grid properties from the designer settings and the node's own
 * flags. It can wrap the grid in a one-row container table, whose cells hold a check-all variable,
 * the grid itself, an order-by user control, a totals user control and column filter sections. The
 * helper predicates decide which of these extras appear by reading the child FiltersNode and
 * OrdersNode. The grid columns are taken from the GridColumnsNode child.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Common.Collections;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Policies;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every event, control and variable name below contains the {InternalName} placeholder, which
	// ties it to the InternalName value this node exposes.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Export_{InternalName}'")]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, @"'ToggleContentView_{InternalName}'")]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_SelectColumns({InternalName})'")]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "OrderByUC_{InternalName}.OrderByChanged")]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "GridFiltersUC_{InternalName}")]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "GridTotalsUC_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}")]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BSelectColumns{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "Export_{InternalName}")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Public, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Public, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "{InternalName}.OnLineActivate")]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Static, "'U_OnLineActivate({InternalName})'")]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_HideShowColumns({InternalName})'")]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// The result is one string with the container table, when needed, wrapped around the grid.
		// Cells are emitted in a fixed order: check-all, grid, order-by, totals, column filters.
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			Dictionary<string, object> gridProperties = new Dictionary<string, object>();

			// Row selection takes precedence: it turns sorting off and sets BackStyle to 3.
			// Responsive mode also turns sorting off. Only in the remaining case does
			// AllowGridSorting from the settings decide.
			if (ShouldIncludeRowSelection())
			{
				gridProperties.Add("Sortable", false);
				gridProperties.Add("BackStyle", 3);
			}
			else if (settings.UseResponsiveMode)
				gridProperties.Add("Sortable", false);
			else
				gridProperties.Add("Sortable", settings.AllowGridSorting);

			gridProperties.Add("AllowSelection", AllowSelection);

			if (GridType == GridType_Enum.SDTGrid)
				gridProperties.Add("collection", GetSDTCollection());

			// ControlBaseTable is added only when a base transaction exists and the grid type is
			// WithBaseTable. An SDT grid gets a collection instead.
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
				gridProperties.Add("ControlBaseTable", BaseTrn.GetBaseTableName(KbModel));

			gridProperties.Add("MaxRows", maxRows);

			// Multiple-selection drag and drop forces both AllowDrag and AllowDrop on. Otherwise
			// each is added only when its own flag is set, and a false flag adds no key.
			if (HasMultipleSelectionDragAndDrop())
			{
				gridProperties.Add("AllowDrag", true);
				gridProperties.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
					gridProperties.Add("AllowDrag", true);
				if (AllowDrop)
					gridProperties.Add("AllowDrop", true);
			}

			StringBuilder sb = new StringBuilder();
			string gridClass = GetGridClass().ToString();
			// The selection class is put in front of the existing class. For example, a grid class
			// "GridA" becomes "Grid_AllowSelection GridA".
			if (AllowSelection)
				gridClass = string.Concat("Grid_AllowSelection ", gridClass);

			// The container is used if any one of the four extras is present. The same predicates
			// are called again below to fill the cells, so their answers must not change during
			// this call.
			bool useGridContainer = ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters();
			if (useGridContainer)
			{
				sb.Append(WebLayoutHelper.BeginTable(this.GetEventClientId("TableGridContainer"), settings.GridContainerTableClass));
				sb.Append(WebLayoutHelper.BeginRow());
				sb.Append(WebLayoutHelper.BeginCell());
				// The check-all variable gets its own first cell. A fresh cell is then opened so
				// the grid sits in the second cell.
				if (ShouldIncludeCheckAll())
				{
					Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
					checkAllProperties["labelPosition"] = "None";
					sb.Append(WebLayoutHelper.Variable(this.ToVariable("CheckAll"), settings.CheckAllClass, "", null, checkAllProperties));
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());
				}
			}

			sb.Append(WebLayoutHelper.BeginSimpleGrid(this.GetEventClientId("Grid"), gridClass, conditions, orders, gridProperties));
			// The selection checkbox column is emitted before the columns from GridColumnsNode, so
			// it is the first column. Its width is fixed at 20 and it does not auto-resize.
			if (ShouldIncludeRowSelection())
			{
				Dictionary<string, object> selectionColumnProperties = new Dictionary<string, object>();
				selectionColumnProperties["ColAutoResize"] = false;
				selectionColumnProperties["ColWidth"] = 20;
				selectionColumnProperties["Height"] = 17;
				selectionColumnProperties["ColVisible"] = true;
				selectionColumnProperties["ColumnClass"] = settings.SelectionColumnClass;
				sb.Append(WebLayoutHelper.SimpleGridVariable(this.ToVariable("ItemSelected"), "CheckBoxInGrid", "", null, selectionColumnProperties));
			}
			sb.Append(GetChildByType<GridColumnsNode>().GetWebForm(webFormPart));
			sb.Append(WebLayoutHelper.EndSimpleGrid());

			// Each extra closes the cell currently open and opens its own. The final EndCell
			// closes whichever cell was opened last, whether the grid's or an extra's.
			if (useGridContainer)
			{
				if (ShouldGenerateOrderByUserControl())
				{
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());
					Dictionary<string, object> gridOrderByProperties = new Dictionary<string, object>();
					// The "&" prefix turns each generated name into a variable reference. For an
					// internal name "Orders", this gives "&" followed by the result of
					// ToVariable("GridOrders").
					gridOrderByProperties["GridOrders"] = string.Concat("&", this.ToVariable("GridOrders"));
					gridOrderByProperties["SelectedOrderBy"] = string.Concat("&", this.ToVariable("SelectedOrderBy"));
					sb.Append(WebLayoutHelper.UserControl(KbModel, this.GetEventClientId("OrderByUC"), "K2BOrderBy", gridOrderByProperties));
				}
				if (GridContainsAggregations())
				{
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());
					Dictionary<string, object> gridTotalsProperties = new Dictionary<string, object>();
					gridTotalsProperties["GridTotals"] = string.Concat("&", this.ToVariable("GridTotals"));
					sb.Append(WebLayoutHelper.UserControl(KbModel, this.GetEventClientId("GridTotalsUC"), "K2BGridTotals", gridTotalsProperties));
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

		// Returns false when the grid has no FiltersNode child. Otherwise it returns true only
		// when at least one filter targets the given item.
		internal bool ColumnFiltersExistForColumn(IGridItem item)
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			if (filtersNode == null)
				return false;
			return !filtersNode.GetColumnFiltersForColumn(item).IsEmpty();
		}

		// This reads FiltersNode without a null check. It is reached only after
		// GridContainsColumnFilters returned true, and that requires a FiltersNode to exist.
		private void AppendColumnFilterSections(StringBuilder sb)
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();

			// The outer div gets the ColumnFilterSections client id. It holds the K2BGridFilters
			// control row, then one section per filtered column.
			sb.Append(WebLayoutHelper.BeginDiv(this.GetEventClientId("ColumnFilterSections"), null));
			sb.Append(WebLayoutHelper.BeginRowCell());
			Dictionary<string, object> gridColumnFilterUCProperties = new Dictionary<string, object>();
			gridColumnFilterUCProperties["GridColumns"] = string.Concat("&", this.ToVariable("GridColumns"));
			sb.Append(WebLayoutHelper.UserControl(KbModel, this.GetEventClientId("GridFiltersUC"), "K2BGridFilters", gridColumnFilterUCProperties));
			sb.Append(WebLayoutHelper.EndRowCell());
			// Grid items that have no column filters produce no markup. Each item that does have
			// filters gets a div named after the item's Name property, with one row cell per
			// filter.
			foreach (IGridItem item in GridItems)
			{
				IEnumerable<VariableNode> filtersForColumn = filtersNode.GetColumnFiltersForColumn(item);
				if (!filtersForColumn.IsEmpty())
				{
					sb.Append(WebLayoutHelper.BeginRowCell());
					sb.Append(WebLayoutHelper.BeginDiv(item.GetPropertyValue<string>("Name"), "K2BT_GridColumnFilterSection"));
					foreach (VariableNode filter in filtersForColumn)
					{
						sb.Append(WebLayoutHelper.BeginRowCell());
						filter.AppendColumnFilterSection(sb);
						sb.Append(WebLayoutHelper.EndRowCell());
					}

					sb.Append(WebLayoutHelper.EndDiv());
					sb.Append(WebLayoutHelper.EndRowCell());
				}
			}
			sb.Append(WebLayoutHelper.EndDiv());
		}

		// Returns false when there is no FiltersNode child, because the null-conditional result
		// falls back to false.
		private bool GridContainsColumnFilters()
		{
			return GetChildByType<FiltersNode>()?.ContainsColumnFilters() ?? false;
		}

		// Returns true only when the root node is a WebFormNode, responsive mode is on, an
		// OrdersNode allows user order selection, and at least one order option has no condition.
		// That option's data item must also match a grid attribute or a grid variable; an option
		// that refers to a data item not shown in the grid does not count.
		internal bool ShouldGenerateOrderByUserControl()
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			OrdersNode ordersNode = GetChildByType<OrdersNode>();
			if (Part.RootNode is WebFormNode && settings.UseResponsiveMode)
			{
				if (ordersNode != null && ordersNode.AllowUserOrderSelection)
					return ordersNode.GecyviLorptions().Any(or => or.Condition == null && (GridAttributes.Any(a => a.DataItemPropertyValue == or.DataItemPropertyValue) || GridVariables.Any(v => v.DataItemPropertyValue == or.DataItemPropertyValue)));
			}
			return false;
		}

		// The base start-event code is appended first, then the show-delete code, then the
		// order-by control initialization, so this is the order they appear in the generated
		// event.
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			base.AppendGridStartEventCode(sb);
			ControlCodeGenerator.AppendGridShowDelete(sb);
			AppendOrderByUCInitializationCode(sb);
		}
	}
}
