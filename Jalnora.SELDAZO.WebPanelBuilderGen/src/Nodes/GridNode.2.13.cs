/*
 * Builds the abstract web form markup for a grid node by choosing grid properties from the
 * designer settings and the node's own flags, then appending the grid, its row-selection checkbox
 * and its columns' markup. When any of seven container features is present, the grid is wrapped in
 * an outer table that can hold a check-all variable, a footer row and one filter section per
 * filtered column. The helper predicates inspect the FiltersNode and GridColumnsNode children to
 * decide which of these pieces are needed. The same seven-predicate condition is evaluated once to
 * open the container and again to decide whether to close it, so both must stay identical or the
 * tables will not balance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Text;

using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.ObjectMemory;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.Filtering;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Buttons;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.GridHelper;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Settings;
using Jalnora.SELDAZO.Common.Helpers.Grid;
using Jalnora.SELDAZO.Common.Helpers.SegmentedMode.Nodes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Actions;
using Artech.Genexus.Common.Parts.DataProvider;
using Jalnora.SELDAZO.Common.Helpers.SegmentedMode;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Buttons;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SpecificProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridPattern;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every variable, control and event name below is formed from a pattern containing
	// {InternalName}, so each grid node in an object gets its own distinct set of generated names.
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Protected, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Protected, "GridMetadata_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Protected, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Protected, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Protected, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Protected, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Protected, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Protected, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}", true)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.MVVMControl, ControlVisibilityType_Enum.Protected, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.MVVMControl, ControlVisibilityType_Enum.Protected, "Export_{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.MVVMControl, ControlVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.MVVMControl, ControlVisibilityType_Enum.Protected, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.MVVMControl, ControlVisibilityType_Enum.Protected, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.MVVMControl, ControlVisibilityType_Enum.Protected, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.MVVMControl, ControlVisibilityType_Enum.Protected, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.MVVMControl, ControlVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}", false)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ImportFromCsv_{InternalName}'", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, Jalnora.SELDAZO.Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// The cast requires Part to be a FormDesignerPart; any other part type throws
			// InvalidCastException here.
			WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			// The capacity of 2 is only an initial size, and the dictionaries grow as more
			// properties are added below.
			Dictionary<string, object> properties = new Dictionary<string, object>(2);
			Dictionary<string, object> columnProperties = new Dictionary<string, object>(2);
			// Sortable is decided by precedence: row selection forces false, then DisableSorting
			// forces false, and only then GridSortable applies; for example, DisableSorting true
			// with GridSortable true still yields false.
			if (ShouldIncludeRowSelection())
			{
				properties.Add("Sortable", false);
				properties.Add("BackStyle", 3);
				columnProperties.Add("ColAutoResize", false);
				columnProperties.Add("ColWidth", 20);
			}
			else if (settings.DisableSorting)
			{
				properties.Add("Sortable", false);
			}
			else
			{
				properties.Add("Sortable", settings.GridSortable);
			}

			// The helper adds the paging-mode entries to the same dictionary, so later Add calls
			// must not reuse any key it writes or Dictionary.Add will throw.
			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, properties);
			properties.Add("AllowSelection", AllowSelection);
			if (GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				// A collection binding is added only for SDT-based grids.
				properties.Add("collection", GetSDTCollection());
			}

			if (BaseTrn != null && GridType == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				// The base table name is added only when a base transaction exists and the grid is
				// of the base-table type; both conditions are needed to avoid calling through a
				// null BaseTrn.
				properties.Add("ControlBaseTable", BaseTrn.GetBaseTableName(Part.Model));
			}

			properties.Add("MaxRows", maxRows);
			// Multiple-selection drag and drop turns on both drag and drop; otherwise each flag is
			// added on its own, and the else keeps either key from being added twice.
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
			if (AllowSelection)
			{
				// The selection class is placed before the configured class, so a GridClass of
				// "Grid" becomes "Grid_AllowSelection Grid".
				gridClass = "Grid_AllowSelection " + gridClass;
			}

			// If any container feature is present, the outer table and its first row are opened
			// here; they are closed after the grid only when the same condition holds again.
			if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters() || ContainsOverflowActionMenu() || ContainsActionGroups() || ShouldIncludeGridFooter())
			{
				sb.Append(WebLayoutHelper.Table((string)GetControlName("TableGridContainer"), settings.GridContainerClass));
				sb.Append(WebLayoutHelper.TableRow());
				if (ShouldIncludeCheckAll())
				{
					Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
					checkAllProperties["labelPosition"] = "None";
					// The check-all variable gets a row of its own, so that row is closed and a
					// new one is opened to hold the grid.
					sb.Append(WebLayoutHelper.Variable((string)GetVariableName("CheckAll"), settings.CheckAllClass, "", null, checkAllProperties));
					sb.Append(WebLayoutHelper.TableRowFinal());
					sb.Append(WebLayoutHelper.TableRow());
				}
			}

			if (GridType == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				// The unique property is considered only for base-table grids.
				UniqueHelper.AddUniquePropertyIfNeeded(Unique, properties);
			}

			// When the container is open, the grid is written inside its currently open row;
			// otherwise it is the outermost element.
			sb.Append(WebLayoutHelper.BeginSimpleGrid((string)GetControlName("Grid"), gridClass, conditions, orders, properties));
			// The selection checkbox column is written before the other columns, so it is always
			// the first column when row selection is on.
			if (ShouldIncludeRowSelection())
			{
				Dictionary<string, object> selectionProperties = new Dictionary<string, object>();
				selectionProperties["ColAutoResize"] = false;
				selectionProperties["ColWidth"] = 20;
				selectionProperties["Height"] = 17;
				selectionProperties["ColVisible"] = true;
				selectionProperties["ColumnClass"] = settings.RemoveColMdPropertyClass;
				sb.Append(WebLayoutHelper.SimpleGridVariable((string)GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, selectionProperties));
			}

			// The column markup comes entirely from the GridColumnsNode child.
			sb.Append(GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));
			sb.Append(WebLayoutHelper.EndSimpleGrid());
			// Without any of the container features, only the grid markup built so far is returned,
			// and the footer and column filter steps below are skipped.
			if (!(ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters() || ContainsOverflowActionMenu() || ContainsActionGroups() || ShouldIncludeGridFooter()))
			{
				return sb.ToString();
			}

			// Closes the row that holds the grid, which was opened either with the container or
			// after the check-all row.
			sb.Append(WebLayoutHelper.TableRowFinal());
			// The footer goes in its own row after the grid row.
			if (ShouldIncludeGridFooter())
			{
				sb.Append(WebLayoutHelper.TableRow());
				AppendGridFooter(sb);
				sb.Append(WebLayoutHelper.TableRowFinal());
			}

			if (GridContainsColumnFilters())
			{
				// Filter sections follow the footer, each in its own row of the outer table.
				AppendColumnFilterSections(sb);
			}

			// Closes the outer table opened under the first container condition.
			sb.Append(WebLayoutHelper.TableFinal());
			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ColumnFiltersExistForColumn(IGridItem item)
		{
			FiltersNode filters = GetChildByType<FiltersNode>();
			if (filters == null)
			{
				return false;
			}

			return !Jalnora.Common.Collections.Enumerable.IsEmpty(filters.GetColumnFiltersForColumn(item));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendColumnFilterSections(StringBuilder sb)
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			foreach (IGridItem item in GridItems)
			{
				// The filter sequence is read twice, once by IsEmpty and once by the foreach, so
				// it must be re-enumerable.
				IEnumerable<VariableNode> filters = filtersNode.GetColumnFiltersForColumn(item);
				if (!Jalnora.Common.Collections.Enumerable.IsEmpty(filters))
				{
					sb.Append(WebLayoutHelper.TableRow());
					sb.Append(WebLayoutHelper.Table(GetColumnFilterSectionName(item), "K2BT_GridColumnFilterSection"));
					foreach (VariableNode filter in filters)
					{
						sb.Append(WebLayoutHelper.TableRow());
						FiltersDesignerNode.AddFilter(filter, sb);
						sb.Append(WebLayoutHelper.TableRowFinal());
					}

					sb.Append(WebLayoutHelper.TableFinal());
					sb.Append(WebLayoutHelper.TableRowFinal());
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GridContainsColumnFilters()
		{
			return GetChildByType<FiltersNode>()?.ContainsColumnFilters() ?? false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ContainsOverflowActionMenu()
		{
			GridColumnsNode columnsNode = GetChildByType<GridColumnsNode>();
			if (columnsNode == null)
			{
				return false;
			}

			IEnumerable<ActionNode> actions = columnsNode.GetChildrenByType<ActionNode>();
			if (actions == null)
			{
				return false;
			}

			return System.Linq.Enumerable.Any(actions, a => a.OverflowBehavior != "Never");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ContainsActionGroups()
		{
			GridColumnsNode columnsNode = GetChildByType<GridColumnsNode>();
			if (columnsNode == null)
			{
				return false;
			}

			IEnumerable<ActionGroupNode> actionGroups = columnsNode.GetChildrenByType<ActionGroupNode>();
			if (actionGroups == null)
			{
				return false;
			}

			return System.Linq.Enumerable.Any(actionGroups);
		}
	}
}
