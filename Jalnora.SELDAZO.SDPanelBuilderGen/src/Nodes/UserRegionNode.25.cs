/*
 * Builds the layout markup for a user region node as a single named table. GetLayout finds the
 * form's current layout section in the given XML and searches it for a table whose controlName
 * matches this node's region control. If one exists, its inner markup is copied into a new table
 * wrapper. Otherwise a one-row, one-cell table holding a placeholder text block is produced.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Location;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.Architecture.UI.Framework.Selection;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Core.UI.ExpressionControl;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Containers.CompositeLayoutControl;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two ControlDef attributes declare the text block controls that GetLayout resolves by id.
    /// Their name patterns embed the node's InternalName.
    /// </summary>
    [ControlDef("PlaceHolderTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Mandatory, "I_PlaceHolderTextBlock_{InternalName}", true)]
    [NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons),
    InternalNameDescription = "Id", InternalNameVisible = true)]
    [ControlDef("UserRegion", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Mandatory, "I_UserRegion_{InternalName}", true)]
    public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
    {
        #region ISPLayoutGenerator Members

        [MethodImpl(MethodImplOptions.NoInlining)]
public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // This name is both the emitted table's name and the key used to find previously saved
            // content.
            string name = (string)this.GetControlNameFromId("UserRegion");
            XmlNode section = (this.FormDesignerPart.RootElement as SDForm).GetCurrentLayoutFromXML(layoutRoot);
            // Stays null when no current section is found, which sends the method down the
            // placeholder branch.
            XmlNode scNode = null;
            if (section != null)
                scNode = section.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", name));

            StringBuilder sb = new StringBuilder();
            sb.Append(SDLayoutHelper.BeginTable(name));

            // Content already placed inside the saved table is kept, and only the outer table
            // element is rebuilt around it.
            if (scNode == null)
            {
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());

                sb.Append(SDLayoutHelper.TextBlock(this.GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false, null));

                sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());
            }
            else
                sb.Append(scNode.InnerXml);


            // The closing table markup is appended after either branch, so both paths end with the
            // same wrapper.
            sb.Append(SDLayoutHelper.EndTable());

            return (sb.ToString());
        }

        #endregion


        [MethodImpl(MethodImplOptions.NoInlining)]
public override int GetHelpPageId()
        {
            // A fixed help page id is returned for every instance of this node type.
            return (19931);
        }
    }

}
