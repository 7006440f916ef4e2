/*
 * Produces the layout markup for a user region: a table keyed by the node's UserRegion control
 * name. Its body is reused from a matching table in the form's current saved layout when one is
 * present, or else is a single-cell placeholder text block. The attributes declare the node and
 * its two generated controls, and GetLayout builds everything in one StringBuilder pass between
 * BeginTable and EndTable.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Text;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("UserRegion",
		false, "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons),
		InternalNameDescription = "Id",
		InternalNameVisible = true
	)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("UserRegion",
		ControlType_Enum.LayoutControl,
		ControlVisibilityType_Enum.GlobalControl,
		"I_UserRegion_{InternalName}",
		true
	)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PlaceHolderTextBlock",
		ControlType_Enum.LayoutControl,
		ControlVisibilityType_Enum.GlobalControl,
		"I_PlaceHolderTextBlock_{InternalName}",
		true
	)]
	public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
	{
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// xmlSection may be null; the null-conditional lookup below then yields null and the
			// placeholder branch is taken.
			XmlNode xmlSection = (FormDesignerPart.RootElement as SDForm).GetCurrentLayoutFromXML(layoutRoot);
			StringBuilder ret = new StringBuilder();
			string id = (string)GetControlNameFromId("UserRegion");
			ret.Append(SDLayoutHelper.BeginTable(id));
			// Searches all descendants for a table whose controlName attribute equals id, and the
			// first match wins.
			XmlNode xmlRegion = xmlSection?.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", id));
			if (xmlRegion != null)
			{
				// Only the inner XML is copied because BeginTable and EndTable already supply the
				// enclosing table element.
				ret.Append(xmlRegion.InnerXml);
			}
			else
			{
				ret.Append(SDLayoutHelper.BeginTableRow());
				ret.Append(SDLayoutHelper.BeginTableCell());
				ret.Append(SDLayoutHelper.TextBlock(GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false, null));
				ret.Append(SDLayoutHelper.EndTableCell());
				ret.Append(SDLayoutHelper.EndTableRow());
			}
			ret.Append(SDLayoutHelper.EndTable());
			return ret.ToString();
		}
		public override int GetHelpPageId()
		{
			return 19931;
		}
	}
}
