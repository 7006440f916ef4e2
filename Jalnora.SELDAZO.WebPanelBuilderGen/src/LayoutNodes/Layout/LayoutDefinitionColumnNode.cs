/*
 * Declares the designer node for a layout column; it adds no members to the variable-slot node it
 * inherits and may contain variable slots and rows.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Layout
{
	[NodeDefinition("LayoutDefinitionColumnNode", false, "LanviRa.Resources.Icons, Layout_Column", typeof(LanviRa.Resources.Icons), CaptionProperties = "InternalName", ImageProperties = "AttributeBased:Optional", InternalNameVisible = true)]
    [ChildNode("LayoutDefinitionVariableNode")]
    [ChildNode("LayoutDefinitionRowNode")]

    internal class LayoutDefinitionColumnNode : LayoutDefinitionVariableNode
    {
    }
}
