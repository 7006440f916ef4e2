/*
 * Builds the layout markup for a user region. A table named after the node's UserRegion control is
 * opened. If the current saved layout already holds a table with that name, its inner markup is
 * reused. Otherwise a single row and cell holding a placeholder text block is written, and the
 * table is then closed.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Generator;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
    using LanviRa.Resources;
    using System.Text;
    using System.Xml;
    
    /// <summary>
    /// The ids UserRegion and PlaceHolderTextBlock declared here are the ones GetLayout passes to
    /// GetControlNameFromId.
    /// </summary>
    [NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(Icons), InternalNameDescription="Id", InternalNameVisible=true)]
    [ControlDef("UserRegion", ControlType_Enum.Generator, ControlVisibilityType_Enum.Mandatory, "I_UserRegion_{InternalName}", true)]
    [ControlDef("PlaceHolderTextBlock", ControlType_Enum.Generator, ControlVisibilityType_Enum.Mandatory, "I_PlaceHolderTextBlock_{InternalName}", true)]
    public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
    {
        
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // When no current layout is found this is null, and the placeholder branch below runs.
            XmlNode currentLayout = (XmlNode)(this.FormDesignerPart.RootElement as SDForm).GetCurrentLayoutFromXML(layoutRoot);
            StringBuilder sb = new StringBuilder();
            string controlName = this.GetControlNameFromId("UserRegion");
            sb.Append(SDLayoutHelper.BeginTable(controlName, null, null));
            // The XPath searches all descendants for a table whose controlName attribute equals
            // this control's name.
            XmlNode xmlNode = (currentLayout != null) ? currentLayout.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", controlName)) : null;
            if (xmlNode != null)
            {
                // Only InnerXml is copied, because the surrounding table element is already
                // written by BeginTable and EndTable.
                sb.Append(xmlNode.InnerXml);
            }
            else
            {
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());
                sb.Append(SDLayoutHelper.TextBlock(this.GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section\'s content", false, InvisibleModeEnum.CollapseSpace, false, null));
                sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());
            }
            // Both branches end here, so the table opened above is always closed.
            sb.Append(SDLayoutHelper.EndTable());
            return sb.ToString();
        }
        
        
        public override int GetHelpPageId()
        {
            return 19931;
        }
    }
}
