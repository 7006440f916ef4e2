/*
 * Designer node that groups layout events under the "Events" definition and adds only its own help
 * page identifier.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;

	[NodeDefinition("Events", true, "Event", InternalNameVisible = false, InternalNameDescription = "Name"),
	]
	internal class LayoutDefinitionEventsNode : BaseDesignerNode
	{
		public override int GetHelpPageId()
		{
			return 20789;
		}
	}
}
