/*
 * Produces the abstract web-form markup for a grid node as one string. The grid's property
 * dictionary is built from the designer settings and the node's own flags, and the column markup
 * comes from the columns child node. When any of several features is present, the grid is wrapped
 * in a container row that can also hold a check-all variable, paging and per-column filter
 * sections. The predicates at the end decide which of those features exist by inspecting the child
 * nodes (FiltersNode, GridColumnsNode), so the markup depends entirely on the node tree at call
 * time.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Outputs.Pacha;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.CodeParser;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Domains;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

// Each control, method and variable name template contains the {InternalName} placeholder, so a
// grid whose InternalName is Grid1 gets names such as ExportToCsv_Grid1 and GridOrders_Grid1, and
// two grids on one panel do not collide.
[NodeDefinitionAttribute("Grid",
						 false,
						 "LanviRa.Resources.Icons, Grid",
						 typeof(LanviRa.Resources.Icons),
						 InternalNameVisible = true,
						 InternalNameDescription = "Name",
						 CaptionProperties = "InternalName",
						 ManagesChildrenSet = true)]
[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SwitchToGridView", 
	Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, 
	Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, 
	"'ToggleContentView_{InternalName}'",
	true)]
[ControlDefAttribute("SelectColumns",
					 ControlType_Enum.Layout,
					 ControlVisibilityType_Enum.InternalAndExternal,
					 "SELDAZOSelectColumns{InternalName}",
					 false)]
[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OnLineActivateSubroutine", 
	Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, 
	Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ViewPublic, 
	"'U_OnLineActivate({InternalName})'",
	true)]
[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OnLineActivateEvent", 
	Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, 
	Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, 
	"{InternalName}.OnLineActivate",
	true)]
[ControlDefAttribute("ExtendedGridUC",
					 ControlType_Enum.Layout,
					 ControlVisibilityType_Enum.InternalAndExternal,
					 "ExtendedGridUC_{InternalName}",
					 false)]
[ControlDefAttribute("ExportToCsvControl",
					 ControlType_Enum.Layout,
					 ControlVisibilityType_Enum.InternalAndExternal,
					 "ExportToCsv_{InternalName}",
					 false)]
[ControlDefAttribute("ImportFromCsvCtl",
					 ControlType_Enum.Layout,
					 ControlVisibilityType_Enum.InternalAndExternal,
					 "ImportFromCsvControl_{InternalName}",
					 false)]
[ControlDefAttribute("OrderByUC",
					 ControlType_Enum.Layout,
					 ControlVisibilityType_Enum.InternalAndExternal,
					 "ExtendedGridUC_{InternalName}",
					 false)]
[ControlDefAttribute("ExportControl",
					 ControlType_Enum.Layout,
					 ControlVisibilityType_Enum.InternalAndExternal,
					 "Export_{InternalName}",
					 false)]
[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ApplyGridConfiguration", 
	Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, 
	Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, 
	"'E_ApplyGridConfiguration({InternalName})'",
	true)]
[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ExportEvent", 
	Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, 
	Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, 
	"'Export_{InternalName}'",
	true)]
[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OrderByUCClick", 
	Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, 
	Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, 
	"ExtendedGridUC_{InternalName}.OrderByChanged",
	true)]
[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ImportFromCsv", 
	Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, 
	Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, 
	"'ImportFromCsv_{InternalName}'",
	true)]
[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ExportToCsvEvent", 
	Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, 
	Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, 
	"'ExportToCsv_{InternalName}'",
	true)]
[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ColumnOrderChanged", 
	Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, 
	Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, 
	"ExtendedGridUC_{InternalName}.ColumnOrderChanged",
	true)]
[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("HideShowColumns", 
	Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, 
	Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, 
	"'E_HideShowColumns({InternalName})'",
	true)]
[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ApplyFreezeColumnTitles", 
	Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, 
	Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, 
	"'E_ApplyFreezeColumnTitles({InternalName})'",
	true)]
[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SelectColumns", 
	Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, 
	Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, 
	"'E_SelectColumns({InternalName})'",
	true)]
[VariableDefAttribute("SelectedColumnOrder",
					  VariableVisibilityType_Enum.Structure,
					  "SelectedColumnOrder_{InternalName}",
					  true)]
[VariableDefAttribute("GridMetadataActionGroup",
					  VariableVisibilityType_Enum.Structure,
					  "GridMetadataActionGroup_{InternalName}",
					  true)]
[VariableDefAttribute("GridMetadataColumnGroup",
					  VariableVisibilityType_Enum.Structure,
					  "GridMetadataColumnGroup_{InternalName}",
					  true)]
[VariableDefAttribute("GridMetadataColumn",
					  VariableVisibilityType_Enum.Structure,
					  "GridMetadataColumn_{InternalName}",
					  true)]
[VariableDefAttribute("GridOrders",
					  VariableVisibilityType_Enum.Structure,
					  "GridOrders_{InternalName}",
					  true)]
[VariableDefAttribute("GridOrder",
					  VariableVisibilityType_Enum.Structure,
					  "GridOrder_{InternalName}",
					  true)]
[ControlDefAttribute("ColumnFilterSections",
					 ControlType_Enum.Layout,
					 ControlVisibilityType_Enum.InternalAndExternal,
					 "ColumnFilterSections_{InternalName}",
					 false)]
[ControlDefAttribute("FreezeColumnTitlesControlContainer",
					 ControlType_Enum.Layout,
					 ControlVisibilityType_Enum.InternalAndExternal,
					 "FreezeColumnTitlesContainer_{InternalName}",
					 false)]
[VariableDefAttribute("SelectedOrderBy",
					  VariableVisibilityType_Enum.Structure,
					  "SelectedOrderBy_{InternalName}",
					  true)]
[VariableDefAttribute("GridMetadata",
					  VariableVisibilityType_Enum.Structure,
					  "GridMetadata_{InternalName}",
					  true)]
[VariableDefAttribute("FreezeColumnTitles",
					  VariableVisibilityType_Enum.Structure,
					  "FreezeColumnTitles_{InternalName}",
					  true)]
[VariableDefAttribute("ExcelFileName",
					  VariableVisibilityType_Enum.Structure,
					  "ExcelFileName_{InternalName}",
					  true)]
[VariableDefAttribute("ErrorMesasge",
					  VariableVisibilityType_Enum.Structure,
					  "ExcelErr_{InternalName}",
					  true)]
public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
{
	// The orders, conditions and maxRows arguments are passed straight into the grid header, while
	// every other property is derived here; the returned string opens and closes all the items it
	// begins.
	protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
	{
		// The designer settings come from the owning part, so Part must be a FormDesignerPart for
		// the cast to succeed.
		WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
		Dictionary<string, object> properties = new Dictionary<string, object>(2);
		Dictionary<string, object> visIf = new Dictionary<string, object>(2);
		// Sortable is chosen in priority order: row selection turns it off, then an order-by
		// outside the grid turns it off, and only otherwise does the GridSortable setting apply.
		if (ShouldIncludeRowSelection())
		{
			properties.Add("Sortable", false);
			properties.Add("BackStyle", 3);
			visIf.Add("ColAutoResize", false);
			visIf.Add("ColWidth", 20);
		}
		else if (settings.OrderByOutsideGrid)
		{
			properties.Add("Sortable", false);
		}
		else
		{
			properties.Add("Sortable", settings.GridSortable);
		}
		// Paging-mode entries are merged into the same dictionary before the remaining keys, so
		// they must not reuse the keys added below, since Dictionary.Add throws on a duplicate
		// key.
		ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, properties);
		properties.Add("AllowSelection", AllowSelection);

		// Only SDT grids get a collection property; other grid types bind through a base table or
		// nothing.
		if (GridType == GridType_Enum.SDTGrid)
		{
			properties.Add("collection", GetSDTCollection());
		}

		// The base-table reference is written relative to the part's KB object, and it is skipped
		// when BaseTrn is null even for a WithBaseTable grid.
		if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
		{
			properties.Add("ControlBaseTable", KBObjectHelper.GetRelativeName(BaseTrn, Part.KBObject));
		}
		properties.Add("MaxRows", maxRows);

		// Drag-and-drop with multiple selection forces both AllowDrag and AllowDrop; otherwise
		// each flag is added only when set. With neither set, no key is written at all rather than
		// false.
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

		StringBuilder sbGridOpen = new StringBuilder();
		string gridClass = GridClass.ToString();
		// The selection class is prefixed, so a GridClass of Grid becomes "Grid_AllowSelection
		// Grid".
		if (AllowSelection)
		{
			gridClass = "Grid_AllowSelection " + gridClass;
		}

		// The container opens on the same condition that closes it below: aggregations, column
		// filters, overflow menus, action groups, the order-by control, multiple selection or
		// paging open TableGridContainer and a row. Keep both conditions in step when changing either.
		if (AllowMultipleSelection || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters()
			|| ContainsOverflowActionMenu() || ContainsActionGroups() || ShouldGeneratePaging())
		{
			sbGridOpen.AppendLine(WebLayoutHelper.BeginSimpleItemWithClass(GetControlName("TableGridContainer"), settings.GridContainerClass));
			sbGridOpen.AppendLine(WebLayoutHelper.BeginSimpleRow());
			// The check-all variable sits in its own row, which is closed and followed by a fresh
			// row for the grid; the row closed after the grid is therefore this second row.
			if (AllowMultipleSelection)
			{
				Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
				checkAllProperties["labelPosition"] = "None";
				sbGridOpen.AppendLine(WebLayoutHelper.Variable(GetVariableName("CheckAll"), settings.CheckAllClass, "", null, checkAllProperties));
				sbGridOpen.AppendLine(WebLayoutHelper.EndSimpleRow());
				sbGridOpen.AppendLine(WebLayoutHelper.BeginSimpleRow());
			}
		}

		// The Unique property has to be in the dictionary before BeginSimpleGrid receives it,
		// which is why it is added here and not with the earlier properties.
		if (GridType == GridType_Enum.WithBaseTable)
		{
			UniqueHelper.AddUniquePropertyIfNeeded(Unique, properties);
		}
		sbGridOpen.AppendLine(WebLayoutHelper.BeginSimpleGrid(GetControlName("Grid"), gridClass, conditions, orders, properties));

		// The row-selection checkbox is emitted inside the grid before the columns markup, so it
		// precedes every column; its fixed width and height values mirror the ones set for the
		// row-selection case above.
		if (ShouldIncludeRowSelection())
		{
			Dictionary<string, object> overflowGroupBlock = new Dictionary<string, object>();
			overflowGroupBlock["ColAutoResize"] = false;
			overflowGroupBlock["ColWidth"] = 20;
			overflowGroupBlock["Height"] = 17;
			overflowGroupBlock["ColVisible"] = true;
			overflowGroupBlock["ColumnClass"] = settings.RowSelectionColumnClass;
			sbGridOpen.AppendLine(WebLayoutHelper.SimpleGridVariable(GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, overflowGroupBlock));
		}

		// Column markup is delegated to the GridColumnsNode child and placed between the grid's
		// begin and end tags.
		sbGridOpen.AppendLine(GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));
		sbGridOpen.AppendLine(WebLayoutHelper.EndSimpleGrid());

		// Closes the row and the TableGridContainer item opened above. Column filter sections are
		// emitted only inside this branch.
		if (AllowMultipleSelection || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters()
			|| ContainsOverflowActionMenu() || ContainsActionGroups() || ShouldGeneratePaging())
		{
			sbGridOpen.AppendLine(WebLayoutHelper.EndSimpleRow());
			// Paging gets its own row after the grid row and before any filter sections, all
			// inside the container item.
			if (ShouldGeneratePaging())
			{
				sbGridOpen.AppendLine(WebLayoutHelper.BeginSimpleRow());
				AppendPaging(sbGridOpen);
				sbGridOpen.AppendLine(WebLayoutHelper.EndSimpleRow());
			}
			if (GridContainsColumnFilters())
			{
				AppendColumnFilterSections(sbGridOpen);
			}
			sbGridOpen.AppendLine(WebLayoutHelper.EndSimpleItem());
		}
		return sbGridOpen.ToString();
	}

	// A grid with no FiltersNode reports false for every column; otherwise the answer is true when
	// at least one column filter is attached to the given item.
	internal bool ColumnFiltersExistForColumn(IGridItem item)
	{
		FiltersNode filtersNode = GetChildByType<FiltersNode>();
		if (filtersNode == null)
		{
			return false;
		}

		return !filtersNode.GetColumnFiltersForColumn(item).IsEmpty();
	}

	// This is reached only when GridContainsColumnFilters is true, which implies a FiltersNode
	// child exists, so filters is not null here.
	private void AppendColumnFilterSections(StringBuilder sb)
	{
		FiltersNode filters = GetChildByType<FiltersNode>();
		// Columns with no filters produce no markup. For example, with two columns where only the
		// second has two filters, one outer row is emitted, holding an item named after the second
		// column with two inner rows.
		foreach (IGridItem gi in GridItems) // Columns
		{
			IEnumerable<VariableNode> columnFiltersForColumn = filters.GetColumnFiltersForColumn(gi);

			if (!columnFiltersForColumn.IsEmpty())
			{
				sb.AppendLine(WebLayoutHelper.BeginSimpleRow());
				// The section item is named after the column and carries a fixed pair of style
				// classes regardless of the settings.
				sb.AppendLine(WebLayoutHelper.BeginSimpleItemWithClass(gi.Name, "K2BT_GridColumnFilterSection K2BT_EditableForm"));
				foreach (VariableNode vf in columnFiltersForColumn)
				{
					sb.AppendLine(WebLayoutHelper.BeginSimpleRow());
					// Each filter control is rendered by the variable generator into its own row
					// inside the section.
					VariableGenerator.AppendControlColumnFilter(vf, sb);
					sb.AppendLine(WebLayoutHelper.EndSimpleRow());
				}
				sb.AppendLine(WebLayoutHelper.EndSimpleItem());
				sb.AppendLine(WebLayoutHelper.EndSimpleRow());
			}
		}
	}

	// Delegates to the FiltersNode child and returns false when the grid has none.
	public bool GridContainsColumnFilters()
	{
		FiltersNode filter = GetChildByType<FiltersNode>();
		return filter != null ? filter.ContainsColumnFilters() : false;
	}

	// An overflow menu is considered present when any action directly under the columns node has
	// Result equal to "Never"; the comparison is case-sensitive.
	public bool ContainsOverflowActionMenu()
	{
		GridColumnsNode columnsNode = GetChildByType<GridColumnsNode>();
		// The null-conditional chain makes a missing columns node, or a null child list, yield
		// false instead of throwing.
		return columnsNode?.GetChildrenByType<ActionNode>()?.Any(a => (a.Result == "Never")) ?? false;
	}

	// Any ActionGroupNode directly under the columns node counts, and a missing columns node
	// yields false.
	public bool ContainsActionGroups()
	{
		GridColumnsNode columnsNode = GetChildByType<GridColumnsNode>();
		return columnsNode?.GetChildrenByType<ActionGroupNode>()?.Any() ?? false;
	}
}
}
