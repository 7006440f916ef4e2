/*
 * Builds generated event code for confirming actions on a web form, either by appending lines to a
 * caller's StringBuilder or by returning a string. The WebFormGenerator value decides which events
 * produce anything; the others return null. The ConfirmNo event (WebDesign) and the
 * ConfirmDialogCancel event (WebPanel) share one cancel-content builder.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class WebFormNode
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeInitializeStandAloneActionsRefresh(StringBuilder sb)
		{
			// Each Action element gets a Refresh initialization, and then each Actions element
			// does, so all Action lines come before any Actions lines.
			foreach (IInitialize action in SelectElements<IInitialize>(".//Action"))
			{
				sb.AppendLine(action.Initialize("", Event_Type.Refresh, null, null));
			}
			foreach (IInitialize iInit in SelectElements<IInitialize>(".//Actions"))
			{
				sb.AppendLine(iInit.Initialize("", Event_Type.Refresh, null, null));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void InitializeConditionalConfirm(StringBuilder sb)
		{
			// Nothing is appended unless the form has a conditional confirm. The line hiding
			// ConfirmationSubId is left out for WebPanel forms.
			if (HasConditionalConfirm())
			{
				sb.AppendLine("&" + GetVariableNameFromId("ConfirmationRequired") + " = False");
				if (WebFormGenerator != WebFormGenerators_Enum.WebPanel)
				{
					sb.AppendLine("&" + GetVariableNameFromId("ConfirmationSubId") + ".Visible = False");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementerAttribute("ConfirmDialogOK")]
		public string GenerateConfirmDialogOKEvent()
		{
			// Only WebPanel forms get an OK event; every other generator gets null.
			if (WebFormGenerator != WebFormGenerators_Enum.WebPanel)
			{
				return null;
			}
			return GenerateConfirmOKEventContents();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateConfirmOKEventContents()
		{
			// Picks only actions whose Confirm attribute equals "Conditional".
			IEnumerable<ActionNode> actions = from p in SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]")
			                                  	select p;
			// With no such action this returns null rather than an empty Do Case block.
			if (actions.Any<ActionNode>())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(GetControlNameFromId("ConditionalConfirmDialog") + ".Visible = False");
				sb.AppendLine("Do Case");
				foreach (ActionNode actionNode in actions.OfType<ActionNode>())
				{
					// Adds one Case per action, matching the stored sub id against the action's
					// UserSub; for UserSub Delete this yields Case &<var> = !"Delete".
					sb.AppendLine("Case &" + GetVariableNameFromId("ConfirmationSubId") + " = !\"" + actionNode.UserSub + "\"");
					// A non-empty SetRowPosition replaces the user event, so that Case runs only
					// the Do of SetRowPosition.
					if (actionNode.SetRowPosition != "")
						sb.AppendLine("Do " + actionNode.SetRowPosition);
					else
					{
						// The blank line separates the Case line from the confirmed action's code: its
						// activity log entry (if any) and then the Do of its UserSub, as the action
						// writes them when no confirmation is needed.
						sb.AppendLine();
						actionNode.DoUserEvent(sb);
					}
				}
				sb.AppendLine("EndCase");
				return sb.ToString();
			}
			else
			{
				return null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementerAttribute("ConfirmNo")]
		public string GenerateConfirmNoEvent()
		{
			// Only WebDesign forms get ConfirmNo; the WebPanel counterpart is
			// GenerateConfirmDialogCancelEvent.
			if (WebFormGenerator != WebFormGenerators_Enum.WebDesign)
			{
				return null;
			}
			return GenerateConfirmCancelEventContents();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementerAttribute("ConfirmDialogCancel")]
		public string GenerateConfirmDialogCancelEvent()
		{
			if (WebFormGenerator != WebFormGenerators_Enum.WebPanel)
			{
				return null;
			}
			return GenerateConfirmCancelEventContents();
		}
	}
}
