/*
 * Produces source text for a standalone action node in a web panel designer, one string for each
 * method the class attributes declare, with BaseDesignerNodeMethodImplementer tying each generator
 * to its declared name. The click-event generator and the named-event generator split the action
 * body by parent. Image or Text actions inside a LayoutContentNode get it in the click event, and
 * other actions get it in the named event. Combo or drop-down parents get it in neither. Other
 * generators build a row-positioning loop over the parent grid, a confirmation snippet, and
 * commented help text for the user subroutine, returning null or an empty string when nothing
 * applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Genexus.Common.Nodes.Enums;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Core;
using Jalnora.SELDAZO.ObjectDesigner.Core.Generators;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Enums;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Only non-Enter events produce output, and only for Image or Text actions placed directly
		/// in a LayoutContentNode. For example, a Text action in a layout content returns its body
		/// here, while GenerateMainMethodForAction returns null for that same action.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		public string GenerateClickEventCode()
		{
			if (EventType != EventTypeEnum.Enter)
			{
				if (base.GetParent() is ComboNode)
				{
					return null;
				}
				if (base.GetParent() is ActionsNode)
				{
					ActionsNode parent = (ActionsNode)base.GetParent();
					// The property is unboxed straight to bool, so it must hold a boolean value.
					if ((bool)parent.GetProperty("RenderFormatAsDropDown"))
					{
						return null;
					}
				}
				if (base.GetParent() is LayoutContentNode)
				{
					if (((ActionTypeEnum)base.GetProperty("ActionType")) == ActionTypeEnum.Image)
					{
						return GenerateMainMethodContentForAction();
					}
					if (((ActionTypeEnum)base.GetProperty("ActionType")) == ActionTypeEnum.Text)
					{
						return GenerateMainMethodContentForAction();
					}
				}
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			// Builds a "For Each line" loop over the grid control with one If that joins every
			// non-empty item Condition with " and ", and DoUserEvent writes the call inside that
			// If.
			if (NeedSetRowPositionSubrutine)
			{
				StringBuilder sbSetRowSelectionMethod = new StringBuilder();
				BaseGridNode parentGrid = base.GetParent<BaseGridNode>();
				IEnumerable<string> ifConditions = null;
				// With a base table, the loop emits Exit after the user event, so it stops at the
				// first matching line. The other two grid shapes keep iterating over every line.
				if (parentGrid.GridTypeEnum == BaseGridNode.GridType_Enum.WithBaseTable)
				{
					// Each attribute whose Condition is neither null nor blank yields
					// "Name=Condition". An attribute Id with Condition "&Id" gives "Id=&Id", and
					// an attribute with an empty Condition is dropped. If every condition is
					// blank, the If line is left with no expression.
					ifConditions = from iGridAttribute in parentGrid.GridAttributes
								   where (((RuleStatementControlNode)(AttributeNode)iGridAttribute.Item).Condition != null) && (((RuleStatementControlNode)(AttributeNode)iGridAttribute.Item).Condition.Trim() != string.Empty)
								   select (iGridAttribute.Name + "=" + ((RuleStatementControlNode)(AttributeNode)iGridAttribute.Item).Condition);

					sbSetRowSelectionMethod = new StringBuilder();
					sbSetRowSelectionMethod.AppendLine("For Each line in " + parentGrid.GetProperty("Grid"));
					sbSetRowSelectionMethod.AppendLine("If " + string.Join(" and ", ifConditions.ToArray()));
					DoUserEvent(sbSetRowSelectionMethod);
					sbSetRowSelectionMethod.AppendLine("Exit");
					sbSetRowSelectionMethod.AppendLine("EndIf");
					sbSetRowSelectionMethod.AppendLine("EndFor");
					return sbSetRowSelectionMethod.ToString();
				}

				if (parentGrid.GridTypeEnum == BaseGridNode.GridType_Enum.SDTGrid)
				{
					// SDT grid items are joined as "SDTName.Condition" with no "=", unlike the
					// attribute and variable branches.
					ifConditions = from iGridSDTVariable in parentGrid.GridSDTVariables.Where(iGridSDTVariable => (((SDTVariableNode)(IRuleStatementControl)iGridSDTVariable.Item).Condition != null) && (((SDTVariableNode)(IRuleStatementControl)iGridSDTVariable.Item).Condition.Trim() != string.Empty)).Cast<SDTVariableNode>()
								   select iGridSDTVariable.SDT.Name + "." + (((RuleStatementControlNode)(VariableNode)iGridSDTVariable).Condition);

					sbSetRowSelectionMethod = new StringBuilder();
					sbSetRowSelectionMethod.AppendLine("For Each line in " + parentGrid.GetProperty("Grid"));
					sbSetRowSelectionMethod.AppendLine("If " + string.Join(" and ", ifConditions.ToArray()));
					DoUserEvent(sbSetRowSelectionMethod);
					sbSetRowSelectionMethod.AppendLine("EndIf");
					sbSetRowSelectionMethod.AppendLine("EndFor");
					return sbSetRowSelectionMethod.ToString();
				}

				// Any other grid type reads its conditions from GridVariables, in the same
				// "Name=Condition" form as attributes.
				ifConditions = from iGridVariable in parentGrid.GridVariables
							   where (((RuleStatementControlNode)(VariableNode)iGridVariable.Item).Condition != null) && (((RuleStatementControlNode)(VariableNode)iGridVariable.Item).Condition.Trim() != string.Empty)
							   select iGridVariable.Name + "=" + ((RuleStatementControlNode)(VariableNode)iGridVariable.Item).Condition;

				sbSetRowSelectionMethod = new StringBuilder();
				sbSetRowSelectionMethod.AppendLine("For Each line in " + parentGrid.GetProperty("Grid"));
				sbSetRowSelectionMethod.AppendLine("If " + string.Join(" and ", ifConditions.ToArray()));
				DoUserEvent(sbSetRowSelectionMethod);
				sbSetRowSelectionMethod.AppendLine("EndIf");
				sbSetRowSelectionMethod.AppendLine("EndFor");
				return sbSetRowSelectionMethod.ToString();
			}

			return null;

		}

		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			// Variable names come from the web form's indexer. If its "ConfirmationRequired" entry
			// were "ConfReq", the output would be two commented sample lines followed by the live
			// line "&ConfReq = True".
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				WebFormNode formNode = GetRootNode().GetWebForm() as WebFormNode;

				return string.Format("//&{0} = True\r\n//&{1} = \".........\"", formNode["ConfirmationRequired"], formNode["ConfirmMessage"]) + string.Format("\r\n&{0} = True", formNode["ConfirmationRequired"]);
			}
			else
			{
				return null;
			}
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sbHelp = new StringBuilder();
			BaseGridNode baseGridNode = null;

			// An action counts as a grid action when it sits in an ActionsNode directly under a
			// grid, or in a combo inside such an ActionsNode. The grid is then one or two levels
			// further up.
			bool isGridAction = (GetParent() is ActionsNode && GetParent().GetParent() is BaseGridNode)
				|| (GetParent() is ComboNode && GetParent().GetParent() is ActionsNode && GetParent().GetParent().GetParent() is BaseGridNode);

			if (isGridAction && EffectiveRowSelection() != RowSelectionEnum.None)
			{
				if (GetParent() is ActionsNode)
				{
					baseGridNode = GetParent().GetParent() as BaseGridNode;
				}
				else
				{
					baseGridNode = GetParent().GetParent().GetParent() as BaseGridNode;
				}

				// Single selection gets a single-row template. Multi-row selection lists the grid
				// variables when the grid has a selected-items collection, and falls back to the
				// iterator-style template otherwise.
				if (EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					baseGridNode.AppendSingleRowHelpHeader(sbHelp);
					sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
					baseGridNode.AppendSingleRowHelpFooter(sbHelp);
				}
				else if (baseGridNode.HasSelectedItemsCollection)
				{
					baseGridNode.AppendMultiRowHelpHeader(sbHelp);
					sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
					PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
					baseGridNode.AppendMultiRowHelpFooter(sbHelp);
				}
				else
				{
					GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
				}
			}
			return sbHelp.ToString();
		}

		/// <summary>
		/// Writes the names of the grid's variable items as "&amp;Name", maxVariablesPerLine to a
		/// line, each line prefixed by a comment marker and tab. Non-variable items are skipped
		/// without counting. With variables A to E and a limit of 3, the output is "&amp;A, &amp;B,
		/// &amp;C" on one line and "&amp;D, &amp;E" on the next.
		/// </summary>
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			int variablesInLine = 0;
			foreach (IGridItem gridItem in baseGridNode.GridItems)
			{
				if (!gridItem.IsVariable)
				{
					continue;
				}
				variablesInLine++;
				if (variablesInLine == 1)
				{
					sbHelp.Append("////\t\t&" + gridItem.Name);
				}
				else
				{
					sbHelp.Append(", &" + gridItem.Name);
				}
				if (variablesInLine == maxVariablesPerLine)
				{
					variablesInLine = 0;
					sbHelp.AppendLine();
				}
			}
			// Closes a final line that held fewer than maxVariablesPerLine names.
			if (variablesInLine != 0)
			{
				sbHelp.AppendLine();
			}
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string", Justification = "String action must be configurable, it could be a different one independently of action type")]
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			// Emits a commented reset, next and has-next loop, with the subroutine and variable
			// names taken from the grid's indexer.
			sbHelp.AppendFormat("// Do {0}", baseGridNode["ResetMultirowIterator"]);
			sbHelp.AppendFormat("\r\n// Do {0}", baseGridNode["GetNextMultirowItem"]);
			sbHelp.AppendFormat("\r\n// Do While &{0} = True", baseGridNode["MultiRowHasNext"]);
			sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.AppendFormat("\r\n//\t\tDo {0}", baseGridNode["GetNextMultirowItem"]);
			sbHelp.Append("\r\n// EndDo");
		}

		#region MethodDef("Event")

		[BaseDesignerNodeMethodImplementer("Event")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		public string GenerateMainMethodForAction()
		{
			// Mirrors GenerateClickEventCode. Here the body is produced for every non-Enter action
			// except combo children, Image or Text actions in a layout content, and actions in an
			// ActionsNode rendered as a drop-down.
			if (EventType != EventTypeEnum.Enter)
			{
				if (base.GetParent() is ComboNode)
				{
					return null;
				}
				if (!((base.GetParent() is LayoutContentNode) && (((ActionTypeEnum)base.GetProperty("ActionType")) == ActionTypeEnum.Image || ((ActionTypeEnum)base.GetProperty("ActionType")) == ActionTypeEnum.Text)))
				{
					var actionsNode = base.GetParent() as ActionsNode;
					if (actionsNode != null && (bool)actionsNode.GetProperty("RenderFormatAsDropDown"))
					{
						return null;
					}
					return GenerateMainMethodContentForAction();
				}
			}
			return null;
		}

		#endregion

		/// <summary>
		/// Emits code that sets IsSelected to False on the grid's selected items. The scope is
		/// compared ordinally and case-insensitively, so "allselectedrows" also takes the first
		/// branch.
		/// </summary>
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			if (rowSelectionScope.EqualsOrdinalCaseInsensitive("AllSelectedRows"))
			{
				sb.AppendLine("For &" + baseGridNode["SelectedItem"] + " in &" + baseGridNode["AllSelectedItems"]);
				sb.AppendLine("&" + baseGridNode["SelectedItem"] + ".IsSelected = False");
				sb.AppendLine("EndFor");
			}
			else
			{
				// For a narrower scope, each selected item is matched against grid lines through
				// the key-match condition. Only the matching line's item is cleared, and Exit
				// leaves the inner line loop after the first match.
				sb.AppendLine("For &" + baseGridNode["SelectedItem"] + " in &" + baseGridNode["AllSelectedItems"]);
				sb.AppendLine("For Each Line in " + baseGridNode.GetProperty("Grid"));
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (string)baseGridNode["SelectedItem"]);
				sb.AppendLine("&" + baseGridNode["SelectedItem"] + ".IsSelected = False");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}
	}
}
