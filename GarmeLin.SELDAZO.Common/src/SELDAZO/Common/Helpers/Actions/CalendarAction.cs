/*
 * Generates calendar action code that never writes its own event, because GenerateEvent is false.
 * Instead AppendEventBody writes the body inline for the caller, wrapped in the action's condition
 * when one is set.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using System.Text;
using GarmeLin.SELDAZO.Common.Item;

namespace GarmeLin.SELDAZO.Common.Helpers.Actions
{
	public class CalendarAction : BaseAction
	{
		public CalendarAction(IAction action)
			: base(action)
		{
		}

		protected override bool GenerateEvent { get { return false; } }

		public override BaseArguments getArgumentsHelper()
		{
			return new Arguments((IGetArguments)_action);
		}

		/// <summary>
		/// A blank or whitespace-only condition writes neither the If nor the EndIf.
		/// </summary>
		public void AppendEventBody(StringBuilder sb)
		{
			if (!string.IsNullOrWhiteSpace(_action.GetCondition()))
				sb.AppendLine("If " + _action.GetCondition());

			sb.Append(EventBody());

			if (!string.IsNullOrWhiteSpace(_action.GetCondition()))
				sb.AppendLine("EndIf");
		}

		/// <summary>
		/// The PopUp target refreshes after the window opens. Any target other than PopUp or
		/// Component, including _blank, goes through Call.
		/// </summary>
		protected override string EventBody()
		{
			StringBuilder sb = new StringBuilder();

			AppendEventBeginCode(sb);

			if (!string.IsNullOrEmpty(_action.ObjectName))
			{
				if (_action.GetTarget() == "PopUp")
				{
					AppendPopUpInvokationCode(sb, SELDAZOGeneralSettings.Get(GetModel()));
					sb.AppendLine("Refresh");
				}
				else if (_action.GetTarget() == "Component")
				{
					AppendComponentInvokationCode(sb);
				}
				else
				{
					AppendStandardObjectInvokationCode(sb);
				}
			}
			AppendEventEndCode(sb);

			return sb.ToString();
		}
	}
}
