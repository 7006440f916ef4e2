/*
 * Builds the source-text bodies for an action node's generated methods. The class attributes
 * declare a control, variables and methods whose names come from the node's {InternalName}. Each
 * method tagged with BaseDesignerNodeMethodImplementer returns the body for the method named in
 * its tag, or null when that method should not be emitted. The generators look up the enclosing
 * grid node or the web form root for names and key columns, and build the text line by line in a
 * StringBuilder, so the order of the Append calls is the order of the generated statements. The
 * two public static helpers append multiple-selection code for a given grid.
 */
using System.Collections.Generic;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Helpers;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Every name template uses {InternalName}, so each action node gets its own control, variable
	/// and subroutine names.
	/// </summary>
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Internal, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "&{InternalName}_Action.Click", true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Internal, "{InternalName}_Action", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Internal, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
	{
		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			// A null result means no SetRowPosition body is generated for this action.
			if (!NeedSetRowPositionSubrutine)
			{
				return null;
			}
			// When the subroutine is needed, this code expects the action to have a BaseGridNode
			// ancestor.
			BaseGridNode baseGridNode = GetParent<BaseGridNode>();
			if (baseGridNode.GridTypeForGeneration == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				// In a table-based grid, the references of the key attributes are joined with "
				// and " into one condition. For example, keys A and B give "If A and B".
				IEnumerable<string> source = from attr in baseGridNode.GridAttributes
											 where attr.IsKey
											 select attr.AnonymousVariableReference;
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.AppendLine("For Each line in " + GetParent<BaseGridNode>().C("Grid"));
				stringBuilder.AppendLine("If " + string.Join(" and ", source.ToArray()));
				// The user event goes inside the If, so it runs only on a matching line. Exit then
				// ends the loop after the first match.
				DoUserEvent(stringBuilder);
				stringBuilder.AppendLine("Exit");
				stringBuilder.AppendLine("EndIf");
				stringBuilder.AppendLine("EndFor");
				return stringBuilder.ToString();
			}
			// In an SDT grid, each key compares the plain SDT variable with the grid variable
			// using <>. There is no Exit here, so the event runs on every line where all the
			// compared keys differ.
			if (baseGridNode.GridTypeForGeneration == BaseGridNode.GridType_Enum.SDTGrid)
			{
				IEnumerable<string> source2 = from sdtVar in baseGridNode.GridSDTVariables.Where((IGridSDTVariableNode sdtVar) => sdtVar.IsKey).Cast<SDTVariableNode>()
											  select $"&{sdtVar.Name}.{sdtVar.MainKeyName} <> &{sdtVar.GridVariable.Name}.{sdtVar.MainKeyName}";
				StringBuilder stringBuilder2 = new StringBuilder();
				stringBuilder2.AppendLine("For Each line in " + GetParent<BaseGridNode>().C("Grid"));
				stringBuilder2.AppendLine("If " + string.Join(" and ", source2.ToArray()));
				DoUserEvent(stringBuilder2);
				stringBuilder2.AppendLine("EndIf");
				stringBuilder2.AppendLine("EndFor");
				return stringBuilder2.ToString();
			}
			// Any other grid type uses the grid variables whose SDT is a key, with the same <>
			// comparison.
			IEnumerable<string> source3 = from gridVar in baseGridNode.GridVariables
										  where gridVar.SDT.IsKey
										  select gridVar.PlainVariableReference + " <> " + gridVar.GridVariableReference;
			StringBuilder stringBuilder3 = new StringBuilder();
			stringBuilder3.AppendLine("For Each line in " + GetParent<BaseGridNode>().C("Grid"));
			stringBuilder3.AppendLine("If " + string.Join(" and ", source3.ToArray()));
			DoUserEvent(stringBuilder3);
			stringBuilder3.AppendLine("EndIf");
			stringBuilder3.AppendLine("EndFor");
			return stringBuilder3.ToString();
		}

		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoSubroutineCode()
		{
			// The body is only a comment line, emitted when the confirmation is conditional and
			// the ConfirmNo flag is set.
			if (Confirm == ConfirmTypeEnum.Conditional && GenerateConfirmNoSubroutine)
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");
				return stringBuilder.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				WebFormNode webFormNode = Instance.RootNode as WebFormNode;
				// Emits two commented-out sample assignments followed by one active assignment
				// that sets ConfirmationRequired to True. The lines are separated by CRLF.
				return $"//&{webFormNode.P("ConfirmationRequired")} = True\r\n//&{webFormNode.P("ConfirmMessage")} = \".........\"" + $"\r\n&{webFormNode.P("ConfirmationRequired")} = True";
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// Help text applies only to an action placed directly in a grid's actions node, or in
			// an action group inside that node. Otherwise the result is an empty string, not null.
			if ((Parent is ActionsNode && Parent.Parent is BaseGridNode) || (Parent is ActionGroupNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode))
			{
				if (EffectiveRowSelection() == RowSelectionEnum.None)
				{
					return stringBuilder.ToString();
				}
				BaseGridNode baseGridNode;
				if (Parent is ActionsNode)
				{
					baseGridNode = (Parent.Parent as BaseGridNode);
				}
				else
				{
					baseGridNode = (Parent.Parent.Parent as BaseGridNode);
				}
				// Single selection gets the single-row help. Multiple selection with a selection
				// SDT lists the grid variables. Otherwise it falls back to the iterator-style
				// help.
				if (EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					baseGridNode.AppendSingleSelectionHelpStart(stringBuilder);
					stringBuilder.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
					baseGridNode.AppendSingleSelectionHelpEnd(stringBuilder);
				}
				else if (baseGridNode.HasMultipleSelectionSDT)
				{
					baseGridNode.AppendMultipleSelectionHelpStart(stringBuilder);
					stringBuilder.AppendLine("////\t Specific User Code - You can use the following variables");
					PutSelectedHelpItemsInLine(stringBuilder, baseGridNode, 3);
					baseGridNode.AppendMultipleSelectionHelpEnd(stringBuilder);
				}
				else
				{
					GenerateDeprecatedUserSubHelperCode(stringBuilder, baseGridNode);
				}
			}
			return stringBuilder.ToString();
		}

		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			// num counts the variables already written on the current help line. For example, five
			// variable items with a maximum of 3 give "&a, &b, &c" on one line and "&d, &e" on the
			// next. Items that are not variables are skipped and not counted.
			int num = 0;
			foreach (IGridItem item in baseGridNode.GridItems)
			{
				if (!item.IsVariable)
				{
					continue;
				}
				if (num == 0)
				{
					sbHelp.Append($"////\t\t&{item.ReferencingLine}");
				}
				else
				{
					sbHelp.Append($", &{item.ReferencingLine}");
				}
				if (++num == maxVariablesPerLine)
				{
					sbHelp.AppendLine();
					num = 0;
				}
			}
			// Ends a partly filled last line, so the text appended next starts on a new line.
			if (num != 0)
			{
				sbHelp.AppendLine();
			}
		}

		/// <summary>
		/// Every line is commented out. It shows the iterator pattern: reset, fetch the first item,
		/// loop while MultiRowHasNext, and fetch the next item at the end of the loop body.
		/// </summary>
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			sbHelp.AppendLine("// Do " + baseGridNode.M("ResetMultirowIterator"));
			sbHelp.AppendLine("// Do " + baseGridNode.M("GetNextMultirowItem"));
			sbHelp.AppendLine($"// Do While &{baseGridNode.P("MultiRowHasNext")} = True");
			sbHelp.AppendLine("//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.AppendLine("//\t\tDo " + baseGridNode.M("GetNextMultirowItem"));
			sbHelp.AppendLine("// EndDo");
		}

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			// Each guard returns null to suppress the event method. Only an action that passes all
			// of them gets content from GenerateMainMethodContentForAction.
			if (EventType == EventTypeEnum.Enter)
			{
				return null;
			}
			if (Parent is ActionGroupNode && (Instance.RootNode as WebFormNode).Generator == WebFormGenerators_Enum.Abstract)
			{
				return null;
			}
			if (Parent is LayoutContentNode && (ActionType == ActionTypeEnum.Image || ActionType == ActionTypeEnum.Text))
			{
				return null;
			}
			ActionsNode actionsNode = Parent as ActionsNode;
			if (actionsNode != null && actionsNode.IsGridActions)
			{
				return null;
			}
			return GenerateMainMethodContentForAction();
		}

		/// <summary>
		/// For each selected item, any scope other than "AllSelectedRows" scans the grid lines for
		/// the line whose keys match the item. It clears IsSelected there and exits after the first
		/// match. With "AllSelectedRows", IsSelected is cleared directly without scanning.
		/// </summary>
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			sb.AppendLine($"For &{baseGridNode.P("SelectedItem")} in &{baseGridNode.P("AllSelectedItems")}");
			if (rowSelectionScope != "AllSelectedRows")
			{
				sb.AppendLine("For Each Line in " + baseGridNode.C("Grid"));
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (string)baseGridNode.P("SelectedItem"));
				sb.AppendLine($"&{baseGridNode.P("SelectedItem")}.IsSelected = False");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
			}
			else
			{
				sb.AppendLine($"&{baseGridNode.P("SelectedItem")}.IsSelected = False");
			}
			sb.AppendLine("EndFor");
		}

		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// For a narrower scope, SelectedItems starts empty. It receives each selected item
			// that key-matches a line in the grid, at most once per item because of the Exit.
			// "AllSelectedRows" assigns the whole AllSelectedItems collection instead.
			if (rowSelectionScope != "AllSelectedRows")
			{
				sb.AppendLine($"&{baseGridNode.P("SelectedItems")} = new()");
				sb.AppendLine($"For &{baseGridNode.P("SelectedItem")} in &{baseGridNode.P("AllSelectedItems")}");
				sb.AppendLine("For Each Line in " + baseGridNode.C("Grid"));
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (string)baseGridNode.P("SelectedItem"));
				sb.AppendLine($"&{baseGridNode.P("SelectedItems")}.Add(&{baseGridNode.P("SelectedItem")})");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
				return;
			}
			sb.AppendLine($"&{baseGridNode.P("SelectedItems")} = &{baseGridNode.P("AllSelectedItems")}");
		}
	}
}
