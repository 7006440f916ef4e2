/*
 * Generates lines of panel source code into a StringBuilder for a grid node: the code that runs
 * when the grid refreshes, and the conditional style classes for its columns and rows.
 * AppendSpecificGridRefreshCode is the entry point for refresh. It writes, in a fixed order, an
 * order-by sync, a call to the grid configuration routine, the conditional class setup, filter
 * setup and overflow menu setup. The per-row class code and the setup code both hand each column
 * child the same StringBuilder, so the emitted lines follow the order in which the children are
 * visited.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Types;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

	// The first argument of each ControlDef, VariableDef and MethodDef attribute is a logical name
	// paired with a pattern built on {InternalName}. Names passed below to GetVariableName,
	// GetMethodName and GetControlName, such as SelectedOrderBy, ApplyGridConfiguration and
	// OverflowMenuUC, appear among these first arguments.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Shared, "OrderByUC_{InternalName}", false)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ToggleContentView_{InternalName}'", true)]
	[ControlDefAttribute("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Shared, "GridTotalsUC_{InternalName}", false)]
	[ControlDefAttribute("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Shared, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDefAttribute("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Shared, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.Shared, "GridOrders_{InternalName}", true)]
	[ControlDefAttribute("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Shared, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDefAttribute("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Shared, "ColumnFilterSections_{InternalName}", false)]
	[VariableDefAttribute("GridTotal", VariableVisibilityType_Enum.Shared, "GridTotal_{InternalName}", true)]
	[ControlDefAttribute("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Shared, "Export_{InternalName}", false)]
	[VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.Shared, "SelectedOrderBy_{InternalName}", true)]
	[VariableDefAttribute("GridTotals", VariableVisibilityType_Enum.Shared, "GridTotals_{InternalName}", true)]
	[VariableDefAttribute("FreezeColumnTitles", VariableVisibilityType_Enum.Shared, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Shared, "GridColumn_{InternalName}", true)]
	[VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.Shared, "ExcelFileName_{InternalName}", true)]
	[VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.Shared, "ExcelErr_{InternalName}", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Shared, "GridColumns_{InternalName}", true)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Shared, "OverflowMenuUC_{InternalName}", false)]
	[ControlDefAttribute("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Shared, "ExportToCsv_{InternalName}", false)]
	[ControlDefAttribute("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Shared, "GridFiltersUC_{InternalName}", false)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Shared, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Shared, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Shared, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.Shared, "GridOrder_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateScope, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "'Export_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "OrderByUC_{InternalName}.OrderByChanged", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
		// Emits the code that applies a row's class to every column. The selection checkbox comes
		// first, then action groups and actions taken from the GridColumnsNode child, then
		// GridAttributes, GridVariables and GridSDTVariables. Each child writes its own lines into
		// sb.
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			if (ShouldIncludeRowSelection())
			{
				List<string> list = new List<string>();
				// The settings base class always comes first in the list. rowClass is added only
				// when it is non-empty, so with no row class the ColumnClass gets the base class
				// alone.
				list.Add(((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().OutputBaseClass);
				if (!string.IsNullOrEmpty(rowClass))
				{
					list.Add(rowClass);
				}
				// The separator joins the entries into a concatenation expression in the generated
				// code. For example, the list [Base, &Row] gives `Base + !" " + &Row`, which
				// produces the two class names separated by a space.
				string classes = string.Join(" + !\" \" + ", list.Select((string c) => c).ToArray());
				sb.AppendLine(string.Concat("&", GetVariableName("ItemSelected"), ".ColumnClass = ", classes));
			}
			foreach (ActionGroupNode item in base.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionGroupNode>())
			{
				item.AppendConditionalClassCodeForRowClass(sb, rowClass);
			}
			foreach (ActionNode item2 in base.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
			{
				item2.AppendConditionalClassCodeForRowClass(sb, rowClass);
			}
			foreach (AttributeNode item3 in GridAttributes)
			{
				item3.AppendConditionalClassCodeForRowClass(sb, rowClass);
			}
			foreach (VariableNode item4 in GridVariables)
			{
				item4.AppendConditionalClassCodeForRowClass(sb, rowClass);
			}
			foreach (SDTVariableNode item5 in GridSDTVariables)
			{
				item5.AppendConditionalClassCodeForRowClass(sb, rowClass);
			}
		}

		// Returns true if the grid has conditional row classes, or if any direct child of cols is
		// an attribute, a visible variable or an SDT variable with a non-empty ConditionalClasses
		// list. Other child types and deeper descendants are not examined.
		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			if (HasConditionalRowClasses())
			{
				return true;
			}
			foreach (BaseDesignerNode item in cols.Children)
			{
				AttributeNode attributeNode = item as AttributeNode;
				if (attributeNode != null && attributeNode.ConditionalClasses != null && !Jalnora.Common.Collections.Enumerable.IsEmpty(attributeNode.ConditionalClasses.ConditionalClasses))
				{
					return true;
				}
				VariableNode variableNode = item as VariableNode;
				// Unlike attributes and SDT variables, a hidden variable does not count, even when
				// it has conditional classes.
				if (variableNode != null && !variableNode.IsHidden && variableNode.ConditionalClasses != null && !Jalnora.Common.Collections.Enumerable.IsEmpty(variableNode.ConditionalClasses.ConditionalClasses))
				{
					return true;
				}
				SDTVariableNode sdtVariableNode = item as SDTVariableNode;
				if (sdtVariableNode != null && sdtVariableNode.ConditionalClasses != null && !Jalnora.Common.Collections.Enumerable.IsEmpty(sdtVariableNode.ConditionalClasses.ConditionalClasses))
				{
					return true;
				}
			}
			return false;
		}

		// A null ConditionalRowClasses, or a null inner list, counts as having no row classes, the
		// same as an empty list.
		private bool HasConditionalRowClasses()
		{
			if (ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null)
			{
				return !Jalnora.Common.Collections.Enumerable.IsEmpty((IEnumerable<ConditionalThemeClass>)ConditionalRowClasses.ConditionalClasses);
			}
			return false;
		}

		// The steps always run in this order, so the generated refresh code syncs the order-by
		// value first. It then calls the configuration routine, and only after that initializes
		// classes, filters and the overflow menu.
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
			{
				// Copies the current ordering variable into the order-by control's SelectedOrderBy
				// variable, so the control shows the ordering the grid was refreshed with.
				sb.AppendLine(string.Concat("&", GetVariableName("SelectedOrderBy"), " = &", GetVariableName("OrderedBy")));
			}
			if (ShouldGenerateGridConfiguration())
			{
				sb.AppendLine(string.Concat("Do ", GetMethodName("ApplyGridConfiguration")));
			}
			AppendConditionalRowClassesInitializationCode(sb);
			AppendGridFiltersUCInitializationCode(sb);
			AppendGridActionOverflowMenuInitializationCode(sb);
		}

		// Writes a line only when the root form's generator is not WebModules and the grid has
		// action groups or an overflow action menu. The line tells the overflow menu control which
		// grid it serves by giving it the grid control's InternalName.
		private void AppendGridActionOverflowMenuInitializationCode(StringBuilder sb)
		{
			if ((Part.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.WebModules && (ContainsActionGroups() || ContainsOverflowActionMenu()))
			{
				sb.AppendLine(string.Concat(GetControlName("OverflowMenuUC"), ".GridControlName = ", GetControlName("Grid"), ".InternalName"));
			}
		}

		// Writes nothing at all when HasConditionalRowOrCellClasses finds no conditional classes.
		// Otherwise it visits the column children in this order: attributes, variables, SDT
		// variables, actions, then action groups. This order differs from the order used for the
		// per-row class code above.
		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			GridColumnsNode childByType = GetChildByType<GridColumnsNode>();
			if (!HasConditionalRowOrCellClasses(childByType))
			{
				return;
			}
			if (ShouldIncludeRowSelection())
			{
				// The selection column's header gets the settings base class, prefixed with
				// StyleClass: in the generated assignment.
				sb.AppendLine(string.Concat("&", GetVariableName("ItemSelected"), ".ColumnHeaderClass = StyleClass:", ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().OutputBaseClass));
			}
			foreach (AttributeNode item in childByType.GetChildrenByType<AttributeNode>())
			{
				item.AppendConditionalClassesInitializationCode(sb);
			}
			foreach (VariableNode item2 in childByType.GetChildrenByType<VariableNode>())
			{
				item2.AppendConditionalClassesInitializationCode(sb);
			}
			foreach (SDTVariableNode item3 in childByType.GetChildrenByType<SDTVariableNode>())
			{
				item3.AppendConditionalClassesInitializationCode(sb);
			}
			foreach (ActionNode item4 in childByType.GetChildrenByType<ActionNode>())
			{
				item4.AppendConditionalClassesInitializationCode(sb);
			}
			foreach (ActionGroupNode item5 in childByType.GetChildrenByType<ActionGroupNode>())
			{
				item5.AppendConditionalClassesInitializationCode(sb);
			}
		}

		// Writes two assignments on the ItemSelected variable: TitleFormat set to 1, and a Title
		// holding an HTML checkbox.
		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
			sb.AppendLine(string.Format("&{0}.TitleFormat = 1", GetVariableName("ItemSelected")));
			// Placeholder {0} is used twice. It is the variable being assigned, and it is also the
			// quoted name passed to checkallgrid in the onClick handler. Placeholder {1} is
			// string.Empty, so the checkbox's class attribute is always blank.
			sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetVariableName("ItemSelected"), string.Empty));
		}
	}
}
