/*
 * Generates the code for a grid on a web panel. The class attributes declare the variables, user
 * controls and events the grid uses, each named from a pattern containing {InternalName}.
 * AppendGridStartEventCode adds the order-by user control setup after the base start-event code.
 * That setup runs only when ShouldGenerateOrderByUserControl finds an order option that refers to
 * a grid attribute or grid variable. A separate helper writes the column list for the filters user
 * control, one entry per grid item.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Core;
using Jalnora.Common.Framework;
using Jalnora.SELDAZO.Common.Utils;
using System.Linq;
using System.Text;
using Jalnora.Common.Collections;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Extensions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The logical names in these attributes, such as GridOrder, GridOrders, GridColumn and
	// OrderByUC, are the keys passed to GetVariableName and GetControlName below.
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.ReadWrite, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.ReadWrite, "GridOrder_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.ReadWrite, "GridTotals_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.ReadWrite, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.ReadWrite, "GridTotal_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.ReadWrite, "GridOrders_{InternalName}", true)]

	[ControlDef("OverflowMenuUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ReadWrite, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ReadWrite, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ReadWrite, "Export_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ReadWrite, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ReadWrite, "ColumnFilterSections_{InternalName}", false)]

	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName",
		ManagesChildrenSet = true)]

	[VariableDef("GridColumn", VariableVisibilityType_Enum.ReadWrite, "GridColumn_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.ReadWrite, "GridColumns_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.ReadWrite, "FreezeColumnTitles_{InternalName}", true)]

	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ReadWrite, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ReadWrite, "SELDAZOSelectColumns{InternalName}", false)]

	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ReadWrite, "OrderByUC_{InternalName}", false)]
	[MethodDef("HideShowColumns", MethodType_Enum.UserControlEvent, MethodVisibilityType_Enum.ReadWrite, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.SubroutineCall, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.SubroutineCall, MethodVisibilityType_Enum.ReadWrite, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.SubroutineCall, MethodVisibilityType_Enum.ReadWrite, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.SubroutineCall, MethodVisibilityType_Enum.ReadWrite, "'Export_{InternalName}'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.SubroutineCall, MethodVisibilityType_Enum.ReadWrite, "{InternalName}.OnLineActivate", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.ReadWrite, "ExcelFileName_{InternalName}", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.UserControlEvent, MethodVisibilityType_Enum.ReadWrite, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.UserControlEvent, MethodVisibilityType_Enum.ReadWrite, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.UserControlEvent, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]

	
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {
		// Reports whether any action under the grid columns has a DATAVIEW_VAL other than "Never".
		// The null-conditional chain returns false when there is no GridColumnsNode child or no
		// action list.
		bool ContainsOverflowActionMenu()
		{
			return GetChildByType<GridColumnsNode>()?.GetChildrenByType<ActionNode>()?.Any(a => DATAVIEW_VAL(a) != "Never") ?? false;
		}
		internal bool ShouldGenerateOrderByUserControl()
		{
			// The checks after this line are joined with &&, so they stop at the first one that
			// fails.
			var settings = this.GetSettingsProperties<WebPanelDesignerSettings>();
			OrdersNode orders;
			// The OrdersNode is fetched inside the condition, so it is read only if the web form
			// and the BuildOrderByUC setting checks pass. A null result makes the whole method
			// return false. An order option counts only if its AttributeOrVariable is set and its
			// Behind is one of GridAttributes or GridVariables.
			return this.PartAsWebForm() != null && settings.BuildOrderByUC && (orders = GetChildByType<OrdersNode>()) != null &&
				orders.GecyviLorptions()
				.Any(or => or.AttributeOrVariable != null &&
					(GridAttributes.Any(a => a == or.AttributeOrVariable.Behind) || GridVariables.Any(g => g == or.AttributeOrVariable.Behind)));

		}

		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			// The base start-event code is written first and a blank line follows it, so the
			// order-by setup always comes after it in the generated event.
			base.AppendGridStartEventCode(sb);
			sb.AppendLine();
			AppendOrderByUCInitializationCode(sb);
		}
		private void AppendGridFiltersUCInitializationCode(StringBuilder sb)
		{
			// Emits nothing when the grid has no column filters, so the GridColumns variable is
			// then never built.
			if (GridContainsColumnFilters())
			{
				sb.AppendLine($"{this.GetControlName("GridFiltersUC")}.GridControlName = {this.GetControlName("Grid")}.InternalName");
				sb.AppendLine($"&{this.GetVariableName("GridColumns")} = new()");
				// Index counts every IGridItem child, starting at 1, so GridColumnIndex matches
				// the item's position among grid items.
				int index = 0;
				var gridItems = GetChildByType<GridColumnsNode>().Children.Where(n => n is IGridItem);
				var filters = GetChildByType<FiltersNode>();
				foreach (IGridItem gridItem in gridItems)
				{
					index++;
					// The same GridColumn variable is reset with new() on each pass before its
					// fields are set and it is added to the list.
					sb.AppendLine($"&{this.GetVariableName("GridColumn")} = new()");
					sb.AppendLine("&" + this.GetVariableName("GridColumn") + ".ColumnFilterSectionInternalName = " + gridItem.ColumnFilterSection.InternalName + ".InternalName");
					sb.AppendLine($"&{this.GetVariableName("GridColumn")}.GridColumnIndex = {index}");
					// The bool returned by GridItemIsRendered is joined into the string as True or
					// False.
					sb.AppendLine("&" + this.GetVariableName("GridColumn") + ".ContainsActiveFilter = " + filters.GridItemIsRendered(gridItem));
					sb.AppendLine("&" + this.GetVariableName("GridColumns") + ".Add(&" + this.GetVariableName("GridColumn") + ")");
				}
			}
		}
		private void AppendOrderByUCInitializationCode(StringBuilder sb)
		{
			// Emits nothing unless ShouldGenerateOrderByUserControl passes. That also guarantees
			// an OrdersNode child exists for the lookups below.
			if (ShouldGenerateOrderByUserControl())
			{
				sb.AppendLine($"{this.GetControlName("OrderByUC")}.GridControlName = {this.GetControlName("Grid")}.InternalName");
				sb.AppendLine($"&{this.GetVariableName("GridOrders")} = new()");
				int index = 0;
				// Only AttributeNode and VariableNode columns are looked up. Any other child keeps
				// -1 for both orders and is skipped.
				foreach (var item in GetChildByType<GridColumnsNode>().Children)
				{
					int aoorder = -1, booldesc = -1;
					if (item is AttributeNode)
					{
						AttributeNode att = item as AttributeNode;
						// FindIndex returns the position of the first ascending order option
						// behind this attribute; -1 means no ascending option refers to the
						// column.
						aoorder = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.Behind == att && or.Ascending == true);
						// Descending counterpart of the lookup above: the position of the first
						// option with Ascending false for this attribute, or -1.
						booldesc = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.Behind == att && or.Ascending == false);
					}
					else if (item is VariableNode)
					{
						VariableNode var = item as VariableNode;
						// Variable columns use the same two lookups, matching Behind against the
						// variable node.
						aoorder = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.Behind == var && or.Ascending == true);
						booldesc = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.Behind == var && or.Ascending == false);
					}
					// A column is written only if it has an ascending option, a descending option,
					// or both.
					if (aoorder != -1 || booldesc != -1)
					{
						// Index advances only for written columns. For example, if the first
						// column has no order options and the second has an ascending option at
						// position 2, the second gets GridColumnIndex 1, AscendingOrder 2 and
						// DescendingOrder -1.
						index++;
						sb.AppendLine($"&{this.GetVariableName("GridOrder")} = new()");
						if (aoorder != -1)
							sb.AppendLine($"&{this.GetVariableName("GridOrder")}.AscendingOrder = {aoorder}");
						else
							sb.AppendLine($"&{this.GetVariableName("GridOrder")}.AscendingOrder = -1");
						if (booldesc != -1)
							sb.AppendLine($"&{this.GetVariableName("GridOrder")}.DescendingOrder = {booldesc}");
						else
							sb.AppendLine($"&{this.GetVariableName("GridOrder")}.DescendingOrder = -1");
						// Written after both order fields, just before the entry is added to the
						// GridOrders collection.
						sb.AppendLine($"&{this.GetVariableName("GridOrder")}.GridColumnIndex = {index}");
						sb.AppendLine("&" + this.GetVariableName("GridOrders") + ".Add(&" + this.GetVariableName("GridOrder") + ")");
					}
				}
			}
		}
	}
}
