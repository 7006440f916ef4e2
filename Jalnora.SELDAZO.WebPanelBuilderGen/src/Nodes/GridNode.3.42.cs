/*
 * Generates the abstract web form markup for a grid node and adds order-by setup to its start
 * event code. GetGridAbstractWebForm builds a grid property dictionary from row selection,
 * settings, grid type and drag-and-drop flags. It then writes the grid, with its column markup
 * taken from the GridColumnsNode child. When multiple selection, an order-by user control,
 * aggregations or column filters are present, the grid is wrapped in a one-row container table.
 * Each of these features adds its own cell. The private predicates below decide which cells are
 * emitted and are shared by the opening and closing halves of that wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each definition is the logical name that code passes to GetControl,
	// GetVariable and related lookups, such as OrderByUC, GridOrders and GridTotals below.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(global::LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Code, "Export_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Code, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Code, "GridTotalsUC_{InternalName}", false)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Code, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Code, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Code, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Code, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Code, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Code, "GridColumn_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Code, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Code, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Code, "GridOrders_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Code, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "{InternalName}.OnLineActivate", true)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Code, "OrderByUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Code, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Code, "SELDAZOSelectColumns{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Returns the grid's form markup as a string. The orders and conditions arguments are
		// handed to BeginSimpleGrid unchanged, and maxRows goes into the grid properties.
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)this.Root).GetSettingsProperties<WebPanelDesignerSettings>();
			Dictionary<string, object> dictionary = new Dictionary<string, object>(2);
			Dictionary<string, object> dictionary2 = new Dictionary<string, object>(2);
			// Row selection takes precedence over the settings: the grid is never sortable then,
			// even if GridSortable is true.
			if (this.ShouldIncludeRowSelection())
			{
				dictionary.Add("Sortable", false);
				dictionary.Add("BackStyle", 3);
				dictionary2.Add("ColAutoResize", false);
				dictionary2.Add("ColWidth", 20);
			}
			else if (settingsProperties.UseOrderByUserControl)
			{
				dictionary.Add("Sortable", false);
			}
			else
			{
				dictionary.Add("Sortable", settingsProperties.GridSortable);
			}
			dictionary.Add("AllowSelection", this.AllowSelection);
			// Only SDT grids get a collection property, and only base-table grids with a known
			// BaseTrn get ControlBaseTable, so at most one of the two is added.
			if (this.GridType == GridType_Enum.SDTGrid)
			{
				dictionary.Add("collection", this.GetSDTCollection());
			}
			if (this.BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
			{
				dictionary.Add("ControlBaseTable", this.BaseTrn.ToString(this.Root.Model));
			}
			dictionary.Add("MaxRows", maxRows);
			// Multiple-selection drag and drop forces both drag and drop on. Otherwise each flag
			// is added only when set, so an absent key means off.
			if (this.HasMultipleSelectionDragAndDrop())
			{
				dictionary.Add("AllowDrag", true);
				dictionary.Add("AllowDrop", true);
			}
			else
			{
				if (this.AllowDrag)
				{
					dictionary.Add("AllowDrag", true);
				}
				if (this.AllowDrop)
				{
					dictionary.Add("AllowDrop", true);
				}
			}
			StringBuilder stringBuilder = new StringBuilder();
			// The selection class is prepended to the theme class. A theme rendering as X becomes
			// "Grid_AllowSelection X".
			string text = this.Theme.ToString();
			if (this.AllowSelection)
			{
				text = "Grid_AllowSelection " + text;
			}
			// Computed once so the closing tags below match exactly the table opened here. Any one
			// of the four features is enough to need the container.
			bool useContainer = this.HasMultipleSelection() || this.ShouldGenerateOrderByUserControl() || this.GridContainsAggregations() || this.GridContainsColumnFilters();
			if (useContainer)
			{
				stringBuilder.Append(WebLayoutHelper.Table(this.GetControl("TableGridContainer"), settingsProperties.GridContainerClass));
				stringBuilder.Append(WebLayoutHelper.TR());
				stringBuilder.Append(WebLayoutHelper.TD());
				// The check-all variable gets its own first cell, which is closed and followed by
				// a new cell, so the grid always lands in the cell after it.
				if (this.HasMultipleSelection())
				{
					Dictionary<string, object> dictionary6 = new Dictionary<string, object>();
					dictionary6["labelPosition"] = "None";
					stringBuilder.Append(WebLayoutHelper.Variable(this.GetVariable("CheckAll"), settingsProperties.VariableClass, "", null, dictionary6));
					stringBuilder.Append(WebLayoutHelper.ETD());
					stringBuilder.Append(WebLayoutHelper.TD());
				}
			}
			stringBuilder.Append(WebLayoutHelper.BeginSimpleGrid(this.GetControl("Grid"), text, conditions, orders, dictionary));
			// The checkbox column is written before the user's columns, so it appears as the first
			// grid column, fixed at width 20.
			if (this.ShouldIncludeRowSelection())
			{
				Dictionary<string, object> dictionary5 = new Dictionary<string, object>();
				dictionary5["ColAutoResize"] = false;
				dictionary5["ColWidth"] = 20;
				dictionary5["Height"] = 17;
				dictionary5["ColVisible"] = true;
				dictionary5["ColumnClass"] = settingsProperties.ColumnClass;
				stringBuilder.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariable("ItemSelected"), "CheckBoxInGrid", "", null, dictionary5));
			}
			// The child is used without a null check, so a grid node must contain a
			// GridColumnsNode for this method to succeed.
			stringBuilder.Append(base.GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));
			stringBuilder.Append(WebLayoutHelper.EndSimpleGrid());
			// Each optional panel closes the current cell and opens a new one, giving the order:
			// grid, order-by, totals, filters. The last cell, row and table are closed after the
			// panels.
			if (useContainer)
			{
				if (this.ShouldGenerateOrderByUserControl())
				{
					stringBuilder.Append(WebLayoutHelper.ETD());
					stringBuilder.Append(WebLayoutHelper.TD());
					Dictionary<string, object> dictionary3 = new Dictionary<string, object>();
					// The "&" prefix turns the generated variable names into variable references
					// for the user control properties.
					dictionary3["GridOrders"] = "&" + this.GetVariable("GridOrders");
					dictionary3["SelectedOrderBy"] = "&" + this.GetVariable("SelectedOrderBy");
					stringBuilder.Append(WebLayoutHelper.UserControl(this.Root.Model, this.GetControl("OrderByUC"), "SELDAZOOrderBy", dictionary3));
				}
				if (this.GridContainsAggregations())
				{
					stringBuilder.Append(WebLayoutHelper.ETD());
					stringBuilder.Append(WebLayoutHelper.TD());
					Dictionary<string, object> dictionary7 = new Dictionary<string, object>();
					dictionary7["GridTotals"] = "&" + this.GetVariable("GridTotals");
					stringBuilder.Append(WebLayoutHelper.UserControl(this.Root.Model, this.GetControl("GridTotalsUC"), "SELDAZOGridTotals", dictionary7));
				}
				if (this.GridContainsColumnFilters())
				{
					stringBuilder.Append(WebLayoutHelper.ETD());
					stringBuilder.Append(WebLayoutHelper.TD());
					this.AppendColumnFilterSections(stringBuilder);
				}
				stringBuilder.Append(WebLayoutHelper.ETD());
				stringBuilder.Append(WebLayoutHelper.ETR());
				stringBuilder.Append(WebLayoutHelper.ETable());
			}
			return stringBuilder.ToString();
		}

		// Returns false when there is no FiltersNode child, or when it has no column filters for
		// the given item.
		internal bool ColumnFiltersExistForColumn(IGridItem item)
		{
			FiltersNode childByType = base.GetChildByType<FiltersNode>();
			return childByType != null && !Jalnora.Common.Collections.Enumerable.IsEmpty<VariableNode>(childByType.GetColumnFiltersForColumn(item));
		}

		// Writes an outer section holding the filters user control bound to GridColumns. The outer
		// section then holds one nested section per grid item that has column filters, keyed by
		// the item's web control id. Each filter variable is written and closed with EndControl2.
		// The FiltersNode is dereferenced without a check, so this relies on the caller having
		// confirmed GridContainsColumnFilters.
		private void AppendColumnFilterSections(StringBuilder sb)
		{
			FiltersNode childByType = base.GetChildByType<FiltersNode>();
			sb.Append(WebLayoutHelper.SectionDef(this.GetControl("ColumnFilterSections"), null));
			sb.Append(Environment.NewLine);
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary["GridColumns"] = "&" + this.GetVariable("GridColumns");
			sb.Append(WebLayoutHelper.UserControl(this.Root.Model, this.GetControl("GridFiltersUC"), "SELDAZOGridFilters", dictionary));
			sb.Append(WebLayoutHelper.EndControl2());
			using (IEnumerator<IGridItem> enumerator = base.GridItems.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IGridItem current = enumerator.Current;
					IEnumerable<VariableNode> columnFiltersForColumn = childByType.GetColumnFiltersForColumn(current);
					if (!Jalnora.Common.Collections.Enumerable.IsEmpty<VariableNode>(columnFiltersForColumn))
					{
						sb.Append(Environment.NewLine);
						sb.Append(WebLayoutHelper.SectionDef(current.GetWebControlId(), "K2BT_GridColumnFilterSection"));
						using (IEnumerator<VariableNode> enumerator2 = columnFiltersForColumn.GetEnumerator())
						{
							while (enumerator2.MoveNext())
							{
								VariableNode current2 = enumerator2.Current;
								sb.Append(Environment.NewLine);
								current2.Write(sb);
								sb.Append(WebLayoutHelper.EndControl2());
							}
						}
						sb.Append(WebLayoutHelper.ESectionDef());
						sb.Append(WebLayoutHelper.EndControl2());
					}
				}
			}
			sb.Append(WebLayoutHelper.ESectionDef());
		}

		// Returns false when the grid has no FiltersNode child. Otherwise it delegates to that
		// node.
		private bool GridContainsColumnFilters()
		{
			FiltersNode childByType = base.GetChildByType<FiltersNode>();
			return childByType != null && childByType.ContainsColumnFilters();
		}

		// Returns true only when every condition holds: the root form is responsive, the setting
		// is on, an OrdersNode with sorts exists, and at least one order option names a grid
		// attribute or grid variable. Names are compared case-insensitively, so an option
		// "CustomerName" matches an attribute "customername". Options with a null name never
		// match.
		internal bool ShouldGenerateOrderByUserControl()
		{
			WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)this.Root).GetSettingsProperties<WebPanelDesignerSettings>();
			OrdersNode childByType = base.GetChildByType<OrdersNode>();
			return (this.Root.RootNode as WebFormNode).IsResponsive
				&& settingsProperties.UseOrderByUserControl
				&& childByType != null
				&& childByType.HasSorts()
				&& childByType.GecyviLorptions().Any((OrderOption or) => or.Name != null
					&& (this.GridAttributes.Any((IGridAttributeNode gridAttribute) => string.Equals(or.Name, gridAttribute.InternalName, StringComparison.OrdinalIgnoreCase))
						|| this.GridVariables.Any((IGridVariableNode gridVariable) => string.Equals(or.Name, gridVariable.InternalName, StringComparison.OrdinalIgnoreCase))));
		}

		// The base start event code is written first, then a blank line, then the order-by control
		// initialization, so that initialization follows the inherited code.
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			base.AppendGridStartEventCode(sb);
			sb.AppendLine();
			this.AppendOrderByUCInitializationCode(sb);
		}
	}
}
