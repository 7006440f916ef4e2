/*
 * Builds the web form markup for a grid node. It gathers grid control properties from the designer
 * settings and the node's own flags, emits the grid and its columns, and can wrap them in a
 * container table that also holds a check-all variable, a footer and per-column filter sections.
 * Small predicates check the child filters and columns nodes to decide whether that wrapper is
 * needed. The same seven-part test runs before and after the grid, so the container and row opened
 * before the grid are closed after it.
 */
using Artech.Common.Classes.Graphics;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.UI;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Models.Types;
using Artech.Genexus.Common.Core;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Actions;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.UI;
using Artech.Genexus.Common.Resources;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Nodes;
using LanviRa.Resources;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Intellisense;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The name templates in these attributes embed {InternalName}, so grid nodes with different
	// internal names get distinct generated variables, controls, events and subroutines.
	[NodeDefinition("Grid",false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.SecurityVariable, ControlVisibilityType_Enum.UserControl, "K2BSelectColumns{InternalName}", false)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.UserControl, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.UserControl, "FreezeColumnTitles_{InternalName}", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserControl, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.SecurityVariable, ControlVisibilityType_Enum.UserControl, "ImportFromCsvControl_{InternalName}", false)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.UserControl, "'ImportFromCsv_{InternalName}'", true)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.SecurityVariable, ControlVisibilityType_Enum.UserControl, "ExportToCsv_{InternalName}", false)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.UserControl, "'ExportToCsv_{InternalName}'", true)]
	[ControlDef("ExportControl", ControlType_Enum.SecurityVariable, ControlVisibilityType_Enum.UserControl, "Export_{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.UserControl, "'Export_{InternalName}'", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.UserControl, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.UserControl, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.UserControl, "GridOrder_{InternalName}", true)]

	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserControl, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.UserControl, "GridOrders_{InternalName}", true)]
	[ControlDef("OrderByUC", ControlType_Enum.SecurityVariable, ControlVisibilityType_Enum.UserControl, "ExtendedGridUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.UserControl, "SelectedOrderBy_{InternalName}", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.UserControl, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.UserControl, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.UserControl, "GridMetadata_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.UserControl, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.UserControl, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.UserControl, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.UserControl, "GridMetadataColumnGroup_{InternalName}", true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.SecurityVariable, ControlVisibilityType_Enum.UserControl, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.SecurityVariable, ControlVisibilityType_Enum.UserControl, "ColumnFilterSections_{InternalName}", false)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserControl, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.UserControl, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Customizable, "'U_OnLineActivate({InternalName})'", true)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.SecurityVariable, ControlVisibilityType_Enum.UserControl, "FreezeColumnTitlesContainer_{InternalName}", false)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// The orders and conditions strings go straight to BeginSimpleGrid, and maxRows becomes
		// the MaxRows control property; the column markup itself comes from the child
		// GridColumnsNode.
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// This cast throws if the designer part is not a FormDesignerPart, so the node must
			// sit in a form designer.
			WebPanelDesignerSettings gridDesignerSettings = ((FormDesignerPart)this.GetDesignerPart()).GetSettingsProperties<WebPanelDesignerSettings>();

			Dictionary<string, object> gridControlProperties = new Dictionary<string, object>();

			// Row selection takes precedence over the sorting settings: sorting is turned off and
			// BackStyle is set to 3. Only one branch runs, so "Sortable" is added exactly once;
			// Dictionary.Add throws on a duplicate key.
			if (ShouldIncludeRowSelection())
			{
				gridControlProperties.Add("Sortable", false);
				gridControlProperties.Add("BackStyle", 3);
			}
			else if (gridDesignerSettings.DisableGridSorting)
			{
				gridControlProperties.Add("Sortable", false);
			}
			else
			{
				gridControlProperties.Add("Sortable", gridDesignerSettings.GridSortable);
			}

			// The paging helper writes into the same dictionary, so any key it adds must not also
			// be added by this method, or Add will throw.
			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, gridControlProperties);
			gridControlProperties.Add("AllowSelection", this.AllowSelection);

			if (GridType == GridType_Enum.SDTGrid)
			{
				gridControlProperties.Add("collection", GetSDTCollection());
			}

			// The base table property is added only when a base transaction is set and the grid
			// type is WithBaseTable; the other grid types never get it.
			if (this.BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				gridControlProperties.Add("ControlBaseTable", this.BaseTrn.GetPropertyValue(this.GetDesignerPart().DesignModel.FormalName));
			}

			gridControlProperties.Add("MaxRows", maxRows);

			// Multiple-selection drag and drop forces both flags on. Otherwise each flag is added
			// only when true, so a false flag leaves the key absent rather than setting it to
			// false.
			if (HasMultipleSelectionDragAndDrop())
			{
				gridControlProperties.Add("AllowDrag", true);
				gridControlProperties.Add("AllowDrop", true);
			}
			else
			{
				if (this.AllowDrag)
				{
					gridControlProperties.Add("AllowDrag", true);
				}

				if (this.AllowDrop)
				{
					gridControlProperties.Add("AllowDrop", true);
				}
			}

			StringBuilder sb = new StringBuilder();

			string gridClass = this.GridClass.ToString();
			// The selection class is prepended to the configured class, so a GridClass of "Grid"
			// becomes "Grid_AllowSelection Grid".
			if (this.AllowSelection)
			{
				gridClass = "Grid_AllowSelection " + gridClass;
			}

			// This condition must stay identical to the one after the grid. Otherwise the
			// container and row opened here would be left unclosed, or the end calls would close
			// markup that was never opened.
			if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters() || ContainsOverflowActionMenu() || ContainsActionGroups() || ShouldIncludeGridFooter())
			{
				sb.Append(WebLayoutHelper.BeginControl(GetControlName("TableGridContainer"), gridDesignerSettings.GridContainerClass));
				sb.Append(WebLayoutHelper.BeginRow());

				// The check-all variable gets a row of its own with no label. That row is then
				// closed and a new one is opened to hold the grid. Check-all can only appear
				// inside the wrapper because it is one of the wrapper conditions.
				if (ShouldIncludeCheckAll())
				{
					Dictionary<string, object> verticalLabel = new Dictionary<string, object>();
					verticalLabel["labelPosition"] = "None";

					sb.Append(WebLayoutHelper.Variable(GetVariableName("CheckAll"), gridDesignerSettings.CheckAllClass, "", null, verticalLabel));
					sb.Append(WebLayoutHelper.EndRow());
					sb.Append(WebLayoutHelper.BeginRow());
				}
			}

			if (GridType == GridType_Enum.WithBaseTable)
			{
				// The unique property is applied only to base-table grids, after the other
				// properties and before the dictionary is consumed by BeginSimpleGrid.
				UniqueHelper.AddUniquePropertyIfNeeded(this.Unique, gridControlProperties);
			}

			sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlName("Grid"), gridClass, conditions, orders, gridControlProperties));

			// The selection checkbox is emitted before the columns node's markup, so it becomes
			// the first grid column, 20 wide and 17 high, with auto-resize off.
			if (ShouldIncludeRowSelection())
			{
				Dictionary<string, object> gridColumnsControlProperties = new Dictionary<string, object>();
				gridColumnsControlProperties["ColAutoResize"] = false;
				gridColumnsControlProperties["ColWidth"] = 20;
				gridColumnsControlProperties["Height"] = 17;
				gridColumnsControlProperties["ColVisible"] = true;
				gridColumnsControlProperties["ColumnClass"] = gridDesignerSettings.SelectionColumnClass;

				sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, gridColumnsControlProperties));
			}

			// There is no null check here, so a grid node without a GridColumnsNode child would
			// throw.
			GridColumnsNode gridColumnsNode = GetChildByType<GridColumnsNode>();
			sb.Append(gridColumnsNode.GetWebFormRepresentation(webFormPart));
			sb.Append(WebLayoutHelper.EndSimpleGrid());

			// Closes the row opened before the grid. The footer and the filter sections then
			// follow in their own rows inside the same container.
			if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters() || ContainsOverflowActionMenu() || ContainsActionGroups() || ShouldIncludeGridFooter())
			{
				sb.Append(WebLayoutHelper.EndRow());

				if (ShouldIncludeGridFooter())
				{
					sb.Append(WebLayoutHelper.BeginRow());
					AppendGridFooter(sb);
					sb.Append(WebLayoutHelper.EndRow());
				}

				if (GridContainsColumnFilters())
				{
					AppendColumnFilterSections(sb);
				}

				sb.Append(WebLayoutHelper.EndControl());
			}

			return sb.ToString();
		}

		// Returns false when the node has no filters child. Otherwise it returns true if at least
		// one filter is attached to the given column.
		internal bool ColumnFiltersExistForColumn(IGridItem item)
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			if (filtersNode == null) return false;

			return filtersNode.GetColumnFiltersForColumn(item).IsEmpty() ? false : true;

		}

		// Called only when GridContainsColumnFilters is true, which implies the filters node
		// exists. Each grid item that has filters gets a section control named after the item,
		// with one row per filter. Items without filters produce no markup.
		private void AppendColumnFilterSections(StringBuilder sb)
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();

			foreach (IGridItem item in GridItems)
			{
				IEnumerable<VariableNode> columnFilters = filtersNode.GetColumnFiltersForColumn(item);
				if (!columnFilters.IsEmpty())
				{
					sb.Append(WebLayoutHelper.BeginRow());
					sb.Append(WebLayoutHelper.BeginControl(item.Name, "K2BT_GridColumnFilterSection"));
					foreach (VariableNode filter in columnFilters)
					{
						sb.Append(WebLayoutHelper.BeginRow());
						filter.AppendColumnFilter(sb);
						sb.Append(WebLayoutHelper.EndRow());
					}
					sb.Append(WebLayoutHelper.EndControl());
					sb.Append(WebLayoutHelper.EndRow());
				}
			}
		}

		// The null-conditional call compared with == true turns a missing filters node into false
		// instead of null.
		public bool GridContainsColumnFilters()
		{
			return GetChildByType<FiltersNode>()?.ContainsColumnFilters() == true;
		}

		public bool ContainsOverflowActionMenu()
		{
			// Any OverflowMenu value other than "Never", including null, counts as an overflow
			// menu. A missing columns node gives false.
			return GetChildByType<GridColumnsNode>()?.GetChildrenByType<ActionNode>()?.Any(a => a.OverflowMenu != "Never") == true;
		}

		public bool ContainsActionGroups()
		{
			// True when the columns node has at least one ActionGroupNode child. A missing columns
			// node gives false.
			return GetChildByType<GridColumnsNode>()?.GetChildrenByType<ActionGroupNode>()?.Any() == true;
		}
	}
}
