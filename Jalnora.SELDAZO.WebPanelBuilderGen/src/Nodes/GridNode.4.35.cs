/*
 * Builds the text markup for a grid on a generated web form and decides which extra controls
 * surround it. GetGridAbstractWebForm gathers grid attributes from the designer settings and node
 * properties. When check-all, order-by, totals or column filters are needed, it opens a one-row
 * container table, emits the grid with its columns from the GridColumnsNode child, and gives each
 * optional control its own cell. Column filter sections are built from the FiltersNode child. The
 * grid start event appends order-by control initialization after the base code.
 */
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.UI;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Grids.Columns;
using Artech.Genexus.Common.Objects.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.ObjectProperties.Editors;
using Jalnora.SELDAZO.ObjectDesigner.ObjectProperties.TypeConverters;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.ObjectProperties;
using Jalnora.SELDAZO.ObjectDesigner.Views.Interaction;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Control, variable and method names here are templates containing {InternalName}, so the
	// names depend on this grid's InternalName.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.FromAttribute, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.FromAttribute, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.FromAttribute, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.FromAttribute, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.FromAttribute, "OrderByUC_{InternalName}", false)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.FromAttribute, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.FromAttribute, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.FromAttribute, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.FromAttribute, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.FromAttribute, "GridTotals_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.FromAttribute, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.FromAttribute, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.FromAttribute, "GridColumn_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.FromAttribute, "GridOrders_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.FromAttribute, "Export_{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.FromAttribute, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Conditional, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.FromAttribute, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Fixed, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.FromAttribute, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.FromAttribute, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.FromAttribute, "{InternalName}.OnLineActivate", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Returns the grid's form text. Attributes go into a dictionary passed to BeginSimpleGrid.
		// The optional wrapper table is opened and closed under the same four-part condition.
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// The cast requires the node's KBObject to be a FormDesignerPart; otherwise an
			// InvalidCastException is thrown.
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.KBObject).GetSettingsProperties<WebPanelDesignerSettings>();
			Dictionary<string, object> lGridAttributes = new Dictionary<string, object>(2);

			// The branches are checked in order. Row selection forces Sortable off and sets
			// BackStyle. Otherwise, turning on the order-by options setting forces Sortable off.
			// Only when neither applies does settings.Sortable pass through; for example, with
			// Sortable true and ShowOrderByOptions true the grid gets Sortable false.
			if (ShouldIncludeRowSelection())
			{
				lGridAttributes.Add("Sortable", false);
				lGridAttributes.Add("BackStyle", 3);
			}
			else if (settings.ShowOrderByOptions)
			{
				lGridAttributes.Add("Sortable", false);
			}
			else
			{
				lGridAttributes.Add("Sortable", settings.Sortable);
			}

			lGridAttributes.Add("AllowSelection", this.AllowSelection);
			if (this.GridType == GridType_Enum.SDTGrid)
			{
				// Only SDT grids get a collection attribute, taken from GetSDTCollection.
				lGridAttributes.Add("collection", GetSDTCollection());
			}
			// Both a base transaction and the WithBaseTable grid type are required; either one
			// alone adds no ControlBaseTable.
			if (this.BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
			{
				lGridAttributes.Add("ControlBaseTable", Parser.AsTableEntity(this.BaseTrn, this.KBObject.Model));
			}
			lGridAttributes.Add("MaxRows", maxRows);

			// Multiple-selection drag and drop enables both directions regardless of the
			// individual flags. Otherwise each of AllowDrag and AllowDrop is added only when set,
			// so an unset flag leaves the key absent rather than false.
			if (HasMultipleSelectionDragAndDrop())
			{
				lGridAttributes.Add("AllowDrag", true);
				lGridAttributes.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
				{
					lGridAttributes.Add("AllowDrag", true);
				}
				if (AllowDrop)
				{
					lGridAttributes.Add("AllowDrop", true);
				}
			}

			StringBuilder sb = new StringBuilder();
			string attributesText = GridAttributesText.ToString();
			if (this.AllowSelection)
			{
				// The class name is prepended, so it comes before the configured grid attribute
				// classes.
				attributesText = "Grid_AllowSelection " + attributesText;
			}

			// This test must stay identical to the one that closes the table below. If they
			// differed, the generated markup would have an unclosed or unopened table.
			if (this.ShouldIncludeCheckAll() || this.ShouldGenerateOrderByUserControl() || this.GridContainsAggregations() || this.GridContainsColumnFilters())
			{
				sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(this.GetControlName("TableGridContainer"), settings.TableGridContainerClass));
				sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginRow());
				sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginCell());

				// Check-all gets its own cell. Ending it and opening a fresh cell places the grid
				// in the next cell of the same row.
				if (this.ShouldIncludeCheckAll())
				{
					Dictionary<string, object> lcheckAllAttributes = new Dictionary<string, object>();
					lcheckAllAttributes["labelPosition"] = "None";
					sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableName("CheckAll"), settings.CheckAll, string.Empty, null, lcheckAllAttributes));
					sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndCell());
					sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginCell());
				}
			}

			sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(this.GetControlName("Grid"), attributesText, conditions, orders, lGridAttributes));

			// The selection checkbox column is emitted before the configured columns, so it is the
			// first grid column.
			if (ShouldIncludeRowSelection())
			{
				Dictionary<string, object> collDumAttr = new Dictionary<string, object>();
				collDumAttr["ColAutoResize"] = false;
				collDumAttr["ColWidth"] = 20;
				collDumAttr["Height"] = 17;
				collDumAttr["ColVisible"] = true;
				collDumAttr["ColumnClass"] = settings.ItemSelectedClass;

				sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(this.GetVariableName("ItemSelected"), "CheckBoxInGrid", string.Empty, null, collDumAttr));
			}

			// This requires a GridColumnsNode child; without one, the call throws
			// NullReferenceException.
			sb.AppendLine(this.GetChildByType<GridColumnsNode>().GetGridNodeCode(webFormPart));
			sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSimpleGrid());

			// The cell opened before the grid is still open here. Each optional control ends the
			// current cell and opens a new one, in the order order-by, totals, filters.
			if (this.ShouldIncludeCheckAll() || this.ShouldGenerateOrderByUserControl() || this.GridContainsAggregations() || this.GridContainsColumnFilters())
			{
				if (this.ShouldGenerateOrderByUserControl())
				{
					sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndCell());
					sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginCell());
					Dictionary<string, object> userControlProperties = new Dictionary<string, object>();
					// Each property value is the node's variable name prefixed with "&".
					userControlProperties["GridOrders"] = "&" + this.GetVariableName("GridOrders");
					userControlProperties["SelectedOrderBy"] = "&" + this.GetVariableName("SelectedOrderBy");
					sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.UserControl(this.KBObject.Model, this.GetControlName("OrderByUC"), "K2BOrderBy", userControlProperties));
				}

				// Totals use the GridTotals variable, which must match the name declared by the
				// GridTotals VariableDef on the class.
				if (this.GridContainsAggregations())
				{
					sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndCell());
					sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginCell());
					Dictionary<string, object> userControlProperties = new Dictionary<string, object>();
					userControlProperties["GridTotals"] = "&" + this.GetVariableName("GridTotals");
					sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.UserControl(this.KBObject.Model, this.GetControlName("GridTotalsUC"), "K2BGridTotals", userControlProperties));
				}

				// AppendColumnFilterSections reads the FiltersNode child. It is reached only when
				// GridContainsColumnFilters found that child, so the child is non-null there.
				if (this.GridContainsColumnFilters())
				{
					sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndCell());
					sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginCell());
					this.AppendColumnFilterSections(sb);
				}

				// This closes the last open cell, which is the grid's cell or the last optional
				// control's cell, then the row and the table.
				sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndCell());
				sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndRow());
				sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			}

			return sb.ToString();
		}

		// Returns false when there is no FiltersNode child, or when that child has no column
		// filters for the item.
		internal bool ColumnFiltersExistForColumn(IGridItem item)
		{
			FiltersNode filters = GetChildByType<FiltersNode>();
			if (filters == null)
				return false;

			return !filters.GetColumnFiltersForColumn(item).IsEmpty();
		}

		// Emits a flex table. The first cell holds the filters user control bound to the
		// GridColumns variable, followed by one cell per grid column that has filters.
		private void AppendColumnFilterSections(StringBuilder sb)
		{
			// No null check is made. The only caller here runs after GridContainsColumnFilters has
			// confirmed the child exists.
			FiltersNode filters = GetChildByType<FiltersNode>();

			sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginFlexTable(this.GetControlName("ColumnFilterSections"), null));
			sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginFlexCell());

			Dictionary<string, object> userControlProperties = new Dictionary<string, object>();
			userControlProperties["GridColumns"] = "&" + this.GetVariableName("GridColumns");

			sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.UserControl(this.KBObject.Model, this.GetControlName("GridFiltersUC"), "K2BGridFilters", userControlProperties));
			sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndFlexCell());

			// Columns without filters are skipped. For example, with three columns where only the
			// second has two filters, one section table is emitted, named by that column's
			// ColumnUID and holding two filter cells.
			foreach (var column in GridItems)
			{
				var filtersForColumn = filters.GetColumnFiltersForColumn(column);

				if (filtersForColumn.IsEmpty())
					continue;

				sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginFlexCell());
				sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginFlexTable(column.ColumnUID, "K2BT_GridColumnFilterSection"));
				foreach (var filter in filtersForColumn)
				{
					sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginFlexCell());
					filter.AppendFilterGenerationCode(sb);
					sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndFlexCell());
				}
				sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndFlexTable());
				sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndFlexCell());
			}

			sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndFlexTable());
		}

		private bool GridContainsColumnFilters()
		{
			// A missing FiltersNode yields false through the null-conditional call and the ??
			// operator.
			return GetChildByType<FiltersNode>()?.ContainsColumnFilters() ?? false;
		}

		// All four conditions must hold: the KBObject's parent is a WebFormNode, an OrdersNode
		// child exists, it has modifiable order options, and the ShowOrderByOptions setting is on.
		// In addition, at least one grid attribute or grid variable must match an order option.
		internal bool ShouldGenerateOrderByUserControl()
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.KBObject).GetSettingsProperties<WebPanelDesignerSettings>();
			bool isWeb = (this.KBObject.GetParent() is WebFormNode);
			OrdersNode orders = this.GetChildByType<OrdersNode>();

			// Attributes match through HasAttribute. Variables match when
			// Tools.GetGridColumnAttribute returns their exact VariableName. A grid with matching
			// orders but no matching column therefore gets no order-by control.
			return (isWeb && orders != null && orders.GetModifiableOrderOptions().Any() && settings.ShowOrderByOptions)
				 && (this.GridAttributes.Any(gridAtt => orders.GecyviLorptions().Any(or => or.HasAttribute(gridAtt.Attribute)))
					 || this.GridVariables.Any(gridVar => orders.GecyviLorptions().Any(or => Tools.GetGridColumnAttribute(or) == gridVar.VariableName)));
		}

		// The base start event code is emitted first, then a blank line, then the order-by user
		// control initialization.
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			base.AppendGridStartEventCode(sb);
			sb.AppendLine();
			AppendOrderByUCInitializationCode(sb);
		}
	}
}
