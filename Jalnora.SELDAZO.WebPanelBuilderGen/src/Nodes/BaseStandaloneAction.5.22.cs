/*
 * Builds the body of an action's generated event as lines of the generated panel language, not as
 * C#. The branch depends on three things: whether the action sits in a grid's actions node, the
 * action's effective row selection (none, multiple or single), and whether confirmation is
 * conditional. Each branch either sets the web form's confirm variables and emits the confirm
 * dialog, or calls DoUserEvent. When security is enabled, the body is then wrapped in an
 * authorization If built on the Activity variable, with activity logging in its Else when logging
 * is Auto.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Options;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Local, "{InternalName}_Action", true)]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Local, "{InternalName}", true)]
	[CodeParseHelper.MethodDef("Event", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Local, "'E_{InternalName}'", true)]
	[CodeParseHelper.MethodDef("ClickEvent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Local, "&{InternalName}_Action.Click", true)]
	[CodeParseHelper.MethodDef("ConfirmNo", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[CodeParseHelper.MethodDef("UserSub", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[CodeParseHelper.MethodDef("SetRowPosition", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.Local, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction: NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Writes the action body into sb, then copies it into sbLogMessage, which may add the
		/// authorization and logging wrapper around it; the wrapped text is returned.
		/// </summary>
		internal string GenerateMainMethodContentForAction()
		{

			StringBuilder sb = new StringBuilder();

			// Supplies the ConfirmMessage, ConfirmationRequired and ConfirmationSubId variable
			// names that every conditional-confirm branch below writes.
			WebFormNode webForm = this.GetRootNode().GetWebFormNode() as WebFormNode;

			// Both conditions must hold for this branch; an action in a grid's columns node falls
			// through to the later Confirm check instead.
			if (this.InsideActionsNode && this.IsInsideParentType<BaseGridNode>()) // If action is inside grid.
			{
				BaseGridNode grid = this.GetParent<BaseGridNode>();
				BaseGridNode.GridType_Enum gridType = grid.GetGridType();

				if (this.EffectiveRowSelection() == RowSelectionEnum.None)
				{
					if (this.Confirm == ConfirmTypeEnum.Conditional)
					{
						// ConfirmMessage is appended without quotes, unlike the error messages, so
						// its value must already be a valid expression in the generated language.
						sb.AppendLine("&" + webForm.GetVariableName("ConfirmMessage") + " = " + this.ConfirmMessage);
						sb.AppendLine("Do " + this.GetMethodName("RequiredConfirm"));
						sb.AppendLine("If &" + webForm.GetVariableName("ConfirmationRequired") + " = True");
						// Stores the UserSub name as a literal string (the !"..." form) for the
						// confirm flow to use.
						sb.AppendLine("&" + webForm.GetVariableName("ConfirmationSubId") + @" = !""" + this.GetMethodName("UserSub") + @"""");
						// The Reload assignment is only emitted for grids of type
						// WithoutBaseTable; the same check recurs in every grid branch.
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
							sb.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
						if (this.NeedSetRowPositionSubrutine)
							grid.AppendSetRowPosition(sb);
						// The dialog code is emitted after the confirm variables, the Reload flag
						// and the row position are set.
						AppendDisplayConfirmDialogCode(sb, webForm);
						sb.AppendLine("Else");
						DoUserEvent(sb);
						sb.AppendLine("EndIf");
					}
					else
						DoUserEvent(sb);
				}
				else if (this.EffectiveRowSelection() == RowSelectionEnum.Multiple)
				{
					if (grid.HasRowSelection())
						AppendRowSelectionScopeCode(sb, grid, this.RowSelectionScope);

					// Resets the iterator and fetches the first item; if MultiRowHasNext is then
					// False, no row is selected and the error message is shown instead of running
					// the action.
					sb.AppendLine("Do " + grid.GetMethodName("ResetMultirowIterator"));
					sb.AppendLine("Do " + grid.GetMethodName("GetNextMultirowItem"));
					sb.AppendLine("If &" + grid.GetVariableName("MultiRowHasNext") + " = False");
					if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						sb.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
					sb.AppendLine(@"msg(""" + this.ErrorNoSelectLineMessage + @""")");
					sb.AppendLine("Else");

					if (this.Confirm == ConfirmTypeEnum.Conditional)
					{
						sb.AppendLine("&" + webForm.GetVariableName("ConfirmMessage") + " = " + this.ConfirmMessage);
						sb.AppendLine("Do " + this.GetMethodName("RequiredConfirm"));
						sb.AppendLine("If &" + webForm.GetVariableName("ConfirmationRequired") + " = True");
						sb.AppendLine("&" + webForm.GetVariableName("ConfirmationSubId") + @" = !""" + this.GetMethodName("UserSub") + @"""");
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
							sb.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
						if (this.NeedSetRowPositionSubrutine)
							grid.AppendSetRowPosition(sb);
						AppendDisplayConfirmDialogCode(sb, webForm);
						sb.AppendLine("Else");
						// The probe above already fetched one item, so the iterator is reset again
						// before the user event runs.
						sb.AppendLine("Do " + grid.GetMethodName("ResetMultirowIterator"));
						DoUserEvent(sb);
						sb.AppendLine("EndIf");
					}
					else
					{
						sb.AppendLine("Do " + grid.GetMethodName("ResetMultirowIterator"));
						DoUserEvent(sb);
					}

					sb.AppendLine("EndIf");
				}
				else if (this.EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					// With row selection, the generated code counts lines whose ItemSelected is
					// true; 0 shows the no-selection message and more than 1 shows the too-many
					// message.
					if (grid.HasRowSelection())
					{
						sb.AppendLine("&" + grid.GetVariableName("SelectedRows") + " = 0");
						sb.AppendLine("For Each Line in " + grid.GetControlName("Grid"));
						sb.AppendLine("If &" + grid.GetVariableName("ItemSelected"));
						sb.AppendLine("&" + grid.GetVariableName("SelectedRows") + "+=1");
						sb.AppendLine("EndIf");
						sb.AppendLine("EndFor");
						sb.AppendLine("If &" + grid.GetVariableName("SelectedRows") + " = 0");
						sb.AppendLine(@"msg(""" + this.ErrorNoSelectLineMessage + @""")");
						sb.AppendLine("Else");
						// This If, like the one opened after the second Else in the iterator
						// variant, stays open; the shared Else and the two EndIf lines below close
						// it together with the outer If.
						sb.AppendLine("If &" + grid.GetVariableName("SelectedRows") + " > 1");
						sb.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
					}
					else
					{
						// Without row selection, the iterator is probed twice: the first fetch
						// must find a row and the second must not. For example, with two selected
						// rows the second fetch sets MultiRowHasNext to True and the too-many
						// message is shown.
						sb.AppendLine("Do " + grid.GetMethodName("ResetMultirowIterator"));
						sb.AppendLine("Do " + grid.GetMethodName("GetNextMultirowItem"));
						sb.AppendLine("If &" + grid.GetVariableName("MultiRowHasNext") + " = False");
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
							sb.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
						sb.AppendLine(@"msg(""" + this.ErrorNoSelectLineMessage + @""")");
						sb.AppendLine("Else");
						sb.AppendLine("Do " + grid.GetMethodName("GetNextMultirowItem"));
						sb.AppendLine("If &" + grid.GetVariableName("MultiRowHasNext") + " = True");
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
							sb.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
						sb.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
					}

					sb.AppendLine("Else");

					if (this.Confirm == ConfirmTypeEnum.Conditional)
					{
						sb.AppendLine("&" + webForm.GetVariableName("ConfirmMessage") + " = " + this.ConfirmMessage);
						sb.AppendLine("Do " + this.GetMethodName("RequiredConfirm"));
						sb.AppendLine("If &" + webForm.GetVariableName("ConfirmationRequired") + " = True");
						sb.AppendLine("&" + webForm.GetVariableName("ConfirmationSubId") + @" = !""" + this.GetMethodName("UserSub") + @"""");
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
							sb.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
						if (this.NeedSetRowPositionSubrutine)
							grid.AppendSetRowPosition(sb);
						AppendDisplayConfirmDialogCode(sb, webForm);
						sb.AppendLine("Else");
						// Only the iterator variant advanced the iterator, so only that variant
						// needs a reset here; the counting variant leaves it untouched.
						if (!grid.HasRowSelection())
							sb.AppendLine("Do " + grid.GetMethodName("ResetMultirowIterator"));
						DoUserEvent(sb);
						sb.AppendLine("EndIf");
					}
					else
					{
						if (!grid.HasRowSelection())
							sb.AppendLine("Do " + grid.GetMethodName("ResetMultirowIterator"));
						DoUserEvent(sb);
					}

					sb.AppendLine("EndIf");
					sb.AppendLine("EndIf");
				}
			}
			else if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				sb.AppendLine("&" + webForm.GetVariableName("ConfirmMessage") + " = " + this.ConfirmMessage);
				sb.AppendLine("Do " + this.GetMethodName("RequiredConfirm"));
				sb.AppendLine("If &" + webForm.GetVariableName("ConfirmationRequired") + " = True");
				sb.AppendLine("&" + webForm.GetVariableName("ConfirmationSubId") + @" = !""" + this.GetMethodName("UserSub") + @"""");

				// Fetched here but only used when the action sits in a grid's columns node.
				BaseGridNode parentGrid = this.GetParent<BaseGridNode>();

				// An action in a grid column gets the same Reload and SetRowPosition handling as a
				// grid action, but without any row selection checks.
				if (this.InsideGridColumnsNode)
				{
					BaseGridNode.GridType_Enum parentGridType = parentGrid.GetGridType();

					if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						sb.AppendLine("&" + parentGrid.GetVariableName("Reload") + " = False");
					if (this.NeedSetRowPositionSubrutine)
						parentGrid.AppendSetRowPosition(sb);
				}

				AppendDisplayConfirmDialogCode(sb, webForm);
				sb.AppendLine("Else");
				DoUserEvent(sb);
				// Append leaves EndIf without a line break; the AppendLine that copies sb into
				// sbLogMessage ends the line.
				sb.Append("EndIf");
			}
			else
				DoUserEvent(sb);

			StringBuilder sbLogMessage = new StringBuilder();

			// Need to set standardactivitytype to properly check authorizations.
			if (this.HasSecurityEnabled)
			{
				// Fills the Activity variable with the entity, transaction, activity name, program
				// name and standard activity type that SELDAZOIsAuthorizedActivity checks.
				sbLogMessage.AppendLine(StandardVariables.GetName(StandardVariables.Activity) + " = new()");
				sbLogMessage.AppendLine(StandardVariables.GetName(StandardVariables.Activity) + ".EntityName = !\"" + this.EntityName + "\"");
				sbLogMessage.AppendLine(StandardVariables.GetName(StandardVariables.Activity) + ".TransactionName = !\"" + this.TransactionName + "\"");
				sbLogMessage.AppendLine(StandardVariables.GetName(StandardVariables.Activity) + ".UserActivityType = !\"" + this.ActivityName + "\"");
				sbLogMessage.AppendLine(StandardVariables.GetName(StandardVariables.Activity) + ".PgmName = &PgmName");
				sbLogMessage.AppendLine(StandardVariables.GetName(StandardVariables.Activity) + ".StandardActivityType = SELDAZOStandardActivityType." + this.StandardActivityType);
				sbLogMessage.AppendLine("If SELDAZOIsAuthorizedActivity(" + StandardVariables.GetName(StandardVariables.Activity) + ")");
			}

			// The generated body goes between the authorization If and its Else, so it only runs
			// when SELDAZOIsAuthorizedActivity succeeds.
			sbLogMessage.AppendLine(sb.ToString());

			// The Else with logging is only added when ActivityLogValue is Auto. Otherwise the
			// generated If has no Else, and an unauthorized call does nothing.
			if (this.HasSecurityEnabled)
			{
				if (this.ActivityLogValue == ActivityLogValue.Auto)
				{
					sbLogMessage.AppendLine("Else");
					// LogActivity writes its output into sbLogMessage and is passed the output
					// prefix applied to the Activity variable.
					LogActivity(this.ActivityLogClass, this.ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItems, this.KBObject, SELDAZOCommonSDK.NodesSDk.SELDAZONodes.GetOutputPrefix() + "(" + StandardVariables.GetName(StandardVariables.Activity) + ")", sbLogMessage);
				}
				// Closes the authorization If opened above, whether or not an Else was written.
				sbLogMessage.AppendLine("EndIf");
			}

			// With security disabled this is just the body from sb plus a trailing line break.
			return sbLogMessage.ToString();
		}
		
	}
}
