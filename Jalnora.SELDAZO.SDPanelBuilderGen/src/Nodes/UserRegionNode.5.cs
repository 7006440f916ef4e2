/*
 * Builds the layout markup for a user-region designer node. It opens a table named after the
 * node's UserRegion control. If the current layout already holds a table with that control name,
 * its inner XML fills the new table. Otherwise a single row and cell hold a placeholder text
 * block. The table is then closed.
 */
using System;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
#pragma warning disable 436
    using ControlType = ObjectDesigner.Generator.ControlType_Enum;
    using DataType = ObjectDesigner.Generator.DataType_Enum;
    using ControlVisibilityType = ObjectDesigner.Generator.ControlVisibilityType_Enum;
    using ControlDefAttribute = ObjectDesigner.Generator.ControlDefAttribute;
    using ObjectDesigner;
    using ObjectDesigner.UDM;
    using ObjectDesigner.Interop;
    using ObjectDesigner.Generator;
	using SDPanelBuilderGen.Helpers;

    [ControlDef("PlaceHolderTextBlock", ControlType.StarterControl, ControlVisibilityType.Design, "I_PlaceHolderTextBlock_{InternalName}", true)]
    [ControlDef("UserRegion", ControlType.StarterControl, ControlVisibilityType.Design, "I_UserRegion_{InternalName}", true)]
    [NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Id")]
    public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
    {

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
	            // Resolves the part of layoutRoot that belongs to the current layout; when it is
	            // null, no earlier content is looked up and the placeholder is used.
	            XmlNode areaContainer = ((this.FormDesignerPart.RootElement as SDForm).GetCurrentLayoutFromXML(layoutRoot));

				StringBuilder sb = new StringBuilder();

				string url_ic = this.GetControlNameFromId("UserRegion");
				sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginTable(url_ic, null, null));

				XmlNode content = null;
				if (areaContainer != null)
					content = areaContainer.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", url_ic));

				if (content != null)
				{
					// Only the inner XML is copied because BeginTable and EndTable already write
					// the enclosing table element.
					sb.Append(content.InnerXml);
				}
				else
				{
					// The placeholder text block collapses its space when invisible.
					sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginTableRow());
					sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginTableCell());
					sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.TextBlock(this.GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false, null));
					sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndTableCell());
					sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndTableRow());
				}

				sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndTable());

				return sb.ToString();
				
		}
        public override int GetHelpPageId()
        {
            return 19931;
        }

    }
}
