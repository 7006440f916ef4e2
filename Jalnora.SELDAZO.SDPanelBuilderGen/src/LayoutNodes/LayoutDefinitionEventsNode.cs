/*
 * Container designer node for event nodes: its ChildDefinition attribute names
 * LayoutDefinitionEventNode as the child type, and its only behavior of its own is a fixed help
 * page id.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	[NodeDefinition("Events", true, "Event", InternalNameVisible = false, InternalNameDescription = "Name")]
	[ChildDefinition(typeof(LayoutDefinitionEventNode), true, true)]
	class LayoutDefinitionEventsNode : BaseDesignerNode
	{

		public LayoutDefinitionEventsNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		public override int GetHelpPageId()
		{
			return 20789;
		}

	}
}
