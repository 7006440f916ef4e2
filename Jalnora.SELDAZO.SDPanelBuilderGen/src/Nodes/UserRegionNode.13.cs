/*
 * Builds the layout markup for a user region control. It opens a table named after the region's
 * control, then fills it from the current form layout or with a placeholder. A matching table's
 * inner XML is copied when one exists; otherwise a single-cell placeholder text block is written.
 * The table is closed before the string is returned.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System.Xml;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("UserRegion", ControlType_Enum.Container, ControlVisibilityType_Enum.AlwaysVisible, "I_UserRegion_{InternalName}", ExposeActions = true)]
    [ControlDef("PlaceHolderTextBlock", ControlType_Enum.Container, ControlVisibilityType_Enum.AlwaysVisible, "I_PlaceHolderTextBlock_{InternalName}", ExposeActions = true)]
    [NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(Icons), InternalNameDescription = "Id", InternalNameVisible = true)]
    public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
    {

        #region LayoutMethods

        public override int GetHelpPageId()
        {
            return 19931;
        }

        public String GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Picks the current layout out of layoutRoot; a null result skips the saved-content
            // lookup below.
            XmlNode xmlNode = (this.FormDesignerPart.RootElement as SDForm).GetCurrentLayoutFromXML(layoutRoot);

            StringBuilder layout = new StringBuilder();

            String controlName = (String)GetControlNameFromId("UserRegion");
            layout.Append(SDLayoutHelper.BeginTable(controlName, null, null));

            XmlNode n;
            // Searches all descendants for a table whose controlName attribute equals this
            // region's control name.
            if (xmlNode != null)
                n = xmlNode.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", controlName));
            else
                n = null;

            // No saved table yields one row and one cell holding a placeholder text block that
            // collapses its space when invisible.
            if (n == null)
            {
                layout.Append(SDLayoutHelper.BeginTableRow());
                layout.Append(SDLayoutHelper.BeginTableCell());

                layout.Append(SDLayoutHelper.TextBlock(this.GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false, null));

                layout.Append(SDLayoutHelper.EndTableCell());
                layout.Append(SDLayoutHelper.EndTableRow());

            }
            else
            {
                // Only the inner XML is copied, because this method writes the surrounding table
                // tags itself.
                layout.Append(n.InnerXml);
            }

            layout.Append(SDLayoutHelper.EndTable());
            
            return layout.ToString();
        }
        #endregion LayoutMethods
    }
}
