/*
 * Builds the text of an action's main event body in the generated language, using Do, If, Else,
 * EndIf and msg statements. A first builder holds the call block. Its shape depends on three
 * things: whether the action sits in a grid's actions node, the effective row selection mode, and
 * whether confirmation is conditional. A second builder wraps that block in an optional condition
 * and an optional authorization check, with an activity log call on the denied branch. Names of
 * variables, methods and controls come from the web form node and the parent grid node. The two
 * interface members give fixed answers.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Design.DataExplorer;
using Jalnora.Architecture.Common.Design;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Events;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UI.Nodes.Register;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common.Objects.Types;
using LanviRa.Utils;
using LanviRa.Resources;
using LanviRa.TransactionDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Wrappers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("Event", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
	[ControlDef("ActionControl", ControlType_Enum.Native, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
	{
		/// <summary>
		/// Works in two stages: callBuilder gathers the checks and the user event call, and
		/// mainMethodContent then nests that text inside the condition and security wrappers.
		/// Indentation is written by hand with tab characters and is only cosmetic.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GenerateMainMethodContentForAction()
		{
			StringBuilder callBuilder = new StringBuilder();

			// Supplies the form-level names used by every confirmation block: ConfirmMessage,
			// ConfirmationRequired, ConfirmationSubId and TableConditionalConfirm.
			WebFormNode webFormNode = this.Instance.WebForm as WebFormNode;

			// Row selection checks are emitted only for an action in an actions node that also has
			// a grid ancestor. Every other action falls through to the confirm-or-direct branches
			// below.
			if (InsideActionsNode && this.IsInsideParentType<BaseGridNode>())
			{
				BaseGridNode parentGridNode = this.GetParent<BaseGridNode>();
				BaseGridNode.GridType_Enum gridType = parentGridNode.GridTypeValue;

				if (this.EffectiveRowSelection() == BaseStandaloneAction.RowSelectionEnum.None)
				{
					// Conditional confirmation pattern, repeated in the other branches: set the
					// message, run RequiredConfirm, and if ConfirmationRequired is True store the
					// UserSub name in ConfirmationSubId and make the confirm table visible.
					// Otherwise run the user event directly.
					if (this.Confirm == ConfirmTypeEnum.Conditional)
					{
						callBuilder.AppendFormat("\r\n\t&{0} = {1}", webFormNode.GetVariableName("ConfirmMessage"), ConfirmMessage);
						callBuilder.AppendFormat("\r\n\tDo {0}", this.GetMethodName("RequiredConfirm"));
						callBuilder.AppendFormat("\r\n\tIf &{0} = True", webFormNode.GetVariableName("ConfirmationRequired"));
						callBuilder.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", webFormNode.GetVariableName("ConfirmationSubId"), this.GetMethodName("UserSub"));
						// Reload is set False only for grids of type WithoutBaseTable, and only on
						// the paths that skip the user event.
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						{
							callBuilder.AppendFormat("\r\n\t\t&{0} = False", parentGridNode.GetVariableName("Reload"));
						}
						if (NeedSetRowPositionSubrutine)
						{
							parentGridNode.AppendSetRowPositionCall(callBuilder);
						}
						callBuilder.AppendFormat("\r\n\t\t{0}.Visible=True", webFormNode.GetControlName("TableConditionalConfirm"));
						callBuilder.AppendLine("\r\n\tElse");
						DoUserEvent(callBuilder);
						callBuilder.AppendLine("EndIf");
					}
					else
					{
						DoUserEvent(callBuilder);
					}
				}
				else if (this.EffectiveRowSelection() == BaseStandaloneAction.RowSelectionEnum.Multiple)
				{
					// With a selection checkbox, the row selection scope text is written before
					// the iterator checks.
					if (parentGridNode.HasSelectionCheckbox)
					{
						callBuilder.AppendRowSelectionScope(parentGridNode, RowSelectionScope);
					}
					// Resets the iterator and fetches one item. If MultiRowHasNext is False no row
					// is selected, so the no-selection message is emitted.
					callBuilder.AppendFormat("Do {0}", parentGridNode.GetMethodName("ResetMultirowIterator"));
					callBuilder.AppendFormat("\r\nDo {0}", parentGridNode.GetMethodName("GetNextMultirowItem"));
					callBuilder.AppendFormat("\r\nIf &{0} = False", parentGridNode.GetVariableName("MultiRowHasNext"));
					if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
					{
						callBuilder.AppendFormat("\r\n\t&{0} = False", parentGridNode.GetVariableName("Reload"));
					}
					callBuilder.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
					callBuilder.AppendLine("\r\nElse");
					if (this.Confirm == ConfirmTypeEnum.Conditional)
					{
						callBuilder.AppendFormat("\r\n\t&{0} = {1}", webFormNode.GetVariableName("ConfirmMessage"), ConfirmMessage);
						callBuilder.AppendFormat("\r\n\tDo {0}", this.GetMethodName("RequiredConfirm"));
						callBuilder.AppendFormat("\r\n\tIf &{0} = True", webFormNode.GetVariableName("ConfirmationRequired"));
						callBuilder.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", webFormNode.GetVariableName("ConfirmationSubId"), this.GetMethodName("UserSub"));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						{
							callBuilder.AppendFormat("\r\n\t\t&{0} = False", parentGridNode.GetVariableName("Reload"));
						}
						if (NeedSetRowPositionSubrutine)
						{
							parentGridNode.AppendSetRowPositionCall(callBuilder);
						}
						callBuilder.AppendFormat("\r\n\t\t{0}.Visible=True", webFormNode.GetControlName("TableConditionalConfirm"));
						callBuilder.AppendLine("\r\n\tElse");
						// The emptiness check already advanced the iterator, so it is reset again
						// before the user event runs.
						callBuilder.AppendLine("Do " + parentGridNode.GetMethodName("ResetMultirowIterator"));
						DoUserEvent(callBuilder);
						callBuilder.Append("\r\n\tEndIf");
					}
					else
					{
						callBuilder.AppendLine("Do " + parentGridNode.GetMethodName("ResetMultirowIterator"));
						DoUserEvent(callBuilder);
					}
					callBuilder.Append("\r\nEndIf");
				}
				else if (this.EffectiveRowSelection() == BaseStandaloneAction.RowSelectionEnum.Single)
				{
					// Counts checked lines in a For Each Line loop. For example, two checked rows
					// give SelectedRows = 2, so the 0 test fails, the > 1 test passes, and the
					// too-many message is shown. The If opened by the last line here is closed by
					// the shared Else and EndIf statements below.
					if (parentGridNode.HasSelectionCheckbox)
					{
						callBuilder.AppendLine("&" + parentGridNode.GetVariableName("SelectedRows") + " = 0");
						callBuilder.AppendLine("For Each Line in " + parentGridNode.GetControlName("Grid"));
						callBuilder.AppendLine("If &" + parentGridNode.GetVariableName("ItemSelected"));
						callBuilder.AppendLine("&" + parentGridNode.GetVariableName("SelectedRows") + "+=1");
						callBuilder.AppendLine("EndIf");
						callBuilder.AppendLine("EndFor");
						callBuilder.AppendLine("If &" + parentGridNode.GetVariableName("SelectedRows") + " = 0");
						callBuilder.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
						callBuilder.AppendLine("Else");
						callBuilder.AppendLine("If &" + parentGridNode.GetVariableName("SelectedRows") + " > 1");
						callBuilder.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
					}
					else
					{
						// Without a checkbox, the iterator is fetched twice. If the first fetch is
						// False, no row is selected. If the second is True, more than one row is
						// selected. With exactly one selected row the first fetch is True and the
						// second False, so control reaches the shared Else.
						callBuilder.AppendFormat("\r\nDo {0}", parentGridNode.GetMethodName("ResetMultirowIterator"));
						callBuilder.AppendFormat("\r\nDo {0}", parentGridNode.GetMethodName("GetNextMultirowItem"));
						callBuilder.AppendFormat("\r\nIf &{0} = False", parentGridNode.GetVariableName("MultiRowHasNext"));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						{
							callBuilder.AppendFormat("\r\n\t&{0} = False", parentGridNode.GetVariableName("Reload"));
						}
						callBuilder.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
						callBuilder.Append("\r\nElse");
						callBuilder.AppendFormat("\r\n\tDo {0}", parentGridNode.GetMethodName("GetNextMultirowItem"));
						callBuilder.AppendFormat("\r\n\tIf &{0} = True", parentGridNode.GetVariableName("MultiRowHasNext"));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						{
							callBuilder.AppendFormat("\r\n\t\t&{0} = False", parentGridNode.GetVariableName("Reload"));
						}
						callBuilder.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage);
					}
					// Shared Else for both single-selection variants. The EndIf at the end of this
					// branch closes the inner If, and the following EndIf closes the outer one.
					callBuilder.AppendLine("\r\n\tElse");
					if (this.Confirm == ConfirmTypeEnum.Conditional)
					{
						callBuilder.AppendFormat("\r\n\t\t&{0} = {1}", webFormNode.GetVariableName("ConfirmMessage"), ConfirmMessage);
						callBuilder.AppendFormat("\r\n\t\tDo {0}", this.GetMethodName("RequiredConfirm"));
						callBuilder.AppendFormat("\r\n\t\tIf &{0} = True", webFormNode.GetVariableName("ConfirmationRequired"));
						callBuilder.AppendFormat("\r\n\t\t\t&{0} = !\"{1}\"", webFormNode.GetVariableName("ConfirmationSubId"), this.GetMethodName("UserSub"));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						{
							callBuilder.AppendFormat("\r\n\t\t&{0} = False", parentGridNode.GetVariableName("Reload"));
						}
						if (NeedSetRowPositionSubrutine)
						{
							parentGridNode.AppendSetRowPositionCall(callBuilder);
						}
						callBuilder.AppendFormat("\r\n\t\t\t{0}.Visible=True", webFormNode.GetControlName("TableConditionalConfirm"));
						callBuilder.AppendLine("\r\n\t\tElse");
						// The reset is needed only on the iterator path, because the checkbox path
						// counts rows with For Each and never moves the iterator.
						if (!parentGridNode.HasSelectionCheckbox)
						{
							callBuilder.AppendLine("Do " + parentGridNode.GetMethodName("ResetMultirowIterator"));
						}
						DoUserEvent(callBuilder);
						callBuilder.Append("\r\n\t\tEndIf");
					}
					else
					{
						if (!parentGridNode.HasSelectionCheckbox)
						{
							callBuilder.AppendLine("Do " + parentGridNode.GetMethodName("ResetMultirowIterator"));
						}
						DoUserEvent(callBuilder);
					}
					callBuilder.Append("\r\n\tEndIf");
					callBuilder.Append("\r\nEndIf");
				}
			}
			else if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				// Conditional confirmation for actions outside a grid's actions node. The
				// grid-specific lines are added only when the action is inside grid columns.
				callBuilder.AppendFormat("&{0} = {1}", webFormNode.GetVariableName("ConfirmMessage"), ConfirmMessage);
				callBuilder.AppendFormat("\r\nDo {0}", this.GetMethodName("RequiredConfirm"));
				callBuilder.AppendFormat("\r\nIf &{0} = True", webFormNode.GetVariableName("ConfirmationRequired"));
				callBuilder.AppendFormat("\r\n\t&{0} = !\"{1}\"", webFormNode.GetVariableName("ConfirmationSubId"), this.GetMethodName("UserSub"));
				// GetParent is used here without a prior IsInsideParentType check. parentGridNode
				// is dereferenced only under InsideGridColumnsNode.
				BaseGridNode parentGridNode = this.GetParent<BaseGridNode>();
				if (this.InsideGridColumnsNode)
				{
					if (parentGridNode.GridTypeValue == BaseGridNode.GridType_Enum.WithoutBaseTable)
					{
						callBuilder.AppendFormat("\r\n\t&{0} = False", parentGridNode.GetVariableName("Reload"));
					}
					if (NeedSetRowPositionSubrutine)
					{
						parentGridNode.AppendSetRowPositionCall(callBuilder);
					}
				}
				callBuilder.AppendFormat("\r\n\t{0}.Visible=True", webFormNode.GetControlName("TableConditionalConfirm"));
				callBuilder.AppendLine("\r\nElse");
				DoUserEvent(callBuilder);
				callBuilder.Append("\r\nEndIf");
			}
			else
			{
				// No row checks and no conditional confirmation, so the call block is just the
				// user event.
				DoUserEvent(callBuilder);
			}

			StringBuilder mainMethodContent = new StringBuilder();

			// A condition counts only if the Condition object exists and its text is non-empty.
			// Whitespace-only text still counts.
			bool hasCondition = this.Condition != null && !String.IsNullOrEmpty(this.Condition.Text);

			// With security enabled, the Activity variable is filled with entity, transaction,
			// activity and program names plus the standard activity type. An authorization If then
			// opens, and it is the outermost wrapper.
			if (HasSecurityEnabled)
			{
				mainMethodContent.AppendLine(StandardVariables.Activity.Name + " = new()");
				mainMethodContent.AppendLine(StandardVariables.Activity.Name + ".EntityName = !\"" + EntityName + "\"");
				mainMethodContent.AppendLine(StandardVariables.Activity.Name + ".TransactionName = !\"" + TransactionName + "\"");
				mainMethodContent.AppendLine(StandardVariables.Activity.Name + ".UserActivityType = !\"" + ActivityName + "\"");
				mainMethodContent.AppendLine(StandardVariables.Activity.Name + ".PgmName = &PgmName");
				mainMethodContent.AppendLine(StandardVariables.Activity.Name + ".StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
				mainMethodContent.AppendLine("If SELDAZOIsAuthorizedActivity(" + StandardVariables.Activity.Name + ")");
			}
			// The condition If sits inside the authorization If and directly around the call
			// block. The EndIf statements below close the two in reverse order.
			if (hasCondition)
			{
				mainMethodContent.AppendLine("If " + this.Condition.Text);
			}
			mainMethodContent.AppendLine(callBuilder.ToString());
			if (hasCondition)
			{
				mainMethodContent.AppendLine("EndIf");
			}
			if (HasSecurityEnabled)
			{
				// An activity log call goes on the unauthorized Else branch only when logging is
				// Enabled. Otherwise the authorization If has no Else.
				if (this.ActivityLogValue == ActivityLogValue.Enabled)
				{
					mainMethodContent.AppendLine("Else");
					ActivityLogGenerator.AppendActivityLogCall(this.ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItems, this.Object, ActivityLogGenerator.LogProcedureName + "(" + StandardVariables.Activity.Name + ")", mainMethodContent);
				}
				// Closes the authorization If whether or not the Else branch was written.
				mainMethodContent.AppendLine("EndIf");
			}
			return mainMethodContent.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// Returns null for every method definition, whatever is passed.
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// Returns false for every method definition, whatever is passed.
			return false;
		}
	}
}
