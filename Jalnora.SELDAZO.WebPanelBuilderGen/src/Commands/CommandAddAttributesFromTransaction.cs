/*
 * Write-level command that opens the SelectAttributes wizard for a web form node. Besides the
 * Grid3 and not-loaded-part checks, GetStatus asks the format resolver for the node's UDMFormRows
 * source type whether the rows' Source contains a variable, and enables the command only then.
 * Execute builds the wizard from the node and shows it modally in a WizardForm.
 */
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Architecture.UI.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	[CommandSpecs(DisplayName = "@LAttributesFrom",
					ToolTip = "@TTCommandAddAttributesFrom",
					Name = "CommandAttributesFrom",
					Category = "AddNls",
					Key = K2BShortcuts.K2Bshortcut_InsertAttributesFromTransaction)]
	public class CommandAddAttributesFromTransaction : BaseCommand
	{
		protected override CommandSecurityType SecurityType { get { return CommandSecurityType.Write; } }

		public override CommandStatus GetStatus(Argument arg)
		{		
			if (Arguments[0].Value != null)
			{
				WebFormNode node = Arguments[0].Value as WebFormNode;

			    // Both the resolver lookup and the ContainsVariable call read node.UDMFormRows, so
			    // a false result hides the command even when the other conditions hold.
			    if (node != null && node.IsInLoadedPart == false && node.GridGenerator == GridGenerators_Enum.Grid3)
			        return UDMHelper.FormatResolver(node.UDMFormRows.SourceType).ContainsVariable(node.UDMFormRows.Source, node.UDMFormRows) ? CommandStatus.Enabled : CommandStatus.Hidden;
			}
			
			return CommandStatus.Hidden;
		}
		
		public override void Execute()
		{
			try
			{
				WebFormNode node = (WebFormNode) Arguments[0].Value;
                // No AddAs argument here; CommandAddGridFromTransaction passes AddAs.Grid to the
                // same wizard.
                SelectAttributes wizard = new SelectAttributes(node);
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
