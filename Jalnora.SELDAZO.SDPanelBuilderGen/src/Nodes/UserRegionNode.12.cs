/*
 * Builds the layout markup for a user region node as one table named after its "UserRegion"
 * control. If the form's current layout already holds a table for this control, its saved content
 * is reused; otherwise a single row and cell with a placeholder text block is emitted.
 */
using System.Xml;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("UserRegion", ControlType_Enum.IMAGE, ControlVisibilityType_Enum.OPTIONAL, "I_UserRegion_{InternalName}", true)]
    [ControlDef("PlaceHolderTextBlock", ControlType_Enum.IMAGE, ControlVisibilityType_Enum.OPTIONAL, "I_PlaceHolderTextBlock_{InternalName}", true)]
    [NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Id", InternalNameVisible = true)]
    public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
    {
	    public string GetLayout(LayoutSize s, XmlNode layoutRoot)
	    {
		// Picks the current layout from the supplied XML. It may be null, which leads to the
		// placeholder path.
		XmlNode xmlNode = (this.FormDesignerPart.RootElement as SDForm).GetCurrentLayoutFromXML(layoutRoot);
		StringBuilder layout = new StringBuilder();
		string controlName = (string)this.GetControlNameFromId("UserRegion");

		    layout.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginTable(controlName, null, null));

		// Takes the first descendant table whose controlName attribute equals this control's name.
		XmlNode xmlControlNode = xmlNode != null ? xmlNode.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", controlName)) : null;
		if (xmlControlNode == null)	
		{
		    layout.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginTableRow());
		    layout.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginTableCell());
		    layout.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.TextBlock(this.GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false, null));
		    layout.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndTableCell());
		    layout.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndTableRow());
		}
		else
		{
		    // Only the inner XML is copied, because BeginTable and EndTable already supply the
		    // enclosing table. Copying the whole element would nest a second table.
		    layout.Append(xmlControlNode.InnerXml);
		}

		    layout.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndTable());
		return layout.ToString();
	    }
        public override int GetHelpPageId()
        {
            return 19931;
        }
    }
}
