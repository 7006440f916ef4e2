/*
 * Builds the layout markup for a user region node as a table named after the region's control. If
 * the current layout definition already holds a table with that control name, that table's inner
 * markup is copied. Otherwise the table gets a single-cell placeholder text block. The class
 * attributes declare the two control ids that GetLayout looks up.
 */
using System.Text;
using System.Xml;
using System.Drawing;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Udm.Framework;
using Jalnora.Common.Framework;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Controls;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Common.Helpers.Errors;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Core.UI;
using Jalnora.SELDAZO.ObjectDesigner.Menus;
using Jalnora.Common.Framework.Punctualization;
using Jalnora.SELDAZO.Common.Reg.SELDAZOTo3;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using GarmeLin.WorkWithDevices;
using Jalnora.Packages.Patterns;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("UserRegion", ControlType_Enum.Table, ControlVisibilityType_Enum.Table, "I_UserRegion_{InternalName}", true)]
    [ControlDef("PlaceHolderTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Text, "I_PlaceHolderTextBlock_{InternalName}", true)]
    [NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Id", InternalNameVisible = true)]
    public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
    {

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
			StringBuilder layout = new StringBuilder();
			
			// The same name labels the outer table and is the key in the XPath lookup below, so
			// copied content always lands in a table of the same name.
			string userRegion = (string) GetControlNameFromId("UserRegion");
					
			layout.Append(SDLayoutHelper.BeginTable(userRegion, null, null));
			// A null result means there is no saved layout to reuse, which leads to the
			// placeholder branch.
			XmlNode layoutDefNode = (FormDesignerPart.RootElement as SDForm).GetCurrentLayoutFromXML(layoutRoot);
			if (layoutDefNode != null)
			{
				// Searches every descendant table at any depth. For a region named Region1, the
				// query becomes .//table[@controlName="Region1"] and the first match is taken.
				XmlNode controlNode = layoutDefNode.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", userRegion));
				if (controlNode != null)
				{
					// Only InnerXml is appended, because the outer table is already opened above
					// and closed at the end; copying the whole element would nest one table inside
					// another.
					layout.Append(controlNode.InnerXml);	
				}
				else
				{
					// With no saved table for this region, one row and one cell hold a placeholder
					// text block that collapses its space when invisible.
					layout.Append(SDLayoutHelper.BeginTableRow());
					layout.Append(SDLayoutHelper.BeginTableCell());
					layout.Append(SDLayoutHelper.TextBlock(GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false, null));
					layout.Append(SDLayoutHelper.EndTableCell());
					layout.Append(SDLayoutHelper.EndTableRow());	
				}						
			}
			else
			{
				// The same placeholder is used when the form yields no layout definition at all.
				layout.Append(SDLayoutHelper.BeginTableRow());
				layout.Append(SDLayoutHelper.BeginTableCell());
				layout.Append(SDLayoutHelper.TextBlock(GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false, null));
				layout.Append(SDLayoutHelper.EndTableCell());
				layout.Append(SDLayoutHelper.EndTableRow());
			}
			
            // This closes the table opened at the start, whichever branch filled it.
            layout.Append(SDLayoutHelper.EndTable());
			
            return layout.ToString();
        }
		
		/// <summary>
		/// Returns the help page associated with this node
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19931;
		}
    }
}
