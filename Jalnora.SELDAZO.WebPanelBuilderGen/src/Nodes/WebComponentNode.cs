// Its callers are the child lists of TabNode, GroupNode, LineSeparatorNode, FreeStyleSectionNode, ColumnNode, AttributesNode (typeof(WebComponentNode)) and NodeNames.WebComponentNode; it follows EmbeddedPageNode and the SD panel's ComponentNode.
using System;
using System.Collections.Generic;

using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Web component placeholder: a control, named after the node, into which a web component is
	/// loaded at runtime.
	/// </summary>
	[ControlDef(WebComponentNode.ControlsId.WebComponent, ControlType_Enum.Control, ControlVisibilityType_Enum.DesignAndRenderAndRuntime, "{InternalName}", false)]
	[NodeDefinition(NodeNames.WebComponentNode, false, "WebComponentControl", InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public class WebComponentNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator
	{
		internal static class ControlsId
		{
			public const string WebComponent = "WebComponent";
		}

		public WebComponentNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		public override string InternalCaption
		{
			get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Format("<gxWebComponent ControlName=\"{0}\" />", GetControlNameFromId(ControlsId.WebComponent));
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// The component object is chosen in the events (&Component.Object = X.Create()), so the
			// layout control names none.
			return WebLayoutHelper.WebComponent(GetControlNameFromId(ControlsId.WebComponent), null);
		}
	}
}
