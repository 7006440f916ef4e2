/*
 * Builds the layout markup for a user region node as a table named after the node's control. The
 * table is filled with content already saved in the current layout XML, or with a single
 * placeholder text block when none is found.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using System;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("PlaceHolderTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "I_PlaceHolderTextBlock_{InternalName}", true)]
    [ControlDef("UserRegion", ControlType_Enum.Panel, ControlVisibilityType_Enum.Visible, "I_UserRegion_{InternalName}", true)]
    [NodeDefinition("UserRegion", isTopLevel: false, icon: "LanviRa.Resources.Icons, UserRegion", resources: typeof(LanviRa.Resources.Icons), InternalNameDescription = "Id", InternalNameVisible = true)]
    public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
    {
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The root form picks the active layout from the given XML. A null result sends the
			// method down the placeholder branch.
			XmlNode currentRoot = (((FormDesignerPart)this.FormDesignerPart).RootElement as SDForm).GetCurrentLayoutFromXML(layoutRoot);
		    StringBuilder result = new StringBuilder();
		    
			string controlName = (string)this.GetControlNameFromId("UserRegion"); 
			result.Append(SDLayoutHelper.BeginTable(controlName, null, null));
		    // Matches a descendant table whose controlName attribute equals this region's control
		    // name, so saved content stays tied to the same control.
		    XmlNode userRegionNode = (currentRoot != null) ? currentRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", controlName)) : null;
		    
    		// Only the inner XML is copied, because BeginTable and EndTable already write the
    		// enclosing table around either branch.
    		if(userRegionNode != null)    
    		    result.Append(userRegionNode.InnerXml);
    		else // PlaceHolder
		    {
    			// One row with one cell holds the placeholder text block, which collapses its
    			// space when invisible.
    			result.Append(SDLayoutHelper.BeginTableRow());
    			result.Append(SDLayoutHelper.BeginTableCell());
                result.Append(SDLayoutHelper.TextBlock((string)this.GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false, null));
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
