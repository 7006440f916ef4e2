// The modal window's events the web form declares (ModalWindowCloseEvent, ModalCancelledGlobalEvent,
// TransactionConfirmedGlobalEvent). They exist only when a control on the form adds items through the modal window:
// closing it hides it, and each SDT variable whose control adds items answers the cancelled and confirmed events in
// one Do Case.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class WebFormNode
	{
		[BaseDesignerNodeMethodImplementer("ModalWindowCloseEvent")]
		public string GenerateModalOnCloseEvent()
		{
			return ModalEventCode(sb => ModalWindowHelper.AppendCloseModalCode(sb, GetControlNameFromId("ModalWindow"), GetControlNameFromId("ModalWebComponent")));
		}

		[BaseDesignerNodeMethodImplementer("ModalCancelledGlobalEvent")]
		public string GenerateTransactionCancelledGlobalEvent()
		{
			return ModalEventCode(sb => AppendModalCases(sb, variable => variable.AppendModalCancelledCode(sb)));
		}

		[BaseDesignerNodeMethodImplementer("TransactionConfirmedGlobalEvent")]
		public string GenerateTransactionConfirmedGlobalEvent()
		{
			return ModalEventCode(sb => AppendModalCases(sb, variable => variable.AppendModalConfirmedCode(sb)));
		}

		private string ModalEventCode(Action<StringBuilder> append)
		{
			if (!ContainsSELDAZOControlWithAddItem())
				return null;
			StringBuilder sb = new StringBuilder();
			append(sb);
			return sb.ToString();
		}

		private void AppendModalCases(StringBuilder sb, Action<SDTVariableNode> appendCase)
		{
			sb.AppendLine("Do Case");
			foreach (SDTVariableNode variable in SelectElements<ControlInfoNode>("//ControlInfo").Where(c => c.HasAddItemEnabled()).Select(c => c.Parent).OfType<SDTVariableNode>())
				appendCase(variable);
			sb.AppendLine("EndCase");
		}
	}
}
