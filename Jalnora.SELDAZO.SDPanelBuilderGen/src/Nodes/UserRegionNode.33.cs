/*
 * Builds the layout markup for a user region as a table. If the form's current layout already
 * holds a table with this region's control name, its contents are copied in; otherwise the table
 * gets a single hidden placeholder text block.
 */
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Linq;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("UserRegion", ControlType_Enum.Container, ControlVisibilityType_Enum.Invisible, "I_UserRegion_{InternalName}", true)]
	[ControlDef("PlaceHolderTextBlock", ControlType_Enum.Container, ControlVisibilityType_Enum.Invisible, "I_PlaceHolderTextBlock_{InternalName}", true)]
	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons), InternalNameDescription="Id", InternalNameVisible=true)]
	public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
	{
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode layoutNode = (XmlNode)(FormDesignerPart.RootElement as SDForm).GetCurrentLayoutFromXML(layoutRoot);

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			string controlName = (string)GetControlNameFromId("UserRegion");
			sb.Append(SDLayoutHelper.BeginTable(controlName, null, null));

			// A null current layout makes this null, so the placeholder branch runs. The match is
			// on the table's controlName attribute at any depth.
			XmlNode userRegion = layoutNode?.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", controlName));
			if (userRegion != null)
			{
				// Only the inner XML is copied, because the surrounding table tags come from
				// BeginTable and EndTable.
				sb.Append(userRegion.InnerXml);
			}
			else
			{
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				// The placeholder is hidden with its space collapsed, and disabled, so it takes no
				// room in the rendered region.
				sb.Append(SDLayoutHelper.TextBlock(this.GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", visible: false, SDPanelBuilderGen.Helpers.InvisibleModeEnum.CollapseSpace, enabled: false, null));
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
