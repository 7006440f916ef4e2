/*
 * Builds source text for an action's event handler and related subroutines by appending lines to a
 * StringBuilder, reading every setting from the wrapped IAction. Subclasses supply the body
 * through EventBody, decide through GenerateEvent whether any event is written, and provide the
 * argument builder that the invocation helpers use. Event either writes the body directly or, when
 * the action asks for confirmation, writes code that opens a confirmation table. In that case the
 * body runs later from a Confirm_ subroutine, which GetConfirmSubroutines writes and
 * GetSubroutineToCallInConfirmYesEvent dispatches to by matching &ConfirmationSubId. Optional
 * security checks, activity logging and user begin and end code are placed around the body.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.CommonElements;
using LanviRa.Utils;
using System.Globalization;
using System;
using System.Text;
using GarmeLin.SELDAZO.Common.Item;

namespace GarmeLin.SELDAZO.Common.Helpers.Actions
{
	public abstract class BaseAction
	{
		/// <summary>
		/// The action definition behind all generated text. GetModel and GetIManagerSecurity cast
		/// it to IK2BInstanceElement; if it does not implement that interface, the cast yields null
		/// and the member access throws.
		/// </summary>
		protected readonly IAction _action;

		/// <summary>
		/// Statements run when the action fires; InsideEventOrConfirmSubroutine places them inside
		/// the optional security If.
		/// </summary>
		protected abstract string EventBody();

		/// <summary>
		/// When false, Event, GetConfirmSubroutines and GetSubroutineToCallInConfirmYesEvent append
		/// nothing.
		/// </summary>
		protected abstract bool GenerateEvent { get; }

		/// <summary>
		/// Supplies the argument list text used by the Call, Link and Create invocation helpers.
		/// </summary>
		public abstract BaseArguments getArgumentsHelper();

		public BaseAction(IAction action)
		{
			_action = action;
		}

		/// <summary>
		/// Reached through the owning instance; LoadSecurityAction uses it to assign
		/// SecurityNumber.
		/// </summary>
		private IManagerSecurity GetIManagerSecurity()
		{
			return (_action as IK2BInstanceElement).Instance as IManagerSecurity;
		}

		/// <summary>
		/// An explicitly set event name wins. Otherwise a quoted user event is built, e.g. an
		/// action named Export yields 'DoExport'.
		/// </summary>
		public virtual string EventName()
		{
			if (_action.GetEventNameSet())
			{
				return _action.EventName;
			}
			return string.Format(CultureInfo.InvariantCulture, string.Format("'Do{0}'", _action.GetName()));
		}

		/// <summary>
		/// Appended after the event name in the Event header; empty by default, so the header ends
		/// with a trailing space.
		/// </summary>
		protected virtual string EventKey()
		{
			return string.Empty;
		}

		/// <summary>
		/// Null by default; GridAction overrides both and uses them to toggle control visibility on
		/// load.
		/// </summary>
		protected virtual string EnableCode()
		{
			return null;
		}

		protected virtual string DisableCode()
		{
			return null;
		}

		/// <summary>
		/// Hook that runs right after the confirm subroutine is written; GridAction uses it to add
		/// a subroutine that positions on the grid row.
		/// </summary>
		public virtual void GetConfirmRowPositionSubroutine(ref StringBuilder sb)
		{
			
		}

		/// <summary>
		/// Writes Sub 'Confirm_&lt;event&gt;' holding the same body the event would run without
		/// confirmation; this is what executes once the user accepts.
		/// </summary>
		public void GetConfirmSubroutines(StringBuilder sb)
		{
			if (_action.GetConfirm() && GenerateEvent)
			{
				sb.AppendLine("Sub '" + ConfirmSubrountineName() + "'");
				InsideEventOrConfirmSubroutine(ref sb);
				sb.AppendLine("EndSub");
				GetConfirmRowPositionSubroutine(ref sb);
			}
		}

		/// <summary>
		/// Writes a single Case branch, so the caller must enclose the branches of all actions in a
		/// Do Case block inside the Yes handler.
		/// </summary>
		public void GetSubroutineToCallInConfirmYesEvent(ref StringBuilder sb)
		{
			if (_action.GetConfirm() && GenerateEvent)
			{
				// The id matches the one ConfirmInEvent stored, so only the action that opened the
				// dialog has its subroutine run.
				sb.AppendLine("Case &ConfirmationSubId = !\"" + ConfirmSubIdValueToSearch() + "\"");
				sb.AppendLine("Do '" + ConfirmSubToCall() + "'");
			}
		}

		/// <summary>
		/// Removes &amp;, . and ' to form a valid subroutine name, e.g. 'DoExport' gives
		/// Confirm_DoExport and Edit.Click gives Confirm_EditClick.
		/// </summary>
		protected string ConfirmSubrountineName()
		{
			return "Confirm_" + EventName().Replace("&", "").Replace(".", "").Replace("'", "");
		}

		public virtual void ConfirmSelectedKeyCode(ref StringBuilder sb)
		{
		}

		/// <summary>
		/// Empty when confirmation is off, so no Case branch can match it.
		/// </summary>
		public string ConfirmSubIdValueToSearch()
		{
			if (_action.GetConfirm())
			{
				return ConfirmSubrountineName();
			}
			return String.Empty;
		}

		/// <summary>
		/// Virtual so that GridAction can route through its row-position subroutine instead of
		/// calling Confirm_ directly.
		/// </summary>
		public virtual string ConfirmSubToCall()
		{
			if (_action.GetConfirm())
			{
				return ConfirmSubrountineName();
			}
			return String.Empty;
		}

		/// <summary>
		/// Does not run the body. It stores the message and the subroutine id and then shows the
		/// confirmation table; the body runs later from the confirm subroutine.
		/// </summary>
		public void ConfirmInEvent(ref StringBuilder sb)
		{
			// The message is appended raw after the '=', so it must already be a valid expression,
			// such as a quoted literal.
			sb.AppendLine("&ConfirmMessage = " + _action.GetConfirmMessage());
			sb.AppendLine("&ConfirmationSubId = !\"" + ConfirmSubrountineName() + "\"");

            // Only responsive output also sets the message on the table control itself.
            if (_action.GetK2BInstance().IsGeneratingResponsive)
                sb.AppendLine("TableConditionalConfirm.ConfirmMessage = &ConfirmMessage");

			sb.AppendLine("TableConditionalConfirm.Visible = True");
			// Lets subclasses save the current row's keys before the dialog opens, so the confirm
			// path can find that row again.
			ConfirmSelectedKeyCode(ref sb);
		}

		/// <summary>
		/// For a Multiple selection with scope AllSelectedRows (and no deprecated row-selection
		/// code), the persisted selection is copied. In every other case LoadSelectedRows rebuilds
		/// the selection from the grid.
		/// </summary>
		protected void GetSelectedRowsAssignment(StringBuilder sb)
		{
			if (_action.GetRowSelection() != "None")
			{
				if ((_action.GetRowSelectionScope() == "AllSelectedRows") && !_action.ShouldGenerateRowSelectionDeprecatedCode() && _action.GetRowSelection() == "Multiple")
					sb.AppendLine("&SelectedRows = &AllSelectedRows");
				else
					sb.AppendLine("Do 'LoadSelectedRows'");
			}
		}

		public virtual void EventOrSubroutineNamingBegin(StringBuilder sb)
		{
			sb.AppendLine("Event " + EventName() + " " + EventKey());
		}

		public virtual void EventOrSubroutineNamingEnd(StringBuilder sb)
		{
			sb.AppendLine("EndEvent");
			sb.AppendLine();
		}

		/// <summary>
		/// With confirmation on, the event only loads the selected rows, opens the security If,
		/// checks the selection count and shows the dialog.
		/// </summary>
		public virtual void Event(ref StringBuilder sb)
		{
			if (GenerateEvent)
			{
				EventOrSubroutineNamingBegin(sb);

				if (_action.GetConfirm())
				{
					// Same selection logic as GetSelectedRowsAssignment, written inline here.
					if (_action.GetRowSelection() != "None")
					{
						if ((_action.GetRowSelectionScope() == "AllSelectedRows") && !_action.ShouldGenerateRowSelectionDeprecatedCode() && _action.GetRowSelection() == "Multiple")
							sb.AppendLine("&SelectedRows = &AllSelectedRows");
						else
							sb.AppendLine("Do 'LoadSelectedRows'");
					}

					// Returns whether an If was opened, so that the matching EndIf is written at
					// the end.
					bool withSecurityCondition = AppendSecurityConditionCheck(sb);

					if (_action.GetRowSelection() != "None")
					{
						if (_action.GetRowSelection() == "Multiple")
						{
							// With GetErrorNotSelectedLines on, an empty selection shows a message
							// instead of opening the dialog.
							if (_action.GetErrorNotSelectedLines())
								sb.AppendLine("If &SelectedRows.Count > 0");
							ConfirmInEvent(ref sb);
							if (_action.GetErrorNotSelectedLines())
							{
								sb.AppendLine("Else");
								// The message text comes from ValidValue over the action's error
								// message and the ErrorNoneRowsSelected setting, and it is wrapped
								// in double quotes.
								sb.AppendLine("LanviRaMsg(\"" + Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(_action.GetErrorMessage(), SELDAZOGeneralSettings.Get(GetModel()).GetPropertyValue<string>("ErrorNoneRowsSelected")) + "\", LanviRaMessageType.Info)");
								sb.AppendLine("EndIf");
							}
						}
						else //Single
						{
							// Single selection: 0 rows gives an error when the check is on,
							// otherwise it confirms. Exactly 1 row confirms, and more than 1 shows
							// ErrorMoreThanOneRowSelected. For example, 2 selected rows reach the
							// inner Else.
							if (_action.GetErrorNotSelectedLines())
							{
								sb.AppendLine("If &SelectedRows.Count < 1");
								sb.AppendLine("LanviRaMsg(\"" + Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(_action.GetErrorMessage(), SELDAZOGeneralSettings.Get(GetModel()).GetPropertyValue<string>("ErrorNoneRowsSelected")) + "\", LanviRaMessageType.Info)");
								sb.AppendLine("Else");
							}
							sb.AppendLine("If &SelectedRows.Count <= 1");
							ConfirmInEvent(ref sb);
							sb.AppendLine("Else");
							sb.AppendLine("LanviRaMsg(\"" + SELDAZOGeneralSettings.Get(GetModel()).GetPropertyValue<string>("ErrorMoreThanOneRowSelected") + "\", LanviRaMessageType.Info)");
							sb.AppendLine("EndIf");
							// Closes the outer If that the empty-selection check opened.
							if (_action.GetErrorNotSelectedLines())
								sb.AppendLine("EndIf");
						}
					}
					else
						ConfirmInEvent(ref sb);

					if (withSecurityCondition)
						sb.AppendLine("EndIf");
				}
				else
				{
					InsideEventOrConfirmSubroutine(ref sb);
				}
				EventOrSubroutineNamingEnd(sb);
			}
		}

		/// <summary>
		/// Acts only under the SMOOTH UX setting. A procedure invoked with the Standard target and
		/// RefreshGrid set refreshes just the grid and returns, so a global Refresh is not added on
		/// top of it.
		/// </summary>
		protected void AppendGridRefreshCode(StringBuilder sb)
		{
			if (SELDAZOGeneralSettings.Get(GetModel()).GetSmoothUXValue() == "SMOOTH")
			{
				if (_action.GetGxobject() != null && (_action.GetGxobject() is Artech.Genexus.Common.Objects.Procedure) && _action.GetRefreshGrid() && _action.GetTarget() == "Standard")
				{
					sb.AppendLine("Grid.Refresh()");
					return;
				}
				if (_action.GetGlobalRefresh())
				{
					sb.AppendLine("Refresh");
				}
			}
		}

		protected void AppendGridSelectionClearCode(StringBuilder sb)
		{
			if (_action.GetClearSelectionAfterActionExecution())
			{
				sb.AppendLine("&AllSelectedRows.Clear()");
			}
		}

		/// <summary>
		/// The START/END marker comments are skipped for Delete and for the reserved display
		/// action, but the code itself is still appended.
		/// </summary>
		protected void AppendEventEndCode(StringBuilder sb)
		{
			string code = _action.GetEventEndCode();
			if (!string.IsNullOrEmpty(code))
			{
				string name = _action.GetName();
				if (name != ("Delete") && (name != "LanviRa_Reserved_DisplayDA"))
					sb.AppendLine("// Code added in [" + name + ".EndCode] --- START");
				sb.AppendLine(code);
				if (name != ("Delete") && (name != "LanviRa_Reserved_DisplayDA"))
					sb.AppendLine("// Code added in [" + name + ".EndCode] --- END");
			}
		}

		/// <summary>
		/// Activity logging comes before the user begin code. None logs without grid keys, and
		/// Single keys the log on the first selected row's key attributes. Multiple, only when
		/// ActivityLogValue is Element, starts one entry, adds properties for each selected row
		/// inside a generated For loop, then adds the entry.
		/// </summary>
		protected void AppendEventBeginCode(StringBuilder sb)
		{
			string name = _action.GetName();
            ActivityLog.GridKey gridKey;
            switch (_action.GetRowSelection())
            {
                case "None":
                    ActivityLog.LogActionAccess(_action.ActivityLogClass, _action.ActivityLogValue, _action.ActivityLogDefaultItems, _action.ActivityLogItems, name, ActivityLog.GridKey.Empty, sb);
                    break;
                case "Single":
                    gridKey = new ActivityLog.GridKey();
                    foreach (var item in _action.GetAssociatedGridKeyAttributes())
                    {
                        gridKey.Add(item.GetColumnName(), "&SelectedRows.Item(1)." + item.GetMultiRowSdtMemberName(), item.GetAttribute());
                    }
                    ActivityLog.LogActionAccess(_action.ActivityLogClass, _action.ActivityLogValue, _action.ActivityLogDefaultItems, _action.ActivityLogItems, name, gridKey, sb);

                    break;
                case "Multiple":
                    if (_action.ActivityLogValue == ActivityLogValue.Element)
                    {
                        ActivityLog.StartLogEntry(_action.ActivityLogDefaultItems, name, ActivityLog.Parameters.Empty, null, sb);
                        sb.AppendLine("For &SelectedRow in &SelectedRows");
                        foreach (var item in _action.GetAssociatedGridKeyAttributes())
                        {
                            // Attributes for which GetExpressionToLog returns false add no
                            // property.
                            if (ActivityLog.GetExpressionToLog(item.GetAttribute(), item.GetColumnName(), "&SelectedRow." + item.GetMultiRowSdtMemberName(), out var gridKeyNames))
                            {
                                ActivityLog.AddLogProperty(gridKeyNames.Item1, gridKeyNames.Item2, sb);
                            }
                        }
                        ActivityLog.AddActivityLogItems(_action.ActivityLogItems, sb);
                        sb.AppendLine("EndFor");
                        ActivityLog.AddLogEntry(ActivityLog.EntryTypeInformation, _action.ActivityLogClass, sb);
                    }
                    break;
            }
			string begincode = _action.GetEventBeginCode();
			if (!string.IsNullOrEmpty(begincode))
			{
				if (name != ("Delete") && (name != "LanviRa_Reserved_DisplayDA"))
					sb.AppendLine("// Code added in [" + name + ".BeginCode] --- START");
				sb.AppendLine(begincode);
				if (name != ("Delete") && (name != "LanviRa_Reserved_DisplayDA"))
					sb.AppendLine("// Code added in [" + name + ".BeginCode] --- END");
			}
		}

		protected KBModel GetModel()
		{
			return (_action as IK2BInstanceElement).Instance.Model;
		}

		/// <summary>
		/// Shared by Event (when there is no confirmation) and by the confirm subroutine, so both
		/// run the same body. When security is denied and logging is per element, an Else branch
		/// logs the unauthorized access.
		/// </summary>
		public void InsideEventOrConfirmSubroutine(ref StringBuilder sb)
		{
			if (_action.GetRowSelection() != "None")
				GetSelectedRowsAssignment(sb);
			bool withSecurity = AppendSecurityConditionCheck(sb);
			sb.AppendLine(EventBody());
			if (withSecurity)
			{
				if (_action.ActivityLogValue == ActivityLogValue.Element)
				{
					sb.AppendLine("Else");
					ActivityLog.LogUnauthorizedActionAccess(_action.ActivityLogClass, _action.ActivityLogValue, _action.ActivityLogDefaultItems, _action.ActivityLogItems, _action.GetName(), ActivityLog.GetPermissionFromActivityElementsName + "( !\"" + _action.GetEntitySecurityName() + "\", !\"" + _action.GetRelatedTransactionName() + "\", SELDAZOStandardActivityType." + _action.SecurityActivityType + ", !\"" + _action.GetActivityName() + "\", &PgmName)", sb);
				}
				sb.AppendLine("EndIf");
			}
		}

		protected bool AppendSecurityConditionCheck(StringBuilder sb)
		{
			string securityCondition = GetExecutionConditionsForActionEvent();
			if (!string.IsNullOrEmpty(securityCondition))
				sb.AppendLine("If " + securityCondition);
			return !string.IsNullOrEmpty(securityCondition);
		}
		
		/// <summary>
		/// Null when security generation is off. Otherwise it is a
		/// SELDAZOIsAuthorizedActivityName.Udp call with entity, transaction, activity type,
		/// activity name and object name, each text value written as !"...".
		/// </summary>
		public string GetExecutionConditionsForActionEvent()
		{
			if (_action.GetGenerateSecurity())
			{
				string activityType = _action.SecurityActivityType;
				return "SELDAZOIsAuthorizedActivityName.Udp(!\"" + _action.GetEntitySecurityName() + "\", !\"" + _action.GetRelatedTransactionName() + "\", SELDAZOStandardActivityType." + activityType + ", !\"" + _action.GetActivityName() + "\",!\"" + _action.ObjectName + "\")";
			}
			return null;
		}

		/// <summary>
		/// Plain invocation: calls the object in place with the generated arguments.
		/// </summary>
		protected void AppendStandardObjectInvokationCode(StringBuilder sb)
		{
			sb.AppendLine(_action.GetQualifiedName() + ".Call(" + getArgumentsHelper().GenerateArguments(false) + ")");
		}

		/// <summary>
		/// The _blank target opens the object's link in a new browser window through a JavaScript
		/// window object.
		/// </summary>
		protected void AppendBlankInvokationCode(StringBuilder sb)
		{
			sb.AppendLine("K2BT_JavaScriptWindowObject.open(" + _action.GetQualifiedName() + ".Link(" + getArgumentsHelper().GenerateArguments(false) + "), !\"_blank\")");
		}

		/// <summary>
		/// The Component target shows TwoPaneComponent and loads the created object into it.
		/// </summary>
		protected void AppendComponentInvokationCode(StringBuilder sb)
		{
			sb.AppendLine("TwoPaneComponent.Visible = True");
			sb.AppendLine("TwoPaneComponent.Object = " + _action.GetQualifiedName() + ".Create(" + getArgumentsHelper().GenerateArguments(false) + ")");
		}

		/// <summary>
		/// When security is on, returns code that adds this action's activity to &amp;ActivityList
		/// and sets SecurityNumber from the security manager's GetNextNumber; otherwise returns
		/// empty text and leaves SecurityNumber untouched.
		/// </summary>
		public virtual string LoadSecurityAction()
		{
			if (_action.GetGenerateSecurity())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("&ActivityListItem = new SELDAZOActivityList.SELDAZOActivityListItem()");
				sb.AppendLine("&ActivityListItem.Activity.StandardActivityType = SELDAZOStandardActivityType." + _action.SecurityActivityType);
				sb.AppendLine("&ActivityListItem.Activity.UserActivityType = !\"" + _action.GetActivityName() + "\"");
				sb.AppendLine("&ActivityListItem.Activity.EntityName = !\"" + _action.GetEntitySecurityName() + "\"");
				sb.AppendLine("&ActivityListItem.Activity.TransactionName = !\"" + _action.GetRelatedTransactionName() + "\"");
				sb.AppendLine("&ActivityListItem.Activity.PgmName = !\"" + _action.GetQualifiedName() + "\"");
				// Uses Append, so the returned text has no trailing newline.
				sb.Append("&ActivityList.Add(&ActivityListItem)");
				_action.SecurityNumber = GetIManagerSecurity().GetNextNumber;
				return sb.ToString();
			}
			else
				return string.Empty;
		}

		/// <summary>
		/// Autoresize skips explicit sizes. Otherwise a "&lt;default&gt;" width or height is
		/// replaced by PopUpWidth or PopUpHeight from settings, e.g. width &lt;default&gt; with
		/// PopUpWidth 800 yields &amp;Window.Width = 800.
		/// </summary>
		protected void AppendPopUpInvokationCode(StringBuilder sb, SELDAZOGeneralSettings settings)
		{
			sb.AppendLine("&Window.Url = " + _action.GetQualifiedName() + ".Link(" + getArgumentsHelper().GenerateArguments(false) + ")");
			if (_action.GetPopUpAutoresize())
				sb.AppendLine("&Window.Autoresize = True");
			else
			{
				string width = _action.GetPopUpWidth();
				if (width == "<default>")
					width = settings.GetPropertyValue<int>("PopUpWidth").ToString();
				string height = _action.GetPopUpHeight();
				if (height == "<default>")
					height = settings.GetPropertyValue<int>("PopUpHeight").ToString();
				sb.AppendLine("&Window.Autoresize = False");
				sb.AppendLine("&Window.Height = " + height);
				sb.AppendLine("&Window.Width = " + width);
			}
			sb.AppendLine("&Window.Open()");
		}
	}
}
