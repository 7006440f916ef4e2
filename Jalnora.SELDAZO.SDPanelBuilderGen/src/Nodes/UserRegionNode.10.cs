/*
 * Produces the layout markup for a user region as a string. It wraps content in a table named
 * after the node's UserRegion control. If the current saved layout already holds that table, its
 * inner content is reused; otherwise a single row and cell with a placeholder text block is
 * emitted.
 */
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UI.Forms;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion",
		typeof(LanviRa.Resources.Icons), InternalNameDescription = "Id", InternalNameVisible = true)]
	[ControlDefAttribute("UserRegion", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "I_UserRegion_{InternalName}", true)]
	[ControlDef("PlaceHolderTextBlock", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "I_PlaceHolderTextBlock_{InternalName}", true)]

	public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
	{
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode currentLayout = (XmlNode) ((SDForm) FormDesignerPart.RootElement).GetCurrentLayoutFromXML(layoutRoot);
			StringBuilder result = new StringBuilder();

			string c_UserRegion = (string) this.GetControlNameFromId("UserRegion");

			result.Append(SDLayoutHelper.BeginTable(c_UserRegion, null, null));
			// A null current layout skips the XPath lookup, so the placeholder branch runs.
			XmlNode table = (currentLayout != null) ? currentLayout.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", c_UserRegion)) : null;
			if (table != null)
			{
				// Only the inner XML is copied, because the surrounding BeginTable and EndTable
				// calls already supply the table element itself.
				result.Append(table.InnerXml);
			}
			else
			{
				result.Append(SDLayoutHelper.BeginTableRow());
				result.Append(SDLayoutHelper.BeginTableCell());
				result.Append(SDLayoutHelper.TextBlock(this.GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false, null));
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
