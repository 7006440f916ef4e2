/*
 * Defines the container node grouping the components of a layout definition. Its ChildDefinition
 * attributes declare the node types it may hold: variable, action, textblock, image, attributes
 * and actions definition nodes. Beyond the base designer node it adds only a help page id.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	[ChildDefinition(typeof(LayoutDefinitionVariableNode), true, true)]
	[ChildDefinition(typeof(LayoutDefinitionActionNode), true, true)]
	[ChildDefinition(typeof(LayoutDefinitionTextblockNode), true, true)]
	[ChildDefinition(typeof(LayoutDefinitionImageNode), true, true)]
	[ChildDefinition(typeof(LayoutDefinitionAttributesNode), true, true)]
	[ChildDefinition(typeof(LayoutDefinitionActionsNode), true, true)]
	[NodeDefinition(NodeNames.LayoutDefinitionUIElementsNode, false, "Layout", InternalNameVisible = false, Description = "Components")]
	public class LayoutDefinitionUIElementsNode : BaseDesignerNode
	{
		public LayoutDefinitionUIElementsNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		public override int GetHelpPageId()
		{
			return 20788;
		}
	}
}
