/*
 * Write-level command that adds a grid from a transaction, using the SelectAttributes wizard with
 * AddAs.Grid. It is shown only for a Grid3 WebFormNode outside a loaded part whose first child
 * node, taken as a ColumnsNode, has a UDMFormRows source type of "Transaction". Execute shows the
 * wizard modally inside a WizardForm.
 */
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Architecture.UI.Framework.Commands;
using Artech.Architecture.Common.Exceptions;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Form;
using Artech.Architecture.UI.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	[CommandSpecs(DisplayName = "@LGridFromTransaction",
					ToolTip = "@TTCommandAddGrid",
					Name = "CommandGridFromTransaction",
					Category = "AddContainers",
					Key = K2BShortcuts.K2Bshortcut_InsertGridFromTransaction)]
	public class CommandAddGridFromTransaction : BaseCommand
	{
		protected override CommandSecurityType SecurityType { get { return CommandSecurityType.Write; } }

		public override CommandStatus GetStatus(Argument arg)
		{
			if (Arguments[0].Value != null)
			{
				WebFormNode node = Arguments[0].Value as WebFormNode;

			    if (node != null && node.IsInLoadedPart == false && node.GridGenerator == GridGenerators_Enum.Grid3)
			    {
			        // The check reads the first child's rows, not node.UDMFormRows as the
			        // attributes-from-transaction command does. It compares with ==, which is
			        // ordinal and case-sensitive, so a source type of "transaction" hides the
			        // command.
			        return ((ColumnsNode)node.Nodes[0]).UDMFormRows.SourceType == "Transaction" ? CommandStatus.Enabled : CommandStatus.Hidden;
			    }
			}
			
			return CommandStatus.Hidden;
		}
		
		public override void Execute()
		{
			try
			{
				WebFormNode node = (WebFormNode) Arguments[0].Value;
                // AddAs.Grid is the only difference from the wizard opened by
                // CommandAddAttributesFromTransaction.
                SelectAttributes wizard = new SelectAttributes(node, AddAs.Grid);
				guiHelper.ExecuteModalWithHelp(UIServices.MainWindow, delegate { return new WizardForm(wizard); }, wizard);
			}
			catch (UserException ex)
			{
				OnUserException(ex);
			}
			catch(System.Exception ex)
			{
				RBServices.UserMessages.ShowError(ex.Message, "");
			}
		}
	}
}
