/*
 * Produces the abstract web form markup for a grid node. It builds one grid element whose
 * properties come from the panel's designer settings and the node's own flags. It can wrap that
 * grid in a one-row container table whose cells hold a select-all checkbox, an order-by user
 * control, a totals user control and column-filter sections. The container flag is computed once
 * and tested both before and after the grid, so every opened table, row and cell is closed. The
 * column-filter helpers read the node's FiltersNode child and report false when that child is
 * missing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Extensions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each attribute declares a variable, control or method whose generated name contains the
	// node's InternalName, for example GridTotals_{InternalName}. SelectColumns is declared twice,
	// once as a method and once as a control, and the two are resolved separately through
	// GetLinkRuleOfEvent and GetControlName.
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof (Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.OutputTagControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.OutputTagControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ProtectedVirtual, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.WindowEvent, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SelectColumns", MethodType_Enum.WindowEvent, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.WindowEvent, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("OrderByUC", ControlType_Enum.OutputTagControl, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.OutputTagControl, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.OutputTagControl, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.WindowEvent, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.WindowEvent, MethodVisibilityType_Enum.ValueRead, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.OutputTagControl, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	public class GridNode : BaseGridNode, IGrid, IVariablesGenerator, IGenerateObject
	{
		#region runtime Select Column
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			// The designer-side icon is produced only when runtime column selection is allowed and
			// the icon is not added automatically; if the SELDAZOSelectColumn image is absent
			// from the model, no icon is emitted and null is returned.
			if (GetAllowRuntimeColumnSelectionValue() && !AutomaticSelectColumnsIcon)
			{
				// The image is looked up by qualified name in the model, and the result is cast to
				// Image before its Png is read.
				Image selectColumnsImage = (Image)webFormPart.Model.Objects.Get(ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));
				if (selectColumnsImage != null)
				{
					Dictionary<string, object> imageProperties = new Dictionary<string, object>();
					// The eventGX property carries the link rule of the SelectColumns event, so
					// clicking the image is tied to that event.
					imageProperties["eventGX"] = GetLinkRuleOfEvent("SelectColumns");
					return WebLayoutHelper.Image(GetControlName("SelectColumns"), "SELDAZOActionGridImage", selectColumnsImage.Png.ToString(), imageProperties);
				}
			}
			return null;
		}
		#endregion

		// Example: the base check is false, the panel allows runtime column selection, the
		// generator is TransactionBC and the node's own value is false; the result is then false.
		// A panel with any other generator gets false unless the base check already returned true.
		public override bool ShouldGenerateGridSettings()
		{
			// The settings are read before the base check, so they are fetched even when the base
			// check returns true.
			WebPanelDesignerSettings webPanelSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			if (base.ShouldGenerateGridSettings())
			{
				return true;
			}
			if (webPanelSettings.AllowRuntimeColumnSelection && (Part.RootNode as WebFormNode).GetPanelGenerator() == WebFormGenerators_Enum.TransactionBC)
			{
				return GetAllowRuntimeColumnSelectionValue();
			}
			return false;
		}

		// The orders and conditions are passed straight to BeginSimpleGrid. The maxRows value
		// becomes the grid's MaxRows property.
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			WebPanelDesignerSettings webPanelSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			// The capacity of 2 is only an initial size; more entries are added below.
			Dictionary<string, object> gridProperties = new Dictionary<string, object>(2);
			// Row selection takes precedence over the other sorting settings: it turns sorting off
			// and sets BackStyle 3 whatever DisableSorting and AllowSorting say. Without row
			// selection, DisableSorting overrides AllowSorting.
			if (ShouldIncludeRowSelection())
			{
				gridProperties.Add("Sortable", false);
				gridProperties.Add("BackStyle", 3);
			}
			else if (webPanelSettings.DisableSorting)
			{
				gridProperties.Add("Sortable", false);
			}
			else
			{
				gridProperties.Add("Sortable", webPanelSettings.AllowSorting);
			}

			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, gridProperties);

			gridProperties.Add("AllowSelection", AllowSelection);
			// An SDT grid is bound to its collection. A base-table grid names its control base
			// table only when BaseTrn is set; otherwise that property is left out.
			if (GridType == GridType_Enum.SDTGrid)
			{
				gridProperties.Add("collection", GetSDTCollection());
			}
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				gridProperties.Add("ControlBaseTable", BaseTrn.GetName(Part.Model));
			}
			gridProperties.Add("MaxRows", maxRows);

			// Multiple-selection drag and drop forces both flags on. Otherwise each flag is added
			// only when it is true, so a false flag leaves the property absent rather than writing
			// false.
			if (HasMultipleSelectionDragAndDrop())
			{
				gridProperties.Add("AllowDrag", true);
				gridProperties.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
				{
					gridProperties.Add("AllowDrag", true);
				}
				if (AllowDrop)
				{
					gridProperties.Add("AllowDrop", true);
				}
			}

			StringBuilder sb = new StringBuilder();
			string gridClass = GridClass.ToString();
			// Example: a GridClass of Grid becomes "Grid_AllowSelection Grid", which keeps the
			// original class as the second class.
			if (AllowSelection)
			{
				gridClass = "Grid_AllowSelection " + gridClass;
			}

			// The container table is opened when the select-all cell or any side section will
			// accompany the grid; the closing block below must test the same flag so Begin/End
			// calls stay paired.
			bool includeGridContainer = ShouldGenerateNewCheckAll() || ShouldGenerateGridSettings() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters();
			if (includeGridContainer)
			{
				sb.Append(WebLayoutHelper.BeginTable(GetControlName("TableGridContainer"), webPanelSettings.TableGridContainerClass));
				sb.Append(WebLayoutHelper.BeginRow());
				sb.Append(WebLayoutHelper.BeginCell());
				// With the new select-all (row selection, one page at a time, not the deprecated
				// multirow logic), the CheckAll variable gets its own cell and a new cell is
				// opened for the grid.
				if (ShouldGenerateNewCheckAll())
				{
					Dictionary<string, object> variableProperties = new Dictionary<string, object>();
					variableProperties["labelPosition"] = "None";
					sb.Append(WebLayoutHelper.Variable(GetVariableName("CheckAll"), webPanelSettings.RowSelectionLayout, "", null, variableProperties));
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());
				}
			}

			sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlName("Grid"), gridClass, conditions, orders, gridProperties));

			// When row selection is included, a fixed 20-wide checkbox column bound to
			// ItemSelected is written before the user-defined columns, so it appears first in the
			// grid.
			if (ShouldIncludeRowSelection())
			{
				Dictionary<string, object> columnProperties = new Dictionary<string, object>();
				columnProperties["ColAutoResize"] = false;
				columnProperties["ColWidth"] = 20;
				columnProperties["Height"] = 17;
				columnProperties["ColVisible"] = true;
				columnProperties["ColumnClass"] = webPanelSettings.RowSelectionColumnClass;
				sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, columnProperties));
			}
			// The column markup is taken from the GridColumnsNode child and placed inside the grid
			// before EndGrid closes it.
			sb.Append(base.GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));
			sb.Append(WebLayoutHelper.EndGrid());

			// Each side section closes the open cell and opens a new one, so the order-by, totals
			// and filter sections sit side by side in the single row. The final EndCell closes
			// whichever cell is open last. Example: when only the new select-all applies, the
			// cells are the checkbox cell and then the grid cell, and the final EndCell closes the
			// grid cell.
			if (includeGridContainer)
			{
				if (ShouldGenerateOrderByUserControl())
				{
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());
					Dictionary<string, object> userControlProperties = new Dictionary<string, object>();
					// Both properties pass a variable name prefixed with "&" rather than a literal
					// value.
					userControlProperties["GridOrders"] = "&" + GetVariableName("GridOrders");
					userControlProperties["SelectedOrderBy"] = "&" + GetVariableName("SelectedOrderBy");
					sb.Append(WebLayoutHelper.UserControl(Part.Model, GetControlName("OrderByUC"), "SELDAZOOrderBy", userControlProperties));
				}
				if (GridContainsAggregations())
				{
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());
					Dictionary<string, object> totalsProperties = new Dictionary<string, object>();
					totalsProperties["GridTotals"] = "&" + GetVariableName("GridTotals");
					sb.Append(WebLayoutHelper.UserControl(Part.Model, GetControlName("GridTotalsUC"), "SELDAZOGridTotals", totalsProperties));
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

		// Returns false when there is no FiltersNode child. Otherwise it returns true only if at
		// least one filter is defined for the given item.
		internal bool ColumnFiltersExistForColumn(IGridItem item)
		{
			FiltersNode groupingCondition = GetChildByType<FiltersNode>();
			return groupingCondition == null ? false : !groupingCondition.GetColumnFiltersForColumn(item).IsEmpty();
		}

		// Emits a responsive table whose first cell holds the grid-filters user control, bound to
		// GridColumns. After that come one cell per grid item that has filters, each holding a
		// nested table with one cell per filter variable. Items without filters add nothing. The
		// FiltersNode child is used without a null check, because the only caller reaches this
		// method after GridContainsColumnFilters returned true.
		private void AppendColumnFilterSections(StringBuilder sb)
		{
			FiltersNode groupingCondition = GetChildByType<FiltersNode>();
			sb.Append(WebLayoutHelper.BeginResponsiveTable(GetControlName("ColumnFilterSections"), null));
			sb.Append(WebLayoutHelper.BeginResponsiveCell());
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties["GridColumns"] = "&" + GetVariableName("GridColumns");
			sb.Append(WebLayoutHelper.UserControl(Part.Model, GetControlName("GridFiltersUC"), "SELDAZOGridFilters", properties));
			sb.Append(WebLayoutHelper.EndResponsiveCell());
			foreach (IGridItem item in GridItems)
			{
				IEnumerable<VariableNode> filters = groupingCondition.GetColumnFiltersForColumn(item);
				if (!filters.IsEmpty())
				{
					sb.Append(WebLayoutHelper.BeginResponsiveCell());
					// The nested section table is named per column through GetFilterColumnTagName.
					sb.Append(WebLayoutHelper.BeginResponsiveTable(GetFilterColumnTagName(item), "K2BT_GridColumnFilterSection"));
					foreach (VariableNode varNode in filters)
					{
						sb.Append(WebLayoutHelper.BeginResponsiveCell());
						// This overload writes the variable's markup directly into sb instead of
						// returning a string.
						WebLayoutHelper.Variable(varNode, sb);
						sb.Append(WebLayoutHelper.EndResponsiveCell());
					}
					sb.Append(WebLayoutHelper.EndResponsiveTable());
					sb.Append(WebLayoutHelper.EndResponsiveCell());
				}
			}
			// This closes the outer responsive table opened at the start of the method, after the
			// filter-control cell and all per-column cells.
			sb.Append(WebLayoutHelper.EndResponsiveTable());
		}

		// Returns false when there is no FiltersNode child. Otherwise the FiltersNode decides
		// whether any column filters exist, which controls both the container table and the filter
		// cell.
		private bool GridContainsColumnFilters()
		{
			FiltersNode groupingCondition = GetChildByType<FiltersNode>();
			return groupingCondition == null ? false : groupingCondition.ContainsColumnFilters();
		}
	}

}
