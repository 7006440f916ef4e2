/*
 * Declares the designer node for a layout row; it adds no members to the variable-slot node it
 * inherits and may contain variable slots and columns.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Layout
{
	[NodeDefinition("LayoutDefinitionRowNode", false, "LanviRa.Resources.Icons, Layout_Row", typeof(LanviRa.Resources.Icons), CaptionProperties = "InternalName", ImageProperties = "AttributeBased:Optional", InternalNameVisible = true)]
    [ChildNode("LayoutDefinitionVariableNode")]
    [ChildNode("LayoutDefinitionColumnNode")]

    class LayoutDefinitionRowNode : LayoutDefinitionVariableNode
    {
    }
}
