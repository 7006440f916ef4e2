/*
 * Builds, for a standalone action node of a web panel, the body of its main event method as
 * generated source text, and supplies the parameter list of its row-position subroutine. The class
 * attributes declare what the node adds to the generated program: an activity variable, an action
 * control and variable, a user sub, click and event handlers, and a SetRowPosition section.
 * GenerateMainMethodContentForAction emits one of three shapes: a grid action whose rows are
 * chosen by a user control, a grid action with single or multiple selection tests, or an action
 * outside any grid that emits only confirmation and user-event lines. When security is enabled,
 * activity-record lines are collected in a second buffer and appended to the main buffer after the
 * authorization If they belong to. Names in the output come from property values of the parent
 * grid and of the node's Parent read as a WebFormNode.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Definitions;
using Jalnora.Udm.Framework;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
		[VariableDef("Activity")]
		[ControlDef("ActionControl", ControlType_Enum.EventActionPosterior, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
		[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
		[MethodDef("UserSub", MethodType_Enum.DoSection, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
		[MethodDef("ClickEvent", MethodType_Enum.SubHandler, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
		[MethodDef("Event", MethodType_Enum.SubHandler, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
		[MethodDef("SetRowPosition", MethodType_Enum.DoSection, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]

    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
		//**************************
        //Common code
        [System.Runtime.CompilerServices.MethodImpl(
		  System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal string GenerateMainMethodContentForAction()
		{
			// Builds the body as plain text; most lines start with "\r\n" plus tabs, so the
			// emitted If/Else/EndIf structure is shown by indentation, and the whole buffer is
			// returned as is.
			StringBuilder actionMethodBuffer = new StringBuilder();
			BaseGridNode gridNode;
			// Keeps activity-record and log lines apart so they can be collected while the main
			// buffer is at an earlier point, then appended, or given a leading EndIF, later.
			StringBuilder activityLogBuffer = new StringBuilder();
			// Property values of this node name the confirmation-required flag, confirmation sub
			// id, confirm message and conditional-confirm table used throughout the output.
			WebFormNode panelNode = Parent as WebFormNode;
            if (IsInsideParentType<BaseGridNode>())
			{
				gridNode = GetParent<BaseGridNode>();
				// Read once; it later chooses between the table-less grid path (Reload cleared,
				// full-line or full-page logging) and the base-table path.
				BaseGridNode.GridType_Enum gridType = gridNode.GetGridType();
				// UserControl scope emits a block gated on the confirmation flag; the selection
				// tests on the multirow iterator are added only for single selection.
				if (RowSelectionScope == RowSelectionScopeEnum.UserControl)
				{
					actionMethodBuffer.AppendFormat("\r\nIf &{0} = True", panelNode.GetPropertyValueString(WebFormNode.PropertyName.ConfirmationRequired));
					// Single selection: the sub id, confirm message and confirm table are set only
					// when the iterator has a next item and it is selected; otherwise the
					// no-selected-line message is emitted, and an Else is opened so the lines
					// after this block fall into it.
					if (EffectiveRowSelection() == RowSelectionEnum.Single)
					{
						actionMethodBuffer.Append("\r\n\tIf &" + gridNode.GetPropertyValueString(BaseGridNode.PropertyName.MultiRowHasNext) + " = True");
						actionMethodBuffer.Append("\r\n\t\tIf &" + gridNode.GetPropertyValueString(BaseGridNode.PropertyName.ItemSelected));
						actionMethodBuffer.Append("\r\n\t\t\t&" + panelNode.GetPropertyValueString(WebFormNode.PropertyName.ConfirmationSubId) + " = !\"" + UserSub + "\"");
						actionMethodBuffer.Append("\r\n\t\t\t&" + panelNode.GetPropertyValueString(WebFormNode.PropertyName.ConfirmMessage) + " = " + ConfirmMessage + "");
						actionMethodBuffer.AppendFormat("\r\n\t\t{0}.Visible=True",panelNode.GetPropertyValueString(WebFormNode.PropertyName.TableConditionalConfirm));
						if(HasSecurityEnabled)
						{
							// The activity record goes to its own buffer while the authorization
							// test goes to the main buffer; the log lines are added after the If
							// once complete.
							activityLogBuffer.AppendLine(Activity.ToString() + " = new()");
							// StandardActivityType is written only when it is not None; program,
							// activity, entity and transaction names are always set on the record.
							if(StandardActivityType != SELDAZOStorableStandardActivityType.None)
								activityLogBuffer.AppendLine(Activity.ToString() + ".StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
							activityLogBuffer.AppendLine(Activity.ToString() + ".PgmName = &PgmName");
							activityLogBuffer.AppendLine(Activity.ToString() + ".UserActivityType = !\"" + ActivityName + "\"");
							activityLogBuffer.AppendLine(Activity.ToString() + ".EntityName = !\"" + EntityName + "\"");
							activityLogBuffer.AppendLine(Activity.ToString() + ".TransactionName = !\"" + TransactionName + "\"");
							// The If begins with a line break, like the Append calls around it,
							// so it starts on its own line.
							actionMethodBuffer.AppendLine("\r\n\t\tIf SELDAZOIsAuthorizedActivity(" + Activity.ToString() + ")");
							// For SelectedLinesDefaultItems the iterator reset goes into the log
							// buffer before anything WriteLogText adds, so it runs ahead of the
							// log lines.
							if(ActivityLogValue == ActivityLogValue.SelectedLinesDefaultItems)									
								activityLogBuffer.AppendLine("Do " + gridNode.GetPropertyValueString(BaseGridNode.PropertyName.ResetMultirowIterator));
							// WriteLogText receives the log buffer and the user-id expression "&"
							// + UserID + "(" + Activity + ")"; the buffer is then appended inside
							// the authorization If and closed by EndIf.
							WriteLogText(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetReferences(), "&" + UserID + "(" + Activity.ToString() + ")", activityLogBuffer);
							actionMethodBuffer.Append(activityLogBuffer);
							actionMethodBuffer.Append("\r\n\t\tEndIf\r\n");
						}
						actionMethodBuffer.AppendLine("Else");
						actionMethodBuffer.AppendFormat("\r\n\t\t&{0} = {1}", panelNode.GetPropertyValueString(WebFormNode.PropertyName.ConfirmMessage), ConfirmMessage);
						actionMethodBuffer.Append("\r\n\t\tDo " + gridNode.GetPropertyValueString(BaseGridNode.PropertyName.ResetMultirowIterator));
						actionMethodBuffer.Append("\r\n\tElse");
						actionMethodBuffer.Append("\r\n\t\tmsg(\"" + ErrorNoSelectLineMessage + "\")");
						actionMethodBuffer.Append("\r\n\tEndIf");
						actionMethodBuffer.Append("\r\nElse");
						
					}
					// In every UserControl-scope case the sub id is set to UserSub, quoted with
					// !"..." like the other string literals emitted here.
					actionMethodBuffer.Append("\r\n\t\t&" + panelNode.GetPropertyValueString(WebFormNode.PropertyName.ConfirmationSubId) + " = !\"" + UserSub + "\"");					
					// With no RequiredConfirm subroutine the message and confirm table are emitted
					// inline; otherwise a single Do call to RequiredConfirm takes their place.
					if (RequiredConfirm == null)
					{
						actionMethodBuffer.AppendFormat("\r\n\t\t&{0} = {1}", panelNode.GetPropertyValueString(WebFormNode.PropertyName.ConfirmMessage), ConfirmMessage);
						actionMethodBuffer.AppendFormat("\r\n\t\t{0}.Visible=True",panelNode.GetPropertyValueString(WebFormNode.PropertyName.TableConditionalConfirm));
					}
					else
					{
						actionMethodBuffer.AppendFormat("\r\nDo {0}", RequiredConfirm);
					}
				}
				else
				{
					// With security on and every selected line logged, the iterator reset comes
					// first; the SelectedLines scope also starts the activity record in the log
					// buffer.
					if (HasSecurityEnabled && ActivityLogValue == ActivityLogValue.AllSelectedLines)
					{
						if (RowSelectionScope == RowSelectionScopeEnum.SelectedLines)
						{
							activityLogBuffer.AppendLine(Activity.ToString() + " = new()");
						}
						// The main buffer is still empty at this point, so this Do line opens the
						// output without a leading line break.
						actionMethodBuffer.AppendFormat("Do " + gridNode.GetPropertyValueString(BaseGridNode.PropertyName.ResetMultirowIterator));
					}
					
					// Multiple selection: an empty iterator clears Reload and shows the
					// no-selection message, and the rest is emitted in the Else arm.
					if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
					{
						actionMethodBuffer.Append("\r\nIf &" + gridNode.GetPropertyValueString(BaseGridNode.PropertyName.MultiRowHasNext) + " = False");
						actionMethodBuffer.Append("\r\n\t&" + gridNode.GetPropertyValueString(BaseGridNode.PropertyName.Reload) + " = False");
						actionMethodBuffer.Append("\r\n\tmsg(\"" + ErrorNoSelectLineMessage + "\")");
						actionMethodBuffer.Append("\r\nElse");
					}
					else if (EffectiveRowSelection() == RowSelectionEnum.Single)
					{
						// Single selection checks the count twice: 0 rows gives the no-selection
						// message, 3 rows fails the "> 1" test and gives the more-than-one
						// message, and only exactly 1 row reaches the inner Else.
						actionMethodBuffer.Append("\r\nIf &" + gridNode.GetPropertyValueString(BaseGridNode.PropertyName.SelectedRows) + " = 0");
						actionMethodBuffer.Append("\r\n\tmsg(\"" + ErrorNoSelectLineMessage + "\")");
						actionMethodBuffer.Append("\r\nElse");
						actionMethodBuffer.Append("\r\n\tIf &" + gridNode.GetPropertyValueString(BaseGridNode.PropertyName.SelectedRows) + " > 1");
						actionMethodBuffer.Append("\r\n\t\tmsg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
						actionMethodBuffer.Append("\r\n\tElse");
					}



					// SelectedLines scope resets the iterator, fetches the first selected item and
					// tests whether no next item remains.
					if (RowSelectionScope == RowSelectionScopeEnum.SelectedLines)
					{
						actionMethodBuffer.Append("\r\n\tDo " + gridNode.GetPropertyValueString(BaseGridNode.PropertyName.ResetMultirowIterator));
						actionMethodBuffer.AppendFormat("\r\nDo {0}", gridNode.GetPropertyValueString(BaseGridNode.PropertyName.GetNextMultirowItem));
						actionMethodBuffer.AppendFormat("\r\nIf &{0} = False", gridNode.GetPropertyValueString(BaseGridNode.PropertyName.MultiRowHasNext));
						// SetActivityLogInfo receives the activity variable, the references and
						// the log buffer itself; its returned text is then appended to that same
						// buffer after a line break and tab.
						activityLogBuffer.Append("\r\n\t"+SetActivityLogInfo(Activity, GetReferences(), activityLogBuffer, false));
					}
					// The Else leading into the confirmation lines is emitted only when
					// confirmation is not Always and the action is outside an actions node.
					if (Confirm != ConfirmTypeEnum.Always && !InsideActionsNode)
					{
						actionMethodBuffer.Append("\r\n\tElse");
					}
					// With security on, the confirmation lines are preceded by a test of the
					// confirmation-required flag and an assignment of UserSub to the sub id.
					if (HasSecurityEnabled)
					{
					  actionMethodBuffer.AppendFormat("\r\n\tIf &{0} = True", panelNode.GetPropertyValueString(WebFormNode.PropertyName.ConfirmationRequired));
					  actionMethodBuffer.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", panelNode.GetPropertyValueString(WebFormNode.PropertyName.ConfirmationSubId), UserSub);
					}
				  // Emitted whether or not security is on: Reload cleared, confirm message set and
				  // confirm table shown, followed by two closing lines.
				  actionMethodBuffer.Append("\r\n\t\t&" + gridNode.GetPropertyValueString(BaseGridNode.PropertyName.Reload) + " = False");
				  actionMethodBuffer.AppendFormat("\r\n\t\t&{0} = {1}", panelNode.GetPropertyValueString(WebFormNode.PropertyName.ConfirmMessage), ConfirmMessage);
				  actionMethodBuffer.AppendFormat("\r\n\t\t{0}.Visible=True",panelNode.GetPropertyValueString(WebFormNode.PropertyName.TableConditionalConfirm));
				  actionMethodBuffer.Append("\r\n\tEndIf");
					
				  actionMethodBuffer.Append("\r\nEndif");
				  // Table-less grids only clear Reload; other grid types reset the iterator for
				  // SelectedLines and open an Else that clears Reload.
				  if(gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
				  { 
					  actionMethodBuffer.Append("\r\n\t&" + gridNode.GetPropertyValueString(BaseGridNode.PropertyName.Reload) + " = False");
				  }
				  else{
					  if(RowSelectionScope == RowSelectionScopeEnum.SelectedLines)
							actionMethodBuffer.Append("\r\nDo " + gridNode.GetPropertyValueString(BaseGridNode.PropertyName.ResetMultirowIterator));
					  actionMethodBuffer.Append("\r\nElse");
					  actionMethodBuffer.Append("\r\n\t&" + gridNode.GetPropertyValueString(BaseGridNode.PropertyName.Reload) + " = False");
				  }
				  // The next multirow item is fetched for every grid type, after the branch above.
				  actionMethodBuffer.AppendFormat("\r\nDo {0}", gridNode.GetPropertyValueString(BaseGridNode.PropertyName.GetNextMultirowItem));
				  if(gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
				  {
					  // Only table-less grids logging FullLine or FullPage build the full activity
					  // record here, open an authorization If and pass the log buffer to
					  // WriteLogText.
					  if(HasSecurityEnabled && (ActivityLogValue == ActivityLogValue.FullLine || ActivityLogValue == ActivityLogValue.FullPage))
					  {
						activityLogBuffer.AppendLine(Activity.ToString() + " = new()");
                        if(StandardActivityType != SELDAZOStorableStandardActivityType.None)
							activityLogBuffer.AppendLine(Activity.ToString() + ".StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
						activityLogBuffer.AppendLine(Activity.ToString() + ".PgmName = &PgmName");
						activityLogBuffer.AppendLine(Activity.ToString() + ".UserActivityType = !\"" + ActivityName + "\"");
						activityLogBuffer.AppendLine(Activity.ToString() + ".EntityName = !\"" + EntityName + "\"");
						activityLogBuffer.AppendLine(Activity.ToString() + ".TransactionName = !\"" + TransactionName + "\"");
						actionMethodBuffer.AppendLine("\r\nIf SELDAZOIsAuthorizedActivity(" + Activity.ToString() + ")");
						WriteLogText(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetReferences(), "&" + UserID + "(" + Activity.ToString() + ")", activityLogBuffer);
					  }
				  }
				  else
				  { 
					// For base-table grids in SelectedLines scope an EndIF is inserted at the
					// start of the log buffer, ahead of any lines already collected there.
					if (RowSelectionScope == RowSelectionScopeEnum.SelectedLines)
						activityLogBuffer.Insert(0, "\r\nEndIF");
				  }
				  // The log buffer is appended in every non-UserControl grid case; when it is
				  // empty only the EndIf follows.
				  actionMethodBuffer.Append(activityLogBuffer);
				  actionMethodBuffer.Append("\r\n\tEndIf");
				  
				  // Actions inside an actions node get no user event here; outside one, any
				  // confirmation other than Conditional emits the user event once.
				  if (!InsideActionsNode)
				  {
					  if (Confirm != ConfirmTypeEnum.Conditional)
					  {
						  DoUserEvent(actionMethodBuffer);
					  }
					  else
					  {
						  // Conditional confirmation emits a confirmation block closed by EndIf,
						  // then the user event, an Else, the user event again and a final EndIf,
						  // so DoUserEvent runs twice.
						  actionMethodBuffer.AppendFormat("\r\n\tIf &{0} = True", panelNode.GetPropertyValueString(WebFormNode.PropertyName.ConfirmationRequired));

						  actionMethodBuffer.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", panelNode.GetPropertyValueString(WebFormNode.PropertyName.ConfirmationSubId), UserSub);
						  actionMethodBuffer.AppendFormat("\r\n\t\t{0}.Visible=True", panelNode.GetPropertyValueString(WebFormNode.PropertyName.TableConditionalConfirm));
						  if (RequiredConfirm == null)
						  {
							  actionMethodBuffer.AppendFormat("\r\n\t\t&{0} = {1}", panelNode.GetPropertyValueString(WebFormNode.PropertyName.ConfirmMessage), ConfirmMessage);
						  }
						  else
						  {
							  actionMethodBuffer.AppendFormat("\r\n\t\tDo {0}", RequiredConfirm);
						  }
						  actionMethodBuffer.Append("\r\n\tEndIf");

						  DoUserEvent(actionMethodBuffer);
						  actionMethodBuffer.Append("\r\n\tElse");
						  DoUserEvent(actionMethodBuffer);
						  actionMethodBuffer.Append("\r\n\tEndIf");
					  }
				  }
				  // When a SetRowPosition subroutine is needed, one more EndIf is appended at the
				  // end of the grid output.
				  if (NeedSetRowPositionSubrutine)
				  {
					actionMethodBuffer.Append("\r\nEndIf");
				  }
				}
			}

			else
			{
				// Outside a grid, Conditional wraps the user event in the Else arm of an If on the
				// confirmation flag; other values except Always emit the user event alone.
				if (Confirm != ConfirmTypeEnum.Always)
					//NO USER CONFIRM TO SHOW
				{
					if(Confirm == ConfirmTypeEnum.Conditional)
					{
						actionMethodBuffer.AppendFormat("\r\n\tIf &{0} = True", panelNode.GetPropertyValueString(WebFormNode.PropertyName.ConfirmationRequired));
						actionMethodBuffer.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", panelNode.GetPropertyValueString(WebFormNode.PropertyName.ConfirmationSubId), UserSub);
						actionMethodBuffer.AppendFormat("\r\n\t\t{0}.Visible=True",panelNode.GetPropertyValueString(WebFormNode.PropertyName.TableConditionalConfirm));
						if (RequiredConfirm == null)
						{
							actionMethodBuffer.AppendFormat("\r\n\t\t&{0} = {1}", panelNode.GetPropertyValueString(WebFormNode.PropertyName.ConfirmMessage), ConfirmMessage);
						}
						else
						{
							actionMethodBuffer.AppendFormat("\r\n\tDo {0}", RequiredConfirm);
						}
						// With security on, the activity record and log text go into the log
						// buffer and are emitted inside an authorization If ... EndIf within the
						// confirmation arm, after the sub id is set again.
						if (HasSecurityEnabled)
						{
							activityLogBuffer.AppendLine(Activity.ToString() + " = new()");
							if(StandardActivityType != SELDAZOStorableStandardActivityType.None)
								activityLogBuffer.AppendLine(Activity.ToString() + ".StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
							activityLogBuffer.AppendLine(Activity.ToString() + ".PgmName = &PgmName");
							activityLogBuffer.AppendLine(Activity.ToString() + ".UserActivityType = !\"" + ActivityName + "\"");
							activityLogBuffer.AppendLine(Activity.ToString() + ".EntityName = !\"" + EntityName + "\"");
							activityLogBuffer.AppendLine(Activity.ToString() + ".TransactionName = !\"" + TransactionName + "\"");
							actionMethodBuffer.Append("\r\n\t&" + panelNode.GetPropertyValueString(WebFormNode.PropertyName.ConfirmationSubId) + " = !\"" + UserSub + "\"");
							actionMethodBuffer.AppendLine("\r\nIf SELDAZOIsAuthorizedActivity(" + Activity.ToString() + ")");
							WriteLogText(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetReferences(), "&" + UserID + "(" + Activity.ToString() + ")", activityLogBuffer);
							actionMethodBuffer.Append(activityLogBuffer);
							actionMethodBuffer.Append("\r\nEndIf");
						}
						// AppendLine ends the Else with a line break; the user event emitted next
						// forms that arm, and the EndIf below is added only for Conditional.
						actionMethodBuffer.AppendLine("\r\n\tElse");
					}

					DoUserEvent(actionMethodBuffer);

					if (Confirm == ConfirmTypeEnum.Conditional)
						actionMethodBuffer.AppendLine("\r\n\tEndIf");

				}
				
								
				else
				{
					// Always confirmation prepares the confirmation, then emits the user event
					// before and after the Else, so it appears in both arms of the If.
					actionMethodBuffer.AppendFormat("\r\n\tIf &{0} = True", panelNode.GetPropertyValueString(WebFormNode.PropertyName.ConfirmationRequired));
					actionMethodBuffer.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", panelNode.GetPropertyValueString(WebFormNode.PropertyName.ConfirmationSubId), UserSub);
					actionMethodBuffer.AppendFormat("\r\n\t\t{0}.Visible=True",panelNode.GetPropertyValueString(WebFormNode.PropertyName.TableConditionalConfirm));

					if (RequiredConfirm == null)
					{
						actionMethodBuffer.AppendFormat("\r\n\t\t&{0} = {1}", panelNode.GetPropertyValueString(WebFormNode.PropertyName.ConfirmMessage), ConfirmMessage);
					}
					else
					{
						actionMethodBuffer.AppendFormat("\r\n\tDo {0}", RequiredConfirm);
					}
					DoUserEvent(actionMethodBuffer);
					actionMethodBuffer.Append("\r\n\tElse");
					DoUserEvent(actionMethodBuffer);
					actionMethodBuffer.Append("\r\n\tEndIf");
				}

				// For actions outside a grid the row-position call is inserted at position 0, so
				// it comes before all other generated lines whichever confirmation branch ran.
				if (NeedSetRowPositionSubrutine)
				{
					actionMethodBuffer.Insert(0, "\r\n\tDo " + GetSetRowPositionSubrutineName() + "\r\n" );
				}
				
			}
			
			return actionMethodBuffer.ToString();
		}


		/// <summary>
		/// NoInlining, also set on the other two methods here, stops the JIT from inlining them
		/// into their callers.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
		  System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
        {
			// Only the SetRowPosition method gets parameters, and only when that subroutine is
			// needed: the result is ": &GridLine Int:", one Int parameter named &GridLine between
			// colons.
			if (NeedSetRowPositionSubrutine && method.Id == "SetRowPosition")
			{
				StringBuilder rowPositionSubrutineParameters = new StringBuilder();

				rowPositionSubrutineParameters.Append(": &GridLine Int");
				rowPositionSubrutineParameters.Append(":");
				return rowPositionSubrutineParameters.ToString();
			}
            // Any other method id, or SetRowPosition when the subroutine is not needed, yields
            // null.
            return null;
        }

		[System.Runtime.CompilerServices.MethodImpl(
		  System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
            // Returns false for every method, whatever its id.
            return false;
		}
		
    }
}
