/*
 * Builds the source-text snippets that a standalone action node adds to a generated web panel: the
 * click handler, the main event, a row-positioning subroutine, confirmation helpers and commented
 * user-subroutine templates. Each generator method is bound to a node method kind by its
 * attribute. Most of them return null when the action's event type, parent node or confirmation
 * setting rules that piece out. Several find the enclosing grid node through the parent chain and
 * read its names to build loops over grid lines or selected items.
 */
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.WebPanelGen.Nodes;
using Artech.Architecture.Common.Collections.Generic;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.NetVertexPatterns;
using Jalnora.SELDAZO.Common.Interfaces;
using System.Linq;
using System;
using System.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef(NodeAtt.ActionControl, ControlType_Enum.Condition, ControlVisibilityType_Enum.FINALREADWRITE, "{InternalName}")]
	[MethodDef(NodeAtt.ClickEvent, MethodType_Enum.EventHandler, MethodVisibilityType_Enum.FINALREADWRITE, "&{InternalName}_Action.Click")]
	[VariableDef(NodeAtt.Activity)]
	[VariableDef(NodeAtt.Action, VariableVisibilityType_Enum.FINALREADWRITE, "{InternalName}_Action")]
	[MethodDef(NodeAtt.ConfirmNo, MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.READWRITE, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef(NodeAtt.SetRowPosition, MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.FINALREADWRITE, "'E_SetRowPosition({InternalName})'")]
	[MethodDef(NodeAtt.Event, MethodType_Enum.EventHandler, MethodVisibilityType_Enum.FINALREADWRITE, "'E_{InternalName}'")]
	[MethodDef(NodeAtt.UserSub, MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.READWRITE, "'U_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator, IInitialize, INodeValidProperty
	{
		/// <summary>
		/// Emits body code only when the parent is a layout content node and the action is Image or
		/// Text. GenerateMainMethodForAction returns null in exactly that case, so the two methods
		/// split the action body between them. Enter events, group parents and actions parents
		/// where display text wins over caption get null here.
		/// </summary>
		[BaseDesignerNodeMethodImplementer(NodeMethods.ClickEvent)]
		public string GenerateClickEventCode()
		{
			if (this.EventType == EventTypeEnum.Enter ||
				this.Parent is ActionGroupNode ||
				(this.Parent as ActionsNode) != null && DisplayTextWinsOverCaption((ActionsNode)this.Parent))
				return null;
			if (this.Parent is LayoutContentNode &&
				(this.ActionType == ActionTypeEnum.Image || this.ActionType == ActionTypeEnum.Text))
				return this.GenerateMainMethodContentForAction();
			return null;
		}

		/// <summary>
		/// Writes a loop over the grid's lines that runs the user event on each line whose
		/// identifying values match. The grid type picks which values are compared.
		/// </summary>
		[BaseDesignerNodeMethodImplementer(NodeMethods.SetRowPosition)]
		public string GenerateSetRowPositionCode()
		{
			BaseGridNode baseGridNode;
			if (!this.NeedSetRowPositionSubrutine)
				return null;
			else
			{
				baseGridNode = this.GetParent<BaseGridNode>();
				if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				{
					// Only key attributes form the condition, joined with " and ". For example,
					// keys A and B give "If <exprA> and <exprB>".
					var conditionList = from v in baseGridNode.GridAttributes where v.IsKey == true select ConvertKeyAttributeToLinesAttributeValueExpression(v);
					StringBuilder sbUserSetRowPosition = new StringBuilder();
					sbUserSetRowPosition.AppendLine("For Each line in " + baseGridNode.Grid);
					sbUserSetRowPosition.AppendLine("If " + string.Join(" and ", conditionList.ToArray()));
					DoUserEvent(sbUserSetRowPosition);
					// Exit appears only in the base-table branch, so the loop stops at the first
					// matching line. The SDT branches below keep iterating and run the event for
					// every match.
					sbUserSetRowPosition.AppendLine("Exit");
					sbUserSetRowPosition.AppendLine("EndIf");
					sbUserSetRowPosition.AppendLine("EndFor");
					return sbUserSetRowPosition.ToString();
				}
				else if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
				{
					// Filters SDT grid variables marked for code generation, then compares each
					// one's name with its array accessor on "Line".
					var conditionList = (from gv in baseGridNode.GridSDTVariables where gv.GenerateInCode == true select gv).Cast<SDTVariableNode>().Select(gv => gv.Name + "=" + gv.GetSDTArrayAccessor("Line"));
					StringBuilder sbInArraySDT = new StringBuilder();
					sbInArraySDT.AppendLine("For Each line in " + baseGridNode.Grid);
					sbInArraySDT.AppendLine("If " + string.Join(" and ", conditionList.ToArray()));
					DoUserEvent(sbInArraySDT);
					sbInArraySDT.AppendLine("EndIf");
					sbInArraySDT.AppendLine("EndFor");
					return sbInArraySDT.ToString();
				}
				else
				{
					// Any grid type other than the two above compares the plain grid variables
					// instead.
					var conditionUpdateSDTList = from gv in baseGridNode.GridVariables where gv.GenerateInCode == true select gv.Name + "=" + gv.GetSDTArrayAccessor("Line");
					StringBuilder sbUpdateSDT = new StringBuilder();
					sbUpdateSDT.AppendLine("For Each line in " + baseGridNode.Grid);
					sbUpdateSDT.AppendLine("If " + string.Join(" and ", conditionUpdateSDTList.ToArray()));
					this.DoUserEvent(sbUpdateSDT);
					sbUpdateSDT.AppendLine("EndIf");
					sbUpdateSDT.AppendLine("EndFor");
					return sbUpdateSDT.ToString();
				}
			}
		}
		
		/// <summary>
		/// Lists help-eligible grid item names as commented "&amp;name" entries, at most
		/// maxVariablesPerLine per line. With 3 per line and five eligible items a, b, c, d, e it
		/// writes "////\t\t&amp;a, &amp;b, &amp;c", a line break, then "////\t\t&amp;d, &amp;e".
		/// </summary>
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			int numbrOfItemsOnLine = 0;
			foreach (IGridItem item in baseGridNode.GridItems)
			{
				if (item.CanHaveHelpOnDevTimeOrStyleGuide())
				{
					numbrOfItemsOnLine++;
					if (numbrOfItemsOnLine == 1)
						sbHelp.Append("////\t\t&" + item.Name);
					else
						sbHelp.Append(", &" + item.Name);
					// When the line is full, the counter resets so the next item starts a new
					// prefixed line.
					if (numbrOfItemsOnLine == maxVariablesPerLine)
					{
						numbrOfItemsOnLine = 0;
						sbHelp.AppendLine();
					}
				}
			}
			// Closes a partly filled last line. When the item count is an exact multiple, the
			// break was already written, so no blank line is added.
			if (numbrOfItemsOnLine != 0)
				sbHelp.AppendLine();
		}
		/// <summary>
		/// Commented iterator template used for multi-row selection when the grid has no user
		/// events. It shows the reset / get-next / while-has-next loop.
		/// </summary>
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			sbHelp.AppendLine("// Do " + baseGridNode.ResetMultirowIterator);
			sbHelp.AppendLine("// Do " + baseGridNode.GetNextMultirowItem);
			sbHelp.AppendLine("// Do While " + "&" + baseGridNode.MultiRowHasNext + " = True");
			sbHelp.AppendLine("//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.AppendLine("//\t\tDo " + baseGridNode.GetNextMultirowItem);
			sbHelp.AppendLine("// EndDo");
		}

		/// <summary>
		/// Produced only when confirmation is conditional and the ConfirmNo flag is set. The
		/// subroutine body is just an explanatory comment.
		/// </summary>
		[BaseDesignerNodeMethodImplementer(NodeMethods.ConfirmNo)]
		public string GenerateConfirmNoSubroutineCode()
		{
			if ((this.Confirm == ConfirmTypeEnum.Conditional) && this.GenerateConfirmNoSubroutine)
			{
				var sb = new StringBuilder();
				sb.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");
				return sb.ToString();
			}
			else
				return null;
		}

		/// <summary>
		/// Returns two commented sample lines, for the required flag and the message, followed by
		/// one active line setting the required flag to True. Lines are joined with explicit
		/// "\r\n".
		/// </summary>
		[BaseDesignerNodeMethodImplementer(NodeMethods.RequiredConfirm)]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				return "//&" + this.GenerateDefaultName(NodeAtt.ConfirmationRequired) + " = True" + 
					"\r\n//&" + this.GenerateDefaultName(NodeAtt.ConfirmMessage) + " = \".........\"" +
					"\r\n&" + this.GenerateDefaultName(NodeAtt.ConfirmationRequired) + " = True";
			}
			else
				return null;
		}

		/// <summary>
		/// Finds the grid two levels up (actions under a grid) or three levels up (group inside
		/// actions under a grid). Otherwise no grid is found and the result is an empty string, not
		/// null.
		/// </summary>
		[BaseDesignerNodeMethodImplementer(NodeMethods.UserSub)]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sbHelp = new StringBuilder();
			BaseGridNode baseGridNode = null;
			if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
				baseGridNode = this.Parent.Parent as BaseGridNode;
			else if (this.Parent is ActionGroupNode && this.Parent.Parent is ActionsNode && this.Parent.Parent.Parent is BaseGridNode)
				baseGridNode = this.Parent.Parent.Parent as BaseGridNode;

			// Without a grid or with no row selection, nothing is appended and an empty string is
			// returned.
			if (baseGridNode != null && this.EffectiveRowSelection() != RowSelectionEnum.NoRowSelection)
			{
				// Single selection wraps one comment between the grid's selected-row helpers.
				// Multiple selection with user events also lists the usable variables three per
				// line.
				if (this.EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					baseGridNode.AppendSelectedRowHelperStart(sbHelp);
					sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
					baseGridNode.AppendSelectedRowHelperEnd(sbHelp);
				}
				else if (baseGridNode.HasUserEvents)
				{
					baseGridNode.AppendSelectedRowsHelperStart(sbHelp);
					sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
					this.PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
					baseGridNode.AppendSelectedRowsHelperEnd(sbHelp);
				}
				else
					this.GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
			}
			return sbHelp.ToString();
		}

		/// <summary>
		/// Returns null for Enter events, Image or Text actions in layout content (those go through
		/// the click event) and actions parents where display text wins. Unlike the click event, a
		/// group parent still gets code here when IsWebFormPattern is true.
		/// </summary>
		[BaseDesignerNodeMethodImplementer(NodeMethods.Event)]
		public string GenerateMainMethodForAction()
		{
			if (this.EventType == EventTypeEnum.Enter ||
				this.Parent is ActionGroupNode && !this.IsWebFormPattern ||
				this.Parent is LayoutContentNode && (this.ActionType == ActionTypeEnum.Image || this.ActionType == ActionTypeEnum.Text) ||
				(this.Parent as ActionsNode) != null && DisplayTextWinsOverCaption((ActionsNode)this.Parent))
			{
				return null;
			}
			else
				return this.GenerateMainMethodContentForAction();
		}

		/// <summary>
		/// For the "AllSelectedRows" scope it simply clears IsSelected on every selected item. Any
		/// other scope string scans the grid lines for each selected item.
		/// </summary>
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine($"For &{baseGridNode.SelectedItem} in &{baseGridNode.AllSelectedItems}");
				sb.AppendLine($"&{baseGridNode.SelectedItem}.IsSelected = False");
				sb.AppendLine("EndFor");
			}
			else
			{
				sb.AppendLine($"For &{baseGridNode.SelectedItem} in &{baseGridNode.AllSelectedItems}");
				sb.AppendLine("For Each Line in " + baseGridNode.Grid);
				// Writes the key-match condition that the EndIf below closes. The flag is cleared
				// only on the matching line, and Exit then leaves the line loop for that item.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.SelectedItem);
				sb.AppendLine($"&{baseGridNode.SelectedItem}.IsSelected = False");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}
	}
}
