/*
 * Produces the abstract web form markup for a grid node as one string. GetGridAbstractWebForm
 * collects the grid's properties from panel settings and node state, then emits the grid and its
 * column markup. When any extra control is needed, it wraps the grid in a one-row container table
 * and places each control in its own cell. The column filter helpers read the FiltersNode child;
 * AppendColumnFilterSections runs only after GridContainsColumnFilters has confirmed that child
 * exists.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Definitions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Interfaces;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System.Collections.Generic;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every method, variable and control name template below contains {InternalName}, so the
	// generated names depend on this node's InternalName.
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Subroutine, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Subroutine, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.StandardSubroutines, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Subroutine, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Subroutine, "'Export_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Subroutine, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Subroutine, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ToggleContentView_{InternalName}'", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Subroutine, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Subroutine, "GridColumns_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Subroutine, "GridColumn_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Subroutine, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Subroutine, "GridTotal_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Subroutine, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Subroutine, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Subroutine, "GridOrders_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Subroutine, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Subroutine, "ExcelFileName_{InternalName}", true)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Subroutine, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Subroutine, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Subroutine, "OrderByUC_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Subroutine, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Subroutine, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Subroutine, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Subroutine, "Export_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Subroutine, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Subroutine, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Subroutine, "ColumnFilterSections_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{

		// Builds the property dictionary first and then the markup, because BeginSimpleGrid needs
		// the finished dictionary. The same has-container test decides both the opening and the
		// closing of the table, which keeps the emitted tags balanced. orders and conditions are
		// passed straight to BeginSimpleGrid, and maxRows becomes the MaxRows property.
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			WebPanelDesignerSettings properties = Part.GetSettingsProperties<WebPanelDesignerSettings>();

			// The capacity of 2 is only an initial size; the dictionary grows as the later steps
			// add entries.
			Dictionary<string, object> gridProperties = new Dictionary<string, object>(2);

			// Row selection takes priority over the DisableSorting setting: it turns sorting off
			// and also sets BackStyle. Only when neither applies is the Sortable setting used as
			// configured.
			if (ShouldIncludeRowSelection())
			{
				gridProperties.Add("Sortable", false);
				gridProperties.Add("BackStyle", 3);
			}
			else if (properties.DisableSorting)
			{
				gridProperties.Add("Sortable", false);
			}
			else
			{
				gridProperties.Add("Sortable", properties.Sortable);
			}

			// The helper adds the paging-mode entries to the same dictionary, ahead of the
			// selection, collection and row-limit entries added below.
			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, gridProperties);

			gridProperties.Add("AllowSelection", AllowSelection);

			// Only SDT grids get a collection entry, and it is filled from GetSDTCollection.
			if (GridType == GridType_Enum.SDTGrid)
				gridProperties.Add("collection", GetSDTCollection());

			// ControlBaseTable is written only when a base transaction exists and the grid type is
			// WithBaseTable. A base-table grid with a null BaseTrn gets no entry.
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
				gridProperties.Add("ControlBaseTable", BaseTrn.GetSqlTable(Part.Model));

			gridProperties.Add("MaxRows", maxRows);

			// Multiple-selection drag and drop enables both dragging and dropping. Otherwise each
			// flag is added only when its own property is true, so a false flag leaves its key
			// absent instead of writing false.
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
			// For example, if GetGridClass gives "X", a grid that allows selection uses the class
			// "Grid_AllowSelection X".
			if (AllowSelection)
				gridClass = "Grid_AllowSelection " + gridClass;

			// A container table is emitted when at least one of the six features is present. For
			// example, a grid whose only extra is aggregations still gets the table, with the grid
			// in one cell and the totals control in the next.
			bool hasGridContainer = ShouldIncludeSelectAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters() || ContainsOverflowActionMenu() || ContainsActionGroups();

			if (hasGridContainer)
			{
				// Opens the table, a single row and its first cell. The grid itself, and any
				// controls after it, go into cells of this one row.
				sb.AppendLine(WebLayoutHelper.BeginTable(GetControlName("TableGridContainer"), properties.GridContainerClass));
				sb.AppendLine(WebLayoutHelper.BeginRow());
				sb.AppendLine(WebLayoutHelper.BeginCell());

				// The select-all checkbox takes the first cell, with its label hidden. That cell
				// is then closed and a new one opened, so the grid sits in the second cell.
				if (ShouldIncludeSelectAll())
				{
					Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
					checkAllProperties["labelPosition"] = "None";

					sb.AppendLine(WebLayoutHelper.Variable(GetVariableName("CheckAll"), properties.VariableChecked, "", null, checkAllProperties));
					sb.AppendLine(WebLayoutHelper.EndCell());
					sb.AppendLine(WebLayoutHelper.BeginCell());
				}
			}

			sb.AppendLine(WebLayoutHelper.BeginSimpleGrid(GetControlName("Grid"), gridClass, conditions, orders, gridProperties));

			// The selection checkbox is emitted before the column markup, so it becomes the first
			// grid column, at a fixed 20 wide and 17 high with auto-resize off.
			if (ShouldIncludeRowSelection())
			{
				Dictionary<string, object> itemSelectedProperties = new Dictionary<string, object>();
				itemSelectedProperties["ColAutoResize"] = false;
				itemSelectedProperties["ColWidth"] = 20;
				itemSelectedProperties["Height"] = 17;
				itemSelectedProperties["ColVisible"] = true;
				itemSelectedProperties["ColumnClass"] = properties.ColumnClass;

				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, itemSelectedProperties));
			}

			// The result is dereferenced without a null check, so a GridColumnsNode child is
			// required here.
			GridColumnsNode gridColumnsNode = GetChildByType<GridColumnsNode>();

			sb.AppendLine(gridColumnsNode.GetAbstractWebForm(webFormPart));
			sb.AppendLine(WebLayoutHelper.EndSimpleGrid());

			// Each trailing control closes the current cell and opens a new one, giving it its own
			// cell. They follow the grid in a fixed order: order-by, totals, column filters,
			// overflow menu.
			if (hasGridContainer)
			{
				if (ShouldGenerateOrderByUserControl())
				{
					sb.AppendLine(WebLayoutHelper.EndCell());
					sb.AppendLine(WebLayoutHelper.BeginCell());

					Dictionary<string, object> orderByProperties = new Dictionary<string, object>();
					// The "&" prefix makes each user control property point to the named variable
					// rather than hold a literal value.
					orderByProperties["GridOrders"] = "&" + GetVariableName("GridOrders");
					orderByProperties["SelectedOrderBy"] = "&" + GetVariableName("SelectedOrderBy");

					sb.AppendLine(WebLayoutHelper.UserControl(Part.Model, GetControlName("OrderByUC"), "K2BOrderBy", orderByProperties));
				}

				if (GridContainsAggregations())
				{
					sb.AppendLine(WebLayoutHelper.EndCell());
					sb.AppendLine(WebLayoutHelper.BeginCell());

					Dictionary<string, object> gridTotalsProperties = new Dictionary<string, object>();
					gridTotalsProperties["GridTotals"] = "&" + GetVariableName("GridTotals");

					sb.AppendLine(WebLayoutHelper.UserControl(Part.Model, GetControlName("GridTotalsUC"), "K2BGridTotals", gridTotalsProperties));
				}

				if (GridContainsColumnFilters())
				{
					sb.AppendLine(WebLayoutHelper.EndCell());
					sb.AppendLine(WebLayoutHelper.BeginCell());

					#region ColumnFilters

					AppendColumnFilterSections(sb);
					#endregion
				}

				if (ContainsOverflowActionMenu() || ContainsActionGroups())
				{
					sb.AppendLine(WebLayoutHelper.EndCell());
					sb.AppendLine(WebLayoutHelper.BeginCell());

					Dictionary<string, object> overflowMenuProperties = new Dictionary<string, object>();
					// The action groups variable name comes from the columns node, not from this
					// grid node.
					overflowMenuProperties["ActionGroups"] = "&" + gridColumnsNode.GetVariableName("InGridActionGroups");

					sb.AppendLine(WebLayoutHelper.UserControl(Part.Model, GetControlName("OverflowMenuUC"), "K2BGridOverflowActions", overflowMenuProperties));
				}

				// Closes whichever cell was opened last: the grid's cell, or the last control's
				// cell.
				sb.AppendLine(WebLayoutHelper.EndCell());
				sb.AppendLine(WebLayoutHelper.EndRow());
				sb.AppendLine(WebLayoutHelper.EndTable());
			}

			return sb.ToString();
		}

		// Returns false when there is no FiltersNode child. Otherwise it returns true only if that
		// child lists at least one column filter for the given item.
		internal bool ColumnFiltersExistForColumn(IGridItem item)
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			if (filtersNode == null)
				return false;

			return !filtersNode.GetColumnFiltersForColumn(item).IsEmpty();
		}

		// Emits a flex container whose first item is the grid filters user control, bound to the
		// GridColumns variable. filterNode is used without a null check, so this depends on being
		// called only after GridContainsColumnFilters returned true.
		private void AppendColumnFilterSections(StringBuilder sb)
		{
			FiltersNode filterNode = GetChildByType<FiltersNode>();

			sb.AppendLine(WebLayoutHelper.BeginFlexContainer(GetControlName("ColumnFilterSections"), null));
			sb.AppendLine(WebLayoutHelper.BeginFlexItem());

			var ucProperties = new Dictionary<string, object>()
			{
				{ "GridColumns", "&" + GetVariableName("GridColumns") }
			};

			sb.AppendLine(WebLayoutHelper.UserControl(Part.Model, GetControlName("GridFiltersUC"), "K2BGridFilters", ucProperties));
			sb.AppendLine(WebLayoutHelper.EndFlexItem());

			// Sections follow the order of GridItems. A column with no filters adds nothing, so
			// for example three columns with filters on just one produce a single section.
			foreach (IGridItem item in GridItems)
			{
				var filters = filterNode.GetColumnFiltersForColumn(item);
				if (!filters.IsEmpty())
				{
					sb.AppendLine(WebLayoutHelper.BeginFlexItem());
					// Each section is a nested flex container named after the item's content or
					// default name, and each of its filters gets its own flex item.
					sb.AppendLine(WebLayoutHelper.BeginFlexContainer(item.ContentOrDefaultName(), "K2BT_GridColumnFilterSection"));

					foreach (var filter in filters)
					{
						sb.AppendLine(WebLayoutHelper.BeginFlexItem());
						filter.AppendWebForm(sb);
						sb.AppendLine(WebLayoutHelper.EndFlexItem());
					}

					sb.AppendLine(WebLayoutHelper.EndFlexContainer());
					sb.AppendLine(WebLayoutHelper.EndFlexItem());
				}
			}

			sb.AppendLine(WebLayoutHelper.EndFlexContainer());
		}

		private bool GridContainsColumnFilters()
		{
			// A missing FiltersNode gives false through the null-conditional, so no container cell
			// is opened for filters.
			return GetChildByType<FiltersNode>()?.ContainsColumnFilters() ?? false;
		}
	}
}
