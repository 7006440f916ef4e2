/*
 * Builds the layout markup for a user region as a table named after the region's control. If the
 * current layout already has a table with that name, its contents are reproduced; if not, the
 * table holds one hidden placeholder text block. The IDs passed to GetControlNameFromId match the
 * two control definitions declared on the class.
 */
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(Icons), InternalNameDescription = "Id", InternalNameVisible = true)]
    [ControlDef("UserRegion", ControlType_Enum.SD_Panel, ControlVisibilityType_Enum.FormLayout, "I_UserRegion_{InternalName}", true)]
    [ControlDef("PlaceHolderTextBlock", ControlType_Enum.SD_Panel, ControlVisibilityType_Enum.FormLayout, "I_PlaceHolderTextBlock_{InternalName}", true)]
    public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
    {
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Replicate the existing layout of the section, if any.
            StringBuilder result = new StringBuilder();

            string name = (string)GetControlNameFromId("UserRegion");

            result.Append(SDLayoutHelper.BeginTable(name));
            XmlNode layoutFromGrid = (FormDesignerPart.RootElement as SDForm).GetCurrentLayoutFromXML(layoutRoot);

            // The XPath matches a table at any depth whose controlName equals the region's name;
            // with no current layout the search is skipped and the placeholder is used.
            XmlNode clone = layoutFromGrid != null ? layoutFromGrid.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", name)) : null;
            if (clone != null)
            {
                // Only the inner XML is copied, because the enclosing table tags come from
                // BeginTable and EndTable.
                result.Append(clone.InnerXml);
            }
            else
            {
                result.Append(SDLayoutHelper.BeginTableRow());
                result.Append(SDLayoutHelper.BeginTableCell());
                // The placeholder is hidden with its space collapsed and disabled, so it takes no
                // room until it is replaced.
                result.Append(SDLayoutHelper.TextBlock((string)GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", visible: false, invisibleMode: InvisibleModeEnum.CollapseSpace, enabled: false, descr: null));
                result.Append(SDLayoutHelper.EndTableCell());
                result.Append(SDLayoutHelper.EndTableRow());
            }

            result.Append(SDLayoutHelper.EndTable());

            return result.ToString();
        }

        public override int GetHelpPageId()
        {
            return 19931;
        }
    }
}
