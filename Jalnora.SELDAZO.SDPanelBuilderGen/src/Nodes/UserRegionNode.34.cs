    /*
     * Builds the layout markup for a user-region designer node. It opens a table named after the
     * node's UserRegion control and looks in the current layout for a table with that same name.
     * If one is found, its inner content is copied into the new table; otherwise the table gets
     * one row and one cell holding a placeholder text block. The table is then closed and the
     * markup is returned.
     */
    #region Using Directives
    using System.Text;
    using System.Xml;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

    #endregion

    namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
    {
        [ControlDef("UserRegion", ControlType_Enum.Container, ControlVisibilityType_Enum.Internal, "I_UserRegion_{InternalName}", true)]
        [ControlDef("PlaceHolderTextBlock", ControlType_Enum.Container, ControlVisibilityType_Enum.Internal, "I_PlaceHolderTextBlock_{InternalName}", true)]
        [NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Id")]
        public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
        {
            public string GetLayout(LayoutSize s, XmlNode layoutRoot)
            {
                // The current layout for layoutRoot comes from the designer's root form.
                var pageFirstTableNode = (XmlNode)((this.FormDesignerPart.RootElement as SDForm).GetCurrentLayoutFromXML(layoutRoot));
                var sb = new StringBuilder();
                string controlName = (string)this.GetControlNameFromId("UserRegion");
                XmlNode node = null;
                sb.Append(SDLayoutHelper.BeginTable(controlName, null, null));
                if (pageFirstTableNode != null)
                    node = pageFirstTableNode.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", controlName));
                if (node != null)
                {
                    // Only the inner XML is copied, so existing content is kept inside the new
                    // table without adding a second outer table tag.
                    sb.Append(node.InnerXml);
                }
                else
                {
                    sb.Append(SDLayoutHelper.BeginTableRow());
                    sb.Append(SDLayoutHelper.BeginTableCell());

                    // The placeholder collapses its space when it is invisible.
                    sb.Append(SDLayoutHelper.TextBlock(GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false, null));

                    sb.Append(SDLayoutHelper.EndTableCell());
                    sb.Append(SDLayoutHelper.EndTableRow());

                };
                sb.Append(SDLayoutHelper.EndTable());
                return sb.ToString();
            }

            public override int GetHelpPageId()
            {
                return 19931;
            }
            
        }

    }
