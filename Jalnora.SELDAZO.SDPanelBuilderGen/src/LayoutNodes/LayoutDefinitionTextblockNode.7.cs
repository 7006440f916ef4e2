/*
 * Defines a designer node for a text block slot in a layout definition. It exposes an XPath that
 * finds its textblock element by resolved control name. When layout content is generated, it
 * appends a table cell holding a placeholder text block only if the container is null or holds no
 * match. TextBlockNode looks this node up by internal name to reuse that XPath and control name.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System.Xml;
using Artech.Common.Properties;
using System.Text;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
    [NodeDefinition("Textblock", false, "LanviRa.Resources.Icons, Textblock", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef("Textblock", ControlType_Enum.TableCell, ControlVisibilityType_Enum.Visible, "Textblock_{InternalName}", true)]
    class LayoutDefinitionTextblockNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
    {
        public override string InternalCaption
        {
            get { return InternalName; }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        public string TextblockXpathSearchExpression
        {
            get
            {
                // For a resolved name X this yields .//textblock[@controlName="X"], which matches
                // at any depth below the searched node.
                return String.Format(".//textblock[@controlName=\"{0}\"]", GetControlNameFromId("Textblock"));
            }
        }

        public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
        {
            if (contentContainer == null || contentContainer.SelectSingleNode(this.TextblockXpathSearchExpression) == null)
            {
                sb.Append(SDLayoutHelper.BeginTableCell());
                // The placeholder's caption is the node's internal name, so the slot shows its own
                // name until TextBlockNode.ApplyTransformation rewrites the caption.
                sb.Append(SDLayoutHelper.TextBlock(this.GetControlNameFromId("Textblock"), this.InternalName));
                sb.Append(SDLayoutHelper.EndTableCell());
            }
        }

        public override int GetHelpPageId() { return 20795; }
    }
}
