/*
 * Represents a text block in the web panel layout designer. The node's generated control name is
 * used in XPath searches of both the abstract layout and the HTML forms. When neither contains
 * that control, the node appends a table cell with a text block captioned by InternalName.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    using System.Text;
    using System.Xml;
    using System.Linq;
    using System.Collections.Generic;

    using Jalnora.Common.Properties;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;

    [ControlDef("Textblock", ControlType_Enum.Textblock, ControlVisibilityType_Enum.VisibleByDefault, "Textblock_{InternalName}", true)]
    [NodeDefinition("Textblock", false, "LanviRa.Resources.Icons, Textblock", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    public class LayoutDefinitionTextblockNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
    {
        public override string InternalCaption => InternalName;

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property is reported visible, whatever its name or property bag.
            return true;
        }

        /// <summary>
        /// The search matches textblock elements at any depth below the context node whose
        /// controlName attribute equals the generated control name.
        /// </summary>
        public string TextblockXpathSearchExpression => ".//textblock[@controlName=\"" + GetControlNameFromId("Textblock") + "\"]";
        /// <summary>
        /// In HTML forms the same control is matched on gxTextBlock elements by id rather than by
        /// controlName.
        /// </summary>
        public string TextblockHTMLXpathSearchExpression => ".//gxTextBlock[@id=\"" + GetControlNameFromId("Textblock") + "\"]";
        public bool Optional => false;

        public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer, List<XmlNode> htmlForms)
        {
            // Only absent controls are emitted, so a text block already placed in either layout is
            // not duplicated.
            if (!LayoutElementExists(contentContainer, htmlForms)) 
            { 
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("Textblock"), null, InternalName));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
        }



        private bool LayoutElementExists(XmlNode contentContainer, List<XmlNode> htmlForms)
        {
            bool found = false; 
            // A null container yields false without reading htmlForms, so the text block is then
            // always emitted.
            if (contentContainer != null)
            {
                // The abstract layout is checked first, and the HTML forms are searched only when
                // it has no match.
                found = contentContainer.SelectSingleNode(TextblockXpathSearchExpression) != null ||
                        htmlForms.Any(hf => (hf.SelectSingleNode(TextblockHTMLXpathSearchExpression) != null))
                ;
            }
            return found;
        }

        public override int GetHelpPageId()
        {
            return 20795;
        }
    }
}
