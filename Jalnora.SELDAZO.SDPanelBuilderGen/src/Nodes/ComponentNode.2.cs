/*
 * Designer node for a component control, whose control name is derived from its InternalName. When
 * InternalName is empty, the displayed caption falls back to the base caption. The layout is
 * produced by SDLayoutHelper from the control name that the "Component" id resolves to.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

	using System.ComponentModel;
	using System.Xml;

	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;

	[NodeDefinition("Component", false, "WebComponentControl", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("Component", default(ControlType_Enum), ControlVisibilityType_Enum.Always, "{InternalName}", false)]
	public class ComponentNode : BaseDesignerNode, ISDLayoutGenerator
	{
		public override string InternalCaption
		{
			get { return !string.IsNullOrEmpty(this.InternalName) ? this.InternalName : base.InternalCaption; }
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The layout size and the XML root are not used; only the resolved control name
			// matters.
			return SDLayoutHelper.Component(this.GetControlNameFromId("Component"));
		}

		public override int GetHelpPageId()
		{
			return 19926;
		}
	}
}
