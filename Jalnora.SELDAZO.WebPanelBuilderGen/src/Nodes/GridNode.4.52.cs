/*
 * Generates GeneXus event code text for one grid in a web panel designer, working from the column
 * nodes under its GridColumnsNode child. Columns are gathered either by typed child lookup or by
 * path selection, and each generating method appends lines to a StringBuilder passed in by the
 * caller. Load code repeats the per-column class code inside a Do Case over the conditional row
 * classes. Refresh code syncs the selected order, calls the hide/show subroutine and sets column
 * classes. The node also declares the variables it needs and lists grid CSS classes from the panel
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Helpers.Structure;
using Artech.Udm.Framework;
using Artech.Common.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Variable, method and control names are templated on {InternalName}, so each grid in a panel
	// gets its own names, such as GridOrders_Grid1 for a grid named Grid1.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), CaptionProperties = "InternalName", InternalNameVisible = true, InternalNameDescription = "Name")]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}", true)]
	[MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "{InternalName}.OnLineActivate", true)]
	[MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDefAttribute("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDefAttribute("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDefAttribute("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_SelectColumns({InternalName})'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Form, ControlVisibilityType_Enum.Protected, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Form, ControlVisibilityType_Enum.Protected, "OrderByUC_{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		// A column is hideable only if it is visible (Value_True) and CanUserChange is set, and
		// variables that are image nodes are also excluded. The results are lazy Where queries, so
		// they are evaluated when the caller enumerates them.
		public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			hideableAtts = GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(att => att.Visible == ValueType_Enum.Value_True && att.CanUserChange);
			hideableSDTVars = GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var => var.Visible == ValueType_Enum.Value_True && var.CanUserChange);
			hideableVars = GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(var => var.Visible == ValueType_Enum.Value_True && !var.IsShowImageNode && var.CanUserChange);
		}

		internal override void LoadComboActions(StringBuilder sb)
		{
			// Each combo column adds its Load-event initialization text as one appended line.
			foreach (IInitialize init in SelectElements("Columns/Combo"))
				sb.AppendLine(init.Initialize(String.Empty, Event_Type.Load, null, null));
		}

		// Flattens two levels: every CollectionNode under every SDT-variable column is yielded
		// lazily, in child order.
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			foreach (SDTVariableNode sdtVar in GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>())
			{
				foreach (CollectionNode collection in sdtVar.GetChildrenByType<CollectionNode>())
				{
					yield return collection;
				}
			}
		}

		// Builds a new collection on every read, so each access rescans the columns.
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				BaseCollection<IGridVariableNode> variables = new BaseCollection<IGridVariableNode>();
				foreach (VariableNode varNode in SelectElements("Columns/Variable"))
				{
					variables.Add(varNode);
				}
				return variables;
			}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> variables = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode varNode in SelectElements("Columns/SDTVariable"))
				{
					variables.Add(varNode);
				}
				return variables;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				BaseCollection<IGridAttributeNode> attributes = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode attributeNode in SelectElements("Columns/Attribute"))
				{
					attributes.Add(attributeNode);
				}
				return attributes;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> collection = new BaseCollection<IInitialize>();
				// The union path returns both action and combo columns in a single collection.
				foreach (IInitialize init in SelectElements("Columns/Action | Columns/Combo"))
					collection.Add(init);
				return collection;
			}
		}

		internal override bool HandlesOrderSelectionInGrid()
		{
			return true;
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode cols = GetChildByType<GridColumnsNode>();

			// Nothing is appended when there are neither row classes nor cell classes.
			if (HasConditionalRowOrCellClasses(cols))
			{
				if (HasConditionalRowClasses())
				{
					// For example, row classes with conditions A and B produce Do Case, Case A,
					// the column code with A's class, Case B, the column code with B's class, then
					// Otherwise with the column code and no row class, then EndCase.
					sb.AppendLine("Do Case");
					foreach (ConditionalThemeClass classDef in ConditionalRowClasses.ConditionalClasses)
					{
						sb.AppendLine("Case " + classDef.Condition);
						AppendChildConditionalClassCodeForRowClass(sb, classDef.ClassName);
					}
					sb.AppendLine("Otherwise");
					AppendChildConditionalClassCodeForRowClass(sb, null);
					sb.AppendLine("EndCase");
				}
				else
				{
					// With only cell classes, the column code is emitted once with no row class
					// and no Do Case.
					AppendChildConditionalClassCodeForRowClass(sb, null);
				}
			}
		}

		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			bool multirow;
			bool isgrid;
			bool isscrolling;
			// When the grid has multirow selection, the ItemSelected column gets MainClass plus
			// the row class, if there is one.
			if (HasMultirrow(out multirow, out isgrid, out isscrolling))
			{
				List<string> cssClasses = new List<string>();
				cssClasses.Add(((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().MainClass);
				if (!String.IsNullOrEmpty(rowClass))
				{
					cssClasses.Add(rowClass);
				}

				// For example, MainClass Grid and rowClass Odd yield ThemeClass:Grid + !" " +
				// ThemeClass:Odd, which is a generated string concatenation joined by a space.
				// With no row class the result is just ThemeClass:Grid.
				string columnClass = String.Join(" + !\" \" + ", cssClasses.Select(cssClass => "ThemeClass:" + cssClass).ToArray());
				sb.AppendLine("&" + this.GetVariableName("ItemSelected") + ".ColumnClass = " + columnClass);
			}

			// Columns are emitted in a fixed order: combos, actions, attributes, variables, then
			// SDT variables.
			foreach (ComboNode combo in GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
			{
				ProcessGridColumn(combo, sb, rowClass);
			}
			foreach (ActionNode action in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
			{
				ProcessGridColumn(action, sb, rowClass);
			}
			foreach (AttributeNode att in GridAttributes)
			{
				ProcessGridColumn(att, sb, rowClass);
			}
			foreach (VariableNode var in GridVariables)
			{
				ProcessGridColumn(var, sb, rowClass);
			}
			foreach (SDTVariableNode var in GridSDTVariables)
			{
				ProcessGridColumn(var, sb, rowClass);
			}
		}

		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			if (HasConditionalRowClasses())
				return true;
			// Only direct children of the columns node are checked, and the loop returns at the
			// first column with a non-empty class list. Image-show variables are ignored here.
			foreach (BaseDesignerNode node in (BaseCollection<BaseDesignerNode>)cols)
			{
				if (node is AttributeNode && ((AttributeNode)node).ConditionalClasses != null && !((ConditionalThemeClasses)((AttributeNode)node).ConditionalClasses).ConditionalClasses.IsEmpty())
					return true;
				if (node is VariableNode && !((VariableNode)node).IsShowImageNode && ((VariableNode)node).ConditionalClasses != null && !((ConditionalThemeClasses)((VariableNode)node).ConditionalClasses).ConditionalClasses.IsEmpty())
					return true;
				if (node is SDTVariableNode && ((SDTVariableNode)node).ConditionalClasses != null && !((ConditionalThemeClasses)((SDTVariableNode)node).ConditionalClasses).ConditionalClasses.IsEmpty())
					return true;
			}
			return false;
		}

		private bool HasConditionalRowClasses()
		{
			// Null at either level, or an empty list, counts as having no row classes.
			return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && !ConditionalRowClasses.ConditionalClasses.IsEmpty();
		}

		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			// This keeps SelectedOrderBy equal to OrderedBy on each refresh.
			if (ShouldGenerateOrderByUserControl())
			{
				sb.AppendLine($"&{this.GetVariableName("SelectedOrderBy")} = &{this.GetVariableName("OrderedBy")}");
			}

			if (AllowRuntimeColumnSelection)
			{
				sb.AppendLine($"Do {this.GetMethodName("HideShowColumns")}");
			}
			// This call always runs, but it appends code only when row or cell conditional classes
			// exist.
			AppendConditionalRowClassesInitializationCode(sb);
		}

		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			GridColumnsNode cols = GetChildByType<GridColumnsNode>();
			bool isgrid, isscrolling, isMultirow;

			if (HasConditionalRowOrCellClasses(cols))
			{
				if (HasMultirrow(out isMultirow, out isgrid, out isscrolling))
				{
					// The header class uses only MainClass and never adds a row class.
					sb.AppendLine("&" + this.GetVariableName("ItemSelected") + ".ColumnHeaderClass = ThemeClass:" + ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().MainClass);
				}
				// Unlike the load path, this walks the typed children directly, so image-show
				// variables are passed on as well. Combo columns get no class setup here.
				foreach (AttributeNode att in cols.GetChildrenByType<AttributeNode>())
				{
					AppendColumnClassSetupCodeForGridColumn(att, sb);
				}
				foreach (VariableNode var in cols.GetChildrenByType<VariableNode>())
				{
					AppendColumnClassSetupCodeForGridColumn(var, sb);
				}
				foreach (SDTVariableNode var in cols.GetChildrenByType<SDTVariableNode>())
				{
					AppendColumnClassSetupCodeForGridColumn(var, sb);
				}
				foreach (ActionNode action in cols.GetChildrenByType<ActionNode>())
				{
					AppendColumnClassSetupCodeForGridColumn(action, sb);
				}
			}
		}

		internal override void GenerateCheckAllCode(StringBuilder sb)
		{
			// TitleFormat is set before Title, so the title text that follows is applied under
			// that format.
			sb.AppendLine(string.Format("&{0}.TitleFormat = 1", this.GetVariableName("ItemSelected")));
			// The title becomes an HTML checkbox whose onClick passes the ItemSelected variable
			// name in quotes. Placeholder {0} is used twice, and the class attribute is filled
			// with an empty string.
			sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.GetVariableName("ItemSelected"), string.Empty));
		}

		public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Three variables are declared: a Character order, a GxOrders SDT collection for the
			// order selector, and a Numeric selected order.
			yield return new FormVariable(varPart) { VariableName = GridOrderVariableName, VariableType = "Character" };
			yield return new FormVariable(varPart) { VariableName = GridSelectorOrderVariableName, VariableType = "SDT", VariableTypeName = "GxOrders", IsCollection = true };
			yield return new FormVariable(varPart) { VariableName = SelectedOrderByPropertyName, VariableType = "Numeric" };
		}

		public string[] GetAvailableClasses()
		{
			// Reads the comma-separated setting and trims each entry, so "a, b" becomes ["a",
			// "b"].
			return ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().GridAvailableClasses.Split(',').Select(x => x.Trim()).ToArray();
		}
	}
}
