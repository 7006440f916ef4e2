/*
 * Supplies the shared event and display code for an action. GenerateEvent decides whether an event
 * is written, and EventBody builds its body from the row-selection mode and the target.
 * GenerateDisplayActionCode wraps the subclass's EnableCode and DisableCode in If blocks built
 * from the action's condition and its activity authorization. The row-selection mode also picks
 * the argument helper that builds call parameters from &SelectedRows.
 */
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using System;
using System.Text;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.Arg_Par;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.SELDAZO.Common.Item;

namespace GarmeLin.SELDAZO.Common.Helpers.Actions
{
	public abstract class StandaloneAction : BaseAction, ILayout
	{
		public StandaloneAction(GarmeLin.SELDAZO.Common.CommonElements.CommonAction action) : base(action) { }

		/// <summary>
		/// An event is written only when none is defined already and there is something to put in
		/// it: an object to call, begin code or end code.
		/// </summary>
		protected override bool GenerateEvent
		{
			get
			{
				return !_action.GetEventAlreadyDefined() &&
					(_action.ObjectName != string.Empty ||
					_action.GetEventBeginCode() != string.Empty ||
					_action.GetEventEndCode() != string.Empty);
			}
		}

		protected override string EventBody()
		{
			StringBuilder sb = new StringBuilder();
			// Multiple selection always invokes with .Call, whatever the target, passing
			// &SelectedRows through MultipleArguments. When ErrorNotSelectedLines is set, all of
			// this sits under If &SelectedRows.Count > 0, and an empty selection shows a message
			// instead. That message falls back to the ErrorNoneRowsSelected setting through
			// Helpers.ValidValue.
			if (_action.GetRowSelection() != "None")
			{
				if (_action.GetRowSelection() == "Multiple")
				{
					if (_action.GetErrorNotSelectedLines())
					{
						sb.AppendLine("If &SelectedRows.Count > 0");
					}
					AppendEventBeginCode(sb);
					if (!string.IsNullOrEmpty(_action.ObjectName))
					{
						sb.AppendLine(_action.GetQualifiedName() + ".Call(" +
							getArgumentsHelper().GenerateArguments(false) + ")");
					}
					AppendEventEndCode(sb);
					AppendGridSelectionClearCode(sb);
					AppendGridRefreshCode(sb);
					if (_action.GetErrorNotSelectedLines())
					{
						sb.AppendLine("Else");
						sb.AppendLine("LanviRaMsg(\"" +
							Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(_action.GetErrorMessage(),
							SELDAZOGeneralSettings.Get(GetModel()).GetPropertyValue<string>("ErrorNoneRowsSelected")) +
							"\", LanviRaMessageType.Info)");
						sb.AppendLine("EndIf");
					}
				}
				else // Single row selection
				{
					// Single selection nests two checks. With ErrorNotSelectedLines set, 0 rows
					// give the no-rows message, 1 row runs the invocation and 2 rows give the
					// ErrorMoreThanOneRowSelected message. Without it, 0 rows pass the Count <= 1
					// test and the invocation runs.
					if (_action.GetErrorNotSelectedLines())
					{
						sb.AppendLine("If &SelectedRows.Count < 1");
						sb.AppendLine("LanviRaMsg(\"" +
							Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(_action.GetErrorMessage(),
							SELDAZOGeneralSettings.Get(GetModel()).GetPropertyValue<string>("ErrorNoneRowsSelected")) +
							"\", LanviRaMessageType.Info)");
						sb.AppendLine("Else");
					}
					sb.AppendLine("If &SelectedRows.Count <= 1");
					AppendEventBeginCode(sb);
					AppendObjectInvokationCode(sb);
					AppendEventEndCode(sb);
					sb.AppendLine("Else");
					sb.AppendLine("LanviRaMsg(\"" +
						SELDAZOGeneralSettings.Get(GetModel()).GetPropertyValue<string>("ErrorMoreThanOneRowSelected") +
						"\", LanviRaMessageType.Info)");
					sb.AppendLine("EndIf");
					if (_action.GetErrorNotSelectedLines())
					{
						// Closes the outer If opened for the no-rows check.
						sb.AppendLine("EndIf");
					}
				}
			}
			else
			{
				AppendEventBeginCode(sb);
				AppendObjectInvokationCode(sb);
				AppendEventEndCode(sb);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Nothing is written without an object name. Pop-up and standard targets clear the
		/// selection and refresh the grid after the call; Component and _blank targets do neither.
		/// </summary>
		private void AppendObjectInvokationCode(StringBuilder sb)
		{
			if (!string.IsNullOrEmpty(_action.ObjectName))
			{
				if (_action.GetTarget() == "PopUp")
				{
					AppendPopUpInvokationCode(sb, SELDAZOGeneralSettings.Get(GetModel()));
					AppendGridSelectionClearCode(sb);
					AppendGridRefreshCode(sb);
				}
				else if (_action.GetTarget() == "Component")
				{
					AppendComponentInvokationCode(sb);
				}
				else if (_action.GetTarget() == "_blank")
				{
					AppendBlankInvokationCode(sb);
				}
				else
				{
					AppendStandardObjectInvokationCode(sb);
					AppendGridSelectionClearCode(sb);
					AppendGridRefreshCode(sb);
				}
			}
		}

		/// <summary>
		/// A leading F is dropped, so F5 gives 5. Other keys pass unchanged, and a missing key
		/// gives an empty string.
		/// </summary>
		protected override string EventKey()
		{
			if (!string.IsNullOrEmpty(_action.EventKey))
			{
				if (_action.EventKey.StartsWith("F"))
				{
					return _action.EventKey.Substring(1);
				}
				else
				{
					return _action.EventKey;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Passes the action's SecurityNumber as the activity position; -1 means no authorization
		/// check.
		/// </summary>
		public void LoadAction(StringBuilder sb)
		{
			sb.Append(GenerateDisplayActionCode(_action.SecurityNumber));
		}

		public string GenerateDisplayActionCode(int position)
		{
			StringBuilder sb = new StringBuilder();

			// Builds the condition from the action's condition and the activity at the given
			// position. Condition A with position 3 gives ((A) and
			// &ActivityList.Item(3).IsAuthorized), and an empty condition with position 3 gives
			// only the authorization test. Position -1 uses the condition alone, and with neither
			// the enable code is written unconditionally.
			if (!string.IsNullOrEmpty(_action.GetCondition()) || position != -1)
			{
				string condition;
				if (position == -1)
				{
					condition = _action.GetCondition();
				}
				else if (string.IsNullOrEmpty(_action.GetCondition()))
				{
					condition = string.Format("&ActivityList.Item({0}).IsAuthorized", position);
				}
				else
				{
					condition = string.Format("(({0}) and &ActivityList.Item({1}).IsAuthorized)",
						_action.GetCondition(), position);
				}

				// With no enable code, only a negated If around the disable code is written, and
				// nothing at all when both are null. EnableCode and DisableCode are called more
				// than once here, so each must return the same text on every call.
				if (EnableCode() == null)
				{
					if (DisableCode() != null)
					{
						sb.AppendLine("If not (" + condition + ")");
						sb.AppendLine(DisableCode());
						sb.AppendLine("EndIf");
					}
				}
				else
				{
					sb.AppendLine("If " + condition);
					sb.AppendLine(EnableCode());
					if (DisableCode() != null)
					{
						sb.AppendLine("Else");
						sb.AppendLine(DisableCode());
					}
					sb.AppendLine("EndIf");
				}
			}
			else
			{
				sb.AppendLine(EnableCode());
			}

			return sb.ToString();
		}

		/// <summary>
		/// Hiding reuses the disable code unchanged.
		/// </summary>
		public string GenerateHideActionCode()
		{
			return DisableCode();
		}

		#region Arguments

		/// <summary>
		/// The row-selection mode picks the argument builder. Multiple and Single both read
		/// &amp;SelectedRows, and Single also needs the action's associated grid attributes. The
		/// action is cast directly, so it must implement IGetArguments.
		/// </summary>
		public override Jalnora.SELDAZO.Common.BaseArguments getArgumentsHelper()
		{
			if (_action.GetRowSelection() == "Multiple")
			{
				return new MultipleArguments((IGetArguments)_action, "&SelectedRows");
			}
			else if (_action.GetRowSelection() == "Single")
			{
				return new SingleArguments("&SelectedRows", (IGetArguments)_action, _action.GetAssociatedGridAttributes());
			}
			else
			{
				return new Jalnora.SELDAZO.Common.Arguments((IGetArguments)_action);
			}
		}
		#endregion Arguments

		#region WebFormState

		/// <summary>
		/// The wrapped action as a CommonAction, or null when it is not one.
		/// </summary>
		protected CommonAction Action
		{
			get
			{
				return (_action as CommonAction);
			}
		}

		public string GetLayout()
		{
			return (_action as IActionNoInsideCombo).GetLayout();
		}
		#endregion WebFormState
	}
}
