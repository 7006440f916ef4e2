/*
 * Builds the abstract web-form markup for a grid node by combining designer settings, the node's
 * own flags and its child nodes. GetGridAbstractWebForm fills a property dictionary and sets the
 * grid's CSS class. When any of seven predicates holds, it wraps the grid in a container div.
 * Inside it writes an optional row-selection checkbox column, the column layout from the
 * GridColumnsNode child, and then freeze-column-titles and column filter sections in the
 * container. The helper predicates below inspect the FiltersNode and GridColumnsNode children and
 * return false when those children are missing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using CodeParseHelper = Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The class attributes declare the controls, variables, events and subroutines tied to this
	// node, with names built from a template on InternalName, so two grids with different internal
	// names get distinct generated names.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[CodeParseHelper.MethodDef("SwitchToGridView", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[CodeParseHelper.MethodDef("OnLineActivateSubroutine", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[CodeParseHelper.MethodDef("OnLineActivateEvent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[CodeParseHelper.MethodDef("ApplyGridConfiguration", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[CodeParseHelper.MethodDef("ExportEvent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[CodeParseHelper.MethodDef("OrderByUCClick", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[CodeParseHelper.MethodDef("ImportFromCsv", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[CodeParseHelper.MethodDef("ExportToCsvEvent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[CodeParseHelper.MethodDef("ColumnOrderChanged", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[CodeParseHelper.MethodDef("HideShowColumns", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[CodeParseHelper.MethodDef("ApplyFreezeColumnTitles", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[CodeParseHelper.MethodDef("SelectColumns", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, SELDAZO.Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
	{
		// The orders and conditions strings go straight to BeginSimpleGrid, and maxRows becomes
		// the MaxRows grid property. Every key is added with Dictionary.Add, so adding the same
		// key twice on one path would throw.
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			var settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
			// The capacity of 2 is only an initial size, and the dictionary grows as more
			// properties are added.
			Dictionary<string, object> gridProperties = new Dictionary<string, object>(2);
			// This precedence decides Sortable. Row selection turns sorting off and also sets
			// BackStyle. Otherwise the order-by user control setting turns it off. Otherwise the
			// designer setting decides.
			if (this.ShouldIncludeRowSelection())
			{
				gridProperties.Add("Sortable", false);
				gridProperties.Add("BackStyle", 3);
			}
			else if (settings.GetUseOrderByUserControl())
			{
				gridProperties.Add("Sortable", false);
			}
			else
			{
				gridProperties.Add("Sortable", settings.GetGridSortable());
			}
			// The helper adds the paging-mode entries to the same dictionary before the remaining
			// keys.
			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, gridProperties);
			gridProperties.Add("AllowSelection", this.AllowSelection);
			// Only SDT grids get a collection property.
			if (this.GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				gridProperties.Add("collection", GetSDTCollection());
			}
			// The base table name is written only for base-table grids that have a non-null
			// BaseTrn. Without that check the GetName call would run on null.
			if (BaseTrn != null && this.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				gridProperties.Add("ControlBaseTable", BaseTrn.GetName(this.Part.Model));
			}
			gridProperties.Add("MaxRows", maxRows);
			// Multiple-selection drag and drop forces both flags on. Otherwise AllowDrag and
			// AllowDrop are added independently, and each only when true.
			if (this.HasMultipleSelectionDragAndDrop())
			{
				gridProperties.Add("AllowDrag", true);
				gridProperties.Add("AllowDrop", true);
			}
			else
			{
				if (this.AllowDrag)
				{
					gridProperties.Add("AllowDrag", true);
				}
				if (this.AllowDrop)
				{
					gridProperties.Add("AllowDrop", true);
				}
			}

			StringBuilder gridLayout = new StringBuilder();
			// Example: a ThemeClass of "Grid" with AllowSelection set gives "Grid_AllowSelection
			// Grid". The selection class comes first and the theme class stays last.
			string gridClass = this.ThemeClass.ToString();
			if (this.AllowSelection)
			{
				gridClass = "Grid_AllowSelection " + gridClass;
			}
			// If any of these seven predicates is true, the grid sits inside the
			// TableGridContainer div with the settings CSS class, and Enter opens the first row of
			// that container.
			if (this.ShouldSelectMultiple() || this.ShouldGenerateOrderByUserControl() || this.GridContainsAggregations() || this.GridContainsColumnFilters() || this.ContainsOverflowActionMenu() || this.ContainsActionGroups() || this.ShouldGenerateColumnsCollapsable())
			{
				gridLayout.Append(WebLayoutHelper.Div(this.GetControl("TableGridContainer"), settings.GetTableGridCssClass()));
				gridLayout.Append(WebLayoutHelper.Enter());
				// The select-all checkbox gets its own row above the grid, with its label hidden.
				// Exit then Enter closes that row and opens the one that holds the grid.
				if (this.ShouldSelectMultiple())
				{
					Dictionary<string, object> commonProps = new Dictionary<string, object>();
					commonProps["labelPosition"] = "None";
					gridLayout.Append(WebLayoutHelper.Variable(base.GetUniqueControlName("CheckAll"), settings.GetColumnCheckBoxAllHeader(), "", null, commonProps));
					gridLayout.Append(WebLayoutHelper.Exit());
					gridLayout.Append(WebLayoutHelper.Enter());
				}
			}
			// The Unique property is added before BeginSimpleGrid because the dictionary is
			// consumed there, so later additions would not appear.
			if (this.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				UniqueHelper.AddUniquePropertyIfNeeded(Unique, gridProperties);
			}
			gridLayout.Append(WebLayoutHelper.BeginSimpleGrid(this.GetControl("Grid"), gridClass, conditions, orders, gridProperties));
			// The selection checkbox column is written before the child columns, so it always
			// renders as the first column, with fixed width 20 and height 17 and no auto-resize.
			if (this.ShouldIncludeRowSelection())
			{
				Dictionary<string, object> checkboxActionProperties = new Dictionary<string, object>();
				checkboxActionProperties["ColAutoResize"] = false;
				checkboxActionProperties["ColWidth"] = 20;
				checkboxActionProperties["Height"] = 17;
				checkboxActionProperties["ColVisible"] = true;
				checkboxActionProperties["ColumnClass"] = settings.GetTableGridCustomColumnClass();
				gridLayout.Append(WebLayoutHelper.SimpleGridVariable(base.GetUniqueControlName("ItemSelected"), "CheckBoxInGrid", "", null, checkboxActionProperties));
			}
			// The column layout comes entirely from the GridColumnsNode child.
			gridLayout.Append(this.GetChildByType<GridColumnsNode>().ToWebLayout(webFormPart));
			gridLayout.Append(WebLayoutHelper.EndSimpleGrid());
			// The container's last row and closing div are emitted under the same condition that
			// opened the container, so column filter sections are written whenever it exists.
			if (this.ShouldSelectMultiple() || this.ShouldGenerateOrderByUserControl() || this.GridContainsAggregations() || this.GridContainsColumnFilters() || this.ContainsOverflowActionMenu() || this.ContainsActionGroups() || this.ShouldGenerateColumnsCollapsable())
			{
				// Closes the row that holds the grid, so the following sections each start a row
				// of their own.
				gridLayout.Append(WebLayoutHelper.Exit());
				// The freeze-column-titles control gets its own row, wrapped in its own Enter and
				// Exit.
				if (this.ShouldGenerateColumnsCollapsable())
				{
					gridLayout.Append(WebLayoutHelper.Enter());
					this.AppendFreezeColumnTitlesControl(gridLayout);
					gridLayout.Append(WebLayoutHelper.Exit());
				}
				// This check holding implies a FiltersNode child exists, which
				// AppendColumnFilterSections depends on.
				if (this.GridContainsColumnFilters())
				{
					this.AppendColumnFilterSections(gridLayout);
				}
				gridLayout.Append(WebLayoutHelper.EndDiv());
			}
			return gridLayout.ToString();
		}

		// Returns false when the grid has no FiltersNode child. Otherwise it returns true only
		// when that node lists at least one filter for the given column.
		internal bool ColumnFiltersExistForColumn(IGridItem item)
		{
			var filtersNode = this.GetChildByType<FiltersNode>();
			if (filtersNode == null) return false;
			else return !filtersNode.GetColumnFiltersForColumn(item).IsEmpty();
		}

		// Expects a FiltersNode child, because filtersNode is used without a null check. Columns
		// are visited in GridItems order and those without filters are skipped. Each remaining
		// column gets one row holding a section div named from the item. Inside that div, each
		// filter is written in its own row by FilterGenerator, which appends directly into sb.
		private void AppendColumnFilterSections(StringBuilder sb)
		{
			var filtersNode = this.GetChildByType<FiltersNode>();

			foreach (var item in this.GridItems)
			{
				var filters = filtersNode.GetColumnFiltersForColumn(item);
				if (!filters.IsEmpty())
				{
					sb.Append(WebLayoutHelper.Enter());
					sb.Append(WebLayoutHelper.Div(item.GetColumnFilterSectionControlName(), "K2BT_GridColumnFilterSection K2BT_EditableForm"));
					foreach (var filter in filters)
					{
						sb.Append(WebLayoutHelper.Enter());
						FilterGenerator.GetWebPropertiesExpressionForAutomaticFilter(filter, sb);
						sb.Append(WebLayoutHelper.Exit());
					}
					sb.Append(WebLayoutHelper.EndDiv());
					sb.Append(WebLayoutHelper.Exit());
				}
			}
		}

		public bool GridContainsColumnFilters()
		{
			// The null-conditional and the fallback make this return false when there is no
			// FiltersNode child.
			return this.GetChildByType<FiltersNode>()?.ContainsColumnFilters() ?? false;
		}

		// Checks only ActionNode children directly under the GridColumnsNode. It returns true when
		// any of them has TablePagineMode exactly equal to "Never", using a case-sensitive ordinal
		// comparison.
		public bool ContainsOverflowActionMenu()
		{
			GridColumnsNode gridColumns = this.GetChildByType<GridColumnsNode>();

			if (gridColumns == null)
				return false;

			var actions = gridColumns.GetChildrenByType<ActionNode>();
			if (actions == null)
				return false;

			return actions.Any(a => a.TablePagineMode == "Never");
		}

		// True when the GridColumnsNode has at least one direct ActionGroupNode child. A missing
		// columns node or a null child list gives false.
		public bool ContainsActionGroups()
		{
			GridColumnsNode gridColumns = this.GetChildByType<GridColumnsNode>();
			if (gridColumns == null)
				return false;

			var actionsGroupNodes = gridColumns.GetChildrenByType<ActionGroupNode>();
			if (actionsGroupNodes == null)
				return false;

			return actionsGroupNodes.Any();
		}
	}
}
