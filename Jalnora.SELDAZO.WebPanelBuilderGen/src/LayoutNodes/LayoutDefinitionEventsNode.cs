using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	/// <summary>
	/// Container node for event nodes. It adds nothing beyond its own help page id.
	/// </summary>
	[NodeDefinition("LayoutDefinitionEvents", true, "Event", InternalNameVisible = false, InternalNameDescription ="Name", Description = "Events")]
	public class LayoutDefinitionEventsNode : BaseDesignerNode
	{
		// The designer creates nodes through this constructor (parent and designer part), as for the SD panel's layout nodes.
		public LayoutDefinitionEventsNode(BaseDesignerNode parent, Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		public override int GetHelpPageId()
		{
			return 20789;
		}
    }
}
