/*
 * Context-menu command that runs the SDT data-provider attribute selection wizard for a variable
 * node. It is enabled for any VariableNode that is not in a loaded part, with no grid generator
 * check. Execute wraps the wizard built from that node in a WizardForm shown modally.
 */
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Architecture.UI.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	/// <summary>
	/// Appears through CommandType.ContextMenu instead of a shortcut key.
	/// </summary>
	[CommandSpecs(DisplayName = "@LAttributesFrom",
					ToolTip = "@TTCommandAddAttributesFrom",
					Name = "CommandAttributesFrom",
					Category = "AddNls",
					CommandType = CommandType.ContextMenu)]
	public class CommandAddAttributesFromSDT : BaseCommand
	{
		protected override CommandSecurityType SecurityType { get { return CommandSecurityType.Write; } }

		public override CommandStatus GetStatus(Argument arg)
		{
			VariableNode node = Arguments[0].Value as VariableNode;

			if (node != null && !node.IsInLoadedPart)
				return CommandStatus.Enabled;

			return CommandStatus.Hidden;
		}
		
		public override void Execute()
		{
			try
			{
				VariableNode node = (VariableNode) Arguments[0].Value;
                // Built without an AddAs argument, while CommandAddGridFromSDT passes AddAs.Grid
                // to this same wizard type.
                SelectAttributesForSDTDataProvider wizard = new SelectAttributesForSDTDataProvider(node);
				guiHelper.ExecuteModalWithHelp(UIServices.MainWindow, delegate { return new WizardForm(wizard); }, wizard);
			}
			catch (UserException ex)
			{
				OnUserException(ex);
			}
			catch(System.Exception ex)
			{
				// Exceptions other than UserException show only their message, with an empty
				// second argument.
				RBServices.UserMessages.ShowError(ex.Message, "");
			}
		}
	}
}
