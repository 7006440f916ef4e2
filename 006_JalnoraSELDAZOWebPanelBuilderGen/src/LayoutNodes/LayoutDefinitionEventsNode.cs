using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Events;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	/// <summary>
	/// Container node for event nodes. It adds nothing beyond its own help page id.
	/// </summary>
	[NodeDefinition("LayoutDefinitionEvents", true, "Event", InternalNameVisible = false, InternalNameDescription ="Name", Description = "Events")]
	public class LayoutDefinitionEventsNode : BaseDesignerNode
	{
		public override int GetHelpPageId()
		{
			return 20789;
		}
    }
}
