/*
 * Builds the layout markup for a user-region container. It reads the form's current layout from
 * the given XML and looks there for a table whose controlName matches this region's control name.
 * If it finds one, it reuses that table's content. Otherwise it emits one row and one cell holding
 * a hidden placeholder text block. In both cases the result is wrapped in a table opened with that
 * control name.
 */
using System;
using System.Text;
using System.Xml;
using System.Runtime.CompilerServices;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Udm.Framework;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("UserRegion", ControlType_Enum.Container, ControlVisibilityType_Enum.FLContent, "I_UserRegion_{InternalName}", true)]
    [ControlDef("PlaceHolderTextBlock", ControlType_Enum.Container, ControlVisibilityType_Enum.FLContent, "I_PlaceHolderTextBlock_{InternalName}", true)]
    [NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(Icons), InternalNameDescription = "Id", InternalNameVisible = true)]
    public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode sectionLayout = null;
		    XmlNode section_node = null;

            // Expects the designer root to be an SDForm; otherwise formObj is null and the next
            // call throws.
            SDForm formObj = this.FormDesignerPart.RootElement as SDForm;
            sectionLayout = formObj.GetCurrentLayoutFromXML(layoutRoot);

            StringBuilder sb = new StringBuilder();
            string id = (string)(GetControlNameFromId("UserRegion"));

            sb.Append(SDLayoutHelper.BeginTable(id));

            if (sectionLayout != null)
            {
                // Searches descendants at any depth and keeps only the first match; for example,
                // an id of R1 yields .//table[@controlName="R1"].
                section_node = sectionLayout.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", id));
            }

            if (section_node != null)
            {
                // Inner XML is taken because the enclosing table was already opened above, so
                // copying the outer element would nest a second table.
                sb.Append(section_node.InnerXml);
            }
            else
            {
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());
                // Hidden with CollapseSpace and disabled, so the placeholder takes no room at
                // runtime.
                sb.Append(SDLayoutHelper.TextBlock(GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", visible:false, InvisibleModeEnum.CollapseSpace, enabled:false, null));
                sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());
            }

            sb.Append(SDLayoutHelper.EndTable());

            return sb.ToString();
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 19931;
		}
	}
}
