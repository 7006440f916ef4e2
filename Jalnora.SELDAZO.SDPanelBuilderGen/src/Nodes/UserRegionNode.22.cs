/*
 * Builds the layout markup for a user region on a form. It opens a table named after the region's
 * control, then fills it with the table content saved for that name in the form's current layout
 * XML. When no saved table is found, it writes one row and cell holding a placeholder text block
 * instead. The node also reports a fixed help page id.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Common.Framework;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common;
using Jalnora.Architecture.UI.Framework.Designers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Id", InternalNameVisible = true)]
    [ControlDef("UserRegion", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.TextBlock, "I_UserRegion_{InternalName}", true)]
    [ControlDef("PlaceHolderTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.TextBlock, "I_PlaceHolderTextBlock_{InternalName}", true)]
    public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
    {
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            SDForm form = this.FormDesignerPart.RootElement as SDForm;
            XmlNode region = form.GetCurrentLayoutFromXML(layoutRoot);

            StringBuilder result = new StringBuilder();

            string regionName = (string)GetControlNameFromId("UserRegion");
            result.Append(SDLayoutHelper.BeginTable(regionName, null, null));

            XmlNode regionUI = (region != null) ? region.SelectSingleNode(String.Format(@".//table[@controlName=""{0}""]", regionName)) : null;
            if (regionUI != null)
            {
                // Only the inner XML is copied, because the outer table element is already written
                // by BeginTable and closed by EndTable.
                result.Append(regionUI.InnerXml);
            }
            else
            {
                result.Append(SDLayoutHelper.BeginTableRow());
                result.Append(SDLayoutHelper.BeginTableCell());

                result.Append(SDLayoutHelper.TextBlock(GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false, null));

                result.Append(SDLayoutHelper.EndTableCell());
                result.Append(SDLayoutHelper.EndTableRow());
            }
            // The table is closed on both branches.
            result.Append(SDLayoutHelper.EndTable());

            return result.ToString();
        }

        public override int GetHelpPageId()
        {
            return 19931;
        }
    }
}
