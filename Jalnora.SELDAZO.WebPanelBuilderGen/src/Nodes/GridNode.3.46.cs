/*
 * Builds the abstract web-form markup for a grid node and the code for the grid's start event. The
 * grid parameters come from the designer settings and from the node's own flags. When any of four
 * extras apply, the grid is wrapped in a one-row table whose cells hold them: a check-all
 * variable, an order-by user control, a totals user control, or column filter sections. The
 * FiltersNode child supplies the filter sections, while the OrdersNode child and the grid's
 * attributes and variables decide whether the order-by control appears. The same four-way test
 * opens the wrapping table before the grid and decides after it whether to close it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Selection;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Base;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Code;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Variables;
using Jalnora.SELDAZO.ObjectDesigner.Generator2;
using LanviRa.ResourceHelpers;
using LanviRa.Resources;
using AttributesHelper = Jalnora.Genexus.Common.Helpers.AttributesHelper;
using LanviRa.FileHelpers.ExcelReader;
using Jalnora.Common.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebForms.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils.ColorHelpers;
using Microsoft.Win32;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Controls;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Names looked up later through GetProperty, such as "GridTotals", "OrderByUC" and
	// "GridFiltersUC", match the first argument of these definitions, and each pattern carries the
	// {InternalName} placeholder.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("GridFiltersUC", ControlType_Enum.VERSION_TO_BE_GENERATED_COMPONENT, ControlVisibilityType_Enum.VERSION_TO_BE_DETERMINED_VARIABLES, "GridFiltersUC_{InternalName}", false)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.VERSION_TO_BE_DETERMINED_VARIABLES, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.VERSION_TO_BE_DETERMINED_VARIABLES, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.VERSION_TO_BE_DETERMINED_VARIABLES, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.VERSION_TO_BE_DETERMINED_VARIABLES, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.VERSION_TO_BE_DETERMINED_VARIABLES, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.VERSION_TO_BE_DETERMINED_VARIABLES, "GridColumn_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.EVENT_EXTERNAL, MethodVisibilityType_Enum.VERSION_TO_BE_DETERMINED, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.EVENT_EXTERNAL, MethodVisibilityType_Enum.USER_CODE, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.EVENT_EXTERNAL, MethodVisibilityType_Enum.VERSION_TO_BE_DETERMINED, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.EVENT_EXTERNAL, MethodVisibilityType_Enum.VERSION_TO_BE_DETERMINED, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.VERSION_TO_BE_GENERATED_COMPONENT, ControlVisibilityType_Enum.VERSION_TO_BE_DETERMINED_VARIABLES, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.VERSION_TO_BE_GENERATED_COMPONENT, ControlVisibilityType_Enum.VERSION_TO_BE_DETERMINED_VARIABLES, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.VERSION_TO_BE_GENERATED_COMPONENT, ControlVisibilityType_Enum.VERSION_TO_BE_DETERMINED_VARIABLES, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.VERSION_TO_BE_GENERATED_COMPONENT, ControlVisibilityType_Enum.VERSION_TO_BE_DETERMINED_VARIABLES, "OrderByUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.VERSION_TO_BE_DETERMINED_VARIABLES, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.VERSION_TO_BE_DETERMINED_VARIABLES, "GridOrder_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.VERSION_TO_BE_GENERATED_COMPONENT, ControlVisibilityType_Enum.VERSION_TO_BE_DETERMINED_VARIABLES, "Export_{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.USER_CODE_AFTER_GENERATION, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.VERSION_TO_BE_DETERMINED, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.VERSION_TO_BE_DETERMINED_VARIABLES, "GridOrders_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.EVENT_EXTERNAL, MethodVisibilityType_Enum.VERSION_TO_BE_DETERMINED, "{InternalName}.OnLineActivate", true)]

	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Returns one markup string: optionally the opening of a wrapper table and a check-all
		// cell, then the simple grid with its selection column and columns, then any extra cells
		// and the closing of the wrapper.
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// The parent is cast to FormDesignerPart, so this throws if the node sits under any
			// other kind of parent.
			WebPanelDesignerSettings webPanelSettings = ((FormDesignerPart)this.GetParent()).GetSettingsProperties<WebPanelDesignerSettings>();

			Dictionary<string, object> parameters = new Dictionary<string, object>(2);

			// Sorting is turned off by row selection or by the UseOrderByUserControl setting, and
			// only otherwise does GridColumnsSortable decide. For example, with
			// UseOrderByUserControl true and GridColumnsSortable true, Sortable is still false.
			if (ShouldIncludeRowSelection())
			{
				parameters.Add("Sortable", false);
				parameters.Add("BackStyle", 3);
			}
			else if (webPanelSettings.UseOrderByUserControl)
				parameters.Add("Sortable", false);
			else
				parameters.Add("Sortable", webPanelSettings.GridColumnsSortable);

			parameters.Add("AllowSelection", AllowSelection);

			// The collection parameter applies only to SDT grids, and the base table applies only
			// to base-table grids that have a BaseTrn.
			if (GridType == BaseGridNode.GridType_Enum.SDTGrid)
				parameters.Add("collection", this.GetSDTCollection());

			if (BaseTrn != null && GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				parameters.Add("ControlBaseTable", GetControlBaseTable(BaseTrn, (KBModel)FormDesignerPart.ExtractTargetPart(this)));

			parameters.Add("MaxRows", maxRows);

			// The branches are exclusive, so each drag key is added at most once; a second Add of
			// the same key would throw. Multiple-selection drag and drop forces both keys, and
			// otherwise each flag adds its own key.
			if (HasMultipleSelectionDragAndDrop())
			{
				parameters.Add("AllowDrag", true);
				parameters.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
					parameters.Add("AllowDrag", true);
				if (AllowDrop)
					parameters.Add("AllowDrop", true);
			}

			StringBuilder sb = new StringBuilder();

			string gridClass = this.GridClass.ToString();
			// The selection class is prepended to the configured class, so a GridClass of "Grid"
			// becomes "Grid_AllowSelection Grid".
			if (AllowSelection)
				gridClass = "Grid_AllowSelection " + gridClass;

			// The wrapper opens with one cell already begun. If a check-all variable is present,
			// it takes that first cell and the grid moves to a new cell.
			if (ContainsConditionalColumnOrItemSelected(this) || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters())
			{
				sb.Append(WebLayoutHelper.BeginTable((string)this.GetProperty("TableGridContainer"), webPanelSettings.TableGridContainerClass));
				sb.Append(WebLayoutHelper.BeginRow());
				sb.Append(WebLayoutHelper.BeginCell());

				if (ContainsConditionalColumnOrItemSelected(this))
				{
					Dictionary<string, object> checkAllParameters = new Dictionary<string, object>();
					checkAllParameters["labelPosition"] = "None";
					sb.Append(WebLayoutHelper.Variable((string)this.GetProperty("CheckAll"), webPanelSettings.ImageSelectionColor, "", null, checkAllParameters));
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());
				}
			}

			sb.Append(WebLayoutHelper.BeginSimpleGrid((string)this.GetProperty("Grid"), gridClass, conditions, orders, parameters));

			// The item-selected checkbox is emitted before the other columns, so it becomes the
			// first grid column, fixed at 20 wide.
			if (ShouldIncludeRowSelection())
			{
				Dictionary<string, object> parameters2 = new Dictionary<string, object>();

				parameters2["ColAutoResize"] = false;
				parameters2["ColWidth"] = 20;
				parameters2["Height"] = 17;
				parameters2["ColVisible"] = true;
				parameters2["ColumnClass"] = webPanelSettings.ColumnClass;
				sb.Append(WebLayoutHelper.SimpleGridVariable((string)this.GetProperty("ItemSelected"), "CheckBoxInGrid", "", null, parameters2));
			}

			sb.Append(GetGridColumnsFromWebFormContent(this.GetChildByType<GridColumnsNode>(), webFormPart));

			sb.Append(WebLayoutHelper.EndSimpleGrid());

			// This must stay identical to the opening test above. Otherwise the table, row and
			// cell opened there would be left unclosed, or closed without having been opened.
			if (!(ContainsConditionalColumnOrItemSelected(this) || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters()))
				return sb.ToString();

			// Each extra element first closes the current cell and opens a new one. The cells
			// therefore appear in this order: order-by control, totals control, then filter
			// sections.
			if (ShouldGenerateOrderByUserControl())
			{
				sb.Append(WebLayoutHelper.EndCell());
				sb.Append(WebLayoutHelper.BeginCell());

				Dictionary<string, object> parameters2 = new Dictionary<string, object>();
				parameters2["GridOrders"] = "&" + this.GetProperty("GridOrders");
				parameters2["SelectedOrderBy"] = "&" + this.GetProperty("SelectedOrderBy");
				sb.Append(WebLayoutHelper.UserControl((KBModel)FormDesignerPart.ExtractTargetPart(this), (string)this.GetProperty("OrderByUC"), "SELDAZOOrderBy", parameters2));
			}

			if (GridContainsAggregations())
			{
				sb.Append(WebLayoutHelper.EndCell());
				sb.Append(WebLayoutHelper.BeginCell());

				Dictionary<string, object> dictTotals = new Dictionary<string, object>();
				dictTotals["GridTotals"] = "&" + this.GetProperty("GridTotals");
				sb.Append(WebLayoutHelper.UserControl((KBModel)FormDesignerPart.ExtractTargetPart(this), (string)this.GetProperty("GridTotalsUC"), "SELDAZOGridTotals", dictTotals));
			}

			if (GridContainsColumnFilters())
			{
				sb.Append(WebLayoutHelper.EndCell());
				sb.Append(WebLayoutHelper.BeginCell());
				AppendColumnFilterSections(sb);
			}

			// Closes the last cell plus the row and table that were opened before the grid.
			sb.Append(WebLayoutHelper.EndCell());
			sb.Append(WebLayoutHelper.EndRow());
			sb.Append(WebLayoutHelper.EndTable());

			return sb.ToString();
		}
		
		/// <summary>
		/// Determine whether a column is filtered or not.
		/// </summary>
		/// <param name="item">The grid column</param>
		/// <returns>True if the column have any filter.</returns>
		internal bool ColumnFiltersExistForColumn(IGridItem item)
		{
			// A grid with no FiltersNode child has no column filters at all.
			FiltersNode filters = this.GetChildByType<FiltersNode>();
			if (filters == null)
				return false;

			return !filters.GetColumnFiltersForColumn(item).IsEmpty();
		}

		// Emits one container holding a row for the filters user control, then one row per grid
		// column that has filters. Each such row contains a section container with one row per
		// filter. The FiltersNode is not null-checked here; the only caller in this document runs
		// it after GridContainsColumnFilters is true, which needs that child to exist.
		private void AppendColumnFilterSections(StringBuilder sb)
		{
			FiltersNode filters = this.GetChildByType<FiltersNode>();

			sb.Append(WebLayoutHelper.BeginContainer((string)this.GetProperty("ColumnFilterSections"), null));
			sb.Append(WebLayoutHelper.BeginContainerRow());

			Dictionary<string, object> parameters2 = new Dictionary<string, object>();
			parameters2["GridColumns"] = "&" + this.GetProperty("GridColumns");
			sb.Append(WebLayoutHelper.UserControl((KBModel)FormDesignerPart.ExtractTargetPart(this), (string)this.GetProperty("GridFiltersUC"), "SELDAZOGridFilters", parameters2));

			sb.Append(WebLayoutHelper.EndContainerRow());

			// Columns with no filters produce no row, so the section rows follow grid column order
			// with the gaps skipped.
			foreach (IGridItem item in this.GridItems)
			{
				IEnumerable<VariableNode> columnFilters = filters.GetColumnFiltersForColumn(item);

				if (!columnFilters.IsEmpty())
				{
					sb.Append(WebLayoutHelper.BeginContainerRow());
					sb.Append(WebLayoutHelper.BeginContainer(item.GetProperty(BaseGridNode.SELDAZOControls.ColumnFilterSection), "K2BT_GridColumnFilterSection"));

					foreach (VariableNode columnFilter in columnFilters)
					{
						sb.Append(WebLayoutHelper.BeginContainerRow());
						AppendFilterControl(columnFilter, sb);
						sb.Append(WebLayoutHelper.EndContainerRow());
					}

					sb.Append(WebLayoutHelper.EndContainer());
					sb.Append(WebLayoutHelper.EndContainerRow());
				}
			}

			sb.Append(WebLayoutHelper.EndContainer());
		}

		private bool GridContainsColumnFilters()
		{
			// A missing FiltersNode yields false through the null-conditional and null-coalescing
			// operators.
			return this.GetChildByType<FiltersNode>()?.ContainsColumnFilters() ?? false;
		}
		
		// True only if five conditions all hold: the grandparent is a WebFormNode, the
		// UseOrderByUserControl setting is on, an OrdersNode child exists and is enabled, and at
		// least one of its orders refers to something shown in the grid. The settings are read
		// before any check, so the parent cast can throw even in cases that would have returned
		// false.
		internal bool ShouldGenerateOrderByUserControl()
		{
			WebPanelDesignerSettings webFormDesignerSettings = ((FormDesignerPart)this.GetParent()).GetSettingsProperties<WebPanelDesignerSettings>();

			OrdersNode orders = this.GetChildByType<OrdersNode>();

			WebFormNode webFormNode = this.GetParent().GetParent() as WebFormNode;
			if (webFormNode == null)
				return false;

			if (!webFormDesignerSettings.UseOrderByUserControl)
				return false;
	
			if (orders == null)
				return false;

			if (!orders.Enabled)
				return false;

			// An order counts only when its Order is set and it matches either a grid attribute on
			// both DataBase and AttributeName, or a grid variable by name. object.Equals treats
			// two nulls as equal. So an order with AttributeName "CustomerId" and DataBase "Sales"
			// matches only an attribute carrying both of those values.
			return orders.GecyviLorptions().Any(or => 
							or.Order != null &&
							(GridAttributes.Any(a => object.Equals(a.GetProperty("DataBase"), or.GetProperty("DataBase")) && object.Equals(a.GetProperty("AttributeName"), or.GetProperty("AttributeName"))) || 
							GridVariables.Any(v => object.Equals(v.Name, or.GetProperty("VariableName"))))
			);

		}

		// Base start-event code comes first, then column initialization, then order-by control
		// initialization, all appended to the same builder.
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			base.AppendGridStartEventCode(sb);
			AppendGridColumnsInitializationCode(sb);
			AppendOrderByUCInitializationCode(sb);
		}
	}
}
