/*
 * Builds the text of generated event handlers, subroutines and commented help for a standalone
 * action node in a web panel designer. Each generator is tied to a declared method name through
 * its implementer attribute, and it returns that method's text, or null (or an empty string for
 * the user-sub help) when the action needs no such method. The click handler and the main event
 * are complementary: Image and Text actions placed directly in layout content get their body
 * through ClickEvent, while other actions get it through Event. The row-position and user-sub
 * helpers walk up to the enclosing grid node and emit loops over its lines or commented selection
 * templates. The static helper emits code that clears the IsSelected flag of selected grid items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Region MethodsAndVariables  //8		

	[ControlDef("ActionControl", ControlType_Enum.ActiveGXControl, ControlVisibilityType_Enum.VisibleAndInvisible, "{InternalName}", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.NoReturn, MethodVisibilityType_Enum.Protected, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.NoReturn, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("UserSub", MethodType_Enum.NoReturn, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.None, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.None, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IBaseDesignerNode, IMethodsGenerator, IVariablesGenerator, INodeValidProperty, IInitialize
	{
		#region Method Generators

		//8.A - GenerateClickEventCode
		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GenerateClickEventCode()
		{
			// Enter-type actions never get a click handler; the same test opens
			// GenerateMainMethodForAction.
			if (EventType == EventTypeEnum.Enter)
			{
				return null;
			}
			// An action inside an action group gets no click handler of its own.
			if (this.GetParent() is ActionGroupNode)
			{
				return null;
			}
			if (this.GetParent() is ActionsNode && WGUtils.IsEnterAction((ActionsNode)this.GetParent()))
			{
				return null;
			}
			// Only Image or Text actions placed directly in layout content reach the main body
			// here, and GenerateMainMethodForAction returns null for exactly these, so the body is
			// emitted once.
			if (this.GetParent() is LayoutContentNode)
			{
				if (this.GetAttribute<ActionTypeEnum>(WGUtils.CommonAttributesGuids.Action_ActionTypeGUID, UseEnumFriendlyName: true) == ActionTypeEnum.Image || this.GetAttribute<ActionTypeEnum>(WGUtils.CommonAttributesGuids.Action_ActionTypeGUID, UseEnumFriendlyName: true) == ActionTypeEnum.Text)
				{
					return GenerateMainMethodContentForAction();
				}
			}
			return null;
		}

		//8.B - GenerateSetRowPositionCode
		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GenerateSetRowPositionCode()
		{
			// The flag is the only check before the grid ancestor is dereferenced, so it must only
			// be true for actions that sit inside a grid.
			if (NeedSetRowPositionSubrutine)
			{
				StringBuilder sbCode = new StringBuilder();
				BaseGridNode baseGridNode = GetParent<BaseGridNode>();
				// All three branches emit a For Each over the grid's lines with an If that joins
				// conditions with " and ", for example two conditions c1 and c2 give "If c1 and
				// c2".
				if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				{
					//locate the row through the grid attributes
					IEnumerable<string> attributeConditionList = baseGridNode.GridAttributes
						.Where(item => item.IsKey)
						.Select(item => GetAttributeRowPositionCondition(item));
					sbCode.Clear();
					sbCode.AppendLine("For Each line in " + baseGridNode.GetControlName("Grid"));
					sbCode.AppendLine("If " + string.Join(" and ", attributeConditionList.ToArray()));
					// The user event code goes between the If and Exit; Exit leaves the loop at
					// the first matching line in this branch only, while the other two branches
					// run it for every matching line.
					DoUserEvent(sbCode);
					sbCode.AppendLine("Exit");
					sbCode.AppendLine("EndIf");
					sbCode.AppendLine("EndFor");
				}
				else if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
				{
					//Check if the grid variable is in grid's variable sdt.
					IEnumerable<string> variableSDTNameList = (from SDTVariableNode item in baseGridNode.GridSDTVariables.Where(item => item.GridAttribute == null)
													   select item.GridVariableSDTName);

					sbCode.Clear();
					sbCode.AppendLine("For Each line in " + baseGridNode.GetControlName("Grid"));
					sbCode.AppendLine("If " + string.Join(" and ", variableSDTNameList.ToArray()));
					DoUserEvent(sbCode);
					sbCode.AppendLine("EndIf");
					sbCode.AppendLine("EndFor");
				}
				else
				{
					//check the grid variables of the grid
					IEnumerable<string> variableList = from IGridVariableNode item in baseGridNode.GridVariables 
											  where item.GridAttribute == null
											  select item.VariableExpressionWithAttributeRowPositionCheckCondition;
					sbCode.Clear();
					sbCode.AppendLine("For Each line in " + baseGridNode.GetControlName("Grid"));
					sbCode.AppendLine("If " + string.Join(" and ", variableList.ToArray()));
					DoUserEvent(sbCode);
					sbCode.AppendLine("EndIf");
					sbCode.AppendLine("EndFor");
				}
				return sbCode.ToString();
			}
			else
				return null;
		}

		//8.C - GenerateConfirmNoSubroutineCode
		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GenerateConfirmNoSubroutineCode()
		{
			// The placeholder subroutine is produced only for conditional confirmation when
			// GenerateConfirmNoSubroutine is also set.
			if (Confirm == ConfirmTypeEnum.Conditional && GenerateConfirmNoSubroutine)
			{
				StringBuilder sbOut = new StringBuilder();
				sbOut.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");
				return sbOut.ToString();
			}
			return null;
		}

		//8.D GenerateRequiredConfirmHelperCode
		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				// The form is the nearest ObjectNode ancestor cast to WebFormNode.
				WebFormNode webForm = this.GetParentFirstOrDefault<ObjectNode>() as WebFormNode;
				// With form attributes named A and B this yields "//&A = True", "//&B =
				// \".........\"" and an active "&A = True", separated by CRLF.
				return string.Format("//&{0} = True\r\n//&{1} = \".........\"", webForm.GetAttribute("ConfirmationRequired"), webForm.GetAttribute("ConfirmMessage")) +
						string.Format("\r\n&{0} = True", webForm.GetAttribute("ConfirmationRequired"));
			}
			return null;
		}

		//8.E - GenerateUserSubHelperCode
		[BaseDesignerNodeMethodImplementer("UserSub")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sbHelp = new StringBuilder();
			BaseGridNode baseGridNode;
			// The action qualifies when it sits directly in the Actions node of a grid, or in an
			// action group inside that Actions node.
			bool inGridActions = this.GetParent() is ActionsNode && this.GetParent().GetParent() is BaseGridNode;
			bool inGridActionGroup = this.GetParent() is ActionGroupNode && this.GetParent().GetParent() is ActionsNode && this.GetParent().GetParent().GetParent() is BaseGridNode;
			// Outside a grid, or with no row selection, the result is an empty string rather than
			// null.
			if (!inGridActions && !inGridActionGroup)
			{
				return sbHelp.ToString();
			}

			if (this.EffectiveRowSelection() == RowSelectionEnum.None)
			{
				return sbHelp.ToString();
			}

			// The grid is two levels up for direct actions and three levels up for actions inside
			// a group.
			if (this.GetParent() is ActionsNode)
			{
				baseGridNode = this.GetParent().GetParent() as BaseGridNode;
			}
			else
			{
				baseGridNode = this.GetParent().GetParent().GetParent() as BaseGridNode;
			}

			// Single selection gets single-item help, multiple selection lists the grid variables
			// three per line, and anything else falls back to the iterator-style help.
			if (this.EffectiveRowSelection() == RowSelectionEnum.Single)
			{
				baseGridNode.AppendSelectedItemHelpStart(sbHelp);
				sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
				baseGridNode.AppendSelectedItemHelpEnd(sbHelp);
			}
			else if (baseGridNode.HasMultipleSelection)
			{
				baseGridNode.AppendSelectedItemsHelpStart(sbHelp);
				sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
				PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
				baseGridNode.AppendSelectedItemsHelpEnd(sbHelp);
			}
			else
			{
				GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
			}

			return sbHelp.ToString();
		}
		/// <summary>
		/// Writes the names of the grid items as commented variables, at most maxVariablesPerLine per line.
		/// </summary>
		/// <param name="sbHelp">StringBuilder to output the help</param>
		/// <param name="baseGridNode"></param>
		/// <param name="maxVariablesPerLine"></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			// Counts variables written on the current output line; it resets to zero each time a
			// line is closed.
			int countInLine = 0;

			foreach (IGridItem item in baseGridNode.GridItems)
			{
				// Items that are not variables are skipped and do not count toward the line limit.
				if (!item.IsVariable)
				{
					continue;
				}

				countInLine++;
				// The first name on a line carries the comment prefix and tab indent; later names
				// are prefixed with a comma.
				if (countInLine == 1)
				{
					sbHelp.Append("////\t\t&" + item.Name());
				}
				else
				{
					sbHelp.Append(", &" + item.Name());
				}

				// With seven variables and a limit of three this gives "&a, &b, &c", then "&d, &e,
				// &f", then "&g", and the last line is closed after the loop.
				if (countInLine == maxVariablesPerLine)
				{
					countInLine = 0;
					sbHelp.AppendLine();
				}
			}

			// Closes a partly filled last line; if the count ended on a multiple of the limit, the
			// line was already closed.
			if (countInLine != 0)
			{
				sbHelp.AppendLine();
			}
		}
		/// <summary>
		/// Writes the help for iterating the selected rows of the grid.
		/// </summary>
		/// <param name="sbHelp"></param>
		/// <param name="baseGridNode"></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public  void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			//Prepare variables to interate
			sbHelp.AppendLine("// Do " + baseGridNode.GetMethodName("ResetMultirowIterator"));
			// The template resets the iterator, fetches the first item, loops while
			// MultiRowHasNext is True and fetches the next item at the end of each pass; every
			// line is written as a comment.
			sbHelp.AppendLine("// Do " + baseGridNode.GetMethodName("GetNextMultirowItem"));
			sbHelp.AppendLine("// Do While &" + baseGridNode.GetAttribute("MultiRowHasNext") + " = True");
			sbHelp.AppendLine("//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.AppendLine("//\t\tDo " + baseGridNode.GetMethodName("GetNextMultirowItem"));
			sbHelp.AppendLine("// EndDo");
		}

		//8.F - GenerateMainMethodForAction
		[BaseDesignerNodeMethodImplementer("Event")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GenerateMainMethodForAction()
		{
			// Enter-type actions get no main event, matching GenerateClickEventCode.
			if (EventType == BaseStandaloneAction.EventTypeEnum.Enter)
			{
				return null;
			}
			// Inside an action group the main event is suppressed only for the SmartDevices
			// generator; other generators still emit it.
			if (this.GetParent() is ActionGroupNode)
			{
				WebFormNode webForm = this.GetParentFirstOrDefault<ObjectNode>() as WebFormNode;
				if (webForm.Generator == WebFormGenerators_Enum.SmartDevices)
				{
					return null;
				}
			}
			// Image and Text actions in layout content are left out here because
			// GenerateClickEventCode emits their body.
			if (this.GetParent() is LayoutContentNode)
			{
				if (this.GetAttribute<ActionTypeEnum>(WGUtils.CommonAttributesGuids.Action_ActionTypeGUID, UseEnumFriendlyName: true) == ActionTypeEnum.Image || this.GetAttribute<ActionTypeEnum>(WGUtils.CommonAttributesGuids.Action_ActionTypeGUID, UseEnumFriendlyName: true) == ActionTypeEnum.Text)
				{
					return null;
				}
			}
			// Actions whose container is treated as the enter action by WGUtils.IsEnterAction get
			// no separate event.
			if (this.GetParent() is ActionsNode && WGUtils.IsEnterAction((ActionsNode)this.GetParent()))
			{
				return null;
			}
			// Every case not excluded above gets the body from GenerateMainMethodContentForAction.
			return GenerateMainMethodContentForAction();
		}

		#endregion

		#region Auxiliary Methods

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// Any scope other than "AllSelectedRows", including null, scans the grid lines for
			// each selected item to find the matching row before clearing its flag.
			if (!(rowSelectionScope == "AllSelectedRows"))
			{
				sb.AppendLine("For " + "&" + baseGridNode.GetAttribute("SelectedItem") + " in " + "&" + baseGridNode.GetAttribute("AllSelectedItems"));
				sb.AppendLine("For Each Line in " + baseGridNode.GetControlName("Grid"));
				// Writes the If that compares the grid's key values with the keys held in the
				// current selected item.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetAttribute("SelectedItem"));
				sb.AppendLine("&" + baseGridNode.GetAttribute("SelectedItem") + ".IsSelected = False");
				// Exit stops the line scan once the matching row is found, so each selected item
				// is cleared at most once per outer pass.
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}        
			else
			{
				// For "AllSelectedRows" every item in the collection is cleared directly, with no
				// grid scan.
				sb.AppendLine("For " + "&" + baseGridNode.GetAttribute("SelectedItem") + " in " + "&" + baseGridNode.GetAttribute("AllSelectedItems"));
				sb.AppendLine("&" + baseGridNode.GetAttribute("SelectedItem") + ".IsSelected = False");
				sb.AppendLine("EndFor");
			}
		}
		#endregion
	}
	#endregion
}//end namespace Artech.K2B.WebPanelBuilderGen.Nodes
