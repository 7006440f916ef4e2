/*
 * Generates the source text for a standalone action node. The class attributes declare the
 * controls, methods and variables the node contributes. Each method marked with
 * BaseDesignerNodeMethodImplementer builds the body for one declared method: most return text or
 * null, while UserSub returns an empty string when it has nothing to emit. The Event and
 * ClickEvent generators split the work between them. An Image or Text action placed under a layout
 * content node is emitted through the click event, and other actions go through the event method.
 * Row-matching loops and help listings are built up in StringBuilders that are passed between the
 * helpers.
 */
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Helpers.Strings;
using System.Text;
using System.Linq;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils;
using LanviRa.Utils.Windows.Controls;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Name templates use {InternalName} as a placeholder; ConfirmNo and UserSub are declared
	/// web-private, while the other methods are web-visible.
	/// </summary>
	[ControlDef("ActionControl", ControlType_Enum.Windows, ControlVisibilityType_Enum.Web, "{InternalName}",true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Web, "'E_{InternalName}'",	GenerateCodeWhenNotDataProvider :true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Web, "'E_SetRowPosition({InternalName})'", GenerateCodeWhenNotDataProvider : true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.WebPrivate, "'U_ConfirmNo({InternalName})'", GenerateCodeWhenNotDataProvider : false)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.WebPrivate, "'U_{InternalName}'", GenerateCodeWhenNotDataProvider : false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Web, "&{InternalName}_Action.Click",GenerateCodeWhenNotDataProvider :true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Local, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator
	{
		#region Method Generators

		/// <summary>
		/// Emits the action body into the click event, but only for Image or Text actions whose
		/// direct parent is a layout content node; every other case yields null.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		public string GenerateClickEventCode()
		{
			// Enter-type actions get no click handler, and GenerateMainMethodForAction skips them
			// too.
			if (EventType == EventTypeEnum.Enter)
				return null;

			if (Parent is ActionGroupNode)
				return null;

			if (Parent is ActionsNode && (Parent as ActionsNode).HandlesActionEvents)
				return null;

			// Any parent other than a layout content node stops here, so the ActionGroup and
			// ActionsNode checks above act only as early exits.
			if (!(Parent is LayoutContentNode))
				return null;

			if (ActionType == ActionTypeEnum.Image)
				return GenerateMainMethodContentForAction();

			// Image was handled above, so only Text falls through; every other action type gets no
			// click code.
			if (ActionType != ActionTypeEnum.Text)
				return null;

			return GenerateMainMethodContentForAction();
		}

		/// <summary>
		/// Emits a loop over the grid lines that runs the user event on the line whose key values
		/// match the current ones.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			StringBuilder sb = new StringBuilder();
			// The enclosing grid is looked up only after this check, so the grid lookup runs only
			// when the subroutine is needed.
			if (!NeedSetRowPositionSubrutine)
				return null;

            BaseGridNode gridNode = GetParent<BaseGridNode>();   
			// The shape of each condition depends on the grid type: row SQL names for base-table
			// grids, SDT variables for SDT grids, and grid variables otherwise.
			if (gridNode.Type == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				// Conditions cover the key attributes plus any attribute inside a hidden grid
				// record; for example, two keys give "If (A = x) and (B = y)".
				IEnumerable<string> conditionItems = 
					gridNode.GridAttributes
					.Where(attrNode => (attrNode.Key || ((attrNode.ParentNode is GridRecordNode)&& (attrNode.ParentNode as GridRecordNode).GridRecordType == GridRecordNode.GridRecordType_Enum.Hidden)))
					.Select(attrNode => "(" + Source.GetRowAttributeSqlName(attrNode as GridAttributesNode) + " = " + this.GetFormulaValue(GetSourceAttributeExpressionOrNull(attrNode.KeyAttribute), attrNode.KeyAttribute.XPath) + ")");
				sb.AppendLine("For Each line in " + gridNode.GetName("Grid"));
				sb.AppendLine("If " + string.Join(" and ", conditionItems.ToArray()));
				DoUserEvent(sb);
				// Exit leaves the loop after the first matching line; the SDT and variable
				// branches below have no Exit, so their loops continue over the remaining lines.
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");			
				sb.AppendLine("EndFor");
			}
            else if (gridNode.Type == BaseGridNode.GridType_Enum.SDTGrid)
            {
                // For SDT grids, each key variable is compared as "formula value = variable name".
                IEnumerable<string> conditionItems =
                    gridNode.GridSDTVariables
                    .Where(attrNode => attrNode.Key)
                    .Cast<SDTVariableNode>()
                    .Select(attrNode => this.GetFormulaValue(GetSourceAttributeExpressionOrNull(attrNode.KeyAttribute), attrNode.KeyAttribute.XPath) + " = " + attrNode.Name);
                sb.AppendLine("For Each line in " + gridNode.GetName("Grid"));
                sb.AppendLine("If " + string.Join(" and ", conditionItems.ToArray()));
                DoUserEvent(sb);
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
            }
            else
            {
                // For other grids, each key grid variable is compared with the expression assigned
                // to it from its attribute node.
                IEnumerable<string> conditionItems =
                    gridNode.GridVariables
                    .Where(attrNode => attrNode.Key)
                    .Select(attrNode => attrNode.Name + " = " + (attrNode as GridVariablesNode).GetAssignationToVariable((attrNode as GridVariablesNode).AttributeNode, gridNode.GridAttributes));
                sb.AppendLine("For Each line in " + gridNode.GetName("Grid"));
                sb.AppendLine("If " + string.Join(" and ", conditionItems.ToArray()));
                DoUserEvent(sb);
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
            }
			return sb.ToString();
		}

		/// <summary>
		/// Produces a subroutine body only for conditional confirmation when the flag is set; that
		/// body is a single explanatory comment line.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoSubroutineCode()
		{
			if (Confirm == ConfirmTypeEnum.Conditional && GenerateConfirmNoSubroutine)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");
				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				WebFormNode webFormNode = GetRoot() as WebFormNode;
				// The first two lines are commented-out samples for the confirmation flag and the
				// message, and the last line actually sets the confirmation-required property to
				// True.
				return "//&{0} = True\r\n//&{1} = \".........\"".Format(webFormNode.GetProperty("ConfirmationRequired"), webFormNode.GetProperty("ConfirmMessage")) + "\r\n&{0} = True".Format(webFormNode.GetProperty("ConfirmationRequired"));
			}
			return null;
		}

		/// <summary>
		/// Builds a commented template for user code, but only when the action sits in a grid's
		/// actions node, either directly or through an action group.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sb = new StringBuilder();

            // An ActionsNode parent must itself be directly under a grid, and an ActionGroupNode
            // parent must be two levels below one; otherwise the result is an empty string rather
            // than null.
            if (Parent is ActionsNode)
            {
                if (!(Parent.Parent is BaseGridNode))
                    return sb.ToString();
            }
            else if (Parent is ActionGroupNode)
            {
                if (!(Parent.Parent is ActionsNode))
                    return sb.ToString();

                if (!(Parent.Parent.Parent is BaseGridNode))
                    return sb.ToString();
            }
            else
                return sb.ToString();

			// With zero row selection there are no rows to iterate, so nothing is emitted.
			if (EffectiveRowSelection() == RowSelectionEnum.Zero)
				return sb.ToString();

            // The grid is reached through the same parent path that the checks above validated.
            BaseGridNode gridNode = null;
            if (Parent is ActionsNode)
                gridNode = Parent.Parent as BaseGridNode;
            else
                gridNode = Parent.Parent.Parent as BaseGridNode;

			// Single selection wraps the hint in a select block; for multiple selection the output
			// depends on whether the grid uses the selected-items collection.
			if (EffectiveRowSelection() == RowSelectionEnum.Single)
			{
				SelectUserEvent(gridNode, sb);
				sb.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
				EndSelectUserEvent(gridNode, sb);
			}
			else if (UsesSelectedItemsCollection(gridNode))
			{
				// The hint lists the grid's help variables, three to a line.
				SelectMultipleUserEvent(gridNode, sb);
				sb.AppendLine("////\t Specific User Code - You can use the following variables");
				PutSelectedHelpItemsInLine(sb, gridNode, 3);
				EndSelectMultipleUserEvent(gridNode, sb);
			}
			else
			{
				GenerateDeprecatedUserSubHelperCode(sb, gridNode);
			}
			return sb.ToString();
        }

		/// <summary>
		/// Writes the help names of the items that support help as comment lines. For example, five
		/// such items with a maximum of three give "&amp;a, &amp;b, &amp;c" on one line and
		/// "&amp;d, &amp;e" on the next.
		/// </summary>
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			int count = 0;
			foreach (IGridItem item in baseGridNode.GridItems)
			{
                if (!item.SupportsHelp)
					continue;

				// Items without help are skipped before counting, so they never take a slot on a
				// line.
				count++;
				if (count == 1)
				{
					//Write the comments for this type of controls:
					sbHelp.Append("////\t\t&" + item.HelpName);
				}
                else
				{
					sbHelp.Append(", &" + item.HelpName);
				}

				// When a line is full, the counter resets so that the next item starts a new
				// comment line with its "////" prefix.
				if (count == maxVariablesPerLine)
				{
					count = 0;
					sbHelp.AppendLine();
				}
			}
			// Ends a partly filled final line; a full line was already ended inside the loop.
			if (count > 0)
				sbHelp.AppendLine();
		}

		/// <summary>
		/// Writes a commented-out iterator loop over the selected rows, using the grid's reset,
		/// get-next and has-next property names.
		/// </summary>
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			sbHelp.AppendLine("// Do " + baseGridNode.GetProperty<string>("ResetMultirowIterator"));
			sbHelp.AppendLine("// Do " + baseGridNode.GetProperty<string>("GetNextMultirowItem"));
			sbHelp.AppendLine("// Do While &" + baseGridNode.GetProperty("MultiRowHasNext") + " = True");
			sbHelp.AppendLine("//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.AppendLine("//\t\tDo " + baseGridNode.GetProperty<string>("GetNextMultirowItem"));
			sbHelp.AppendLine("// EndDo");
		}

		/// <summary>
		/// Emits the action body into the event method except where another generator or parent
		/// handles it: Enter events, data-provider forms under an action group, Image or Text
		/// actions under layout content (ClickEvent covers these), and ActionsNode parents that
		/// handle the events themselves.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			if (EventType == EventTypeEnum.Enter)
				return null;

			if (Parent is ActionGroupNode)
			{
				if ((GetRoot() as WebFormNode).Generator == WebFormGenerators_Enum.DataProvider)
					return null;
			}

			if (Parent is LayoutContentNode)
			{
				if (ActionType == ActionTypeEnum.Image)
					return null;

				if (ActionType == ActionTypeEnum.Text)
					return null;
			}

			if (Parent is ActionsNode)
			{
				if ((Parent as ActionsNode).HandlesActionEvents)
					return null;
			}

			return GenerateMainMethodContentForAction();
		}


		#endregion

		#region Private methods


		/// <summary>
		/// The new modifier hides an inherited member with this name, and NoInlining prevents the
		/// JIT from inlining the method.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static new void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			sb.AppendLine("For &" + baseGridNode.GetProperty("SelectedItem") + " in &" + baseGridNode.GetProperty("AllSelectedItems"));
			// For the whole-selection scope, the outer loop just clears every selected item's flag
			// and closes.
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine("&" + baseGridNode.GetProperty("SelectedItem") + ".IsSelected = False");
				sb.AppendLine("EndFor");
				return;
			}

			// Otherwise, for each selected item it scans the grid lines for the one whose keys
			// match, clears the item's flag, and exits the inner loop; the two EndFor lines close
			// the inner and outer loops.
			sb.AppendLine("For Each Line in " + baseGridNode.GetName("Grid"));
			baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetProperty("SelectedItem") as string);
			sb.AppendLine("&" + baseGridNode.GetProperty("SelectedItem") + ".IsSelected = False");
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			sb.AppendLine("EndFor");
		}
		#endregion 
}
}
