/*
 * Writes lines of generated event code into a StringBuilder for one grid node: per-row style class
 * assignments, extra statements for the grid's refresh code, and a legacy select-all checkbox
 * header. AppendSpecificGridRefreshCode is the entry point for refresh code. It emits order-by and
 * grid-configuration statements, then calls three initialization helpers in a fixed order.
 * HasConditionalRowOrCellClasses and HasConditionalRowClasses decide whether any conditional-class
 * code is needed at all. The per-node emission is delegated to AppendNodeConditionalClassCode and
 * AppendNodeConditionalRowClassCode for each column node.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanviRa.Resources;

using Artech.Common.Collections;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using NodeDef = Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The name templates below embed the {InternalName} placeholder, so every grid on a panel gets
	// its own variables, events and controls, such as FreezeColumnTitles_ plus the grid's name.
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]

	[MethodDef("ExportToCsvEvent", MethodType_Enum.OnUserEvent, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.OnUserEvent, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.OnUserEvent, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]

	[MethodDef("HideShowColumns", MethodType_Enum.OnGeneratedEvent, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.OnUserEvent, MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("SelectColumns", MethodType_Enum.OnUserEvent, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.OnGeneratedEvent, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.OnGeneratedEvent, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.OnUserEvent, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.OnGeneratedEvent, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.OnUserEvent, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]

	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]

	[NodeDef("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name",
			CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
		// Builds the class assignments for a single row. When row selection is on, it first sets
		// the selection column's class, then lets every action group, action, attribute, variable
		// and SDT variable column append its own conditional class code for the same rowClass.
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			if (ShouldIncludeRowSelection())
			{
				List<string> rowClassToAdd = new List<string>();
				// The selected-row class from the designer settings always comes first, so a
				// selected row carries it even when rowClass is empty.
				rowClassToAdd.Add((string)((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().SelectedRowClass);

				// An empty or null rowClass is dropped rather than joined, which avoids a trailing
				// blank class in the generated expression.
				if (!string.IsNullOrEmpty(rowClass))
				{
					rowClassToAdd.Add(rowClass);
				}

				// Each class becomes a quoted literal, and the literals are joined with a literal
				// space. For example, "Sel" and "Odd" give !'Sel' + !" " + !'Odd', and "Sel" alone
				// gives !'Sel'.
				string columnClasses = string.Join(" + !\" \" + ", rowClassToAdd.Select(p => "!'" + p + "'").ToArray());
				sb.AppendLine("&" + GetVariableName("ItemSelected") + ".ColumnClass = " + columnClasses);
			}

			// Action groups and actions are read from the GridColumnsNode child, while the loops
			// below use the grid's own attribute, variable and SDT variable collections.
			foreach (ActionGroupNode group in base.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionGroupNode>())
				AppendNodeConditionalClassCode(group, sb, rowClass);

			foreach (ActionNode actionChild in base.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
				AppendNodeConditionalClassCode(actionChild, sb, rowClass);

			foreach (AttributeNode a in this.GridAttributes)
				AppendNodeConditionalClassCode(a, sb, rowClass);

			foreach (VariableNode a in this.GridVariables)
				AppendNodeConditionalClassCode(a, sb, rowClass);

			foreach (SDTVariableNode a in this.GridSDTVariables)
				AppendNodeConditionalClassCode(a, sb, rowClass);
		}

		// Returns true as soon as one source of conditional classes is found. Row-level classes
		// are checked first. After that only attribute, visible variable and SDT variable columns
		// count, and action columns are not inspected.
		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			if (HasConditionalRowClasses())
				return true;

			// With an empty column set and no row classes, the result is false.
			foreach (BaseDesignerNode child in cols)
			{
				AttributeNode childAttribute = child as AttributeNode;
				if (childAttribute != null && childAttribute.ConditionalClasses != null && !childAttribute.ConditionalClasses.ConditionalClasses.IsEmpty()) return true;

				VariableNode childVariable = child as VariableNode;
				// Hidden variables are skipped here, so conditional classes on a hidden variable
				// alone do not turn the class code on.
				if (childVariable != null && !childVariable.Hidden && childVariable.ConditionalClasses != null && !childVariable.ConditionalClasses.ConditionalClasses.IsEmpty()) return true;

				SDTVariableNode childSDTVariable = child as SDTVariableNode;
				if (childSDTVariable != null && childSDTVariable.ConditionalClasses != null && !childSDTVariable.ConditionalClasses.ConditionalClasses.IsEmpty()) return true;
			}
			return false;
		}

		// Each level is null-checked, so a missing ConditionalRowClasses object, or one with a
		// null or empty list, yields false instead of throwing.
		private bool HasConditionalRowClasses()
		{
			return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && !ConditionalRowClasses.ConditionalClasses.IsEmpty();
		}

		// The order of these statements follows the order in which they are emitted into the
		// refresh code: order-by sync, grid configuration, conditional classes, filters, then the
		// overflow menu.
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
			{
				// Copies the current ordering into the order-by control's variable, so the control
				// reflects the ordering in use after each refresh.
				sb.AppendLine("&" + GetVariableName("SelectedOrderBy") + " = &" + GetVariableName("OrderedBy"));
			}

			if (ShouldGenerateGridConfiguration())
			{
				sb.AppendLine("Do " + GetMethodName("ApplyGridConfiguration"));
			}

			AppendConditionalRowClassesInitializationCode(sb);
			AppendGridFiltersUCInitializationCode(sb);
			AppendGridActionOverflowMenuInitializationCode(sb);
		}

		// An overflow menu is needed both for overflow actions and for action groups. This links
		// the menu control to the grid through the grid control's InternalName.
		private void AppendGridActionOverflowMenuInitializationCode(StringBuilder sb)
		{
			if (ContainsOverflowActionMenu() || ContainsActionGroups())
			{
				sb.AppendLine(GetControlName("OverflowMenuUC") + ".GridControlName = " + GetControlName("Grid") + ".InternalName");
			}
		}

		// Emits nothing unless some row or cell conditional class exists. Otherwise it sets the
		// selection column header class and then emits row-class code for attributes, variables,
		// SDT variables, actions and action groups, in that order.
		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			GridColumnsNode cols = base.GetChildByType<GridColumnsNode>();
			if (!HasConditionalRowOrCellClasses(cols))
				return;

			if (ShouldIncludeRowSelection())
			{
				// The header class is given as a StyleClass reference to the same selected-row
				// class used for the cells.
				sb.AppendLine("&" + GetVariableName("ItemSelected") + ".ColumnHeaderClass = StyleClass:" + ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().SelectedRowClass);
			}

			// These loops read all children of each type from the columns node, including hidden
			// variables, which the check above ignores.
			foreach (AttributeNode a in cols.GetChildrenByType<AttributeNode>())
				AppendNodeConditionalRowClassCode(a, sb);

			foreach (VariableNode a in cols.GetChildrenByType<VariableNode>())
				AppendNodeConditionalRowClassCode(a, sb);

			foreach (SDTVariableNode a in cols.GetChildrenByType<SDTVariableNode>())
				AppendNodeConditionalRowClassCode(a, sb);

			foreach (ActionNode actionChild in cols.GetChildrenByType<ActionNode>())
				AppendNodeConditionalRowClassCode(actionChild, sb);

			foreach (ActionGroupNode group in cols.GetChildrenByType<ActionGroupNode>())
				AppendNodeConditionalRowClassCode(group, sb);
		}

		// Emits a column title for the selection variable that renders an HTML checkbox named
		// allbox.
		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
			// A TitleFormat of 1 comes before the title, which holds HTML markup rather than plain
			// text.
			sb.AppendLine(string.Format("&{0}.TitleFormat = 1", GetVariableName("ItemSelected")));
			// The title joins three literals so that the selection variable's name lands
			// single-quoted inside the onClick call. For a variable named Sel_G, the call reads
			// checkallgrid(event,'Sel_G'). Argument {1} is string.Empty, so the checkbox's class
			// attribute is always empty.
			sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'",
																   GetVariableName("ItemSelected"),
																   string.Empty));
		}
	}
}
