/*
 * Context-menu command that inserts a new MultipleSelectionNode under the selected web form node
 * and then opens the form for that target. It is offered for any WebFormNode outside a loaded part
 * that is not inside a FiltersNode; no grid generator is required.
 */
using System;
using Artech.Architecture.UI.Framework.Commands;
using Artech.Architecture.UI.Framework.Environment;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
    [CommandSpecs(DisplayName = "@LmultipleSelection",
                    ToolTip = "@TTCommandMultipleSelection",
					Name = "CommandMultipleSelection",
					Category = "AddStatic",
                    Image = "LanviRa.Resources.Icons, G_MultipleSelection",
                    CommandType = CommandType.ContextMenu
				 )]
		
	public class CommandAddMultipleSelection : BaseCommand
	{
		protected override CommandSecurityType SecurityType { get { return CommandSecurityType.Write; } }

		public override CommandStatus GetStatus(Argument arg)
		{
			if (Arguments[0].Value != null)
			{
				WebFormNode node = Arguments[0].Value as WebFormNode;
				// The FiltersNode exclusion matches TabNode, which lists MultipleSelectionNode as
				// a child type only when the tab is outside filters.
				if (node != null && (node.IsInLoadedPart == false) && !node.IsInsideParentType<FiltersNode>())
					return CommandStatus.Enabled;
			}
			
			return CommandStatus.Hidden;
		}
		
		public override void Execute()
		{
			try
			{
				MultipleSelectionNode node = new MultipleSelectionNode();
				// The base Add receives the target argument and the new node; the form opened next
				// is for the target argument, not for the new node.
				Add(Arguments[0], node);
				OpenFormHelper.OpenFormForNode(Arguments[0]);
			}	
			catch (Exception ex) { RBServices.UserMessages.ShowError(ex.Message); }
		}
	}
}
