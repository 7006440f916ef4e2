/*
 * Produces the layout markup for a user region control. It opens a table named after the region's
 * control, then either reuses the content of a matching table from the current saved layout or,
 * when there is none, fills the table with one row and cell holding a placeholder text block.
 */
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinitionAttribute("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(Icons), InternalNameDescription = "Id", InternalNameVisible = true)]
    [ControlDef("UserRegion", ControlType_Enum.Container, ControlVisibilityType_Enum.Administrable, "I_UserRegion_{InternalName}", true)]
    [ControlDef("PlaceHolderTextBlock", ControlType_Enum.Container, ControlVisibilityType_Enum.Administrable, "I_PlaceHolderTextBlock_{InternalName}", true)]
    public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
    {
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode node;
            StringBuilder builder;
            string contents;
            XmlNode xmlNode = null;
            node = (this.FormDesignerPart.RootElement as SDForm).GetCurrentLayoutFromXML(layoutRoot);
            builder = new StringBuilder();
            contents = this.GetControlNameFromId("UserRegion");
            builder.Append(SDLayoutHelper.BeginTable(contents, null, null));
            if (node != null)
            {
                // The XPath searches all descendants of the current layout for a table whose
                // controlName equals the region's control name; only the first match is used.
                xmlNode = node.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", contents));
            }
            if (xmlNode != null)
            {
                // InnerXml takes only the matched table's children, so the table opened above
                // wraps them without nesting a second table element.
                builder.Append(xmlNode.InnerXml);
            }
            else
            {
                // Reached when there is no current layout or no matching table, so a new region
                // always shows placeholder content.
                builder.Append(SDLayoutHelper.BeginTableRow());
                builder.Append(SDLayoutHelper.BeginTableCell());
                builder.Append(SDLayoutHelper.TextBlock(this.GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false, null));
                builder.Append(SDLayoutHelper.EndTableCell());
                builder.Append(SDLayoutHelper.EndTableRow());
            }
            builder.Append(SDLayoutHelper.EndTable());
            return builder.ToString();
        }

        public override int GetHelpPageId()
        {
            return 19931;
        }
    }
}
