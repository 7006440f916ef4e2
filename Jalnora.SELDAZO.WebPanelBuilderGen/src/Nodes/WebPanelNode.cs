// Its callers are CommandView (ShowInView, opening the node's form), WebPanelNodesHelper (GetUserControlAsset, IsInterfaceExport: the root as WebPanelNode) and WebFormNode.Design (InternalName of the first such child).
using System;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Node standing for a web panel, named by its InternalName. ShowInView names the view in
	/// which the view command is offered for it.
	/// </summary>
	[NodeDefinition("WebPanel", false, "WebPanel", InternalNameVisible = true, CaptionProperties = "InternalName")]
	public class WebPanelNode : BaseDesignerNode
	{
		public WebPanelNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		public override string InternalCaption
		{
			get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
		}

		[NodePropertyDefinition]
		public string ShowInView
		{
			get { return GetPropertyValue<string>("ShowInView"); }
			set { SetPropertyValue("ShowInView", value); }
		}
	}
}
