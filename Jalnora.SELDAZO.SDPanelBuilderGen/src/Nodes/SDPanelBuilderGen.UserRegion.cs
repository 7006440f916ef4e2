/*
 * Builds the layout markup for a user-region node. It opens a table named after the node's
 * "UserRegion" control, then fills it with one of two things: the inner markup of a matching table
 * already stored in the form's current layout, or a one-cell placeholder text block. It then
 * closes the table. The saved-layout lookup reads the current layout through the form designer's
 * root element as an SDForm.
 */
using System.Drawing;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	///////////////////////////////////////////////////////////////////////////
	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(Icons), InternalNameDescription="Id", InternalNameVisible=true)]
	[ControlDef("UserRegion", ControlType_Enum.Multiplicable, ControlVisibilityType_Enum.Container, "I_UserRegion_{InternalName}", true)]
	[ControlDef("PlaceHolderTextBlock", ControlType_Enum.Multiplicable, ControlVisibilityType_Enum.Container, "I_PlaceHolderTextBlock_{InternalName}", true)]
	///////////////////////////////////////////////////////////////////////////
	public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
	{
		///////////////////////////////////////////////////////////////////////
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// A null result means there is no saved layout, so the placeholder branch runs.
			XmlNode userRegionsNode = (this.FormDesignerPart.RootElement as SDForm).GetCurrentLayoutFromXML(layoutRoot);

			StringBuilder response = new StringBuilder();

			string controlName = (string)(GetControlNameFromId("UserRegion"));

			response.Append(SDLayoutHelper.BeginTable(controlName, null, null));

			XmlNode userRegionNode = null;
			if(userRegionsNode != null)
			{
				// Searches every descendant and takes the first table whose controlName attribute
				// equals this node's control name.
				userRegionNode = userRegionsNode.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", controlName));
			}

			if(userRegionNode != null)
			{
				// InnerXml takes only the saved table's children, so they sit inside the table
				// opened above instead of nesting a second table.
				response.Append(userRegionNode.InnerXml);
			}
			else
			{
				// Fallback is a single row and cell whose text block collapses its space when
				// invisible.
				response.Append(SDLayoutHelper.BeginTableRow());

				response.Append(SDLayoutHelper.BeginTableCell());

				response.Append(SDLayoutHelper.TextBlock(GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false, null));

				response.Append(SDLayoutHelper.EndTableCell());

				response.Append(SDLayoutHelper.EndTableRow());
			}

			// Both branches share this closing tag.
			response.Append(SDLayoutHelper.EndTable());
			return response.ToString();
		}


		///////////////////////////////////////////////////////////////////////
		public override int GetHelpPageId()
		{
			return 19931;
		}

	}
}
