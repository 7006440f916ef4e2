/*
 * Builds the text of generated procedure code for a standalone action node in a web panel: the
 * main event or click handler body, a subroutine that walks a grid to the selected row,
 * confirmation helpers, and commented user-code templates. The class attributes declare the
 * methods, variables and control the node contributes, and each BaseDesignerNodeMethodImplementer
 * method supplies the body for one declared name, returning null when nothing should be emitted.
 * The parent node decides whether ClickEvent or Event carries the main content, so their checks
 * are written as complements. Generated lines are collected in StringBuilder instances and
 * returned as strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Entities;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.LanviRa.Utils.NodeDecorations;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("ConfirmNo", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Protected, "{InternalName}", true)]
	[MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Publish, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Publish, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{

		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		public string GenerateClickEventCode()
		{
			// Enter-type events get neither a click body here nor an Event body in
			// GenerateMainMethodForAction.
			if (EventType == EventTypeEnum.Enter)
				return null;

			if (this.Parent is ActionGroupNode)
				return null;

			if ((this.Parent is ActionsNode) && ((ActionsNode)this.Parent).IsMenuBar)
				return null;

			// Only image or text actions inside layout content get the main content as a click
			// body; GenerateMainMethodForAction returns null for exactly these cases, so the
			// content is written once.
			if (this.Parent is LayoutContentNode)
			{
				if ((ActionType == ActionTypeEnum.Image) || (ActionType == ActionTypeEnum.Text))
					return GenerateMainMethodContentForAction();
			}

			return null;
		}
		

		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			if (!NeedSetRowPositionSubrutine)
				return null;

			StringBuilder sb = new StringBuilder();

			// A BaseGridNode ancestor is required here, since the result is used without a null
			// check.
			BaseGridNode baseGridNode = base.GetParent<BaseGridNode>();
			if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				// Each key attribute (KeyPosition > 0) becomes "Name = &AttESelected" plus its
				// UpCaseAttribute name, and the terms are joined with " and "; with two keys the
				// If line holds two comparisons, and with no keys the condition after "If " is
				// empty.
				IEnumerable<string> conditions = (from v in baseGridNode.GridAttributes where (v.KeyPosition > 0) select v.Name + " = &" + "AttESelected" + ((IGridItem)v).UpCaseAttribute.Name);
				sb.AppendLine("For Each line in " + base.GetParent<BaseGridNode>().GetControlName("Grid"));
				sb.AppendLine("If " + string.Join(" and ", conditions.ToArray()));
				DoUserEvent(sb);
				// Exit leaves the loop after the first matching line; the SDT and variable
				// branches have no Exit, so there the user event is written to run for every
				// matching line.
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
			}
			else if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				// Only SDT variables implementing IGridSDTVariableNode with a key position are
				// matched, using the UpCaseAttribute name on both sides of the comparison.
				IEnumerable<string> conditions = (from v in baseGridNode.GridSDTVariables.Where(x => x is IGridSDTVariableNode && x.KeyPosition > 0).Cast<SDTVariableNode>() select ((IGridItem)v).UpCaseAttribute.Name + " = &" + "AttESelected" + ((IGridItem)v).UpCaseAttribute.Name);
				sb.AppendLine("For Each line in " + base.GetParent<BaseGridNode>().GetControlName("Grid"));
				sb.AppendLine("If " + string.Join(" and ", conditions.ToArray()));
				DoUserEvent(sb);
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
			}
			else
			{
				IEnumerable<string> conditions = (from v in baseGridNode.GridVariables where (v is IGridVariableNode && v.KeyPosition > 0) select v.UpCaseAttribute.Name + " = &" + "AttESelected" + v.UpCaseAttribute.Name);
				sb.AppendLine("For Each line in " + base.GetParent<BaseGridNode>().GetControlName("Grid"));
				sb.AppendLine("If " + string.Join(" and ", conditions.ToArray()));
				DoUserEvent(sb);
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
			}

			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoSubroutineCode()
		{
			StringBuilder sb = new StringBuilder();
			// The body is a single comment line, and only for conditional confirmation when the
			// subroutine flag is set.
			if ((Confirm == ConfirmTypeEnum.Conditional) && GenerateConfirmNoSubroutine)
			{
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
				// The root node must be a WebFormNode, because its variable names are read without
				// a null check.
				WebFormNode wfParent = this.Instance.RootNode as WebFormNode;
				string confirmationRequiredVariable = wfParent.GetVariableName("ConfirmationRequired");
				string confirmMessageVariable = wfParent.GetVariableName("ConfirmMessage");
				// Emits two commented sample lines for the flag and message, followed by one live
				// line that sets the confirmation flag to True.
				return string.Format("//&{0} = True\r\n//&{1} = \".........\"", confirmationRequiredVariable, confirmMessageVariable)
					+ string.Format("\r\n&{0} = True", confirmationRequiredVariable);
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			System.Text.StringBuilder sbHelp = new System.Text.StringBuilder();
			BaseGridNode baseGridNode = null;
			// Applies only to an action directly in a grid's actions node, or in a group inside
			// that actions node.
			if (((Parent is ActionsNode) && (Parent.Parent is BaseGridNode))
				|| ((Parent is ActionGroupNode) && (Parent.Parent is ActionsNode) && (Parent.Parent.Parent is BaseGridNode)))
			{
				// With no effective row selection the result is an empty string rather than null.
				if (EffectiveRowSelection() != 0)
				{
					if (Parent is ActionsNode)
						baseGridNode = Parent.Parent as BaseGridNode;
					else
						baseGridNode = Parent.Parent.Parent as BaseGridNode;

					if (EffectiveRowSelection() == RowSelectionEnum.Single)
					{
						baseGridNode.AppendSingleSelectionUserSubHelpStart(sbHelp);
						sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
						baseGridNode.AppendSingleSelectionUserSubHelpEnd(sbHelp);
					}
					else if (baseGridNode.UsesSelectedItemsCollection)
					{
						baseGridNode.AppendMultipleSelectionUserSubHelpStart(sbHelp);
						sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
						// Key variables are listed three per comment line.
						PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
						baseGridNode.AppendMultipleSelectionUserSubHelpEnd(sbHelp);
					}
					else
					{
						GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
					}
				}
			}
			return sbHelp.ToString();
		}


		/// <summary>
		/// Writes the key grid items as "&amp;Name" entries, separated by commas, at most
		/// maxVariablesPerLine per "////" comment line; with four keys and a limit of 3 the output
		/// is "&amp;A, &amp;B, &amp;C" on one line and "&amp;D" on the next.
		/// </summary>
		void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			int numVariablesInThisLine = 0;
			foreach (IGridItem gridItem in baseGridNode.GridItems)
			{
				//if this attribute is a key attribute
				if (!gridItem.IsKey) continue;

				numVariablesInThisLine++;
				if (numVariablesInThisLine == 1)
				{	// first variable in the line, open a comment line
					sbHelp.Append("////\t\t&" + gridItem.VariableName);
				}
				else
				{	// if we are not in the first variable but at least in the second one in the line, append ", " to the previous variable to separate the list of them
					sbHelp.Append(", &" + gridItem.VariableName);
				}
				// Resetting the counter makes the next key open a new comment line.
				if (numVariablesInThisLine == maxVariablesPerLine)
				{
					numVariablesInThisLine = 0;
					sbHelp.AppendLine();
				}
			}
			// Ends a partly filled last line; a full line has already been ended inside the loop.
			if(numVariablesInThisLine!=0)
				sbHelp.AppendLine();
		}
		
		/// <summary>
		/// Writes a fully commented template of the older iterator loop: reset, fetch the first
		/// item, then loop while the has-next variable is True, fetching the next item at the end
		/// of each pass.
		/// </summary>
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			sbHelp.AppendLine("// Do " + baseGridNode.GetMethodName("ResetMultirowIterator"));
			sbHelp.AppendLine("// Do " + baseGridNode.GetMethodName("GetNextMultirowItem"));
			sbHelp.AppendLine("// Do While &" + baseGridNode.GetVariableName("MultiRowHasNext") + " = True");
			sbHelp.AppendLine("//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.AppendLine("//\t\tDo " + baseGridNode.GetMethodName("GetNextMultirowItem"));
			sbHelp.AppendLine("// EndDo");
		}

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			if (EventType == EventTypeEnum.Enter)
				return null;

			// Actions in a group produce no Event body when the root web form uses the Abstract
			// generator.
			if ((this.Parent is ActionGroupNode) && ((this.Instance.RootNode as WebFormNode).Generator == WebFormGenerators_Enum.Abstract))
				return null;

			if (this.Parent is LayoutContentNode)
			{
				if ((ActionType == ActionTypeEnum.Image) || (ActionType == ActionTypeEnum.Text))
					return null;
			}

			if ((this.Parent is ActionsNode) && ((ActionsNode)this.Parent).IsMenuBar)
				return null;

			return GenerateMainMethodContentForAction();
		}

		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, 
            string rowSelectionScope)
		{
			// "AllSelectedRows" clears IsSelected on every item in the selected collection; any
			// other scope clears an item only when a grid line matches its keys, and Exit stops
			// the line search after the first match.
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine("For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));
				sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItem") + ".IsSelected = False");
				sb.AppendLine("EndFor");
			}
			else
			{
				sb.AppendLine("For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));
				sb.AppendLine("For Each Line in " + baseGridNode.GetControlName("Grid"));
				// The grid node writes the If line that compares key values with the SelectedItem
				// fields; the EndIf below closes it.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableName("SelectedItem"));
				sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItem") + ".IsSelected = False");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}
	}
}
