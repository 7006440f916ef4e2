/*
 * Designer-node command that opens the dynamic layout object referenced by a layout content node
 * or a selection summary node. Exec picks the reference by checking the node's type. Query enables
 * the command for every node, so Exec does nothing on any other node type or when the reference is
 * null.
 */
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using System.Drawing;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	public class CommandOpenLayout : IBaseDesignerNodeCommand
	{
		public Image Image { get { return LanviRa.Resources.UI.Icons.WebDynamicLayout.ToBitmap(); } }

		public string Text { get { return "Open Dynamic Layout"; } }

		public string Category { get { return string.Empty; } }

		public void Exec(BaseDesignerNode node, CommandData cmdData)
		{
			KBObjectReference layout = null;
			if (node is LayoutContentNode)
			{
				layout = ((LayoutContentNode)node).DynamicLayout;
			}
			else if (node is SelectionSummaryNode)
			{
				layout = ((SelectionSummaryNode)node).DynamicLayout;
			}
			if (layout != null)
			{
				// The reference is resolved against node.FormDesignerPart.Model, not against
				// node.Model as the other open commands do.
				UIServices.DocumentManager.OpenDocument(layout.GetKBObject(node.FormDesignerPart.Model), new OpenDocumentOptions());
			}
		}

		public void Query(BaseDesignerNode node, CommandData cmdData, ref CommandStatus status)
		{
			status.Enable(true);
		}
	}
}
