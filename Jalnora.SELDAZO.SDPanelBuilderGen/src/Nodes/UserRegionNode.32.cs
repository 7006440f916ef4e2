/*
 * Builds the layout markup for a user region as a table named after the node's UserRegion control.
 * GetLayout finds the form's current layout in the supplied XML. If a table with that control name
 * already exists there, its content is reused so earlier content is kept; otherwise a single row
 * and cell holding a placeholder text block is emitted.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Text;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(Icons), InternalNameDescription = "Id", InternalNameVisible = true)]
    [ControlDef("UserRegion", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.ReadOnly, "I_UserRegion_{InternalName}", true)]
    [ControlDef("PlaceHolderTextBlock", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.ReadOnly, "I_PlaceHolderTextBlock_{InternalName}", true)]
    public class UserRegionNode :  BaseDesignerNode, ISDLayoutGenerator
    {
        #region ISDLayoutGenerator Members

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            SDForm form = this.FormDesignerPart.RootElement as SDForm;
            XmlNode currentLayout = form.GetCurrentLayoutFromXML(layoutRoot);

            StringBuilder sb = new StringBuilder();

            // The same name labels the outer table and is the key used to find that table again in
            // the saved layout.
            string userRegionControlName = (string)GetControlNameFromId("UserRegion");

            sb.Append(SDLayoutHelper.BeginTable(userRegionControlName));

            XmlNode userRegionNode = null;
            if (currentLayout != null)
            {
                // Searches descendants at any depth and takes only the first table whose
                // controlName matches.
                userRegionNode = currentLayout.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", userRegionControlName));
            }

            if (userRegionNode != null)
            {
                // Only the inner XML is copied, because the opening and closing table tags are
                // written around this branch.
                sb.Append(userRegionNode.InnerXml);
            }
            else
            {
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());

                // This text block is written only when no saved table was found.
                sb.Append(SDLayoutHelper.TextBlock((string)GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace));

                sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());
            }

            sb.Append(SDLayoutHelper.EndTable());

            return sb.ToString();
        }
        #endregion

        #region IHelpableZoomHandler Members

        public override int GetHelpPageId()
        {
            return 19931;
        }

        #endregion
    }
}
