/*
 * Builds the layout markup for this region control. It opens a table named after the control's
 * resolved name. It then either reuses the inner XML of a matching table already in the current
 * panel layout, or emits one row and cell holding a placeholder text block. Finally it closes the
 * table. The node also reports a fixed help page id.
 */
using Jalnora.SELDAZO.ObjectDesigner.FormDesignerPartDevices;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Text;
using System.Xml;
using LanviRa.Resources;

using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("UserRegion", ControlType_Enum.Region, ControlVisibilityType_Enum.User, "I_UserRegion_{InternalName}", true)]
    [ControlDef("PlaceHolderTextBlock", ControlType_Enum.Region, ControlVisibilityType_Enum.User, "I_PlaceHolderTextBlock_{InternalName}", true)]
    [NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(Icons), InternalNameDescription = "Id", InternalNameVisible = true)]
    public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
    {
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // When no current layout is found this is null, and the placeholder branch is taken.
            XmlNode nPanelRoot = (FormDesignerPart.RootElement as SDForm).GetCurrentLayoutFromXML(layoutRoot);

            StringBuilder sb = new StringBuilder();
            string categoryName = (string)GetControlNameFromId("UserRegion");
            sb.Append(SDLayoutHelper.BeginTable(categoryName, null, null));

            XmlNode nTable = null;
            if (nPanelRoot != null)
            {
                // The match uses the same name that was passed to BeginTable, so an existing table
                // with that controlName supplies the contents.
                nTable = nPanelRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", categoryName));
            }

            if (nTable != null)
            {
                // Only the inner XML is copied, because BeginTable and EndTable already write the
                // outer table element.
                sb.Append(nTable.InnerXml);
            }
            else
            {
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());

                sb.Append(SDLayoutHelper.TextBlock(GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false, Helpers.InvisibleModeEnum.CollapseSpace, false, null));

                sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());
            }
            sb.Append(SDLayoutHelper.EndTable());
            return sb.ToString();
        }

        public override int GetHelpPageId()
        {
            return 19931;
        }
    }
}
