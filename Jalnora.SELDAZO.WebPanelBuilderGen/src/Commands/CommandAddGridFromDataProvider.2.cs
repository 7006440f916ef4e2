/*
 * Write-level command in the AddContainers category that adds a grid fed by a data provider. It
 * reuses SelectAttributesForDataProvider, the wizard behind the attributes-from-data-provider
 * command, but constructs it with AddAs.Grid. Visibility matches that command: a WebFormNode
 * outside a loaded part that uses the Grid3 grid generator. Execute shows the wizard modally and
 * reports failures through the user message service.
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
	[CommandSpecs(DisplayName = "@LGridFromDataProvider",
					ToolTip = "@TTCommandAddGrid",
					Name = "CommandGridFromDataProvider",
					Category = "AddContainers",
					Key = K2BShortcuts.K2Bshortcut_InsertGridFromDataProvider)]
	public class CommandAddGridFromDataProvider : BaseCommand
	{
		protected override CommandSecurityType SecurityType { get { return CommandSecurityType.Write; } }

		public override CommandStatus GetStatus(Argument arg)
		{			
			WebFormNode node = Arguments[0].Value as WebFormNode;
			// All three conditions must hold; a null or non-WebFormNode argument, a node in a
			// loaded part, or any other grid generator leaves the command hidden.
			if (node != null && !node.IsInLoadedPart && node.GridGenerator == GridGenerators_Enum.Grid3)
				return CommandStatus.Enabled;
			
			return CommandStatus.Hidden;
		}
		
		public override void Execute()
		{
			try
			{				
				WebFormNode node = (WebFormNode) Arguments[0].Value;
                // AddAs.Grid is what sets this apart from CommandAddAttributesFromDataProvider,
                // which calls the one-argument constructor.
                SelectAttributesForDataProvider wizard = new SelectAttributesForDataProvider(node, AddAs.Grid);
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
