/*
 * Builds the layout markup for a user region. It opens a table named after the region's control.
 * It then copies the contents of a matching table from the current saved layout or, when none is
 * found, writes one row and cell with a hidden, disabled placeholder text block. Finally it closes
 * the table.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinitionAttribute("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Id", InternalNameVisible = true)]
	[ControlDefAttribute("UserRegion", ControlType_Enum.Control, ControlVisibilityType_Enum.Form, "I_UserRegion_{InternalName}", true)]
	[ControlDefAttribute("PlaceHolderTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Form, "I_PlaceHolderTextBlock_{InternalName}", true)]
	public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
	{
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The current layout can be null; the lookup below then yields null and the
			// placeholder is written instead.
			XmlNode parentTable = (this.FormDesignerPart.RootElement as SDForm).GetCurrentLayoutFromXML(layoutRoot);
			StringBuilder sb = new StringBuilder();

			string controlName = (string)GetControlNameFromId("UserRegion");
			sb.Append(SDLayoutHelper.BeginTable(controlName));

			// Matches any descendant table whose controlName equals this region's name, so content
			// already in the layout is reused.
			XmlNode controlNode = (XmlNode)((parentTable != null) ? parentTable.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", controlName)) : null);
			if (controlNode != null)
			{
				// Only the inner XML is copied because the surrounding table tags come from
				// BeginTable and EndTable.
				sb.Append(controlNode.InnerXml);
			}
			else
			{
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				// Place holder
				sb.Append(SDLayoutHelper.TextBlock(GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", visible: false, invisibleMode: InvisibleModeEnum.CollapseSpace, enabled: false));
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
