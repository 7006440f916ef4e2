/*
 * Generates the web form markup for a grid node. It emits the grid control with its property set,
 * an optional row-selection checkbox column, the markup from the columns child node, and an
 * optional wrapping container. That container holds a check-all variable, a freeze-column-titles
 * block and per-column filter sections. Predicates that inspect the filters, columns, action and
 * action-group child nodes decide whether the container is emitted. The same condition is tested
 * before and after the grid, so a container opened above the grid is always closed below it.
 */
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each attribute declares a generated variable, control or event whose name comes from a
	// template built on InternalName. ExtendedGridUC and OrderByUC share the template
	// "ExtendedGridUC_{InternalName}", and the OrderByChanged and ColumnOrderChanged events are
	// bound to that control.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef(nameof(GridMetadata), VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
	[VariableDef(nameof(GridMetadataActionGroup), VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef(nameof(GridMetadataColumn), VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef(nameof(GridMetadataColumnGroup), VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef(nameof(GridOrder), VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef(nameof(GridOrders), VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef(nameof(SelectedColumnOrder), VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[ControlDef(nameof(FreezeColumnTitlesControlContainer), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Hide, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[MethodDef(nameof(ApplyGridConfiguration), MethodType_Enum.ClientWithServerLogic, MethodVisibilityType_Enum.Hide, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef(nameof(ApplyFreezeColumnTitles), MethodType_Enum.ClientWithServerLogic, MethodVisibilityType_Enum.Hide, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef(nameof(OnLineActivateSubroutine), MethodType_Enum.ClientWithServerLogic, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef(nameof(OnLineActivateEvent), MethodType_Enum.Client, MethodVisibilityType_Enum.Hide, "{InternalName}.OnLineActivate", true)]
	[MethodDef(nameof(ImportFromCsv), MethodType_Enum.Client, MethodVisibilityType_Enum.Hide, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef(nameof(ExportToCsvEvent), MethodType_Enum.Client, MethodVisibilityType_Enum.Hide, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef(nameof(SwitchToGridView), MethodType_Enum.Client, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef(nameof(SelectColumns), MethodType_Enum.Client, MethodVisibilityType_Enum.Hide, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef(nameof(HideShowColumns), MethodType_Enum.ClientWithServerLogic, MethodVisibilityType_Enum.Hide, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef(nameof(OrderByUCClick), MethodType_Enum.Client, MethodVisibilityType_Enum.Hide, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef(nameof(ExportEvent), MethodType_Enum.Client, MethodVisibilityType_Enum.Hide, "'Export_{InternalName}'", true)]
	[MethodDef(nameof(ColumnOrderChanged), MethodType_Enum.Client, MethodVisibilityType_Enum.Hide, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[ControlDef(nameof(ExtendedGridUC), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Hide, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef(nameof(OrderByUC), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Hide, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef(nameof(ExportControl), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Hide, "Export_{InternalName}", false)]
	[ControlDef(nameof(ColumnFilterSections), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Hide, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef(nameof(ExportToCsvControl), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Hide, "ExportToCsv_{InternalName}", false)]
	[ControlDef(nameof(ImportFromCsvCtl), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Hide, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef(nameof(SelectColumns), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Hide, "SELDAZOSelectColumns{InternalName}", false)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// Returns the grid markup as one string. The orders, conditions and maxRows arguments pass
		// straight into the grid's begin tag and its MaxRows property.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// The cast assumes Part is a FormDesignerPart. The settings supply the CSS classes and
			// sorting flags used below.
			WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			// The capacity of 2 is only a starting size; the dictionary grows as later properties
			// are added.
			Dictionary<string, object> properties = new Dictionary<string, object>(2);

			// Row selection overrides the settings: Sortable becomes false and BackStyle is set to
			// 3. Otherwise DisableSortableGrids takes precedence, so DisableSortableGrids=true
			// with SortableGrids=true still gives Sortable=false.
			if (ShouldIncludeRowSelection())
			{
				properties.Add("Sortable", false);
				properties.Add("BackStyle", 3);
			}
			else if (settings.DisableSortableGrids)
			{
				properties.Add("Sortable", false);
			}
			else
			{
				properties.Add("Sortable", settings.SortableGrids);
			}

			// Every key added after this call with Add must not already be present, because
			// Dictionary.Add throws ArgumentException on a duplicate key.
			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, properties);
			properties.Add("AllowSelection", AllowSelection);

			// Only SDT-based grids receive the collection property.
			if (GridType == GridType_Enum.SDTGrid)
			{
				properties.Add("collection", GetSDTCollection());
			}
			// The base table control name is added only when a base transaction exists and the
			// grid is bound to a base table.
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				properties.Add("ControlBaseTable", BaseTrn.GetTable(((FormDesignerPart)Part).KnowledgeBase).ControlName);
			}
			properties.Add("MaxRows", maxRows);

			// Multiple-selection drag and drop turns on both drag and drop. Otherwise each flag is
			// added on its own, and a false flag leaves its key out entirely rather than storing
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

			StringBuilder sb = new StringBuilder();
			// With AllowSelection, the modifiers gain a leading class: for example "X" becomes
			// "Grid_AllowSelection X".
			string gridControlModifiers = GetGridControlModifiers().ToString();
			if (AllowSelection)
			{
				gridControlModifiers = "Grid_AllowSelection " + gridControlModifiers;
			}

			// These seven checks must stay identical to the ones after the grid; otherwise the
			// container opened here is left unclosed, or the closing tag has no matching opening.
			if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters() || ContainsOverflowActionMenu() || ContainsActionGroups() || ShouldGenerateFreezeColumnTitles())
			{
				sb.Append(WebLayoutHelper.Container(GetControlName("TableGridContainer"), settings.TableGridContainerClass));
				sb.Append(Environment.NewLine);
				// The check-all variable sits inside the container, above the grid, and has no
				// label.
				if (ShouldIncludeCheckAll())
				{
					Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
					checkAllProperties["labelPosition"] = "None";
					sb.Append(WebLayoutHelper.Variable(GetVariableName("CheckAll"), settings.CheckAllClass, "", null, checkAllProperties));
					sb.Append(Environment.NewLine);
					sb.Append(Environment.NewLine);
				}
			}

			// The uniqueness property only applies to grids bound to a base table.
			if (GridType == GridType_Enum.WithBaseTable)
			{
				UniqueHelper.AddUniquePropertyIfNeeded(Unique, properties);
			}

			sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlName("Grid"), gridControlModifiers, conditions, orders, properties));

			// The selection checkbox column has a fixed 20-wide, 17-high size and does not
			// auto-resize, so it stays narrow.
			if (ShouldIncludeRowSelection())
			{
				Dictionary<string, object> gridVariableProperties = new Dictionary<string, object>();
				gridVariableProperties["ColAutoResize"] = false;
				gridVariableProperties["ColWidth"] = 20;
				gridVariableProperties["Height"] = 17;
				gridVariableProperties["ColVisible"] = true;
				gridVariableProperties["ColumnClass"] = settings.SelectionColumnClass;
				sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, gridVariableProperties));
			}

			// The columns child node produces its own container markup, which is placed between
			// the grid's begin and end tags.
			string controlContainerName = GetChildByType<GridColumnsNode>().GetGridColumnsControlContainerControlName(webFormPart);
			sb.Append(controlContainerName);
			sb.Append(WebLayoutHelper.EndSimpleGrid());

			if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters() || ContainsOverflowActionMenu() || ContainsActionGroups() || ShouldGenerateFreezeColumnTitles())
			{
				sb.Append(Environment.NewLine);
				// The freeze-column-titles block is written before the filter sections, and both
				// go inside the wrapping container after the grid.
				if (ShouldGenerateFreezeColumnTitles())
				{
					sb.Append(Environment.NewLine);
					AppendFreezeColumnTitles(sb);
					sb.Append(Environment.NewLine);
				}
				if (GridContainsColumnFilters())
				{
					AppendColumnFilterSections(sb);
				}
				sb.Append(WebLayoutHelper.EndContainer());
			}

			return sb.ToString();
		}
		// Returns false when the grid has no filters child; otherwise returns true if at least one
		// filter targets the given column.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ColumnFiltersExistForColumn(IGridItem item)
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();

			if (filtersNode == null)
			{
				return false;
			}

			return !(filtersNode.GetColumnFiltersForColumn(item).IsEmpty());
		}
		// Writes one container per grid column that has column filters; columns without filters
		// produce no output. There is no null check on filtersNode because the caller reaches this
		// only when GridContainsColumnFilters is true, which requires a filters child.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendColumnFilterSections(StringBuilder sb)
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			foreach (IGridItem item in GridItems)
			{
				IEnumerable<VariableNode> columnFilters = filtersNode.GetColumnFiltersForColumn(item);

				if (!columnFilters.IsEmpty())
				{
					sb.Append(Environment.NewLine);

					// The section's control name comes from the column item, and every section
					// uses the same CSS class.
					sb.Append(WebLayoutHelper.Container(item.GetColumnFilterSectionControlName(), "K2BT_GridColumnFilterSection"));

					foreach (VariableNode variable in columnFilters)
					{
						sb.Append(Environment.NewLine);
						// Each filter variable appends its own markup to the shared builder.
						variable.SetFilterVariable(sb);
						sb.Append(Environment.NewLine);
					}

					sb.Append(WebLayoutHelper.EndContainer());
					sb.Append(Environment.NewLine);
				}
			}
		}
		// The null-conditional chain yields false when there is no filters child.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GridContainsColumnFilters()
		{
			return GetChildByType<FiltersNode>()?.ContainsColumnFilters() ?? false;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ContainsOverflowActionMenu()
		{
			// An action counts as an overflow menu action unless its OverflowActionMenu is exactly
			// "Never", using an ordinal, case-sensitive comparison; "Always", "never" or "" all
			// count. A missing columns node gives false.
			return GetChildByType<GridColumnsNode>()?.GetChildrenByType<ActionNode>()?.Any(a => a.OverflowActionMenu != "Never") ?? false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ContainsActionGroups()
		{
			// True when the columns node has at least one action group child; false when it has
			// none or when the columns node is missing.
			return GetChildByType<GridColumnsNode>()?.GetChildrenByType<ActionGroupNode>()?.Any() ?? false;
		}
	}
}
