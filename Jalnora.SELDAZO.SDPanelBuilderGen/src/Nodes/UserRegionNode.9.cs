/*
 * Supplies the layout markup for a user region node in the panel designer. GetLayout opens a table
 * named after the node's UserRegion control. It then either reuses the contents of a matching
 * table already in the current layout or, when none exists, writes one row holding a placeholder
 * text block, and returns the markup as a string.
 */
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Id", InternalNameVisible = true)]
  [ControlDef("UserRegion", ControlType_Enum.Panel, ControlVisibilityType_Enum.Yes, "I_UserRegion_{InternalName}", true)]
  [ControlDef("PlaceHolderTextBlock", ControlType_Enum.Panel, ControlVisibilityType_Enum.Yes, "I_PlaceHolderTextBlock_{InternalName}", true)]
  public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
  {
    public override int GetHelpPageId()
    {
      return 19931;
    }

    public string GetLayout(LayoutSize s, XmlNode layoutRoot)
    {
      // When no current layout is found this stays null, so the placeholder branch runs.
      XmlNode currentLayout = (this.FormDesignerPart.RootElement as SDForm).GetCurrentLayoutFromXML(layoutRoot);
      XmlNode panel = null;

      StringBuilder builder = new StringBuilder();

      // --
      // Check if this node is still in UserRegions if not then generate a table with a textblock as a PlaceHolder
      // --
      string userRegion = (string)GetControlNameFromId("UserRegion");
      builder.Append(SDLayoutHelper.BeginTable(userRegion, null, null));
      if (currentLayout != null)
      {
        // Searches descendants at any depth for a table whose controlName attribute equals the
        // region's control name; the first match is used.
        panel = currentLayout.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", userRegion));
      }
      if (panel != null)
      {
        // Only the inner XML is copied because the outer table tag was already opened above.
        builder.Append(panel.InnerXml);
      }
      else
      {
        builder.Append(SDLayoutHelper.BeginTableRow());
        builder.Append(SDLayoutHelper.BeginTableCell());
        builder.Append(SDLayoutHelper.TextBlock((string)GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false, null));
        builder.Append(SDLayoutHelper.EndTableCell());
        builder.Append(SDLayoutHelper.EndTableRow());
      }
      // Both branches reach this close, so the output is always one balanced table.
      builder.Append(SDLayoutHelper.EndTable());

      return builder.ToString();
    }

  }
}
