/*
 * Builds the web form markup for a grid node and declares the variables, events and controls it
 * relies on. GetGridAbstractWebForm collects the grid properties into a dictionary and writes an
 * optional container div around the grid. Inside the grid it writes an optional row-selection
 * checkbox column, then the columns from the GridColumnsNode child. After the grid it adds the
 * extended grid user control and column filter sections, then closes the container. The container
 * opens and closes under the same seven-way condition, built partly from the predicates
 * ContainsOverflowActionMenu, ContainsActionGroups and GridContainsColumnFilters.
 */
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Parts.Settings;
using Jalnora.SELDAZO.Common.Parts.Settings.Interfaces;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Expressions.ExpressionNodes;
using Jalnora.SELDAZO.Common.Localization;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Extend.Libraries;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Providers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Collections;
using Artech.Genexus.Common.Helpers.DynamicProperties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name pattern in these declarations embeds {InternalName}, so each grid node declares
	// its own variables, events and controls rather than sharing one set.
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.ProtectedVariable, "GridMetadataColumnGroup_{InternalName}")]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.ProtectedVariable, "SelectedColumnOrder_{InternalName}")]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.ProtectedVariable, "GridMetadataActionGroup_{InternalName}")]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.ProtectedVariable, "FreezeColumnTitles_{InternalName}")]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.ProtectedVariable, "GridMetadata_{InternalName}")]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.ProtectedVariable, "GridMetadataColumn_{InternalName}")]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.EventSubroutine, MethodVisibilityType_Enum.Protected, @"ExtendedGridUC_{InternalName}.ColumnOrderChanged")]
	[MethodDef("ExportEvent", MethodType_Enum.EventSubroutine, MethodVisibilityType_Enum.Protected, @"'Export_{InternalName}'")]
	[MethodDef("OrderByUCClick", MethodType_Enum.EventSubroutine, MethodVisibilityType_Enum.Protected, @"ExtendedGridUC_{InternalName}.OrderByChanged")]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, @"'E_ApplyGridConfiguration({InternalName})'")]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, @"'U_OnLineActivate({InternalName})'")]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.EventSubroutine, MethodVisibilityType_Enum.Protected, @"{InternalName}.OnLineActivate")]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_HideShowColumns({InternalName})'")]
	[ControlDef("ExportControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.Protected, @"Export_{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.Panel, ControlVisibilityType_Enum.Protected, @"ExtendedGridUC_{InternalName}")]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.Protected, @"ExportToCsv_{InternalName}")]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, @"'E_ApplyFreezeColumnTitles({InternalName})'")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Panel, ControlVisibilityType_Enum.Protected, "ColumnFilterSections_{InternalName}")] 
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Panel, ControlVisibilityType_Enum.Protected, @"ImportFromCsvControl_{InternalName}")]
	[NodeDefinition("Grid", false, "Grid", InternalNameVisible = true, InternalNameDescription = "Name", ManagesChildrenSet = true, CaptionProperties = "InternalName:GridSDT:LevelGridSDT")]
	[MethodDef("ImportFromCsv", MethodType_Enum.EventSubroutine, MethodVisibilityType_Enum.Protected, @"'ImportFromCsv_{InternalName}'")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.ProtectedVariable, "ExcelErr_{InternalName}")]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.EventSubroutine, MethodVisibilityType_Enum.Protected, @"'ExportToCsv_{InternalName}'")]
	[ControlDef("SelectColumns", ControlType_Enum.Panel, ControlVisibilityType_Enum.Protected, @"K2BSelectColumns{InternalName}")]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Panel, ControlVisibilityType_Enum.Protected, @"ExtendedGridUC_{InternalName}")]
	[MethodDef("SelectColumns", MethodType_Enum.EventSubroutine, MethodVisibilityType_Enum.Protected, @"'E_SelectColumns({InternalName})'")] 
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.ProtectedVariable, "SelectedOrderBy_{InternalName}")] 
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.ProtectedVariable, "ExcelFileName_{InternalName}")]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.ProtectedVariable, "GridOrder_{InternalName}")]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Panel, ControlVisibilityType_Enum.Protected, @"FreezeColumnTitlesContainer_{InternalName}")]

	[VariableDef("GridOrders", VariableVisibilityType_Enum.ProtectedVariable, @"GridOrders_{InternalName}")]
	public partial class GridNode : BaseGridNode, IGrid, IStandardActionsSecurity, IFilterContext, ICollectionView, IGenerateObject, IVariablesDefinitionGenerator, IVariablesGenerator
	{
		// Output order is: the container div, the CheckAll variable, the grid start with its
		// properties, the ItemSelected column, the regular columns, the grid end, the extended
		// grid control, the filter sections, then the closing div. The orders, conditions and
		// maxRows arguments are passed into the grid start unchanged, with maxRows also stored as
		// the MaxRows property.
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();

			// The capacity of 2 is only an initial size. Dictionary.Add throws on a repeated key,
			// so each branch below adds each key at most once.
			Dictionary<string, object> properties = new Dictionary<string, object>(2);
			// Row selection overrides both settings: it forces Sortable to false and sets
			// BackStyle to 3. Otherwise DisableSortableGrids wins. For example, if
			// DisableSortableGrids and SortableGridMultiSelection are both true, Sortable is
			// false; with DisableSortableGrids false it takes the SortableGridMultiSelection
			// value.
			if (this.ShouldIncludeRowSelection())
			{
				properties.Add("Sortable", false);
				properties.Add("BackStyle", 3);
			}
			else if (settings.DisableSortableGrids)
				properties.Add("Sortable", false);
			else
				properties.Add("Sortable", settings.SortableGridMultiSelection);

			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, properties);

			properties.Add("AllowSelection", this.AllowSelection);
			// The collection property is set only for SDT grids. The ControlBaseTable description
			// is set only for base-table grids that have a BaseTrn.
			if (GridType == GridType_Enum.SDTGrid)
				properties.Add("collection", GetSDTCollection());
			if (this.BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
				properties.Add("ControlBaseTable", TrnHelper.TrnDescription(this.BaseTrn, this.Part.Model));
			properties.Add("MaxRows", maxRows);

			// Multiple-selection drag and drop turns on both flags whatever AllowDrag and
			// AllowDrop say. The else branch keeps the two keys from being added twice.
			if (this.HasMultipleSelectionDragAndDrop())
			{
				properties.Add("AllowDrag", true);
				properties.Add("AllowDrop", true);
			}
			else
			{
				if (this.AllowDrag)
					properties.Add("AllowDrag", true);
				if (this.AllowDrop)
					properties.Add("AllowDrop", true);
			}

			StringBuilder newLns = new StringBuilder();
			string gridClass = this.GridClass.ToString();
			// The selection class is put in front of the configured class. For example, a
			// GridClass of "Grid" becomes "Grid_AllowSelection Grid".
			if (this.AllowSelection)
				gridClass = "Grid_AllowSelection " + gridClass;

			// Any one of these seven triggers opens the TableGridContainer div. The closing block
			// after the grid tests the same triggers.
			if (ShouldIncludeRowSelection() || this.ShouldGenerateOrderByUserControl() || GridContainsAggregations() || this.GridContainsColumnFilters() || ContainsOverflowActionMenu() || ContainsActionGroups() || this.ShouldGenerateExtendedGridUserControl())
			{
				newLns.Append(WebLayoutHelper.Div(this.GetControlName("TableGridContainer"), settings.TableGridContainerClass));
				newLns.AppendLine();
				// The CheckAll variable is only written inside the container. Row selection is
				// itself a trigger, so the container is open whenever this runs, and the variable
				// sits above the grid with no label.
				if (ShouldIncludeRowSelection())
				{
					Dictionary<string, object> checkBoxRowSelectionProperties = new Dictionary<string, object>();
					checkBoxRowSelectionProperties["labelPosition"] = "None";
					newLns.Append(WebLayoutHelper.Variable(this.GetVariableName("CheckAll"), settings.CheckAllInGridClass, "", null, checkBoxRowSelectionProperties));
					newLns.AppendLine();
					newLns.AppendLine();
				}
			}

			// The unique property is added only for base-table grids. It must be added before
			// BeginSimpleGrid reads the dictionary.
			if (GridType == GridType_Enum.WithBaseTable)
				UniqueHelper.AddUniquePropertyIfNeeded(this.Unique, properties);

			newLns.Append(WebLayoutHelper.BeginSimpleGrid(this.GetControlName("Grid"), gridClass, conditions, orders, properties));
			if (ShouldIncludeRowSelection())
			{
				// The checkbox column is appended right after the grid start and before the
				// regular columns, so it comes first. It is a fixed 20-wide, non-resizing, visible
				// column.
				Dictionary<string, object> colPropertiesCheckBoxRowSelection = new Dictionary<string, object>();
				colPropertiesCheckBoxRowSelection["ColAutoResize"] = false;
				colPropertiesCheckBoxRowSelection["ColWidth"] = 20;
				colPropertiesCheckBoxRowSelection["Height"] = 17;
				colPropertiesCheckBoxRowSelection["ColVisible"] = true;
				colPropertiesCheckBoxRowSelection["ColumnClass"] = settings.CheckBoxInGridCol;
				newLns.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, colPropertiesCheckBoxRowSelection));
			}
			// The regular columns are produced by the GridColumnsNode child from the same web form
			// part.
			newLns.Append(base.GetChildByType<GridColumnsNode>().GetGridColumns(webFormPart));
			newLns.Append(WebLayoutHelper.EndGrid());

			// This condition must stay in step with the opening condition at 110. The closing div
			// is written for every trigger of the opening div, so each opened container gets a
			// matching EndDivTag here.
			if (ShouldIncludeRowSelection() || this.ShouldGenerateOrderByUserControl() || GridContainsAggregations() || this.GridContainsColumnFilters() || ContainsOverflowActionMenu() || ContainsActionGroups() || this.ShouldGenerateExtendedGridUserControl())
			{
				newLns.AppendLine();
				// The extended grid control goes after the grid end but still inside the
				// container, with a blank line on each side.
				if (this.ShouldGenerateExtendedGridUserControl())
				{
					newLns.AppendLine();
					this.AppendExtendedGridUserControl(newLns);
					newLns.AppendLine();
				}
				// Column filter sections are emitted only inside this block, which is always
				// entered when the grid has column filters.
				if (this.GridContainsColumnFilters())
				{
					this.AppendColumnFilterSections(newLns);
				}
				newLns.Append(WebLayoutHelper.EndDivTag());
			}
			return newLns.ToString();
		}

		// Returns false when the grid has no FiltersNode child. Otherwise it returns true when at
		// least one column filter is bound to the given item.
		internal bool ColumnFiltersExistForColumn(IGridItem item)
		{
			FiltersNode filterNode = base.GetChildByType<FiltersNode>();
			if (filterNode == null)
				return false;

			return !filterNode.GetColumnFiltersForColumn(item).IsEmpty();
		}

		// The caller must ensure a FiltersNode exists, because filterNode is used without a check.
		// GridContainsColumnFilters being true guarantees this. Items are visited in GridItems
		// order. Only items that have filters get a section div, named by ColumnFilterSectionName,
		// and every filter in it is followed by a line break.
		private void AppendColumnFilterSections(StringBuilder sb)
		{
			FiltersNode filterNode = base.GetChildByType<FiltersNode>();
			foreach (IGridItem item in this.GridItems)
			{
				IEnumerable<VariableNode> columnFilters = filterNode.GetColumnFiltersForColumn(item);
				if (!columnFilters.IsEmpty())
				{
					sb.AppendLine();
					sb.Append(WebLayoutHelper.Div(item.ColumnFilterSectionName, @"K2BT_GridColumnFilterSection K2BT_EditableForm"));
					foreach (VariableNode variable in columnFilters)
					{
						sb.AppendLine();
						AppendFilter(variable, sb);
						sb.Append(WebLayoutHelper.BrHtml());
					}
					sb.Append(WebLayoutHelper.EndDivTag());
					sb.AppendLine();
				}
			}

		}

		public bool GridContainsColumnFilters()
		{
			// A missing FiltersNode short-circuits to null, which becomes false.
			return base.GetChildByType<FiltersNode>()?.ContainsColumnFilters() ?? false;
		}
		// True when any action returned for the columns node has ShowAsAction equal to "Never".
		// With no columns node, or no such action, the result is false.
		public bool ContainsOverflowActionMenu()
		{
			GridColumnsNode gridColumnsNode = base.GetChildByType<GridColumnsNode>();
			if (gridColumnsNode == null)
				return false;

			IEnumerable<ActionNode> columnActionNode = gridColumnsNode.GetChildrenByType<ActionNode>();
			return (columnActionNode?.Any(a=> a.ShowAsAction == "Never")) ?? false;

		}
		// True as soon as the columns node has at least one action group. A missing columns node
		// or an empty result gives false.
		public bool ContainsActionGroups()
		{
			GridColumnsNode gridColumnsNode = base.GetChildByType<GridColumnsNode>();
			if (gridColumnsNode == null)
				return false;

			IEnumerable<ActionGroupNode> groupActionNodes = gridColumnsNode.GetChildrenByType<ActionGroupNode>();
			return (groupActionNodes?.Any()) ?? false;
		}
	}
}
