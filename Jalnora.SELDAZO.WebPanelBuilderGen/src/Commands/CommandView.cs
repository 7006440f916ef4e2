/*
 * Read-level command that opens the form for a web panel node. GetStatus enables it when the
 * command's ShowInView value matches the node's ShowInView ignoring case, and Execute passes the
 * node to OpenFormHelper.
 */
using System;
using Artech.Architecture.UI.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Forms;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework;
using LanviRa.Utils;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	[CommandSpecs (	DisplayName = "@LView", 
					Key =  K2BShortcuts.K2Bshortcut_GoToView,	
					Category = "View", 
					Image = "LanviRa.Resources.Icons, G_ExecutableView", 
					CustomSorted = K2BSortedCommands.ViewCommandSortCode
				 )]
		
	public class CommandView : BaseCommandWin
	{		
		/// <summary>
		/// Read rather than Write, unlike the add commands in this folder.
		/// </summary>
		protected override CommandSecurityType SecurityType { get { return CommandSecurityType.Read; } }

		public override CommandStatus GetStatus(Argument arg)
		{
			if (Arguments[0].Value != null)
			{
				WebPanelNode m_node = (WebPanelNode) Arguments[0].Value;
            	// The comparison is OrdinalIgnoreCase, so values that differ only in letter case
            	// still enable the command.
            	return ShowInView.Equals(m_node.ShowInView, StringComparison.OrdinalIgnoreCase) ? CommandStatus.Enabled : CommandStatus.Hidden;
			}	
			
			return CommandStatus.Hidden;
		}
		
		public override void Execute()
		{
			try
			{
                // Unlike GetStatus, this uses an as-cast, so another argument type reaches
                // OpenFormForNode as null.
                WebPanelNode node = Arguments[0].Value as WebPanelNode;
                OpenFormHelper.OpenFormForNode(node);
			}	
			catch (Exception e) { RBServices.UserMessages.ShowError(e.Message); }
		}
	}
}
