/*
 * Builds the layout markup for a user region as a table named after its UserRegion control. If the
 * current layout already holds a table with that control name, its content is reused; otherwise
 * the table gets one cell with a placeholder text block.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition(
	 "UserRegion"
	 , false
	 , "LanviRa.Resources.Icons, UserRegion"
	 , typeof(LanviRa.Resources.Icons)
	 , InternalNameDescription = "Id"
	 , InternalNameVisible = true
	 )]
	[ControlDef("UserRegion", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Tab, "I_UserRegion_{InternalName}", true)]
	[ControlDef("PlaceHolderTextBlock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Tab, "I_PlaceHolderTextBlock_{InternalName}", true)]
	public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
	{
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The root element is cast to SDForm, so this assumes the designer's root is an
			// SDForm.
			XmlNode userRegionLayoutRoot = (FormDesignerPart.RootElement as SDForm).GetCurrentLayoutFromXML(layoutRoot);
			StringBuilder sb = new StringBuilder();

			string userRegionIName = (string)GetControlNameFromId("UserRegion");
			sb.Append(SDLayoutHelper.BeginTable(userRegionIName));
			// With no current layout, the search is skipped and the placeholder branch runs.
			XmlNode urNode = (userRegionLayoutRoot == null) ? null
					: (XmlNode)(userRegionLayoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", userRegionIName)));

			if (urNode != null)
			{
				// Only the inner XML is copied, because BeginTable and EndTable already write the
				// outer table element around it.
				sb.Append(urNode.InnerXml);
			}
			else
			{
				// The placeholder row is written when no saved table with this control name exists
				// in the layout.
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(SDLayoutHelper.TextBlock(GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false));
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
