/*
 * Builds layout markup for a user-region node as a string: a table named after the node's
 * UserRegion control, filled with whatever content the current layout already holds under a table
 * of that name, or else with a one-cell placeholder text block.
 */
using System.Linq;
using System.Xml;
using System.Text;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Drawing;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Common.Framework;

using Jalnora.Packages.SDPanelBuilderGen;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("UserRegion", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "I_UserRegion_{InternalName}", true)]
	[ControlDef("PlaceHolderTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "I_PlaceHolderTextBlock_{InternalName}", true)]
	[NodeDefinition("UserRegion", false, "UserRegion", InternalNameDescription = "Id", InternalNameVisible = true)]
	public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
	{
		#region ISDLayoutGenerator Members

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Get the RootElement of current layout (if exists)
			XmlNode rootElement = (XmlNode)(this.FormDesignerPart.RootElement as SDForm).GetCurrentLayoutFromXML(layoutRoot);

			StringBuilder sb = new StringBuilder();

			string controlName = (string)GetControlNameFromId("UserRegion");
			sb.Append(SDLayoutHelper.BeginTable(controlName, null, null));

			XmlNode userRegionElement = null;
			// With no current layout, rootElement is null, so the search is skipped and the
			// placeholder is written.
			if (rootElement != null)
				userRegionElement = rootElement.SelectSingleNode(".//table[@controlName=\"" + controlName + "\"]");

			if (userRegionElement != null)
			{
				// Only the inner XML is copied because this method writes the table's own open and
				// close tags itself, so existing content is kept without nesting a second table.
				sb.Append(userRegionElement.InnerXml);
			}
			else
			{
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(SDLayoutHelper.TextBlock(GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false, null));
				sb.Append(SDLayoutHelper.EndTableCell());
				sb.Append(SDLayoutHelper.EndTableRow());
			}
			sb.Append(SDLayoutHelper.EndTable());

			return sb.ToString();
		}

		#endregion

		#region INodeDefinition Members

		public override int GetHelpPageId()
		{
			return 19931;
		}

		#endregion

	}
}
