/*
 * Declares a designer layout node for components that adds nothing to its base class except
 * overriding the help page id with a fixed value.
 */
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	[NodeDefinition("LayoutDefinitionUIElementsNode", false, "Layout", InternalNameVisible = false, Description = "Components")]
	public class LayoutDefinitionUIElementsNode : BaseDesignerNode
	{
        public override int GetHelpPageId()
        {
            return 20788;
        }
	}
}
