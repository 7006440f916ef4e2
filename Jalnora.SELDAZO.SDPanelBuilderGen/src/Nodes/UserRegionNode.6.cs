/*
 * Builds the layout text for a user region node. It opens a table named after the region's
 * control, then looks in the form's current stored layout for a table with the same controlName.
 * If one is found, its inner content is reused; otherwise a single row and cell holding a
 * placeholder text block is written. The table is then closed and the text is returned.
 */
using System.Xml;
using System.Text;
using System.ComponentModel.Design;

using LanviRa.Resources;
using LanviRa.Utils;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Devices;
using Jalnora.SELDAZO.Common.Devices.TypeDescriptorComponents;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.Common.Visualizer;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("PlaceHolderTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.VisibleRuntimeAndDesigntime, "I_PlaceHolderTextBlock_{InternalName}", true)]
    [ControlDef("UserRegion", ControlType_Enum.Label, ControlVisibilityType_Enum.VisibleRuntimeAndDesigntime, "I_UserRegion_{InternalName}", true)]
    [NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Id")]
    public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
    {
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The result may be null, which is checked below, so in that case the placeholder
            // branch is taken.
            System.Xml.XmlNode XmlNode = (((SDForm)this.FormDesignerPart.RootElement).GetCurrentLayoutFromXML(layoutRoot));            
            StringBuilder layout = new StringBuilder();
            string userRegionName = (string)GetControlNameFromId("UserRegion");
            layout.Append(SDLayoutHelper.BeginTable(userRegionName, null, null));

            XmlNode userRegionNode = null;
            if (XmlNode != null)
            {
                // The descendant search returns the first table at any depth whose controlName
                // matches, not just a direct child.
                userRegionNode = XmlNode.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", userRegionName));
            }

            if (userRegionNode != null)
            {
                // Only the inner XML is copied, because the table begun above already supplies the
                // outer element and a second one would nest tables.
                layout.Append(userRegionNode.InnerXml);
            } else
            {
                // Fallback content: exactly one row and cell, so the table is never left empty.
                layout.Append(SDLayoutHelper.BeginTableRow());
                layout.Append(SDLayoutHelper.BeginTableCell());
                layout.Append(SDLayoutHelper.TextBlock(GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false, null));
                layout.Append(SDLayoutHelper.EndTableCell());
                layout.Append(SDLayoutHelper.EndTableRow());
            }
 
            // Closes the table in both branches, pairing with BeginTable above.
            layout.Append(SDLayoutHelper.EndTable());

            return layout.ToString();
        }

        public override int GetHelpPageId()
        {
            return 19931;
        }
    }
}
