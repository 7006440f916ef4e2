/*
 * Builds the abstract web form markup for a grid node, and declares through class attributes the
 * variables, events, subroutines and controls it owns, each named from the node's InternalName.
 * GetGridAbstractWebForm first gathers grid properties from the designer settings and the node's
 * flags, then emits the grid and its columns. When multiple selection, an order-by control, totals
 * or column filters apply, it wraps the grid in a one-row container table with one cell per extra
 * section. The checks that open this container are repeated to close it, so they must give the
 * same answer within one call. Column filter sections come from the FiltersNode child, one per
 * grid item that has filters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Runtime.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each name template embeds {InternalName}, so the generated names follow this grid's internal
	// name.
	[ControlDef("GridFiltersUC", ControlType_Enum.SDPanel, ControlVisibilityType_Enum.ModifiableByUser, "GridFiltersUC_{InternalName}", false)]

	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.CurrentForm, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.CurrentForm, "GridTotal_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.CurrentForm, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.CurrentForm, "GridColumns_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.CurrentForm, "GridColumn_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.CurrentForm, "GridTotals_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.CurrentForm, "'" + "Export_{InternalName}" + "'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.CurrentFormControls, "'" + "ToggleContentView_{InternalName}" + "'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.CurrentForm, "'" + "E_SelectColumns({InternalName})" + "'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.CurrentForm, "OrderByUC_{InternalName}.OrderByChanged", true)]

	[ControlDef("GridTotalsUC", ControlType_Enum.SDPanel, ControlVisibilityType_Enum.ModifiableByUser, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.SDPanel, ControlVisibilityType_Enum.ModifiableByUser, "ColumnFilterSections_{InternalName}", false)]

	// Controles de sort (ordenado por tal columna)
	[ControlDef("SelectColumns", ControlType_Enum.SDPanel, ControlVisibilityType_Enum.ModifiableByUser, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.SDPanel, ControlVisibilityType_Enum.ModifiableByUser, "OrderByUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.CurrentForm, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.CurrentForm, "GridOrder_{InternalName}", true)]

	[ControlDef("ExportControl", ControlType_Enum.SDPanel, ControlVisibilityType_Enum.ModifiableByUser, "Export_{InternalName}", false)]

	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.HiddenFromUser, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.CurrentForm, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.CurrentForm, "GridOrders_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.CurrentForm, "{InternalName}.OnLineActivate", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Returns the whole grid markup as one string, built by appending WebLayoutHelper
		// fragments in order.
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// The explicit cast throws InvalidCastException if Part is not a FormDesignerPart.
			WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

			Dictionary<string, object> properties = new Dictionary<string, object>(2);

			// Row selection forces Sortable to false, whatever the settings say.
			if (ShouldIncludeRowSelection())
			{
				properties.Add("Sortable", false);
				properties.Add("BackStyle", 3);
			}
			else
			{
				// The setting alone decides this, not ShouldGenerateOrderByUserControl. With
				// UseOrderByUserControl true and SortableGrids true, Sortable is false even on a
				// non-responsive form where no order-by control is emitted.
				properties.Add("Sortable", (settings.UseOrderByUserControl) ? false : settings.SortableGrids);
			}

			properties.Add("AllowSelection", AllowSelection);

			if (GridType == GridType_Enum.SDTGrid)
			{
				properties.Add("collection", GetSDTCollection());
			}

			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				properties.Add("ControlBaseTable", WebLayoutHelper.GetControlBaseTable(BaseTrn, Part.Model));
			}

			properties.Add("MaxRows", maxRows);

			// Dictionary.Add throws on a duplicate key, so each branch adds AllowDrag and
			// AllowDrop at most once. Multiple-selection drag and drop turns both on; otherwise
			// each flag is added only when set.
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

			string gridClass = GridClass.ToString();
			// The class is prefixed, not replaced: a GridClass of "Grid" becomes
			// "Grid_AllowSelection Grid".
			if (AllowSelection)
			{
				gridClass = "Grid_AllowSelection " + gridClass;
			}

			// These four conditions must match the negated check before the early return below;
			// otherwise the table, row and cell opened here would be left unclosed.
			if (IsMultipleSelection || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters())
			{
				sb.Append(WebLayoutHelper.BeginTable(GetControlName("TableGridContainer"), settings.GridContainerClass));
				sb.Append(WebLayoutHelper.BeginRow());
				sb.Append(WebLayoutHelper.BeginCell());

				// The check-all variable gets its own cell, with its label hidden, ahead of the
				// cell that holds the grid.
				if (IsMultipleSelection)
				{
					Dictionary<string, object> containerAttributes = new Dictionary<string, object>();
					containerAttributes["labelPosition"] = "None";
					sb.Append(WebLayoutHelper.Variable(GetGridVarName("CheckAll"), settings.CheckAllClass, "", null, containerAttributes));
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());
				}
			}

			sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlName("Grid"), gridClass, conditions, orders, properties));

			// The selection checkbox column is appended before the user columns, so it comes first
			// in the grid.
			if (ShouldIncludeRowSelection())
			{
				Dictionary<string, object> columnAttributes = new Dictionary<string, object>
				{
					["ColAutoResize"] = false,
					["ColWidth"] = 20,
					["Height"] = 17,
					["ColVisible"] = true,
					["ColumnClass"] = settings.SelectionColumnClass
				};
				sb.Append(WebLayoutHelper.SimpleGridVariable(GetGridVarName("ItemSelected"), "CheckBoxInGrid", "", null, columnAttributes));
			}

			sb.Append(GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));
			sb.Append(WebLayoutHelper.EndSimpleGrid());

			// Without a container the markup ends at the grid; nothing opened at the container
			// step needs closing.
			if (!IsMultipleSelection && !ShouldGenerateOrderByUserControl() && !GridContainsAggregations() && !GridContainsColumnFilters())
			{
				return sb.ToString();
			}

			// Each optional section closes the current cell and opens a new one. With all options
			// on, the cells run check-all, grid, order-by, totals, filters.
			if (ShouldGenerateOrderByUserControl())
			{
				sb.Append(WebLayoutHelper.EndCell());
				sb.Append(WebLayoutHelper.BeginCell());
				Dictionary<string, object> orderByProperties = new Dictionary<string, object>();
				// The "&" prefix binds the user control property to the named grid variable rather
				// than to a literal value.
				orderByProperties["GridOrders"] = "&" + GetGridVarName("GridOrders");
				orderByProperties["SelectedOrderBy"] = "&" + GetGridVarName("SelectedOrderBy");
				sb.Append(WebLayoutHelper.UserControl(Part.Model, GetControlName("OrderByUC"), "K2BOrderBy", orderByProperties));
			}

			if (GridContainsAggregations())
			{
				sb.Append(WebLayoutHelper.EndCell());
				sb.Append(WebLayoutHelper.BeginCell());
				Dictionary<string, object> totalsProperties = new Dictionary<string, object>();
				totalsProperties["GridTotals"] = "&" + GetGridVarName("GridTotals");
				sb.Append(WebLayoutHelper.UserControl(Part.Model, GetControlName("GridTotalsUC"), "K2BGridTotals", totalsProperties));
			}

			if (GridContainsColumnFilters())
			{
				sb.Append(WebLayoutHelper.EndCell());
				sb.Append(WebLayoutHelper.BeginCell());
				AppendColumnFilterSections(sb);
			}

			// Closes the last cell plus the row and table opened at the container step.
			sb.Append(WebLayoutHelper.EndCell());
			sb.Append(WebLayoutHelper.EndRow());
			sb.Append(WebLayoutHelper.EndTable());

			return sb.ToString();
		}

		// A missing FiltersNode gives null, and null == false is false, so the result is true only
		// when the child exists and has filters for this item.
		internal bool ColumnFiltersExistForColumn(IGridItem item)
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			return filtersNode?.GetColumnFiltersForColumn(item).IsEmpty() == false;
		}

		// Called only after GridContainsColumnFilters returned true, which requires a FiltersNode
		// child, so filtersNode is not null-checked here.
		private void AppendColumnFilterSections(StringBuilder sb)
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			// The outer section holds a first cell with the K2BGridFilters control bound to
			// GridColumns, then one nested section per filtered column.
			sb.Append(ColumnFiltersDivLayoutHelper.ColumnFilterSection(GetControlName("ColumnFilterSections"), null));
			sb.Append(WebLayoutHelper.BeginGridCell());
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties["GridColumns"] = "&" + GetGridVarName("GridColumns");
			sb.Append(WebLayoutHelper.UserControl(Part.Model, GetControlName("GridFiltersUC"), "K2BGridFilters", properties));
			sb.Append(WebLayoutHelper.EndGridCell());
			foreach (IGridItem item in this.GridItems)
			{
				var columnFilterNodes = filtersNode.GetColumnFiltersForColumn(item);
				// Items without column filters get no section at all. A filtered item gets a
				// section keyed by its ID, with each filter variable in its own cell.
				if (!columnFilterNodes.IsEmpty())
				{
					sb.Append(WebLayoutHelper.BeginGridCell());
					sb.Append(ColumnFiltersDivLayoutHelper.ColumnFilterSection(item.GetID(), "K2BT_GridColumnFilterSection"));
					foreach (VariableNode filterNode in columnFilterNodes)
					{
						sb.Append(WebLayoutHelper.BeginGridCell());
						filterNode.AppendWebFormCode(sb);
						sb.Append(WebLayoutHelper.EndGridCell());
					}
					sb.Append(ColumnFiltersDivLayoutHelper.EndColumnFilterSection());
					sb.Append(WebLayoutHelper.EndGridCell());
				}
			}
			// Closes the outer section opened at the start of this method.
			sb.Append(ColumnFiltersDivLayoutHelper.EndColumnFilterSection());
		}

		// A missing FiltersNode counts as having no column filters.
		private bool GridContainsColumnFilters() => GetChildByType<FiltersNode>()?.ContainsColumnFilters() == true;


		// True only on a responsive WebFormNode with the order-by control enabled and an
		// OrdersNode that has orders, and only if at least one order option maps onto a grid
		// column.
		internal bool ShouldGenerateOrderByUserControl()
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			OrdersNode ordersNode = GetChildByType<OrdersNode>();

			WebFormNode webFormNode = Part.RootNode as WebFormNode;
			// Any failed precondition returns false before the order options are inspected.
			if (webFormNode == null || !webFormNode.IsResponsive || !settings.UseOrderByUserControl || ordersNode == null || !ordersNode.HasOrders)
			{
				return false;
			}

			// Order options with no DataItemAttribute never count.
			bool orderOptionsContainsNoAggregatedFunction = System.Linq.Enumerable.Any(ordersNode.GecyviLorptions(), or =>
			{
				if (or.DataItemAttribute == null)
				{
					return false;
				}

				// An option counts when its attribute's base id matches a grid attribute's
				// KBObjectId. A null base from GetAttributeBasedOn yields a null Guid, which
				// matches no grid variable.
				return System.Linq.Enumerable.Any(GridAttributes, gai => gai.VariableNode.KBObjectId == or.DataItemAttribute.AttributeBasedOn.ToGuid())
					|| System.Linq.Enumerable.Any(GridVariables, vn => vn.VariableNode.KBObjectId == or.DataItemAttribute.GetAttributeBasedOn()?.ToGuid());
			});

			return orderOptionsContainsNoAggregatedFunction;
		}
	}
}
