/*
 * Builds generated source text into a StringBuilder for one grid node: per-row column class
 * assignments for the load event, refresh-time setup, a check-all header checkbox and column
 * aggregation totals. Conditional row classes become a Do Case block in which each branch repeats
 * the full per-column class assignments for that row class, and an Otherwise branch passes a null
 * row class. Both the load and the refresh paths emit class code only when
 * HasConditionalRowOrCellClasses finds a conditional class on the row or on a column. The class
 * attributes declare the templated names that later lookups such as GetVariableName("GridTotal")
 * and GetControlName("GridTotalsUC") use.
 */
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.CodeParseHelper;

#region Grid

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name template below embeds the {InternalName} placeholder. Several keys requested in
	// the methods (GridTotal, GridTotals, SelectedOrderBy, HideShowColumns, GridTotalsUC) are
	// declared by these attributes.
	[
		Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
																	   InternalNameVisible = true,
																	   InternalNameDescription = "Name",
																	   CaptionProperties = "InternalName")
	]
	
	#region variables

	[VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.CodeExplorerReadonly, "ExcelErr_{InternalName}", true)]
	[VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.CodeExplorerReadonly, "ExcelFileName_{InternalName}", true)]
	[VariableDefAttribute("GridTotal", VariableVisibilityType_Enum.CodeExplorerReadonly, "GridTotal_{InternalName}", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.CodeExplorerReadonly, "GridColumns_{InternalName}", true)]
	[VariableDefAttribute("GridTotals", VariableVisibilityType_Enum.CodeExplorerReadonly, "GridTotals_{InternalName}", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.CodeExplorerReadonly, "GridColumn_{InternalName}", true)]

	#endregion

	#region methods

	[MethodDefAttribute("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.CodeExplorerReadonly, "'Export_{InternalName}'", true)]
	[MethodDefAttribute("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.CodeExplorerEditable, "'ToggleContentView_{InternalName}'", true)]
	[MethodDefAttribute("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.CodeExplorerReadonly, "'E_SelectColumns({InternalName})'", true)]
	[MethodDefAttribute("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.CodeExplorerReadonly, "OrderByUC_{InternalName}.OrderByChanged", true)]

	#endregion methods

	#region controls

	[ControlDefAttribute("GridFiltersUC", ControlType_Enum.Normal, ControlVisibilityType_Enum.CodeExplorerReadonly, "GridFiltersUC_{InternalName}", false)]
	[ControlDefAttribute("GridTotalsUC", ControlType_Enum.Normal, ControlVisibilityType_Enum.CodeExplorerReadonly, "GridTotalsUC_{InternalName}", false)]
	[ControlDefAttribute("ColumnFilterSections", ControlType_Enum.Normal, ControlVisibilityType_Enum.CodeExplorerReadonly, "ColumnFilterSections_{InternalName}", false)]
	[ControlDefAttribute("SelectColumns", ControlType_Enum.Normal, ControlVisibilityType_Enum.CodeExplorerReadonly, "K2BSelectColumns{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("OrderByUC", ControlType_Enum.Normal, ControlVisibilityType_Enum.CodeExplorerReadonly, "OrderByUC_{InternalName}", false)]
	[VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.CodeExplorerReadonly, "SelectedOrderBy_{InternalName}", true)]
	[VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.CodeExplorerReadonly, "GridOrder_{InternalName}", true)]
	[ControlDefAttribute("ExportControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.CodeExplorerReadonly, "Export_{InternalName}", false)]

	#endregion controls

	[MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDefAttribute("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.CodeExplorerReadonly, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.CodeExplorerReadonly, "GridOrders_{InternalName}", true)]
	[MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.CodeExplorerReadonly, "{InternalName}.OnLineActivate", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Emits nothing when no conditional class exists. With two row conditions the output is Do
		// Case, then for each condition a Case line followed by that class's column assignments,
		// then Otherwise with the null-class assignments, then EndCase. When only cell classes
		// exist, one unconditioned block with a null row class is written instead.
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			if (HasConditionalRowOrCellClasses(GetChildByType<GridColumnsNode>()))
			{
				if (HasConditionalRowClasses())
				{
					sb.AppendLine("Do Case");
					foreach (var conditionalClass in ConditionalRowClasses.ConditionalClasses)
					{
						sb.AppendLine("Case " + conditionalClass.Condition);
						AppendChildConditionalClassCodeForRowClass(sb, conditionalClass.Value);
					}

					sb.AppendLine("Otherwise");
					AppendChildConditionalClassCodeForRowClass(sb, null);
					sb.AppendLine("EndCase");
				}
				else
				{
					AppendChildConditionalClassCodeForRowClass(sb, null);
				}
			}
		}
		
		
		// Writes one ColumnClass assignment per column for a given row class. The selection column
		// is handled first and every column child is then handed the same rowClass.
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			if (ShouldIncludeRowSelection())
			{
				List<string> classes = new List<string>();
				classes.Add(((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().RowSelectionBackColor);
				if (!string.IsNullOrEmpty(rowClass))
				{
					classes.Add(rowClass);
				}

				// With RowSelectionBackColor "Sel" and rowClass "Warn", this joins to
				// ThemeClass:Sel + !" " + ThemeClass:Warn, a generated expression that joins both
				// class names with a space. A null or empty rowClass leaves only ThemeClass:Sel.
				string columnClass = string.Join(" + !\" \" + ", classes.Select(themeClass => "ThemeClass:" + themeClass).ToArray());
				sb.AppendLine("&" + GetVariableName("ItemSelected") + ".ColumnClass = " + columnClass);
			}

			// Combos and actions are read from the columns node. Attributes, variables and SDT
			// variables come from the grid's own collections.
			foreach (ComboNode combo in GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
			{
				combo.AppendColumnClassCodeForRow(sb, rowClass);
			}

			foreach (ActionNode act in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
			{
				act.AppendColumnClassCodeForRow(sb, rowClass);
			}

			foreach (AttributeNode child in GridAttributes)
			{
				child.AppendColumnClassCodeForRow(sb, rowClass);
			}

			foreach (VariableNode child in GridVariables)
			{
				child.AppendColumnClassCodeForRow(sb, rowClass);
			}

			foreach (SDTVariableNode child in GridSDTVariables)
			{
				child.AppendColumnClassCodeForRow(sb, rowClass);
			}
		}

		// Row classes are checked first and short-circuit the column scan. Among the columns, only
		// attribute, visible variable and SDT variable nodes can make this true, and the first
		// match returns. Any other child, including combos and actions that match none of the
		// three patterns, is ignored.
		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			if (HasConditionalRowClasses())
			{
				return true;
			}
			
			foreach (BaseDesignerNode child in cols.Children)
			{
				switch (child)
				{
					// The three stacked case labels share the single return. A variable counts
					// only when it is not Hidden.
					case AttributeNode attr when attr.ThemeClass != null && !attr.ThemeClass.ConditionalClasses.IsEmpty():
					case VariableNode varNode when !varNode.Hidden && varNode.ThemeClass != null && !varNode.ThemeClass.ConditionalClasses.IsEmpty():
					case SDTVariableNode sdtNode when sdtNode.ThemeClass != null && !sdtNode.ThemeClass.ConditionalClasses.IsEmpty():
						return true;
				}
			}

			return false;
		}
		
		private bool HasConditionalRowClasses()
		{
			// Guards both the holder and its list against null before testing for emptiness.
			return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && !ConditionalRowClasses.ConditionalClasses.IsEmpty();
		}

		// When the order-by control is generated, the selected order variable is synced from
		// OrderedBy first. Runtime column selection then triggers the hide/show subroutine before
		// the class and filter initialization are written.
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
			{
				sb.AppendLine("&" + GetVariableName("SelectedOrderBy") + " = &" + GetVariableName("OrderedBy"));
			}

			if (AllowRuntimeColumnSelection)
			{
				sb.AppendLine("Do " + GetMethodName("HideShowColumns"));
			}

			AppendConditionalRowClassesInitializationCode(sb);
			AppendGridFiltersUCInitializationCode(sb);
		}
		
		// Emits column header class assignments, and only under the same condition as the load
		// code. Unlike the load path, no combo nodes are visited here.
		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			
			var gridCols = GetChildByType<GridColumnsNode>();
			if (HasConditionalRowOrCellClasses(gridCols))
			{
				// Row selection
				if (ShouldIncludeRowSelection())
				{
					// The selection column header receives the row-selection colour class
					// directly.
					sb.AppendLine("&" + GetVariableName("ItemSelected") + ".ColumnHeaderClass = ThemeClass:" + ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().RowSelectionBackColor);
				}
				
				foreach (AttributeNode child in gridCols.GetChildrenByType<AttributeNode>())
				{
					child.AppendColumnClassAssignment(sb);
				}

				foreach (VariableNode child in gridCols.GetChildrenByType<VariableNode>())
				{
					child.AppendColumnClassAssignment(sb);
				}

				foreach (SDTVariableNode child in gridCols.GetChildrenByType<SDTVariableNode>())
				{
					child.AppendColumnClassAssignment(sb);
				}

				foreach (ActionNode child in gridCols.GetChildrenByType<ActionNode>())
				{
					child.AppendColumnClassAssignment(sb);
				}
			}
		}
		
		// Sets TitleFormat to 1 and then builds the header Title as an HTML checkbox whose onClick
		// passes the selection variable name, quoted, to checkallgrid. The {1} slot is filled with
		// string.Empty, so the class attribute is written empty.
		internal override void GenerateCheckAllCode(StringBuilder sb)
		{
			sb.AppendLine(string.Format("&{0}.TitleFormat = 1", GetVariableName("ItemSelected")));
			sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'",
				GetVariableName("ItemSelected"), string.Empty));
		}

		internal override void AppendGridRefreshAggregationSpecificCode(StringBuilder sb)
		{
			// Base aggregation code runs first, and the totals control is then bound to the grid
			// by name.
			base.AppendGridRefreshAggregationSpecificCode(sb);

			sb.AppendLine(GetControlName("GridTotalsUC") + ".GridControlName = " + GetControlName("Grid") + ".InternalName");

			// The totals collection is cleared before entries are added, so generated code starts
			// from an empty list each time it runs.
			sb.AppendLine("&" + GetVariableName("GridTotals") + ".Clear()");

			// Column positions start at 2 when the selection checkbox occupies the first column,
			// otherwise at 1.
			int index = ShouldIncludeRowSelection() ? 2 : 1;
			foreach (BaseDesignerNode child in GetChildByType<GridColumnsNode>().Children)
			{
				switch (child)
				{
					// Any aggregation other than No and other than Sum gets the average caption.
					case IGridItem item when item.IncludeAggregation != Common.IncludeAggregation_Enum.No:
						string caption = item.IncludeAggregation == Common.IncludeAggregation_Enum.Sum ? "K2BT_ColumnAggregation_Sum" : "K2BT_ColumnAggregation_Average";

						sb.AppendLine("&" + GetVariableName("GridTotal") + " = new()");
						sb.AppendLine(string.Format("&{0}.ColumnIndex = {1}", GetVariableName("GridTotal"), index));
						sb.AppendLine("&" + GetVariableName("GridTotal") + ".Caption = \"" + caption + "\"");
						sb.AppendLine("&" + GetVariableName("GridTotal") + ".Value = &" + item.AggregationVariableName + ".ToFormattedString()");
						sb.AppendLine("&" + GetVariableName("GridTotals") + ".Add(&" + GetVariableName("GridTotal") + ")");
						break;
				}

				// The index advances for every child, including non-aggregated ones, so it tracks
				// each child's position. With selection on and children [A none, B Sum], B gets
				// ColumnIndex 3.
				index++;
			}
		}
	}
}
#endregion
