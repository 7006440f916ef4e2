/*
 * Builds, as a string, the generated event code that a standalone action runs when triggered.
 * GenerateMainMethodContentForAction first writes the action body into one buffer, choosing its
 * shape by whether the action sits in a grid's actions node, the effective row selection and the
 * confirmation type. It then wraps that body in a second buffer with an authorization check and
 * optional activity logging when security is enabled. AppendDisplayConfirmDialogCode is the shared
 * step that makes the conditional confirm dialog visible, and DoUserEvent emits the call to the
 * user's own code. Variable, method and control names come from the root web form node and the
 * enclosing grid node.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Linq;
	using System.Text;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Utils;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.Common.Diff;
	using LanviRa.Utils;

	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[ControlDef("ActionControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'")]
	[MethodDef("SetRowPosition", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Protected, "'U_ConfirmNo({InternalName})'")]
	[VariableDef("Activity")]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal string GenerateMainMethodContentForAction()
		{
			// Holds the action body on its own, so the security wrapper can later be written both
			// before and after it in a separate buffer.
			StringBuilder MainCode = new StringBuilder();
			// The confirmation variables and the confirm dialog control are looked up on the root
			// form node, not on the grid.
			WebFormNode Parent = this.DesignerPart.RootNode as WebFormNode;
			// Begin main code events
			if (InsideActionsNode && IsInsideParentType<BaseGridNode>())
			{
				BaseGridNode GridNode = this.GetParent<BaseGridNode>();
				BaseGridNode.GridType_Enum GridNodeNodeType = GridNode.FindGridType();

				// With no row selection there is no selection check, so the action either runs
				// through the conditional confirmation or goes straight to the user event.
				if (EffectiveRowSelection() == RowSelectionEnum.None)
				{
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						// Conditional confirmation pattern: set the message, then call
						// RequiredConfirm to decide whether to ask. If asking is needed, store the
						// UserSub name in ConfirmationSubId and show the dialog. Otherwise run the
						// user event at once.
						MainCode.AppendLine("&" + Parent.GetVariableName("ConfirmMessage") + " = " + ConfirmMessage);
						MainCode.AppendLine("Do " + GetMethodName("RequiredConfirm"));
						MainCode.AppendLine("If &" + Parent.GetVariableName("ConfirmationRequired") + " = True");
						MainCode.AppendLine("&" + Parent.GetVariableName("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");
						// The Reload flag is cleared only for grids typed WithoutBaseTable or
						// WithBaseTable. Other grid types get no Reload line.
						if (GridNodeNodeType == BaseGridNode.GridType_Enum.WithoutBaseTable || GridNodeNodeType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							MainCode.AppendLine("&" + GridNode.GetVariableName("Reload") + " = False");
						}
						if (NeedSetRowPositionSubrutine)
						{
							// Row position code is emitted only when NeedSetRowPositionSubrutine
							// is true, and it goes before the dialog is shown.
							WebPanelBuilderGenHelper.AppendSetRowPositionCode(GridNode, MainCode);
						}
						AppendDisplayConfirmDialogCode(MainCode, Parent);
						MainCode.AppendLine("Else");
						DoUserEvent(MainCode);
						MainCode.AppendLine("EndIf");
					}
					else
					{
						DoUserEvent(MainCode);
					}
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
				{
					if (GridNode.UseForEachLineSelection)
					{
						// With for-each-line selection, the selection count code comes first,
						// limited by RowSelectionScope.
						WriteCodeForSelectCount(MainCode, GridNode, RowSelectionScope);
					}
					// The iterator is reset and then advanced once. If MultiRowHasNext is False
					// after that first fetch, no row is selected and the error message is emitted
					// instead of the action.
					MainCode.AppendLine("Do " + GridNode.GetMethodName("ResetMultirowIterator"));
					MainCode.AppendLine("Do " + GridNode.GetMethodName("GetNextMultirowItem"));
					MainCode.AppendLine("If &" + GridNode.GetVariableName("MultiRowHasNext") + " = False");
					if (GridNodeNodeType == BaseGridNode.GridType_Enum.WithoutBaseTable || GridNodeNodeType == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						MainCode.AppendLine("&" + GridNode.GetVariableName("Reload") + " = False");
					}
					MainCode.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
					MainCode.AppendLine("Else");

					// Conditional ask confirmation.
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						MainCode.AppendLine("&" + Parent.GetVariableName("ConfirmMessage") + " = " + ConfirmMessage);
						MainCode.AppendLine("Do " + GetMethodName("RequiredConfirm"));
						MainCode.AppendLine("If &" + Parent.GetVariableName("ConfirmationRequired") + " = True");
						MainCode.AppendLine("&" + Parent.GetVariableName("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");
						if (GridNodeNodeType == BaseGridNode.GridType_Enum.WithoutBaseTable || GridNodeNodeType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							MainCode.AppendLine("&" + GridNode.GetVariableName("Reload") + " = False");
						}
						if (NeedSetRowPositionSubrutine)
						{
							WebPanelBuilderGenHelper.AppendSetRowPositionCode(GridNode, MainCode);
						}
						AppendDisplayConfirmDialogCode(MainCode, Parent);
						MainCode.AppendLine("Else");
						DoUserEvent(MainCode);
						MainCode.AppendLine("EndIf");
					}
					else
					{
						DoUserEvent(MainCode);
					}
					// Closes the If opened by the empty-selection check above.
					MainCode.AppendLine("EndIf");
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					// Check selection
					if (GridNode.UseForEachLineSelection)
					{
						// Counts the lines whose ItemSelected is set. For example, two ticked rows
						// give SelectedRows = 2, which fails the "> 1" test and shows the
						// more-than-one message. Exactly one row reaches the innermost Else, where
						// the action runs.
						MainCode.AppendLine("&" + GridNode.GetVariableName("SelectedRows") + " = 0");
						MainCode.AppendLine("For Each Line in " + GridNode.GetControlName("Grid"));
						MainCode.AppendLine("If &" + GridNode.GetVariableName("ItemSelected"));
						MainCode.AppendLine("&" + GridNode.GetVariableName("SelectedRows") + "+=1");
						MainCode.AppendLine("EndIf");
						MainCode.AppendLine("EndFor");
						MainCode.AppendLine("If &" + GridNode.GetVariableName("SelectedRows") + " = 0");
						MainCode.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
						MainCode.AppendLine("Else");
						MainCode.AppendLine("If &" + GridNode.GetVariableName("SelectedRows") + " > 1");
						MainCode.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
						MainCode.AppendLine("Else");
					}
					else
					{
						MainCode.AppendLine("Do " + GridNode.GetMethodName("ResetMultirowIterator"));
						MainCode.AppendLine("Do " + GridNode.GetMethodName("GetNextMultirowItem"));
						MainCode.AppendLine("If &" + GridNode.GetVariableName("MultiRowHasNext") + " = False");
						if (GridNodeNodeType == BaseGridNode.GridType_Enum.WithoutBaseTable || GridNodeNodeType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							MainCode.AppendLine("&" + GridNode.GetVariableName("Reload") + " = False");
						}
						MainCode.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
						MainCode.AppendLine("Else");
						// A second fetch is made after the first succeeded. If MultiRowHasNext is
						// still True, more than one row is selected.
						MainCode.AppendLine("Do " + GridNode.GetMethodName("GetNextMultirowItem"));
						MainCode.AppendLine("If &" + GridNode.GetVariableName("MultiRowHasNext") + " = True");
						if (GridNodeNodeType == BaseGridNode.GridType_Enum.WithoutBaseTable || GridNodeNodeType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							MainCode.AppendLine("&" + GridNode.GetVariableName("Reload") + " = False");
						}
						MainCode.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
						MainCode.AppendLine("Else");
					}

					// Conditional ask confirmation.
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						MainCode.AppendLine("&" + Parent.GetVariableName("ConfirmMessage") + " = " + ConfirmMessage);
						MainCode.AppendLine("Do " + GetMethodName("RequiredConfirm"));
						MainCode.AppendLine("If &" + Parent.GetVariableName("ConfirmationRequired") + " = True");
						MainCode.AppendLine("&" + Parent.GetVariableName("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");
						if (GridNodeNodeType == BaseGridNode.GridType_Enum.WithoutBaseTable || GridNodeNodeType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							MainCode.AppendLine("&" + GridNode.GetVariableName("Reload") + " = False");
						}
						if (NeedSetRowPositionSubrutine)
						{
							WebPanelBuilderGenHelper.AppendSetRowPositionCode(GridNode, MainCode);
						}
						AppendDisplayConfirmDialogCode(MainCode, Parent);
						MainCode.AppendLine("Else");
						// The iterator check above advanced the iterator twice, so it is reset
						// here to let the user event start from the first selected row. The
						// for-each-line path moves no iterator and needs no reset.
						if (!GridNode.UseForEachLineSelection)
						{
							MainCode.AppendLine("Do " + GridNode.GetMethodName("ResetMultirowIterator"));
						}
						DoUserEvent(MainCode);
						MainCode.AppendLine("EndIf");
					}
					else
					{
						if (!GridNode.UseForEachLineSelection)
						{
							MainCode.AppendLine("Do " + GridNode.GetMethodName("ResetMultirowIterator"));
						}
						DoUserEvent(MainCode);
					}
					// Both selection-check branches leave exactly two Ifs open, so two EndIf lines
					// close them whichever branch was taken.
					MainCode.AppendLine("EndIf");
					MainCode.AppendLine("EndIf");
				}
			}
			else if (Confirm == ConfirmTypeEnum.Conditional)
			{
				MainCode.AppendLine("&" + Parent.GetVariableName("ConfirmMessage") + " = " + ConfirmMessage);
				MainCode.AppendLine("Do " + GetMethodName("RequiredConfirm"));
				MainCode.AppendLine("If &" + Parent.GetVariableName("ConfirmationRequired") + " = True");
				MainCode.AppendLine("&" + Parent.GetVariableName("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");
				// The grid parent is fetched here but only used inside the
				// IsInitializedInLoadEvent branch.
				BaseGridNode GridNode2 = this.GetParent<BaseGridNode>();
				if (IsInitializedInLoadEvent())
				{
					BaseGridNode.GridType_Enum GridNodeType2 = GridNode2.FindGridType();
					if (GridNodeType2 == BaseGridNode.GridType_Enum.WithoutBaseTable || GridNodeType2 == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						MainCode.AppendLine("&" + GridNode2.GetVariableName("Reload") + " = False");
					}
					if (NeedSetRowPositionSubrutine)
					{
						WebPanelBuilderGenHelper.AppendSetRowPositionCode(GridNode2, MainCode);
					}
				}
				AppendDisplayConfirmDialogCode(MainCode, Parent);
				MainCode.AppendLine("Else");
				DoUserEvent(MainCode);
				// Append is used instead of AppendLine; the line break after EndIf comes from the
				// AppendLine that copies MainCode into Code.
				MainCode.Append("EndIf");
			}
			else
			{
				DoUserEvent(MainCode);
			}

			StringBuilder Code = new StringBuilder();
			// When security is enabled, the Activity standard variable is filled with the entity,
			// transaction and activity names, the program name and the standard activity type. The
			// body then runs only inside the If on SELDAZOIsAuthorizedActivity.
			if (HasSecurityEnabled)
			{
				Code.AppendLine(StandardVariablesHelper.GetName(StandardVariables.Activity) + " = new()");
				Code.AppendLine(StandardVariablesHelper.GetName(StandardVariables.Activity) + ".EntityName = !\"" + EntityName + "\"");
				Code.AppendLine(StandardVariablesHelper.GetName(StandardVariables.Activity) + ".TransactionName = !\"" + TransactionName + "\"");
				Code.AppendLine(StandardVariablesHelper.GetName(StandardVariables.Activity) + ".UserActivityType = !\"" + ActivityName + "\"");
				Code.AppendLine(StandardVariablesHelper.GetName(StandardVariables.Activity) + ".PgmName = &PgmName");
				Code.AppendLine(StandardVariablesHelper.GetName(StandardVariables.Activity) + ".StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
				Code.AppendLine("If SELDAZOIsAuthorizedActivity(" + StandardVariablesHelper.GetName(StandardVariables.Activity) + ")");
			}
			Code.AppendLine(MainCode.ToString());
			if (HasSecurityEnabled)
			{
				// Only when activity logging is True does the unauthorized Else branch get logging
				// code, which passes the Activity variable to the log procedure.
				if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.True)
				{
					Code.AppendLine("Else");
					ActivityLogHelper.AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, InternalName, ActivityLogHelper.GetActivityLogProcedureName() + "(" + StandardVariablesHelper.GetName(StandardVariables.Activity) + ")", Code);
				}
				// Closes the authorization If whether or not the logging Else was written.
				Code.AppendLine("EndIf");
			}

			return Code.ToString();
		} // GenerateMainMethodContentForAction

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendDisplayConfirmDialogCode(StringBuilder sb, WebFormNode webformNode)
		{
			// For the HTML5_JQM generator, the message is copied onto the dialog control from the
			// ConfirmMessage variable. Other generators only get the Visible line.
			if (webformNode.GetWebFormGenerator() == WebFormGenerators_Enum.HTML5_JQM) //mobile
			{
				sb.AppendLine(webformNode.GetControlName("ConditionalConfirmDialog") + ".ConfirmMessage = &" + webformNode.GetVariableName("ConfirmMessage"));
			}
			sb.AppendLine(webformNode.GetControlName("ConditionalConfirmDialog") + ".Visible = True");
		}
	}
}
