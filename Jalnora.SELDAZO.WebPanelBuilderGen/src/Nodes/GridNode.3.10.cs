/*
 * Builds the web form markup for a grid node as one string. GetGridAbstractWebForm first fills a
 * dictionary of grid-level properties: sorting, paging, selection, data source and drag and drop.
 * It then appends WebLayoutHelper fragments to a single StringBuilder in this order: an optional
 * wrapper container, an optional check-all cell, the grid itself with an optional selection column
 * and the columns from the GridColumnsNode child, and finally an optional footer and column-filter
 * sections. The public predicates inspect child nodes to decide whether the wrapper is needed, and
 * they report false when the relevant child node is absent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Types;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Navigation;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Infrastructure;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects.Events;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.ObjectTypes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.AttachmentsHelper;
using Jalnora.SELDAZO.ObjectDesigner.Infrastructure.Enums;
using Jalnora.Architecture.Common.Objects.Security;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.WebPropertiesHelpers;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.DataView;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.Common.ObjectCreator;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Common.Forms;
using Jalnora.SELDAZO.Common.Generator;
using Jalnora.SELDAZO.ObjectDesigner.ExtensionProperties;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.ObjectTypes;
using Jalnora.SELDAZO.ObjectDesigner.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers.Model;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.RolesRights;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Represents a Grid node.
	/// </summary>
	[NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true,
	InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[CodeParseHelper.MethodDef("ExportEvent", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[CodeParseHelper.MethodDef("OrderByUCClick", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[CodeParseHelper.MethodDef("ColumnOrderChanged", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[CodeParseHelper.MethodDef("ExportToCsvEvent", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[CodeParseHelper.MethodDef("SwitchToGridView", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	[CodeParseHelper.MethodDef("ImportFromCsv", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[CodeParseHelper.MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[CodeParseHelper.MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true)]
	[CodeParseHelper.MethodDef("OnLineActivateEvent", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[CodeParseHelper.MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[CodeParseHelper.MethodDef("SelectColumns", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[CodeParseHelper.MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridMetadata" , VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
	[VariableDef("ExcelFileName" , VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge" , VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup" , VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder" , VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn" , VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup" , VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl" ,ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExportToCsvControl" , ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ExportControl" , ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// The cast assumes the owning part is a FormDesignerPart; the settings it returns
			// supply the sorting flags and the CSS classes used throughout this method.
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
			// The capacity of 2 is only an initial size; the dictionary grows as the optional
			// properties below are added.
			Dictionary<string, object> beginGridProperties = new Dictionary<string, object>(2);
			
			// Sorting precedence: row selection always wins and also sets BackStyle 3; next,
			// DisableGridSorting forces false; only otherwise does GridSortable apply. Example:
			// row selection on and GridSortable true gives Sortable false.
			if (this.ShouldIncludeRowSelection())
			{
				beginGridProperties.Add("Sortable", false);
				beginGridProperties.Add("BackStyle", 3);
			}
			else if (settings.DisableGridSorting)
			{
				beginGridProperties.Add("Sortable", false);
			}
			else
			{
				beginGridProperties.Add("Sortable", settings.GridSortable);
			}
			// The paging helper writes its entries into the same dictionary, so they travel with
			// the grid begin call.
			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, beginGridProperties);
			beginGridProperties.Add("AllowSelection", this.AllowSelection);
			// A collection property is supplied only for SDT-backed grids.
			if (this.GridType == GridType_Enum.SDTGrid)
			{
				beginGridProperties.Add("collection", this.GetSDTCollection());
			}
			// ControlBaseTable needs both a base transaction and the WithBaseTable grid type;
			// otherwise the key is left out.
			if (this.BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
			{
				beginGridProperties.Add("ControlBaseTable", WebLayoutHelper.ControlBaseTable(BaseTrn, ((IGrid)this).TableDefinition));
			}
			beginGridProperties.Add("MaxRows", maxRows);
			// With multiple-selection drag and drop, both keys are set. Otherwise each flag is
			// added only when true, so a false flag leaves its key absent rather than set to
			// false. The if/else also keeps Dictionary.Add from seeing either key twice.
			if (this.HasMultipleSelectionDragAndDrop())
			{
				beginGridProperties.Add("AllowDrag", true);
				beginGridProperties.Add("AllowDrop", true);
			}
			else
			{
				if (this.AllowDrag)
					beginGridProperties.Add("AllowDrag", true);
				if (this.AllowDrop)
					beginGridProperties.Add("AllowDrop", true);
			}
			
			StringBuilder sb = new StringBuilder();
			// When selection is allowed, the control id is prefixed with a space-separated marker;
			// for example, Id 7 becomes "Grid_AllowSelection 7".
			string gridControlId = this.Id.ToString();
			if (this.AllowSelection)
			{
				gridControlId = "Grid_AllowSelection " + gridControlId;
			}

			// The wrapper container is opened for any of these conditions, and it is closed
			// further down under the same conditions. Any change to one
			// condition list has to be mirrored in the other, or the begin and end calls no longer
			// pair up.
			if (this.ShowCheckAllOutsideGrid() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters() || ContainsOverflowActionMenu() || ContainsActionGroups() || this.HasGridFooter())
			{
				sb.Append(WebLayoutHelper.BeginContainer(this.TableGridContainer, settings.TableGridContainerProperties));
				sb.Append(WebLayoutHelper.BeginCell());
				// The check-all variable gets its own cell, which is then closed and a new cell
				// opened, so the grid lands in the second cell of the wrapper.
				if (this.ShowCheckAllOutsideGrid())
				{
					Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
					checkAllProperties["labelPosition"] = "None";
					sb.Append(WebLayoutHelper.Variable(this.CheckAll, settings.CheckAllClass, "", null, checkAllProperties));
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());
				}
			}
			// The Unique property only makes sense for base-table grids, so it is added only for
			// them and before the grid begin call consumes the dictionary.
			if (this.GridType == GridType_Enum.WithBaseTable)
			{
				Jalnora.SELDAZO.Common.ExtendProperties.UniqueHelper.AddUniquePropertyIfNeeded(Unique, beginGridProperties);
			}
			sb.Append(WebLayoutHelper.BeginSimpleGrid(this.Grid, gridControlId, conditions, orders, beginGridProperties));
			
			// The selection checkbox column is emitted before any user columns, so it is always
			// the first column, with a fixed width of 20 and no auto-resize.
			if (this.ShouldIncludeRowSelection())
			{
				Dictionary<string, object> columnProperties = new Dictionary<string, object>();
				columnProperties["ColAutoResize"] = false;
				columnProperties["ColWidth"] = 20;
				columnProperties["Height"] = 17;
				columnProperties["ColVisible"] = true;
				columnProperties["ColumnClass"] = settings.ItemSelectedColumnClass;
				sb.Append(WebLayoutHelper.SimpleGridVariable(this.ItemSelected, "CheckBoxInGrid", "", null, columnProperties));
			}
			// GridColumnsNode is used here without a null check, so a grid node is expected to
			// always carry that child.
			sb.Append(GetChildByType<GridColumnsNode>().GetGridColumns(webFormPart));
			sb.Append(WebLayoutHelper.EndSimpleGrid());

			if (this.ShowCheckAllOutsideGrid() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters() || ContainsOverflowActionMenu() || ContainsActionGroups() || this.HasGridFooter())
			{
				// This closes the cell opened for the grid, either the first cell or the second
				// one when the check-all cell came first.
				sb.Append(WebLayoutHelper.EndCell());
				// The footer sits in its own cell after the grid cell and before any filter
				// sections.
				if (this.HasGridFooter())
				{
					sb.Append(WebLayoutHelper.BeginCell());
					this.AppendGridFooter(sb);
					sb.Append(WebLayoutHelper.EndCell());
				}
				// Column-filter sections are appended inside this branch, which is always entered
				// when the grid contains column filters.
				if (GridContainsColumnFilters())
				{
					AppendColumnFilterSections(sb);
				}
				sb.Append(WebLayoutHelper.EndContainer());
			}
			return sb.ToString();
		}
        // Returns true only when a FiltersNode child exists and it yields at least one column
        // filter for the given item.
        internal bool ColumnFiltersExistForColumn(IGridItem item)
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            return (filtersNode != null) && !filtersNode.GetColumnFiltersForColumn(item).IsEmpty();
        }
        private void AppendColumnFilterSections(StringBuilder sb)
        {
            // There is no null check on filtersNode. The only caller runs this after
            // GridContainsColumnFilters returned true, and that in turn requires the FiltersNode
            // child to exist.
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            
            // Grid items are visited in grid order, and only items with at least one column filter
            // produce output. Each such item gets a cell holding a container identified by
            // ColumnFilterSection(item), with every filter in its own inner cell.
            foreach (var item in this.GridItems)
            {
                IEnumerable<VariableNode> columnFiltersForColumn = filtersNode.GetColumnFiltersForColumn(item); 

                if (!columnFiltersForColumn.IsEmpty())
                {
                    sb.Append(WebLayoutHelper.BeginCell());
                    sb.Append(WebLayoutHelper.BeginContainer(WebLayoutHelper.ColumnFilterSection(item), "K2BT_GridColumnFilterSection"));
                    foreach (VariableNode columnFilter in columnFiltersForColumn)
                    {
                        sb.Append(WebLayoutHelper.BeginCell());
                        columnFilter.AppendColumnFilterWebForm(sb);
                        sb.Append(WebLayoutHelper.EndCell());
                    }

                    sb.Append(WebLayoutHelper.EndContainer());
                    sb.Append(WebLayoutHelper.EndCell());
                }
            }
        }
        // The null-conditional chain turns a missing FiltersNode into false instead of throwing.
        public bool GridContainsColumnFilters()
        {
            return GetChildByType<FiltersNode>()?.ContainsColumnFilters() ?? false;
        }
        public bool ContainsOverflowActionMenu()
		{
			// An action counts as overflow when its display type's string form is "Never". The
			// result is null when there is no GridColumnsNode, and the check below maps that case
			// to false.
			bool? containsOverflowAction = GetChildByType<GridColumnsNode>()?.GetChildrenByType<ActionNode>()?.Any(a => a.GridActionDisplayType.ToString() == "Never");
			if (containsOverflowAction == null)
				return false;
			return containsOverflowAction ?? false;
		}
		public bool ContainsActionGroups()
		{
			// Any ActionGroupNode under the columns node is enough to require the wrapper
			// container. A missing columns node yields null, which is reported as false.
			bool? containsActionGroups = GetChildByType<GridColumnsNode>()?.GetChildrenByType<ActionGroupNode>()?.Any();
			if (containsActionGroups == null)
			{
				return false;
			}
			return containsActionGroups  ?? false;
		}
	}
}
