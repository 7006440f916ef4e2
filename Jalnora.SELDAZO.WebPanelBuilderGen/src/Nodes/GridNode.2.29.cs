/*
 * Generates the abstract web form markup for a grid in a web panel designer. When multiple
 * selection, a user order-by control, aggregation totals or column filters are present, the grid
 * is wrapped in a one-row container table. The class attributes declare per-grid variables,
 * controls and methods whose generated names embed the node's InternalName. GetGridAbstractWebForm
 * first collects grid properties from the designer settings and node flags, then emits the
 * container, the grid, its optional checkbox column and its columns, and the extra controls.
 * Helpers consult the child FiltersNode and OrdersNode to decide which extras to emit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each generated name is built from a template with {InternalName} filled in, so a grid named
	// Orders gets the variable GridOrders_Orders and the control OrderByUC_Orders, keeping several
	// grids on one panel apart.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]

	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Public, "GridTotal_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Public, "GridTotals_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]

	[ControlDef("OrderByUC", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "GridFiltersUC_{InternalName}", false)]

	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.EVENT, MethodVisibilityType_Enum.ForLocalParsing, "'ToggleContentView_{InternalName}'", true)]

	[MethodDef("SelectColumns", MethodType_Enum.EVENT, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("HideShowColumns", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]

	[MethodDef("ExportEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
	[ControlDef("ExportControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]

	[MethodDef("OrderByUCClick", MethodType_Enum.EVENT, MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]

	[ControlDef("ColumnFilterSections", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		// A true result from the base check wins outright; otherwise grid settings are generated
		// only when the designer settings allow them, the form uses the Abstract generator and
		// runtime column selection is allowed.
		public override bool ShouldGenerateGridSettings()
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			if (base.ShouldGenerateGridSettings())
				return true;

			if (!settings.AllowGridSettings)
				return false;

			// Forms built by any generator other than Abstract never get grid settings from this
			// override.
			if ((FormDesignerPart.KBObject as WebFormNode).GetWebFormGenerator() != WebFormGenerators_Enum.Abstract)
				return false;

			return GetAllowRuntimeColumnSelectionValue();
		}

		// Returns the grid markup as one string; orders, conditions and maxRows are passed
		// straight into the grid element and its MaxRows property.
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> properties = new Dictionary<string, object>();
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			// Row selection and user ordering both switch off column-header sorting, and row
			// selection also sets BackStyle; only when neither applies does AllowSortColumns
			// decide.
			if (ShouldIncludeRowSelection())
			{
				properties.Add("Sortable", false);
				properties.Add("BackStyle", 3);
			}
			else if (settings.AllowUserOrder)
				properties.Add("Sortable", false);
			else
				properties.Add("Sortable", settings.AllowSortColumns);

			// Paging properties are added to the same dictionary, so they travel with the grid
			// element.
			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, properties);

			properties.Add("AllowSelection", AllowSelection);

			// The data source key depends on the grid type. An SDT grid gets its collection, and a
			// base-table grid gets the control base table only when BaseTrn is set. Any other case
			// adds neither key.
			if (GridType == BaseGridNode.GridType_Enum.SDTGrid)
				properties.Add("collection", GetSDTCollection());
			else if (BaseTrn != null && GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				properties.Add("ControlBaseTable", BaseTrn.GetWebFormControlBaseTable(FormDesignerPart.Model));

			properties.Add("MaxRows", maxRows);

			// Multiple-selection drag and drop sets both flags; otherwise the flags are checked
			// one at a time, so with AllowDrag and AllowDrop both true but no multiple selection,
			// only AllowDrag is emitted.
			if (HasMultipleSelectionDragAndDrop())
			{
				properties.Add("AllowDrag", true);
				properties.Add("AllowDrop", true);
			}
			else if (AllowDrag)
			{
				properties.Add("AllowDrag", true);
			}
			else if (AllowDrop)
			{
				properties.Add("AllowDrop", true);
			}

			// For example, a GridClass of Grid with AllowSelection on yields the attribute string
			// "Grid_AllowSelection Grid".
			string gridAttributes = GridClass.ToString();
			if (AllowSelection)
				gridAttributes = "Grid_AllowSelection " + gridAttributes;

			// The same predicates are evaluated again after the grid to choose which cells to add,
			// so they must give the same answer both times or the table tags will not match.
			bool useGridContainer = HasMultipleSelection() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters();

			if (useGridContainer)
			{
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlName("TableGridContainer"), settings.GridContainerClass));
				sb.Append(WebLayoutHelper.BeginRow());
				sb.Append(WebLayoutHelper.BeginCell());

				// The check-all variable takes the first cell; a new cell is then opened so the
				// grid sits in its own cell.
				if (HasMultipleSelection())
				{
					Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
					checkAllProperties["labelPosition"] = "None";
					sb.Append(WebLayoutHelper.Variable(this.GetVariableName("CheckAll"), settings.CheckAllClass, "", null, checkAllProperties));
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());
				}
			}

			sb.Append(WebLayoutHelper.BeginSimpleGrid(this.GetControlName("Grid"), gridAttributes, conditions, orders, properties));

			// The checkbox column is emitted before the child columns, so it becomes the grid's
			// first column.
			if (ShouldIncludeRowSelection())
			{
				Dictionary<string, object> selectionProperties = new Dictionary<string, object>();
				selectionProperties["ColAutoResize"] = false;
				selectionProperties["ColWidth"] = 20;
				selectionProperties["Height"] = 17;
				selectionProperties["ColVisible"] = true;
				selectionProperties["ColumnClass"] = settings.CheckBoxColumnClass;
				sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, selectionProperties));
			}

			sb.Append(GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));
			sb.Append(WebLayoutHelper.EndGrid());

			if (useGridContainer)
			{
				// Each extra closes the current cell and opens its own. The cell order is
				// therefore check-all, grid, order-by, totals, filters, and the EndCell after the
				// last block closes whichever cell is still open.
				if (ShouldGenerateOrderByUserControl())
				{
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());
					Dictionary<string, object> propertyValuesOrderByUC = new Dictionary<string, object>();
					// The user control's properties are bound to this grid's own GridOrders and
					// SelectedOrderBy variables declared in the class attributes.
					propertyValuesOrderByUC["GridOrders"] = "&" + this.GetVariableName("GridOrders");
					propertyValuesOrderByUC["SelectedOrderBy"] = "&" + this.GetVariableName("SelectedOrderBy");
					sb.Append(WebLayoutHelper.UserControl(FormDesignerPart.Model, this.GetControlName("OrderByUC"), "SELDAZOOrderBy", propertyValuesOrderByUC));
				}

				if (GridContainsAggregations())
				{
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());
					Dictionary<string, object> gridTotalsPropertyValues = new Dictionary<string, object>();
					gridTotalsPropertyValues["GridTotals"] = "&" + this.GetVariableName("GridTotals");
					sb.Append(WebLayoutHelper.UserControl(FormDesignerPart.Model, this.GetControlName("GridTotalsUC"), "SELDAZOGridTotals", gridTotalsPropertyValues));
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

		// Returns false when the grid has no FiltersNode child; otherwise reports whether any
		// filter targets this column.
		internal bool ColumnFiltersExistForColumn(IGridItem item)
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			if (filtersNode == null)
				return false;
			return !filtersNode.GetColumnFiltersForColumn(item).IsEmpty();
		}

		// Runs only after GridContainsColumnFilters has returned true, so the FiltersNode it reads
		// is present. The outer section holds the grid filters control, bound to GridColumns,
		// followed by one nested section per filtered column.
		private void AppendColumnFilterSections(StringBuilder sb)
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();

			sb.Append(WebLayoutHelper.BeginSection(this.GetControlName("ColumnFilterSections"), null));

			sb.Append(WebLayoutHelper.BeginItem());
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties["GridColumns"] = "&" + this.GetVariableName("GridColumns");

			sb.Append(WebLayoutHelper.UserControl(FormDesignerPart.Model, this.GetControlName("GridFiltersUC"), "SELDAZOGridFilters", properties));
			sb.Append(WebLayoutHelper.EndItem());

			// Columns without filters produce no markup. For example, a column Price with two
			// filters yields one section PriceColumnFilters holding two items, one per filter.
			foreach (var column in GridItems)
			{
				var filters = filtersNode.GetColumnFiltersForColumn(column);
				if (!filters.IsEmpty())
				{
					sb.Append(WebLayoutHelper.BeginItem());
					sb.Append(WebLayoutHelper.BeginSection(column.Name + "ColumnFilters", "K2BT_GridColumnFilterSection"));

					foreach (var filter in filters)
					{
						sb.Append(WebLayoutHelper.BeginItem());
						filter.AppendGenerateCode(sb);
						sb.Append(WebLayoutHelper.EndItem());
					}
					sb.Append(WebLayoutHelper.EndSection());
					sb.Append(WebLayoutHelper.EndItem());
				}
			}

			sb.Append(WebLayoutHelper.EndSection());
		}

		// A grid with no FiltersNode child counts as having no column filters.
		private bool GridContainsColumnFilters()
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			return filtersNode != null && filtersNode.ContainsColumnFilters();
		}

		// All of these must hold: a dynamic form, user ordering allowed in the settings, an
		// OrdersNode that does not allow empty orders, a described order option, and at least one
		// variable or attribute column.
		internal bool ShouldGenerateOrderByUserControl()
		{
			if (!(FormDesignerPart.KBObject as WebFormNode).IsDynamic())
				return false;

			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			if (!settings.AllowUserOrder)
				return false;

			OrdersNode orders = GetChildByType<OrdersNode>();

			// A missing OrdersNode, or one that allows empty orders, suppresses the control.
			if (orders == null || orders.AreEmptyOrdersAllowed())
				return false;

			// Options with null or empty descriptions do not count, so orders without any
			// description never produce the control.
			return orders.GecyviLorptions().Any(or => !String.IsNullOrEmpty(or.Description)) &&
				(GridVariables.Any(gridVariable => gridVariable.IsVariable) ||
				GridAttributes.Any(gridAttribute => gridAttribute.IsAttribute));
		}
	}
}
