/*
 * Builds the layout markup for a user-region node: a table named after its UserRegion control,
 * filled with the inner XML of the matching table from the form's current layout, or with one
 * placeholder text block when no match exists.
 */
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("UserRegion", false, "UserRegion", InternalNameVisible = true, InternalNameDescription = "Id")]
	[ControlDef("PlaceHolderTextBlock", ControlType_Enum.TEXT, ControlVisibilityType_Enum.INVISIBLE_IN_VIEW_AND_ENABLE_MODES, "I_PlaceHolderTextBlock_{InternalName}", true)]
	[ControlDef("UserRegion", ControlType_Enum.TEXT, ControlVisibilityType_Enum.INVISIBLE_IN_VIEW_AND_ENABLE_MODES, "I_UserRegion_{InternalName}", true)]
	public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
	{
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Find out at which position should the contents of this user region be placed.
			XmlNode userRegionNode = (this.FormDesignerPart.RootElement as SDForm).GetCurrentLayoutFromXML(layoutRoot);
			StringBuilder builder = new StringBuilder();
			string nodeName = GetControlNameFromId("UserRegion");
			builder.Append(SDLayoutHelper.BeginTable(nodeName, null, null));
			// Searches every descendant table whose controlName attribute equals the generated
			// name; a null current layout skips the search and leads to the placeholder.
			XmlNode userRegion = userRegionNode == null ? null : userRegionNode.SelectSingleNode(".//table[@controlName=\"" + nodeName + "\"]");
			if (userRegion == null)
			{
				builder.Append(SDLayoutHelper.BeginTableRow());
				builder.Append(SDLayoutHelper.BeginTableCell());
				builder.Append(SDLayoutHelper.TextBlock(GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false, null));
				builder.Append(SDLayoutHelper.EndTableCell());
				builder.Append(SDLayoutHelper.EndTableRow());
			}
			else
			{
				// Only the found table's children are copied, because BeginTable above already
				// opened the wrapping table and EndTable below closes it.
				builder.Append(userRegion.InnerXml);
			}
			builder.Append(SDLayoutHelper.EndTable());
			return builder.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19931;
		}
	}
}
