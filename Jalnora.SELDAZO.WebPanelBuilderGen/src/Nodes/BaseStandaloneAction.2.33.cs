/*
 * Builds the source text for a standalone action node's generated methods as strings. Each public
 * generator is tagged with a method name and decides from the shared node state (EventType,
 * Action, ActionType, Confirm and row selection) whether it produces anything. Most generators
 * return null when there is nothing to emit, but the UserSub generator returns an empty string
 * instead. Grid-related text is assembled by asking the parent BaseGridNode for item names and
 * helper fragments, then wrapping them in generated For/If loops.
 */
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Interaction;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region MethodDef Annotations
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	#endregion
	#region VariableDef Annotations
	[VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	#endregion
	#region ControlDef Annotations
	[ControlDef("ActionControl", ControlType_Enum.ImageOrDynamic, ControlVisibilityType_Enum.Protected, "{InternalName}", true)]
	#endregion
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Only a LayoutContentNode action with Text or Image type gets a click body, for example
		/// Text gives GenerateMainMethodContentForAction(). Every other case returns null. Those
		/// are exactly the cases where GenerateMainMethodForAction returns null, so the body lands
		/// in only one of the two events.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		public string GenerateClickEventCode()
		{
			if (EventType == BaseStandaloneAction.EventTypeEnum.Enter || Action is ComboNode)
				return null;

			if (Action is ActionsNode && (Action as ActionsNode).IsNullOrEmptyActions())
				return null;

			if (Action is LayoutContentNode)
			{
				switch (ActionType)
				{
					case ActionTypeEnum.Text:
						return GenerateMainMethodContentForAction();
					case ActionTypeEnum.Image:
						return GenerateMainMethodContentForAction();
				}
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			if (NeedSetRowPositionSubrutine)
			{
				BaseGridNode baseGridNode = GetParent<BaseGridNode>();
				StringBuilder sb = null;

				// Every grid type builds a loop over the grid's lines, tests the key items, and
				// places the user event between If and EndIf. The types differ only in how each
				// key comparison is written.
				switch (baseGridNode.Type)
				{
					case BaseGridNode.GridType_Enum.WithBaseTable:
						//By attributes
						IEnumerable<string> gridAttributeNodeEquateExpressions = baseGridNode.GridAttributes
							.Where(gridAttribute => gridAttribute.IsKey)
							.Select(gridAttribute => String.Format("{0} = &{0}", gridAttribute.GridAttributeName));

						sb = new StringBuilder();
						sb.AppendLine("For Each line in " + GetParent<BaseGridNode>().GetItemName("Grid"));
						sb.AppendLine("If " + String.Join(" and ", gridAttributeNodeEquateExpressions.ToArray()));

						DoUserEvent(sb);

						// Only this branch emits Exit before EndIf. The other grid types close the
						// If without it.
						sb.AppendLine("Exit");
						sb.AppendLine("EndIf");
						sb.AppendLine("EndFor");
						return sb.ToString();
					case BaseGridNode.GridType_Enum.SDTGrid:
						// Only key items that are SDTVariableNode are kept; each one compares the
						// name built by GetFullyQualifiedNameWithArrayCSharp with its grid key
						// variable, and those comparisons are joined with " and ".
						IEnumerable<string> gridSDTVariableNodeEquateExpressions = baseGridNode.GridSDTVariables
							.Where(gridSDTVariable => gridSDTVariable.IsKey && gridSDTVariable is SDTVariableNode)
							.Cast<SDTVariableNode>()
							.Select(sdtVariable => String.Format("{0} = &{1}", Jalnora.SELDAZO.ObjectDesigner.Helper.SDTGeneratorHelper.GetFullyQualifiedNameWithArrayCSharp(sdtVariable), sdtVariable.GridKeyVariableName));

						sb = new StringBuilder();
						sb.AppendLine("For Each line in " + GetParent<BaseGridNode>().GetItemName("Grid"));
						sb.AppendLine("If " + String.Join(" and ", gridSDTVariableNodeEquateExpressions.ToArray()));

						DoUserEvent(sb);

						sb.AppendLine("EndIf");
						sb.AppendLine("EndFor");
						return sb.ToString();
					default:
						//By variables
						IEnumerable<string> gridVariableNodeExpressions = baseGridNode.GridVariables
							.Where(gridVariable => gridVariable.IsKey)
							.Select(gridVariable => String.Format("line.{0} = &{0}", gridVariable.GridVariableName));

						sb = new StringBuilder();
						sb.AppendLine("For Each line in " + GetParent<BaseGridNode>().GetItemName("Grid"));
						sb.AppendLine("If " + String.Join(" and ", gridVariableNodeExpressions.ToArray()));

						DoUserEvent(sb);

						sb.AppendLine("EndIf");
						sb.AppendLine("EndFor");

						return sb.ToString();
				}
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoSubroutineCode()
		{
			// The subroutine is emitted only when confirmation is conditional and the node asks
			// for it. Its body is just a placeholder comment line.
			if (this.Confirm == ConfirmTypeEnum.Conditional && this.GenerateConfirmNoSubroutine)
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
			if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				WebFormNode webFormNode = this.ParentForm as WebFormNode;
				// The first two emitted lines are commented-out examples of setting the flag and
				// the message. The third line actually sets the ConfirmationRequired item to True.
				return String.Format("//&{0} = True\r\n//&{1} = \".........\"", webFormNode.GetItemName("ConfirmationRequired"), webFormNode.GetItemName("ConfirmMessage")) 
					+ String.Format("\r\n&{0} = True", webFormNode.GetItemName("ConfirmationRequired"));
			}

			return null;
		}
		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sb = new StringBuilder();
			BaseGridNode baseGridNode;

			// Help text applies only to an ActionsNode placed directly in a grid, or to a
			// ComboNode inside an ActionsNode inside a grid. Any other placement yields an empty
			// string.
			if (Action is ActionsNode)
			{
				if (!(Action.Parent is BaseGridNode))
					return sb.ToString();
			}
			else if (Action is ComboNode)
			{
				if (!(Action.Parent is ActionsNode) || !(Action.Parent.Parent is BaseGridNode))
					return sb.ToString();
			}
			else
			{
				return sb.ToString();
			}

			if (EffectiveRowSelection() == RowSelectionEnum.None)
				return sb.ToString();

			// The parent checks above guarantee that this cast finds the grid at the matching
			// depth.
			if (Action is ActionsNode)
				baseGridNode = Action.Parent as BaseGridNode;
			else
				baseGridNode = Action.Parent.Parent as BaseGridNode;

			// Single selection uses the grid's single-row help. Multi-selection on a master-loaded
			// grid lists the selectable variables three per line. Any other multi-selection falls
			// back to the iterator-style help.
			if (EffectiveRowSelection() == RowSelectionEnum.Single)
			{
				baseGridNode.GenerateSingleSelectionHelpStart(sb);
				sb.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
				baseGridNode.GenerateSingleSelectionHelpEnd(sb);
			}
			else if (baseGridNode.IsMasterLoaded())
			{
				baseGridNode.GenerateMultiSelectionHelpStart(sb);
				sb.AppendLine("////\t Specific User Code - You can use the following variables");
				PutSelectedHelpItemsInLine(sb, baseGridNode, 3);
				baseGridNode.GenerateMultiSelectionHelpEnd(sb);
			}
			else
			{
				GenerateDeprecatedUserSubHelperCode(sb, baseGridNode);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Writes the grid items that are marked ShowInHelp as commented variable lists, starting a
		/// new line after maxVariablesPerLine entries. With four items and a limit of 3, the output
		/// is "////\t\t&amp;A, &amp;B, &amp;C", a newline, then "////\t\t&amp;D" and a closing
		/// newline.
		/// </summary>
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
        {
			int counterVar = 0;
			foreach (IGridItem gridItem in baseGridNode.GridItems)
			{
				if (gridItem.ShowInHelp)
				{
					counterVar++;
					if (counterVar == 1)
					{
						sbHelp.Append("////\t\t&" + gridItem.FullyQualifiedName);
					}
					else
					{
						sbHelp.Append(", &" + gridItem.FullyQualifiedName);
					}

					if (counterVar == maxVariablesPerLine)
					{
						// Resetting the counter makes the next item start a fresh line with the
						// comment prefix.
						counterVar = 0;
						sbHelp.AppendLine();
					}
				}
			}
			
			// Ends a partially filled last line, so the output always finishes with a newline when
			// at least one item was written.
			if (counterVar != 0)
            {
				sbHelp.AppendLine();
			}
		}

		/// <summary>
		/// Emits commented help that resets the grid's multirow iterator, fetches an item, and
		/// loops while MultiRowHasNext is True, fetching again inside the loop. Each later line
		/// begins with "\r\n", so the text has no trailing newline.
		/// </summary>
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			string resetMultirowIterator = baseGridNode.ResetMultirowIteratorMethodName;
			string method = baseGridNode.FetchMultirowItemMethodName;
			sbHelp.AppendFormat("// Do {0}", resetMultirowIterator);
			sbHelp.AppendFormat("\r\n// Do {0}", method);
			sbHelp.AppendFormat("\r\n// Do While &{0} = True", baseGridNode.GetItemName("MultiRowHasNext"));
			sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.AppendFormat("\r\n//\t\tDo {0}", method);
			sbHelp.Append("\r\n// EndDo");
		}

		#region IMethodsGenerator Members

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			// This is the counterpart of GenerateClickEventCode. Enter events and combo actions
			// get nothing here either.
			if (EventType == BaseStandaloneAction.EventTypeEnum.Enter || Action is ComboNode)
				return null;

			// A LayoutContentNode with Text or Image type returns null here, because its body is
			// generated by the click event instead. A LayoutContentNode of any other type falls
			// through to the main content.
			if (Action is LayoutContentNode)
			{
				switch (ActionType)
				{
					case ActionTypeEnum.Text:
						return null;
					case ActionTypeEnum.Image:
						return null;
				}
			}

			if (Action is ActionsNode && (Action as ActionsNode).IsNullOrEmptyActions())
			{
				return null;
			}

			return GenerateMainMethodContentForAction();
		}
		#endregion

		/// <summary>
		/// Generates code that clears the IsSelected flag of entries in the grid's AllSelectedItems
		/// collection.
		/// </summary>
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
			sb.AppendLine("For &" + baseGridNode.GetItemName("SelectedItem") + " in &" + baseGridNode.GetItemName("AllSelectedItems"));

			// For the "AllSelectedRows" scope, every selected item is cleared without looking at
			// the grid lines.
			if (rowSelectionScope.Equals("AllSelectedRows"))
            {
				sb.AppendLine("&" + baseGridNode.GetItemName("SelectedItem") + ".IsSelected = False");
				sb.AppendLine("EndFor");
				return;
            }

			// For any other scope, each item is cleared only when a grid line matches its keys.
			// The search stops at the first match through Exit.
			sb.AppendLine("For Each Line in " + baseGridNode.GetItemName("Grid"));

			baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetItemName("SelectedItem"));
			sb.AppendLine("&" + baseGridNode.GetItemName("SelectedItem") + ".IsSelected = False");
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			// The first EndFor closes the grid-line loop and the second closes the loop over
			// selected items.
			sb.AppendLine("EndFor");
			sb.AppendLine("EndFor");
		}
	}
}
