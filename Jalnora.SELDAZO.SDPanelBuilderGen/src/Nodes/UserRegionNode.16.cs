/*
 * Emits layout XML for a user region: a table named from the "UserRegion" control id, filled with
 * the matching table's content from the form's current layout when one exists, or with a
 * single-cell placeholder text block otherwise.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System.Xml;
using Jalnora.SELDAZO.Common;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Properties.Control;
using Jalnora.SELDAZO.ObjectDesigner.Extensions.Helpers.Properties;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("UserRegion", ControlType_Enum.Layout, ControlVisibilityType_Enum.VisibleAndAutoDisableTabs, "I_UserRegion_{InternalName}",true)]	[ControlDef("PlaceHolderTextBlock", ControlType_Enum.Layout, ControlVisibilityType_Enum.VisibleAndAutoDisableTabs, "I_PlaceHolderTextBlock_{InternalName}",true)]
	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(Icons), InternalNameDescription = "Id", InternalNameVisible = true)]	public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
	{
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode parent = (this.FormDesignerPart.RootElement as SDForm).GetCurrentLayoutFromXML(layoutRoot);
			const string attributeName = "UserRegion";
			StringBuilder xml = new StringBuilder();
 			string ctrl = GetControlNameFromId(attributeName);
			xml.Append(SDLayoutHelper.BeginTable(ctrl, null, null));
			{
				// Look for controls name in the GX layout
				XmlNode node = parent?.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", ctrl));
				// A null node means either no current layout or no table with this control name in
				// it.
				if (node != null)
				{
					// Only the inner XML is copied because BeginTable and EndTable already write
					// the outer table element; copying the whole node would nest a second table.
					xml.Append(node.InnerXml);
				}
				else
				{
					// Fallback: a single row and cell holding the placeholder text block, which
					// collapses its space when invisible.
					xml.Append(SDLayoutHelper.BeginTableRow());
					xml.Append(SDLayoutHelper.BeginTableCell());
					xml.Append(SDLayoutHelper.TextBlock(GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false, null));
					xml.Append(SDLayoutHelper.EndTableCell());
					xml.Append(SDLayoutHelper.EndTableRow());
				}
			}
			// Footer
			xml.Append(SDLayoutHelper.EndTable());			return xml.ToString();
		}
		public override int GetHelpPageId() 		{ 			return 19931; 		}
	}
}
