/*
 * Transaction grid command offered only on a node without children.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
	internal class CommandAddMultipleSelectionGridFromTransaction : CommandAddGridFromTransaction
	{
		public override bool IsAvailableForNode(BaseDesignerNode node)
		{
			return !node.Children.Any();
		}
	}
}
