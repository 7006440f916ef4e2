/*
 * Offers a write-level command that opens the data-provider attribute selection wizard for a web
 * form node. GetStatus shows it only for a WebFormNode outside a loaded part whose grid generator
 * is Grid3. Execute then builds SelectAttributesForDataProvider for that same node and shows it
 * modally inside a WizardForm.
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
	/// Reached through a keyboard shortcut key rather than being declared as a context-menu
	/// command.
	/// </summary>
	[CommandSpecs(DisplayName = "@LAttributesFrom",
					ToolTip = "@TTCommandAddAttributesFrom",
					Name = "CommandAttributesFrom",
					Category = "AddNls",
					Key = K2BShortcuts.K2Bshortcut_InsertAttributesFromDataProvider)]
	public class CommandAddAttributesFromDataProvider : BaseCommand
	{
		protected override CommandSecurityType SecurityType { get { return CommandSecurityType.Write; } }

		public override CommandStatus GetStatus(Argument arg)
		{				
			// The as-cast yields null for any other argument type, and that case falls through to
			// Hidden.
			WebFormNode node = Arguments[0].Value as WebFormNode;
			if (node != null && !node.IsInLoadedPart && node.GridGenerator == GridGenerators_Enum.Grid3)
				return CommandStatus.Enabled;
			
			return CommandStatus.Hidden;
		}
		
		public override void Execute()
		{
			try
			{
				// A direct cast: an argument that is not a WebFormNode throws
				// InvalidCastException, which the general catch below shows as an error.
				WebFormNode node = (WebFormNode) Arguments[0].Value;
                SelectAttributesForDataProvider wizard = new SelectAttributesForDataProvider(node);
				guiHelper.ExecuteModalWithHelp(UIServices.MainWindow, delegate { return new WizardForm(wizard); }, wizard);
			}
			catch (UserException ex)
			{
				// UserException goes to the base handler; any other exception only shows its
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
