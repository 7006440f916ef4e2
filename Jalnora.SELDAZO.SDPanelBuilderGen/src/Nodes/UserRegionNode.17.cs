/*
 * Produces the markup for a user region as a table named after its "UserRegion" control. The
 * current layout's XML is searched for a saved table with that name. If one exists, its content is
 * reused; otherwise the table holds one row and one cell with a placeholder text block.
 */
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two ControlDef ids declared here are the same ids that GetLayout passes to
    /// GetControlNameFromId.
    /// </summary>
    [NodeDefinition("UserRegion",
        false,
        "LanviRa.Resources.Icons, UserRegion",
        typeof(Icons),
        InternalNameDescription = "Id",
        InternalNameVisible = true)]
    [ControlDef("UserRegion", ControlType_Enum.SIMPLE, ControlVisibilityType_Enum.VARIABLE, "I_UserRegion_{InternalName}", true)]
    [ControlDef("PlaceHolderTextBlock", ControlType_Enum.SIMPLE, ControlVisibilityType_Enum.VARIABLE, "I_PlaceHolderTextBlock_{InternalName}", true)]
    public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
    {
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            SDForm sdForm = FormDesignerPart.RootElement as SDForm;
            XmlNode sdLayoutRoot = sdForm.GetCurrentLayoutFromXML(layoutRoot);
            StringBuilder layout = new StringBuilder();
            string controlName = (string)GetControlNameFromId("UserRegion");

            layout.Append(SDLayoutHelper.BeginTable(controlName, null, null));

            //Get LayoutXMLElement
            XmlNode layoutNode = null;
            // The search covers all descendants for a table whose controlName attribute equals the
            // resolved name; when there is no current layout root, layoutNode stays null and the
            // placeholder branch runs.
            if (sdLayoutRoot != null) layoutNode = sdLayoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", controlName));
            if (layoutNode != null)
            {
                // Only InnerXml is copied because the table element is already opened above and
                // closed after this branch, so copying the whole element would nest a second
                // table.
                layout.Append(layoutNode.InnerXml);
            }
            else
            {
                layout.Append(SDLayoutHelper.BeginTableRow());
                layout.Append(SDLayoutHelper.BeginTableCell());
                layout.Append(SDLayoutHelper.TextBlock(GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false, null));
                layout.Append(SDLayoutHelper.EndTableCell());
                layout.Append(SDLayoutHelper.EndTableRow());
            }
            layout.Append(SDLayoutHelper.EndTable());

            return layout.ToString();
        }

        /// <summary>
        /// A fixed value that is the same for every instance.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19931;
        }
    }
}
