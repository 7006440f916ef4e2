/*
 * Builds the layout markup for a user region node by wrapping its content in a table named after
 * the region's control. When the form's current layout already holds a table with that control
 * name, its inner markup is reused, so saved content survives regeneration; otherwise a
 * single-cell table with a placeholder text block is emitted. It also reports a fixed help page
 * id.
 */
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("PlaceHolderTextBlock",
       ControlType_Enum.TextBlock,
       ControlVisibilityType_Enum.NotVisibleInDesignTime,
       "I_PlaceHolderTextBlock_{InternalName}",
       true)]
    [NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion",
        typeof(Icons),
        InternalNameDescription = "Id",
        InternalNameVisible = true)]

    [ControlDef("UserRegion",
        ControlType_Enum.TextBlock,
        ControlVisibilityType_Enum.NotVisibleInDesignTime,
        "I_UserRegion_{InternalName}",
        true)]

    public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
    {
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The template may be null, for example when no current layout exists; the lookup
            // below then falls through to the placeholder branch.
            XmlNode template = (FormDesignerPart.RootElement as SDForm).GetCurrentLayoutFromXML(layoutRoot);
            StringBuilder sb = new StringBuilder();
            string targetNode = (string)GetControlNameFromId("UserRegion");

            #region Load template


            sb.Append(SDLayoutHelper.BeginTable(targetNode, null, null));
            // Searches all descendants of the template for a table whose controlName attribute
            // equals the region's control name; the first match wins.
            XmlNode xn = (template != null)
                ? (XmlNode)template.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", targetNode))
                : null;
            if (xn != null)
            {
                // Only the inner markup is copied, because BeginTable and EndTable already supply
                // the enclosing table element, so copying the whole node would nest a second
                // table.
                sb.Append(xn.InnerXml);
            }
            else
            {
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());
                #region PlaceHolder

                // The placeholder text block collapses its space when invisible, so an unfilled
                // region takes no room at runtime.
                sb.Append(SDLayoutHelper.TextBlock(GetControlNameFromId
                    ("PlaceHolderTextBlock"),
                "User Region PlaceHolder - Replace this textblock with the section's content",
                false,
                InvisibleModeEnum.CollapseSpace,
                false,
                null));

                #endregion
                sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());
            }
            // Closes the table opened before the lookup, whichever branch filled it.
            sb.Append(SDLayoutHelper.EndTable());
            #endregion
            return sb.ToString();
        }

       
        public override int GetHelpPageId()
        {
            return 19931;
        }
    }
}
