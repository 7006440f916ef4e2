/*
 * Designer node that groups layout events and only supplies its own help page identifier.
 */
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	[NodeDefinition("Events", true, "Event", InternalNameVisible = false, InternalNameDescription = "Name")]
	internal class LayoutDefinitionEventsNode : BaseDesignerNode
	{
		public override int GetHelpPageId()
		{
			return 20789;
		}
	}
}
