/*
 * Context-menu command that adds a grid from an SDT variable. It is enabled for any VariableNode
 * outside a loaded part. It runs SelectAttributesForSDTDataProvider with AddAs.Grid, the same
 * wizard that CommandAddAttributesFromSDT uses without that option, shown modally in a WizardForm.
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
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	[CommandSpecs(DisplayName = "@LSDTGrid",
					ToolTip = "@TTCommandAddGrid",
					Name = "CommandSDTGrid",
					Category = "AddNls",
					CommandType = CommandType.ContextMenu)]
	public class CommandAddGridFromSDT : BaseCommand
	{
		protected override CommandSecurityType SecurityType { get { return CommandSecurityType.Write; } }

		public override CommandStatus GetStatus(Argument arg)
		{
			VariableNode node = Arguments[0].Value as VariableNode;

			// There is no grid generator check here, unlike the grid commands that target a
			// WebFormNode.
			if (node != null && !node.IsInLoadedPart)
				return CommandStatus.Enabled;

			return CommandStatus.Hidden;
		}
		
		public override void Execute()
		{
			try
			{
				VariableNode node = (VariableNode) Arguments[0].Value;
				// AddAs.Grid asks the wizard for a grid rather than the default it uses when the
				// option is omitted.
				SelectAttributesForSDTDataProvider wizard = new SelectAttributesForSDTDataProvider(node, AddAs.Grid);
				guiHelper.ExecuteModalWithHelp(UIServices.MainWindow, delegate { return new WizardForm(wizard); }, wizard);
			}
			catch (UserException ex)
			{
				// UserException goes to the base handler; everything else becomes a plain error
				// message.
				OnUserException(ex);
			}
			catch(System.Exception ex)
			{
				RBServices.UserMessages.ShowError(ex.Message, "");
			}
		}
	}
}
