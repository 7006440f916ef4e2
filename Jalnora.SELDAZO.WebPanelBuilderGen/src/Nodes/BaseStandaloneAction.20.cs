/*
 * Generates snippets of a scripting language for a standalone action node in a designer tree, and
 * each generator is tagged with the method name it fills. The snippet for each method depends on
 * the node's place among its ancestors (an action group, an actions list, a grid or layout
 * content) and on its event, confirmation and row-selection settings. A null result means that
 * method gets no generated code. The Click and Event generators split one body between them: text
 * and image actions in layout content put it under the click event, and other placements put it
 * under the event method. Grid-related generators walk up ParentNode to find the grid and build
 * For Each loops and If conditions from its selected items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Hidden, "{InternalName}", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "&{InternalName}_Action.Click", true)]
	[VariableDef("Activity")]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.VisibleToUser, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.VisibleToUser, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Hidden, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{

		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		public string GenerateClickEventCode()
		{
			// Enter actions and grouped actions get no click code here, so the control's click
			// event stays empty for them.
			if (EventType == EventTypeEnum.Enter || base.ParentNode is ActionGroupNode)
			{
				return null;
			}
			ActionsNode actions = base.ParentNode as ActionsNode;
			if (actions != null && IsActionPropertySortable(actions))
			{
				return null;
			}
			// This is the same body that GenerateMainMethodForAction returns for other placements,
			// and that method returns null in exactly this case, so the body is never emitted
			// twice.
			if (base.ParentNode is LayoutContentNode && (this.Type == ActionTypeEnum.Text || this.Type == ActionTypeEnum.Image))
			{
				return this.GenerateMainMethodContentForAction();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			if (!NeedSetRowPositionSubrutine)
			{
				return null;
			}
			// The switch uses grid without a null check, so this must run only for actions that
			// have a BaseGridNode ancestor whenever NeedSetRowPositionSubrutine is true.
			BaseGridNode grid = base.GetParent<BaseGridNode>();
			switch (grid.Type)
			{
				case BaseGridNode.GridType_Enum.WithBaseTable:
					// Each selected attribute gives one equality, joined with " and ". For
					// example, an attribute with FullName "T.A" and Name "A" gives "T.A = &A".
					IEnumerable<string> conditions = from gridNode in grid.GridAttributes
													 where gridNode.Selected == true
													 select gridNode.Attribute.FullName + " = &" + gridNode.Attribute.Name;
					StringBuilder sb = new StringBuilder();
					sb.AppendLine("For Each line in " + grid.Grid);
					sb.AppendLine("If " + String.Join(" and ", conditions.ToArray()));
					// The user event lines go inside the If, and Exit then leaves the loop at the
					// first matching row.
					DoUserEvent(sb);
					// Only this branch exits early. The SDT and default branches run the user
					// event for every matching row.
					sb.AppendLine("Exit");
					sb.AppendLine("EndIf");
					sb.AppendLine("EndFor");
					return sb.ToString();
				case BaseGridNode.GridType_Enum.SDTGrid:
					// Only variables flagged UseNext are kept. Cast throws InvalidCastException
					// when ToArray enumerates an item that is not an SDTVariableNode. A variable
					// named "Items" yields "Items(line.RecordCount() >= &Items.Count)".
					IEnumerable<string> sdtConditions = (from gridSDTNode in grid.GridSDTVariables
														 where gridSDTNode.UseNext == true
														 select gridSDTNode).Cast<SDTVariableNode>()
														.Select(sdtVariable => sdtVariable.Name + "(line.RecordCount() >= &" + sdtVariable.Name + ".Count)");
					StringBuilder sbHelp = new StringBuilder();
					sbHelp.AppendLine("For Each line in " + grid.Grid);
					sbHelp.AppendLine("If " + String.Join(" and ", sdtConditions.ToArray()));
					DoUserEvent(sbHelp);
					sbHelp.AppendLine("EndIf");
					sbHelp.AppendLine("EndFor");
					return sbHelp.ToString();
				default:
					// Covers every grid type besides the two above. Each selected pair gives a
					// line such as "&G = &V", comparing the grid variable with its bound variable.
					IEnumerable<string> variableConditions = (from gridNode in grid.GridVariables
															  where gridNode.Selected == true
															  select("&" + gridNode.GridVariable.Name + " = &" + gridNode.Variable.Name));
					StringBuilder sbComplete = new StringBuilder();
					sbComplete.AppendLine("For Each line in " + grid.Grid);
					sbComplete.AppendLine("If " + String.Join(" and ", variableConditions.ToArray()));
					DoUserEvent(sbComplete);
					sbComplete.AppendLine("EndIf");
					sbComplete.AppendLine("EndFor");
					return sbComplete.ToString();
			}
		}

		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoSubroutineCode()
		{
			// The generated subroutine holds only a comment line, so the user writes the cancel
			// handling.
			if (Confirm == ConfirmTypeEnum.Conditional && this.GenerateConfirmNoSubroutine)
			{
				var sbHelp = new StringBuilder();
				sbHelp.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");
				return sbHelp.ToString();
			}
			return null;
		}


		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				// Both property values come from the key WebFormNode. For example, with properties
				// "Req" and "Msg", the output is two commented sample lines and then "&Req =
				// True", separated by CRLF.
				WebFormNode webFormNode = Root.GetKeyNodeWorkWith(this) as WebFormNode;
				return String.Format("//&{0} = True\r\n//&{1} = \".........\"", webFormNode.Properties.GetPropertyValue<string>("ConfirmationRequired"), webFormNode.Properties.GetPropertyValue<string>("ConfirmMessage"))
						+ String.Format("\r\n&{0} = True", webFormNode.Properties.GetPropertyValue<string>("ConfirmationRequired"));
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			var sbHelp = new StringBuilder();
			// Two placements count as grid actions: directly in the grid's ActionsNode, or in an
			// ActionGroupNode inside that ActionsNode.
			bool inGridActions = base.ParentNode is ActionsNode && base.ParentNode.ParentNode is BaseGridNode;
			bool inGridActionGroup = base.ParentNode is ActionGroupNode && base.ParentNode.ParentNode is ActionsNode && base.ParentNode.ParentNode.ParentNode is BaseGridNode;
			// Here the result is an empty string rather than null, unlike the other generators.
			if ((!inGridActions && !inGridActionGroup) || EffectiveRowSelection() == RowSelectionEnum.None)
			{
				return sbHelp.ToString();
			}
			BaseGridNode grid;
			// The grid is found one or two levels further up, matching the placement that passed
			// the check above.
			if (base.ParentNode is ActionsNode)
			{
				grid = base.ParentNode.ParentNode as BaseGridNode;
			}
			else
			{
				grid = base.ParentNode.ParentNode.ParentNode as BaseGridNode;
			}
			// Single selection uses the grid's single-selection template. Multiple selection uses
			// the selected-items template when the grid supports it, and falls back to the
			// iterator form otherwise.
			if (EffectiveRowSelection() == RowSelectionEnum.Single)
			{
				grid.AppendSingleSelectionHelpStart(sbHelp);
				sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
				grid.AppendSingleSelectionHelpEnd(sbHelp);
			}
			else if (grid.UsesSelectedItemsCollection())
			{
				grid.AppendMultipleSelectionHelpStart(sbHelp);
				sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
				// Lists the selected grid items, three per commented line.
				PutSelectedHelpItemsInLine(sbHelp, grid, 3);
				grid.AppendMultipleSelectionHelpEnd(sbHelp);
			}
			else
			{
				GenerateDeprecatedUserSubHelperCode(sbHelp, grid);
			}
			return sbHelp.ToString();
		}

		/// <summary>
		/// Unselected items are skipped. With five selected items A to E and a maximum of 3, it
		/// writes "////\t\t&amp;A, &amp;B, &amp;C" and then "////\t\t&amp;D, &amp;E", each ending
		/// in a newline.
		/// </summary>
		void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			int currentLineUsedItems = 0;
			foreach (IGridItem gridItem in baseGridNode.GridItems)
			{
				if(gridItem.Selected)
				{
					currentLineUsedItems++;
					if(currentLineUsedItems == 1)
						sbHelp.Append("////\t\t&" + gridItem.Name);
					else
						sbHelp.Append(", &" + gridItem.Name);
					// When the counter reaches the maximum it resets, so the next item starts a
					// new prefixed line.
					if(currentLineUsedItems == maxVariablesPerLine)
					{
						currentLineUsedItems = 0;
						sbHelp.AppendLine();
					}
				}
			}
			//new line if the last line has items
			if(currentLineUsedItems != 0)
			{
				sbHelp.AppendLine();
			}
		}

		/// <summary>
		/// Writes a commented-out loop over the grid's multirow iterator. It resets the iterator,
		/// fetches the first item, then repeats while the has-next variable is True, fetching the
		/// next item at the end of each pass.
		/// </summary>
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			sbHelp.AppendLine("// Do " + baseGridNode.ResetMultirowIterator());
			sbHelp.AppendLine("// Do " + baseGridNode.GetNextMultirowItem());
			sbHelp.AppendLine("// Do While &" + baseGridNode.MultiRowHasNext + " = True");
			sbHelp.AppendLine("//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.AppendLine("//\t\tDo " + baseGridNode.GetNextMultirowItem());
			sbHelp.AppendLine("// EndDo");
		}

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			if (EventType == EventTypeEnum.Enter)
			{
				return null;
			}
			if (base.ParentNode is ActionGroupNode)
			{
				WebFormNode webFormNode = base.Root.GetKeyNodeWorkWith(this) as WebFormNode;
				// Grouped actions are skipped only under the WebPanelBuilder generator; other
				// generators still get the body here.
				if (webFormNode.Generator == WebFormGenerators_Enum.WebPanelBuilder)
				{
					return null;
				}
			}
			if (base.ParentNode is LayoutContentNode && (Type == ActionTypeEnum.Image || Type == ActionTypeEnum.Text))
			{
				return null;
			}
			ActionsNode actions = base.ParentNode as ActionsNode;
			// Sortable actions get no body, which matches the Click generator.
			if (actions != null && IsActionPropertySortable(actions))
			{
				return null;
			}
			return GenerateMainMethodContentForAction();
		}

		/// <summary>
		/// Clears IsSelected on the items in the grid's selected-items collection. The comparison
		/// is exact and case-sensitive, so any value other than "AllSelectedRows" takes the
		/// row-matching branch.
		/// </summary>
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			if (rowSelectionScope.Equals("AllSelectedRows"))
			{
				sb.AppendLine("For &" + baseGridNode.SelectedItem + " in &" + baseGridNode.AllSelectedItems);
				sb.AppendLine("&" + baseGridNode.SelectedItem + ".IsSelected = False");
				sb.AppendLine("EndFor");
			}
			else
			{
				sb.AppendLine("For &" + baseGridNode.SelectedItem + " in &" + baseGridNode.AllSelectedItems);
				sb.AppendLine("For Each Line in " + baseGridNode.Grid);
				// This emits an If that matches an item's keys to the current row, and the EndIf
				// below closes it. Exit then leaves the row loop after the first matching row, so
				// each item is cleared at most once.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.SelectedItem);
				sb.AppendLine("&" + baseGridNode.SelectedItem + ".IsSelected = False");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}
	}
}
