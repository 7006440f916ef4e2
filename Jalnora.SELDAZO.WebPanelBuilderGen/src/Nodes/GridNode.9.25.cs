/*
 * Builds fragments of generated source text for a grid node and appends them to a StringBuilder
 * supplied by the caller. AppendSpecificGridRefreshCode is the entry point for the grid's refresh
 * code. It emits statements for order-by and grid configuration, then hands off to helpers for
 * conditional row and cell classes, grid filters and the overflow action menu. The
 * conditional-class helpers first check the node's own ConditionalRowClasses and the children of
 * its GridColumnsNode. They then emit the selected-row class settings, followed by per-child code
 * from AppendChildConditionalClassCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Declares the variables, user controls and methods of this grid node by logical name, each
	// with a target-name template that embeds {InternalName}.
	[VariableDef("SelectedOrderBy", VariableVisibilityType.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType.Private, "GridTotals_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType.Private, "GridTotal_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType.Private, "GridOrders_{InternalName}", true)]

	[ControlDef("OverflowMenuUC", ControlType.UserControl, ControlVisibilityType.Private, "OverflowMenuUC_{InternalName}")]
	[ControlDef("GridFiltersUC", ControlType.UserControl, ControlVisibilityType.Private, "GridFiltersUC_{InternalName}")]
	[ControlDef("ExportControl", ControlType.UserControl, ControlVisibilityType.Private, "Export_{InternalName}")]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType.UserControl, ControlVisibilityType.Private, "FreezeColumnTitlesContainer_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType.UserControl, ControlVisibilityType.Private, "ColumnFilterSections_{InternalName}")]

	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
	InternalNameVisible = true,
	InternalNameDescription = "Name",
	CaptionProperties = new string[] { "InternalName" },
	ManagesChildrenSet = true)]

	[VariableDef("GridColumn", VariableVisibilityType.Private, "GridColumn_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType.Private, "GridColumns_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType.Private, "FreezeColumnTitles_{InternalName}", true)]

	[ControlDef("GridTotalsUC", ControlType.UserControl, ControlVisibilityType.Private, "GridTotalsUC_{InternalName}")]
	[ControlDef("SelectColumns", ControlType.UserControl, ControlVisibilityType.Private, "SELDAZOSelectColumns{InternalName}")]
	[ControlDef("OrderByUC", ControlType.UserControl, ControlVisibilityType.Private, "OrderByUC_{InternalName}")]

	[MethodDef("HideShowColumns", MethodType.Event, MethodVisibilityType.Private, "'E_HideShowColumns({InternalName})'", true)]

	[MethodDef("SwitchToGridView", MethodType.Subroutine, MethodVisibilityType.PrivateStatic, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType.Subroutine, MethodVisibilityType.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType.Subroutine, MethodVisibilityType.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType.Subroutine, MethodVisibilityType.Private, "'Export_{InternalName}'", true)]
	[MethodDef("OnLineActivateEvent", MethodType.Subroutine, MethodVisibilityType.Private, "{InternalName}.OnLineActivate", true)]

	[VariableDef("ExcelFileName", VariableVisibilityType.Private, "ExcelFileName_{InternalName}", true)]

	[MethodDef("ApplyFreezeColumnTitles", MethodType.Event, MethodVisibilityType.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType.Event, MethodVisibilityType.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType.Event, MethodVisibilityType.PublicStatic, "'U_OnLineActivate({InternalName})'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		// Emits the class code for a given row class: first the selected-row column class when row
		// selection is on, then per-child conditional class code in a fixed order (combos,
		// actions, attributes, variables, SDT variables).
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			if (ShouldIncludeRowSelection())
			{
				// The selected-row class always comes first; the row class is added after it only
				// when one is supplied.
				List<string> conditions = new List<string>();
				conditions.Add(this.GetSettingsProperties<WebPanelDesignerSettings>().SelectedRowCssClass);
				if (!string.IsNullOrEmpty(rowClass))
				{
					conditions.Add(rowClass);
				}

				// Joins the classes with a generated space literal, so with "Sel" and "Odd" the
				// result is Sel + !" " + Odd; with no row class it is just Sel.
				string selectedRowCssClass = string.Join(" + !\" \" + ", conditions.Select(t => t).ToArray());

				sb.Append("&" + this.Attribute("ItemSelected") + ".ColumnClass = " + selectedRowCssClass);
			}

			// Combos and actions come from the GridColumnsNode child, while attributes and
			// variables come from the GridAttributes, GridVariables and GridSDTVariables
			// collections.
			foreach (ComboNode condition in GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
			{
				AppendChildConditionalClassCode(condition, sb, rowClass);
			}

			foreach (ActionNode action in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
			{
				AppendChildConditionalClassCode(action, sb, rowClass);
			}

			foreach (AttributeNode attr in GridAttributes)
			{
				AppendChildConditionalClassCode(attr, sb, rowClass);
			}

			foreach (VariableNode var in GridVariables)
			{
				AppendChildConditionalClassCode(var, sb, rowClass);
			}

			foreach (SDTVariableNode sdtVar in GridSDTVariables)
			{
				AppendChildConditionalClassCode(sdtVar, sb, rowClass);
			}
		}

		// Returns true when the grid itself has row classes, or when any attribute, variable or
		// SDT variable column has a non-null, non-empty conditional class list; it stops at the
		// first match.
		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			if (this.HasConditionalRowClasses())
				return true;

			foreach (BaseDesignerNode child in cols)
			{
				// Each check casts the child and uses null-conditional access, so a child of
				// another type, or one with no ConditionalClasses, simply fails the test.
				if ((child as AttributeNode)?.ConditionalClasses?.ConditionalClasses != null && !((child as AttributeNode).ConditionalClasses.ConditionalClasses.IsEmpty()))
					return true;

				if ((child as VariableNode)?.ConditionalClasses?.ConditionalClasses != null && !((child as VariableNode).ConditionalClasses.ConditionalClasses.IsEmpty()))
					return true;

				if ((child as SDTVariableNode)?.ConditionalClasses?.ConditionalClasses != null && !((child as SDTVariableNode).ConditionalClasses.ConditionalClasses.IsEmpty()))
					return true;
			}
			return false;
		}

		private bool HasConditionalRowClasses()
		{
			// All three parts must hold: the settings object exists, its class list exists, and
			// the list is not empty.
			return this.ConditionalRowClasses != null && this.ConditionalRowClasses.ConditionalClasses != null && !this.ConditionalRowClasses.ConditionalClasses.IsEmpty();
		}

		// The order of the emitted statements is fixed: order-by assignment, grid configuration
		// call, conditional classes, filters, overflow menu.
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			if (this.ShouldGenerateOrderByUserControl())
			{
				// Copies the current ordering into the SelectedOrderBy variable, but only when the
				// order-by user control is generated.
				sb.Append("&" + this.Attribute("SelectedOrderBy") + " = &" + this.Attribute("OrderedBy"));
			}

			if (ShouldGenerateGridConfiguration())
			{
				// Uses EventNameNoGeneration, so this emits only a Do call to
				// ApplyGridConfiguration by name.
				sb.Append("Do " + this.EventNameNoGeneration("ApplyGridConfiguration"));
			}

			AppendConditionalRowClassesInitializationCode(sb);
			AppendGridFiltersUCInitializationCode(sb);
			AppendGridActionOverflowMenuInitializationCode(sb);
		}

		private void AppendGridActionOverflowMenuInitializationCode(StringBuilder sb)
		{
			if (ContainsOverflowActionMenu())
			{
				// Points the overflow menu control at this grid by assigning the grid control's
				// InternalName to GridControlName.
				sb.Append(this.Control("OverflowMenuUC") + ".GridControlName = " + this.Control("Grid") + ".InternalName");
			}

		}

		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			// The column container is looked up once and used both for the condition check and for
			// the loops that follow.
			GridColumnsNode cols = base.GetChildByType<GridColumnsNode>();
			if (HasConditionalRowOrCellClasses(cols))
			{
				if (ShouldIncludeRowSelection())
				{
					// Row selection adds a header class for the selection column, taken from the
					// theme-prefixed SelectedRowCssClass in the designer settings.
					sb.Append("&" + this.Attribute("ItemSelected") + ".ColumnHeaderClass = ThemeClass:" + this.GetSettingsProperties<WebPanelDesignerSettings>().SelectedRowCssClass);
				}

				// These calls use the overload without a row class, unlike
				// AppendChildConditionalClassCodeForRowClass.
				foreach (AttributeNode attr in cols.GetChildrenByType<AttributeNode>())
				{
					this.AppendChildConditionalClassCode(attr, sb);
				}

				foreach (VariableNode var in cols.GetChildrenByType<VariableNode>())
				{
					AppendChildConditionalClassCode(var, sb);
				}

				foreach (SDTVariableNode sdtVar in cols.GetChildrenByType<SDTVariableNode>())
				{
					AppendChildConditionalClassCode(sdtVar, sb);
				}

				foreach (ActionNode action in cols.GetChildrenByType<ActionNode>())
				{
					this.AppendChildConditionalClassCode(action, sb);
				}
			}
		}

		// Sets the selection column's TitleFormat to 1 and emits its title as checkbox markup.
		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
			sb.Append("&{0}.TitleFormat = 1".FormatWith(this.Attribute("ItemSelected")));
			// Both {0} placeholders become the ItemSelected attribute name, so the onClick call
			// checkallgrid receives that name as a quoted string; {1} fills the class attribute
			// with an empty string.
			sb.Append("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'".FormatWith(Attribute("ItemSelected"),string.Empty));
		}
	}
}
