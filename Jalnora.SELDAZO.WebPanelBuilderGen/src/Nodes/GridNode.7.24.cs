/*
 * Writes lines of generated panel source into a caller-supplied StringBuilder for a grid node:
 * code run on grid refresh, conditional style classes for rows, cells and the row-selection
 * column, overflow-menu wiring and a check-all checkbox title. AppendSpecificGridRefreshCode is
 * the refresh entry point and calls the initialization helpers in a fixed order, so their output
 * appears in that order. HasConditionalRowOrCellClasses gates the class-initialization output. The
 * per-row and per-column work is handed to the child nodes under the grid's GridColumnsNode, each
 * appending to the same builder.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Declares the methods, variables and controls this node contributes to the generated object;
	// each name template embeds {InternalName}, so two grids on one panel get distinct names.
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicApi, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName",
		ManagesChildrenSet = true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, @"OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
		// Emits the column-class assignments for one row class: first the row-selection column,
		// then every action group, action, grid attribute, variable and SDT variable, each
		// appending its own code to the same builder.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			// The selection column always carries the designer's configured selection class, with
			// the row class added after it only when one is given.
			if (ShouldIncludeRowSelection())
			{
				List<string> list = new List<string>();
				list.Add(((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().RowSelectionColumnClass);
				if (!string.IsNullOrEmpty(rowClass))
					list.Add(rowClass);
				// Each class becomes a StyleClass literal and they are joined with a space string
				// in the generated expression, e.g. selection class Sel and row class Odd give
				// StyleClass:Sel + !" " + StyleClass:Odd; with an empty row class only
				// StyleClass:Sel remains.
				string text = string.Join(" + !\" \" + ", list.Select(cls => "StyleClass:" + cls).ToArray());
				sb.AppendLine(string.Concat("&", GetVariableName("ItemSelected"), ".ColumnClass = ", text));
			}

			GridColumnsNode columns = GetChildByType<GridColumnsNode>();
			foreach (ActionGroupNode actionGroup in columns.GetChildrenByType<ActionGroupNode>())
				actionGroup.AppendConditionalClassCodeForRowClass(sb, rowClass);
			foreach (ActionNode action in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
				action.AppendConditionalClassCodeForRowClass(sb, rowClass);
			// The casts require every grid attribute, variable and SDT variable to be the concrete
			// node type; any other implementation throws InvalidCastException.
			foreach (IGridAttributeNode attribute in GridAttributes)
				((AttributeNode)attribute).AppendConditionalClassCodeForRowClass(sb, rowClass);
			foreach (IGridVariableNode variable in GridVariables)
				((VariableNode)variable).AppendConditionalClassCodeForRowClass(sb, rowClass);
			foreach (IGridSDTVariableNode sdtVariable in GridSDTVariables)
				((SDTVariableNode)sdtVariable).AppendConditionalClassCodeForRowClass(sb, rowClass);
		}

		// Returns true as soon as the grid has conditional row classes or any direct child column
		// has a non-empty set of conditional cell classes; actions and action groups are not
		// inspected.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			if (HasConditionalRowClasses())
				return true;

			foreach (BaseDesignerNode current in cols.Children)
			{
				AttributeNode attribute = current as AttributeNode;
				if (attribute != null && attribute.ConditionalCellClasses != null
					&& !Jalnora.Common.Collections.Enumerable.IsEmpty<ConditionalThemeClass>(((ConditionalThemeClasses)attribute.ConditionalCellClasses).ConditionalClasses))
					return true;

				VariableNode variable = current as VariableNode;
				// Hidden variables are skipped, so conditional cell classes on a hidden variable
				// alone never trigger initialization code.
				if (variable != null && !variable.Hidden && variable.ConditionalCellClasses != null
					&& !Jalnora.Common.Collections.Enumerable.IsEmpty<ConditionalThemeClass>(((ConditionalThemeClasses)variable.ConditionalCellClasses).ConditionalClasses))
					return true;

				SDTVariableNode sdtVariable = current as SDTVariableNode;
				if (sdtVariable != null && sdtVariable.ConditionalCellClasses != null
					&& !Jalnora.Common.Collections.Enumerable.IsEmpty<ConditionalThemeClass>(((ConditionalThemeClasses)sdtVariable.ConditionalCellClasses).ConditionalClasses))
					return true;
			}
			return false;
		}

		// Every link in the chain is null-checked, so a missing class set and an empty one both
		// count as no conditional row classes.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasConditionalRowClasses()
		{
			return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && !Jalnora.Common.Collections.Enumerable.IsEmpty<ConditionalThemeClass>((IEnumerable<ConditionalThemeClass>)ConditionalRowClasses.ConditionalClasses);
		}

		// Builds the grid-specific refresh code: the order-by variable is copied from the
		// ordered-by value, the grid configuration subroutine is called, then class, filter and
		// overflow-menu initialization follow in that order.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
				sb.AppendLine(string.Concat("&", GetVariableName("SelectedOrderBy"), " = &", GetVariableName("OrderedBy")));
			if (ShouldGenerateGridConfiguration())
				sb.AppendLine(string.Concat("Do ", GetMethodName("ApplyGridConfiguration")));
			AppendConditionalRowClassesInitializationCode(sb);
			AppendGridFiltersUCInitializationCode(sb);
			AppendGridActionOverflowMenuInitializationCode(sb);
		}

		// The overflow-menu control is told which grid it serves by name, whenever the grid has an
		// overflow action menu or at least one action group.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendGridActionOverflowMenuInitializationCode(StringBuilder sb)
		{
			if (ContainsOverflowActionMenu() || ContainsActionGroups())
				sb.AppendLine(string.Concat(GetControlName("OverflowMenuUC"), ".GridControlName = ", GetControlName("Grid"), ".InternalName"));
		}

		// Appends the class-initialization code for the selection column header and each column
		// type, only when HasConditionalRowOrCellClasses finds something to initialize.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			GridColumnsNode children = GetChildByType<GridColumnsNode>();
			// Because the check ignores actions, action and action-group initialization below is
			// emitted only when the row or some attribute or variable cell also has conditional
			// classes.
			if (!HasConditionalRowOrCellClasses(children))
				return;

			if (ShouldIncludeRowSelection())
				sb.AppendLine(string.Concat("&", GetVariableName("ItemSelected"), ".ColumnHeaderClass = StyleClass:", ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().RowSelectionColumnClass));

			foreach (AttributeNode attribute in children.GetChildrenByType<AttributeNode>())
				attribute.AppendConditionalClassesInitializationCode(sb);
			foreach (VariableNode variable in children.GetChildrenByType<VariableNode>())
				variable.AppendConditionalClassesInitializationCode(sb);
			foreach (SDTVariableNode sdtVariable in children.GetChildrenByType<SDTVariableNode>())
				sdtVariable.AppendConditionalClassesInitializationCode(sb);
			foreach (ActionNode action in children.GetChildrenByType<ActionNode>())
				action.AppendConditionalClassesInitializationCode(sb);
			foreach (ActionGroupNode actionGroup in children.GetChildrenByType<ActionGroupNode>())
				actionGroup.AppendConditionalClassesInitializationCode(sb);
		}

		// Sets the selection column's title to a raw HTML checkbox whose click calls checkallgrid
		// with the event and the selection variable's name.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
			sb.AppendLine(string.Format("&{0}.TitleFormat = 1", GetVariableName("ItemSelected")));
			// Placeholder {0} is used twice, for the assigned variable and, wrapped in single
			// quotes, as the checkallgrid argument; the generated string is concatenated in pieces
			// so those quotes survive inside the literal. The class attribute receives
			// string.Empty.
			sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetVariableName("ItemSelected"), string.Empty));
		}
	}
}
