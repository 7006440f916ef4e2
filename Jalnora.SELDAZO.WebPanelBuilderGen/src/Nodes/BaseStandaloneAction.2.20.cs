/*
 * Generates the source-code snippets for a standalone action node in a web panel designer, one
 * public method per named slot that an attribute binds it to; each returns the snippet text, or
 * null (or an empty string for UserSub) when that slot gets no code. Grid-related generators first
 * find an enclosing BaseGridNode and build their text from the internal names the grid reports for
 * its controls, variables and methods. The Event and ClickEvent generators split the work: text
 * and image actions inside layout content get their body through ClickEvent, while Event returns
 * null for them and produces the body for the remaining cases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.BaseDesignerNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Packages.Patterns.GXUI;
using Jalnora.Udm.Framework;
using Jalnora.WebApplications.ObjectDesigner;
using Jalnora.WebApplications.ObjectDesigner.Nodes;
using LanviRa.SDTProvider;
using FRFormGenerators_Enum = Jalnora.SELDAZO.ObjectDesigner.Interop.FRFormGenerators_Enum;
using WebFormGenerators_Enum = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[ControlDef("ActionControl", ControlType_Enum.WFButton, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		public string GenerateClickEventCode()
		{
			// ClickEvent gets code only for a non-Enter text or image action placed directly in
			// layout content; these are exactly the actions for which GenerateMainMethodForAction
			// returns null, so the body is emitted once.
			if (EventType != EventTypeEnum.Enter && (ParentNode is LayoutContentNode) && (ActionType == ActionTypeEnum.Text || ActionType == ActionTypeEnum.Image))
			{
				return GenerateMainMethodContentForAction();
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			if (NeedSetRowPositionSubrutine)
			{
				StringBuilder sbCode = null;
				BaseGridNode baseGridNode = GetParent<BaseGridNode>();
				// Each grid kind yields the same shape: a For Each over the grid, an If that joins
				// one condition per value-capturing item with " and " (for example items A and B
				// give "If condA and condB"), then whatever DoUserEvent appends into the same
				// builder, then the closing lines.
				if (baseGridNode.GridOption == BaseGridNode.GridType_Enum.WithBaseTable)
				{
					IEnumerable<string> selectedAttributes = from gridAttribute in baseGridNode.GridAttributes.Where(variable => variable.CapturesValues)
															 select GetSelectAttribute(gridAttribute);

					sbCode = new StringBuilder();
					sbCode.AppendLine("For Each line in " + baseGridNode.GetControlInternalName("Grid"));
					sbCode.AppendLine("If " + String.Join(" and ", selectedAttributes.ToArray()));

					DoUserEvent(sbCode);

					// In the base-table branch, Exit stops the loop at the first matching line;
					// the SDT and variable branches have no Exit.
					sbCode.AppendLine("Exit");
					sbCode.AppendLine("EndIf");
					sbCode.AppendLine("EndFor");
				}
				else if (baseGridNode.GridOption == BaseGridNode.GridType_Enum.SDTGrid)
				{
					IEnumerable<string> sdtSelectedStatementList = from sdtStatement in baseGridNode.GridSDTVariables.Where(variable => variable.IsSDTVariable).Cast<SDTVariableNode>()
																   select GetSelectedIfCondition(sdtStatement);

					sbCode = new StringBuilder();
					sbCode.AppendLine("For Each line in " + baseGridNode.GetControlInternalName("Grid"));
					sbCode.AppendLine("If " + String.Join(" and ", sdtSelectedStatementList.ToArray()));

					DoUserEvent(sbCode);

					sbCode.AppendLine("EndIf");
					sbCode.AppendLine("EndFor");
				}
				else
				{
					IEnumerable<string> variableSelectedStatementList = from gridVariable in baseGridNode.GridVariables.Where(variable => variable.CapturesValues)
																		select GetSelectedIfCondition(gridVariable);

					sbCode = new StringBuilder();

					sbCode.AppendLine("For Each line in " + baseGridNode.GetControlInternalName("Grid"));
					sbCode.AppendLine("If " + String.Join(" and ", variableSelectedStatementList.ToArray()));

					DoUserEvent(sbCode);

					sbCode.AppendLine("EndIf");
					sbCode.AppendLine("EndFor");
				}

				return sbCode.ToString();
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoSubroutineCode()
		{
			// Both the Conditional confirm type and the GenerateConfirmNoSubroutine flag are
			// required; the generated subroutine holds only a comment line.
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				if (GenerateConfirmNoSubroutine)
				{
					StringBuilder sbCode = new StringBuilder();
					sbCode.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");

					return sbCode.ToString();
				}
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				WebFormNode webForm = WebPanel as WebFormNode;
				// The first two lines are commented-out samples showing how to set the
				// confirmation flag and message; only the final appended line is an active
				// assignment, and the lines are separated with CRLF.
				string conditionalCode = string.Format("//&{0} = True\r\n//&{1} = \".........\"", webForm.GetVariableInternalName("ConfirmationRequired"), webForm.GetVariableInternalName("ConfirmMessage"));
				conditionalCode += string.Format("\r\n&{0} = True", webForm.GetVariableInternalName("ConfirmationRequired"));

				return conditionalCode;
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sbHelp = new StringBuilder();
			BaseGridNode baseGridNode = null;

			// A grid is found only when the action sits in the grid's actions node, or in an
			// action group inside that node; anywhere else the help text stays empty.
			if ((ParentNode is ActionsNode) && ParentNode.ParentNode is BaseGridNode)
			{
				baseGridNode = ParentNode.ParentNode as BaseGridNode;
			}
			else if ((ParentNode is ActionGroupNode) && ParentNode.ParentNode is ActionsNode && ParentNode.ParentNode.ParentNode is BaseGridNode)
			{
				baseGridNode = ParentNode.ParentNode.ParentNode as BaseGridNode;
			}

			if (baseGridNode != null && EffectiveRowSelection() != RowSelectionEnum.None)
			{
				if (EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					baseGridNode.AppendSingleSelectionHelpStart(sbHelp);
					sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
					baseGridNode.AppendSingleSelectionHelpEnd(sbHelp);
				}
				else if (!baseGridNode.HasRowSelectionCollection())
				{
					GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
				}
				else
				{
					baseGridNode.AppendMultipleSelectionHelpStart(sbHelp);
					sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
					PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
					baseGridNode.AppendMultipleSelectionHelpEnd(sbHelp);
				}
			}
			return sbHelp.ToString();
		}

		/// <summary>
		/// Writes the names of value-capturing grid items as comment lines, maxVariablesPerLine per
		/// line. With five capturing items A to E and a maximum of 3, the output is
		/// "////\t\t&amp;A, &amp;B, &amp;C", a newline, then "////\t\t&amp;D, &amp;E" and a final
		/// newline. Items that capture no values are skipped and not counted.
		/// </summary>
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			int varCount = 0;
			foreach (IGridItem variable in baseGridNode.GridItems)
			{
				if (variable.CapturesValues)
				{
					varCount++;
					if (varCount == 1)
					{
						sbHelp.Append("////\t\t&" + variable.Name);
					}
					else
					{
						sbHelp.Append(", &" + variable.Name);
					}

					if (varCount == maxVariablesPerLine)
					{
						// Resetting the counter makes the next item open a fresh comment line with
						// its own prefix.
						varCount = 0;
						sbHelp.AppendLine();
					}
				}
			}

			// A trailing newline is added only when a partly filled line is still open, so an
			// exactly full last line does not get a blank line after it.
			if (varCount != 0)
			{
				sbHelp.AppendLine();
			}
		}

		/// <summary>
		/// Emits a commented loop skeleton over the grid's multirow iterator: reset, fetch the
		/// first item, loop while the has-next variable is True, and fetch the next item at the end
		/// of each pass.
		/// </summary>
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			sbHelp.AppendLine(string.Format("// Do {0}", baseGridNode.GetMethodInternalName("ResetMultirowIterator")));
			sbHelp.AppendLine(string.Format("// Do {0}", baseGridNode.GetMethodInternalName("GetNextMultirowItem")));
			sbHelp.AppendLine(string.Format("// Do While &{0} = True", baseGridNode.GetVariableInternalName("MultiRowHasNext")));
			sbHelp.AppendLine("//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.AppendLine(string.Format("//\t\tDo {0}", baseGridNode.GetMethodInternalName("GetNextMultirowItem")));
			sbHelp.AppendLine("// EndDo");
		}

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			// Event code is suppressed for Enter events, for actions in a group of a Fat web form,
			// for text and image actions in layout content (ClickEvent covers those), and for an
			// actions node that itContainsStandaloneActionsWithActionEvent reports on; every other
			// case gets the shared main method content.
			if (EventType == EventTypeEnum.Enter)
			{
				return null;
			}
			if (ParentNode is ActionGroupNode)
			{
				WebFormGenerators_Enum isFatWfForm = (ParentNode.GetRoot() as WebFormNode).ForGeneratorType();
				if (isFatWfForm == WebFormGenerators_Enum.Fat)
				{
					return null;
				}
			}
			if ((ParentNode is LayoutContentNode) && (ActionType == ActionTypeEnum.Image || ActionType == ActionTypeEnum.Text))
			{
				return null;
			}
			if (ParentNode is ActionsNode && itContainsStandaloneActionsWithActionEvent((ActionsNode)ParentNode))
			{
				return null;
			}
			return GenerateMainMethodContentForAction();
		}

		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// Only the exact string "AllSelectedRows" takes this branch, which clears IsSelected
			// on every entry of the selected-items collection; any other value, including null,
			// takes the line-matching branch.
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine(string.Format("For &{0} in &{1}", baseGridNode.GetVariableInternalName("SelectedItem"), baseGridNode.GetVariableInternalName("AllSelectedItems")));
				sb.AppendLine(string.Format("&{0}.IsSelected = False", baseGridNode.GetVariableInternalName("SelectedItem")));
				sb.AppendLine("EndFor");
			}
			else
			{
				sb.AppendLine(string.Format("For &{0} in &{1}", baseGridNode.GetVariableInternalName("SelectedItem"), baseGridNode.GetVariableInternalName("AllSelectedItems")));
				sb.AppendLine("For Each Line in " + baseGridNode.GetControlInternalName("Grid"));
				// The grid helper writes the opening If that compares the selected item's keys
				// with the current line; the EndIf below closes it, and Exit leaves the line scan
				// after the first match for each selected item.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableInternalName("SelectedItem"));
				sb.AppendLine(string.Format("&{0}.IsSelected = False", baseGridNode.GetVariableInternalName("SelectedItem")));
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}
	}
}
