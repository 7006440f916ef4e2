/*
 * Produces layout markup for a user region as a table named after its UserRegion control. If the
 * stored layout already holds a table with that control name, its saved contents fill the new
 * table. Otherwise the table gets a single cell with a placeholder text block. The generated table
 * element always wraps either case.
 */
using System.Text;
using System.Xml;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Plugins.SmartDevices.Nodes;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(Icons), InternalNameDescription = "Id", InternalNameVisible = true)]
	[ControlDef("PlaceHolderTextBlock", ControlType_Enum.BaseTag, ControlVisibilityType_Enum.BuildInvisible, "I_PlaceHolderTextBlock_{InternalName}", true)]
	[ControlDef("UserRegion", ControlType_Enum.BaseTag, ControlVisibilityType_Enum.BuildInvisible, "I_UserRegion_{InternalName}", true)]
  public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
	{
    public string GetLayout(LayoutSize s, XmlNode layoutRoot)
    {
			StringBuilder xml = new StringBuilder();
			
			string controlid = (string)GetControlNameFromId("UserRegion");
			// Either lookup can come up empty, and both empty cases fall through to the
			// placeholder branch below.
			XmlNode containerNode = ((this.FormDesignerPart.RootElement as SDForm).GetCurrentLayoutFromXML(layoutRoot));
			xml.Append(SDLayoutHelper.BeginTable(controlid, null, null));
			XmlNode tableNode = null;
			if (containerNode != null)
			{
				// The XPath searches all descendants and keeps only the first table whose
				// controlName attribute equals the control id.
				tableNode = containerNode.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", controlid));
			}
			if (tableNode != null)
			{
				// Only the inner XML is copied, so the saved rows sit inside the table opened
				// above without nesting a second table element.
				xml.Append(tableNode.InnerXml);
			}
			else
			{
				xml.Append(SDLayoutHelper.BeginTableRow()); 
				xml.Append(SDLayoutHelper.BeginTableCell());
				xml.Append(SDLayoutHelper.TextBlock(GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false, null));
				xml.Append(SDLayoutHelper.EndTableCell());
				xml.Append(SDLayoutHelper.EndTableRow());
			}
			xml.Append(SDLayoutHelper.EndTable());
      return xml.ToString();
    }

    public override int GetHelpPageId()
    {
      return 19931;
    }
	}
}
