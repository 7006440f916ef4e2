/*
 * Data provider attribute command offered while the wizard node has no AttributesNode child; other
 * node types throw on the cast.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
	internal class CommandAddWizardAttributesFromDataProvider : CommandAddAttributesFromDataProvider
	{
		public override bool IsAvailableForNode(BaseDesignerNode node)
		{
			return ((WizardMainNode)node).GetChildByType<AttributesNode>() == null;
		}
	}
}
