/*
 * Generates the body of an action's main event as text in the panel's own language, building it in
 * a StringBuilder and returning it as a string. GenerateMainMethodContentForAction picks a
 * template from where the node sits (in a grid's actions, in grid columns or elsewhere), the
 * effective row selection and whether confirmation is conditional. Every path reaches DoUserEvent
 * to emit the action's own code. Variable, control and method names come from the root web form
 * node, the parent grid and this node. When security is enabled, the body is then wrapped in an
 * activity authorization check with optional logging.
 */
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.ViewAndEvents, "{InternalName}", true)]
	[MethodDef("UserSub", MethodType_Enum.UDP, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.UDP, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ViewAndEvents, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.ViewAndEvents, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.UDP, MethodVisibilityType_Enum.ViewAndEvents, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Returns the main event body. Selection and confirmation code is built first in code,
		/// then copied into activityDefinition between the security header and footer. The
		/// Else/EndIf pairs are opened and closed in separate statements, so a change in one branch
		/// usually needs a matching change further down.
		/// </summary>
		internal string GenerateMainMethodContentForAction()
		{
			var code = new System.Text.StringBuilder();
			System.Text.StringBuilder activityDefinition;
			// The root web form owns the shared confirmation names used below: ConfirmMessage,
			// ConfirmationRequired, ConfirmationSubId and the TableConditionalConfirm control.
			WebFormNode webPanelObject = this.GetDesigner().GetRootNode() as WebFormNode;

			if (this.InsideActionsNode && IsInsideParentType<BaseGridNode>())
			{
				BaseGridNode parent = GetParent<BaseGridNode>(); // De la grilla que esta llamando.
				BaseGridNode.GridType_Enum parentGridType = parent.GetGridType();

				// No row selection means no selection check is emitted; the action runs at once,
				// or behind a conditional confirmation.
				if (this.EffectiveRowSelection() == RowSelectionEnum.None)
				{
					if (Confirm != ConfirmTypeEnum.Conditional)
					{
						DoUserEvent(code);
					}
					else
					{
						// Conditional confirmation sets the message and calls RequiredConfirm. If
						// confirmation is required, it stores the UserSub method name in
						// ConfirmationSubId and shows TableConditionalConfirm. Otherwise it runs
						// the user event directly in the Else branch.
						code.AppendFormat("\r\n\t&{0} = {1}", webPanelObject.GetVariableName("ConfirmMessage"), ConfirmMessage);
						code.AppendFormat("\r\n\tDo {0}", GetMethodName("RequiredConfirm"));
						code.AppendFormat("\r\n\tIf &{0} = True", webPanelObject.GetVariableName("ConfirmationRequired"));
						code.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", webPanelObject.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));

						// Only grids without a base table or based on an SDT get their Reload
						// variable set to False here; other grid types emit nothing.
						if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == BaseGridNode.GridType_Enum.Sdt)
						{
							code.AppendFormat("\r\n\t\t&{0} = False", parent.GetVariableName("Reload"));
						}

						if (NeedSetRowPositionSubrutine)
						{
							parent.AddSetRowPositionCode(code);
						}

						code.AppendFormat("\r\n\t\t{0}.Visible=True", webPanelObject.GetControlName("TableConditionalConfirm"));
						code.AppendLine("\r\n\tElse");
						DoUserEvent(code);
						code.AppendLine("EndIf");
					}
				}
				else if (this.EffectiveRowSelection() == RowSelectionEnum.Multiple)
				{
					if (parent.HasSelectionVariable())
					{
						// With a selection variable, DoValidateSelectedLine emits its own check of
						// the selected lines before the iterator test below.
						DoValidateSelectedLine(code, parent, this.RowSelectionScope);
					}

					// Resetting and then taking one item tests whether any row is selected:
					// MultiRowHasNext is False when nothing was found, and the error message is
					// shown.
					code.AppendFormat("Do {0}", parent.GetMethodName("ResetMultirowIterator"));
					code.AppendFormat("\r\nDo {0}", parent.GetMethodName("GetNextMultirowItem"));
					code.AppendFormat("\r\nIf &{0} = False", parent.GetVariableName("MultiRowHasNext"));

					if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == BaseGridNode.GridType_Enum.Sdt)
					{
						code.AppendFormat("\r\n\t&{0} = False", parent.GetVariableName("Reload"));
					}

					code.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
					code.AppendLine("\r\nElse");

					if (Confirm != ConfirmTypeEnum.Conditional)
					{
						// GetNextMultirowItem has already advanced the iterator once, so it is
						// reset again before the user event, which then starts from the first
						// selected row.
						code.AppendLine("Do " + parent.GetMethodName("ResetMultirowIterator"));
						DoUserEvent(code);
					}
					else
					{
						code.AppendFormat("\r\n\t&{0} = {1}", webPanelObject.GetVariableName("ConfirmMessage"), ConfirmMessage);
						code.AppendFormat("\r\n\tDo {0}", GetMethodName("RequiredConfirm"));
						code.AppendFormat("\r\n\tIf &{0} = True", webPanelObject.GetVariableName("ConfirmationRequired"));
						code.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", webPanelObject.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));

						if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == BaseGridNode.GridType_Enum.Sdt)
						{
							code.AppendFormat("\r\n\t\t&{0} = False", parent.GetVariableName("Reload"));
						}

						if (NeedSetRowPositionSubrutine)
						{
							parent.AddSetRowPositionCode(code);
						}

						code.AppendFormat("\r\n\t\t{0}.Visible=True", webPanelObject.GetControlName("TableConditionalConfirm"));
						code.AppendLine("\r\n\tElse");
						code.AppendLine("Do " + parent.GetMethodName("ResetMultirowIterator"));
						DoUserEvent(code);
						code.Append("\r\n\tEndIf");
					}

					code.Append("\r\nEndIf");
				}
				else if (this.EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					if (parent.HasSelectionVariable())
					{
						// With a selection variable, the generated code counts the grid lines
						// whose ItemSelected is true. A count of 0 gives the no-selection message
						// and a count above 1 gives the more-than-one message. These two Ifs stay
						// open and are closed by the Else and EndIf lines after this block.
						code.AppendLine("&" + parent.GetVariableName("SelectedRows") + " = 0");
						code.AppendLine("For Each Line in " + parent.GetControlName("Grid"));
						code.AppendLine("If &" + parent.GetVariableName("ItemSelected"));
						code.AppendLine("&" + parent.GetVariableName("SelectedRows") + "+=1");
						code.AppendLine("EndIf");
						code.AppendLine("EndFor");
						code.AppendLine("If &" + parent.GetVariableName("SelectedRows") + " = 0");
						code.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
						code.AppendLine("Else");
						code.AppendLine("If &" + parent.GetVariableName("SelectedRows") + " > 1");
						code.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
					}
					else
					{
						// Without a selection variable, the iterator is read twice. With exactly
						// one selected row, the first read sets MultiRowHasNext to True and the
						// second to False, so control reaches the Else and the action. With two
						// rows, the second read is True and the more-than-one message is shown.
						code.AppendFormat("\r\nDo {0}", parent.GetMethodName("ResetMultirowIterator"));
						code.AppendFormat("\r\nDo {0}", parent.GetMethodName("GetNextMultirowItem"));
						code.AppendFormat("\r\nIf &{0} = False", parent.GetVariableName("MultiRowHasNext"));

						if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == BaseGridNode.GridType_Enum.Sdt)
						{
							code.AppendFormat("\r\n\t&{0} = False", parent.GetVariableName("Reload"));
						}

						code.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
						code.Append("\r\nElse");
						code.AppendFormat("\r\n\tDo {0}", parent.GetMethodName("GetNextMultirowItem"));
						code.AppendFormat("\r\n\tIf &{0} = True", parent.GetVariableName("MultiRowHasNext"));

						if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == BaseGridNode.GridType_Enum.Sdt)
						{
							code.AppendFormat("\r\n\t\t&{0} = False", parent.GetVariableName("Reload"));
						}

						code.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage);
					}

					// This Else pairs with the inner If opened above, either the count greater
					// than 1 or the second MultiRowHasNext test. The block after it runs only when
					// exactly one row is selected.
					code.AppendLine("\r\n\tElse");

					if (Confirm != ConfirmTypeEnum.Conditional)
					{
						// The iterator was only advanced on the path without a selection variable,
						// so only that path needs a reset before the user event.
						if (!parent.HasSelectionVariable())
						{
							code.AppendLine("Do " + parent.GetMethodName("ResetMultirowIterator"));
						}

						DoUserEvent(code);
					}
					else
					{
						code.AppendFormat("\r\n\t\t&{0} = {1}", webPanelObject.GetVariableName("ConfirmMessage"), ConfirmMessage);
						code.AppendFormat("\r\n\t\tDo {0}", GetMethodName("RequiredConfirm"));
						code.AppendFormat("\r\n\t\tIf &{0} = True", webPanelObject.GetVariableName("ConfirmationRequired"));
						code.AppendFormat("\r\n\t\t\t&{0} = !\"{1}\"", webPanelObject.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));

						if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == BaseGridNode.GridType_Enum.Sdt)
						{
							code.AppendFormat("\r\n\t\t&{0} = False", parent.GetVariableName("Reload"));
						}

						if (NeedSetRowPositionSubrutine)
						{
							parent.AddSetRowPositionCode(code);
						}

						code.AppendFormat("\r\n\t\t\t{0}.Visible=True", webPanelObject.GetControlName("TableConditionalConfirm"));
						code.AppendLine("\r\n\t\tElse");

						if (!parent.HasSelectionVariable())
						{
							code.AppendLine("Do " + parent.GetMethodName("ResetMultirowIterator"));
						}

						DoUserEvent(code);
						code.Append("\r\n\t\tEndIf");
					}

					// Closes the two Ifs opened by the selection check: first the inner one, then
					// the outer one.
					code.Append("\r\n\tEndIf");
					code.Append("\r\nEndIf");
				}
			}
			else if (Confirm != ConfirmTypeEnum.Conditional)
			{
				DoUserEvent(code);
			}
			else
			{
				code.AppendFormat("&{0} = {1}", webPanelObject.GetVariableName("ConfirmMessage"), ConfirmMessage);
				code.AppendFormat("\r\nDo {0}", GetMethodName("RequiredConfirm"));
				code.AppendFormat("\r\nIf &{0} = True", webPanelObject.GetVariableName("ConfirmationRequired"));
				code.AppendFormat("\r\n\t&{0} = !\"{1}\"", webPanelObject.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));

				BaseGridNode parentGrid = GetParent<BaseGridNode>();

				// Reload and row-position code is emitted only when the node sits in grid columns;
				// elsewhere parentGrid is not used.
				if (this.InsideGridColumnsNode)
				{
					BaseGridNode.GridType_Enum parentGridGridType = parentGrid.GetGridType();

					if (parentGridGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridGridType == BaseGridNode.GridType_Enum.Sdt)
					{
						code.AppendFormat("\r\n\t&{0} = False", parentGrid.GetVariableName("Reload"));
					}

					if (NeedSetRowPositionSubrutine)
					{
						parentGrid.AddSetRowPositionCode(code);
					}
				}

				code.AppendFormat("\r\n\t{0}.Visible=True", webPanelObject.GetControlName("TableConditionalConfirm"));
				code.AppendLine("\r\nElse");
				DoUserEvent(code);
				code.Append("\r\nEndIf");
			}

			// ACTIVITY

			activityDefinition = new System.Text.StringBuilder();

			// With security enabled, the Activity variable is filled with the entity, transaction,
			// activity type, program name and standard activity type. An If on
			// SELDAZOIsAuthorizedActivity is then opened around the body.
			if (HasSecurityEnabled)
			{
				activityDefinition.AppendLine(StandardVariables.Activity.Id() + " = new()");
				activityDefinition.AppendLine(StandardVariables.Activity.Id() + ".EntityName = !\"" + EntityName + "\"");
				activityDefinition.AppendLine(StandardVariables.Activity.Id() + ".TransactionName = !\"" + TransactionName + "\"");
				activityDefinition.AppendLine(StandardVariables.Activity.Id() + ".UserActivityType = !\"" + ActivityName + "\"");
				activityDefinition.AppendLine(StandardVariables.Activity.Id() + ".PgmName = &PgmName");
				activityDefinition.AppendLine(StandardVariables.Activity.Id() + ".StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
				activityDefinition.AppendLine("If SELDAZOIsAuthorizedActivity(" + StandardVariables.Activity.Id() + ")");
			}

			// The selection and confirmation code goes between the "If
			// SELDAZOIsAuthorizedActivity" header and the Else/EndIf added below, so the whole
			// action runs only for an authorized activity.
			activityDefinition.AppendLine(code.ToString());

			if (HasSecurityEnabled)
			{
				// Only when activity logging is Yes does the unauthorized branch get an Else. In
				// that branch, AddActivityLogCode appends code that calls the log procedure with
				// the Activity variable.
				if (ActivityLogValue == ActivityLogValue.Yes)
				{
					activityDefinition.AppendLine("Else");
					AddActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.GetKBObject(), GetActivityLogProcedureName() + "(" + StandardVariables.Activity.Id() + ")", activityDefinition);
				}

				// Closes the authorization If whether or not the logging Else was added.
				activityDefinition.AppendLine("EndIf");
			}

			return (activityDefinition.ToString());
		}
	}
}
