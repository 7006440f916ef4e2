/*
 * Builds the layout markup for a user-region node as a table named after the node's control. If
 * the form's current layout XML already holds a table with that control name, its content is
 * reused. Otherwise a one-cell table holding a placeholder text block is written.
 */
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System.Windows.Forms;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition(NodeTypes.UserRegion, false, "LanviRa.Resources.Icons, UserRegion",
        typeof(LanviRa.Resources.Icons),
        InternalNameDescription = "Id", InternalNameVisible = true)]
    [ControlDef(NodeTypes.UserRegion, ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DefaultVisibility,
            "I_UserRegion_{InternalName}", true)]
    [ControlDef(NodeTypes.PlaceHolderTextBlock, ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DefaultVisibility,
            "I_PlaceHolderTextBlock_{InternalName}", true)]
    public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
    {
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder output = new StringBuilder();
            string sectionControlName = GetControlNameFromId(NodeTypes.UserRegion);
            output.Append(SDLayoutHelper.BeginTable(sectionControlName));
            // If no current layout is found for this root, sectionNode stays null and the
            // placeholder branch runs.
            XmlNode sectionTableNode = (this.FormDesignerPart.RootElement as SDForm).GetCurrentLayoutFromXML(layoutRoot);
            // Searches descendants at any depth and takes only the first table whose controlName
            // attribute matches.
            XmlNode sectionNode = sectionTableNode != null ? sectionTableNode.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", sectionControlName)) : null;
            if (sectionNode != null)
            {
                // Only the inner markup is copied, because the enclosing table is written by
                // BeginTable and EndTable around it.
                output.Append(sectionNode.InnerXml);
            }
            else
            {
                output.Append(SDLayoutHelper.BeginTableRow());
                output.Append(SDLayoutHelper.BeginTableCell());

                output.Append(SDLayoutHelper.TextBlock(GetControlNameFromId(NodeTypes.PlaceHolderTextBlock), "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false, null));

                output.Append(SDLayoutHelper.EndTableCell());
                output.Append(SDLayoutHelper.EndTableRow());
            }
            // Closes the table opened before the branch, whichever branch ran.
            output.Append(SDLayoutHelper.EndTable());
            return output.ToString();
        }
        public override int GetHelpPageId()
        {
            return 19931;
        }
    }
}
