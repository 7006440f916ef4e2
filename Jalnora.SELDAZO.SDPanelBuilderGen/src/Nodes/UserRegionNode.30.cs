/*
 * Builds the layout markup for a user region. It opens a table named after the node's "UserRegion"
 * control, then fills it in one of two ways: with the inner XML of a matching table found in the
 * form's current layout, or, when there is none, with one row and cell holding a placeholder text
 * block. It then closes the table.
 */
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using System.Text;
using InstanceProp = Jalnora.Architecture.Common.Objects.Property;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("UserRegion", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "I_UserRegion_{InternalName}", true)]
	[ControlDef("PlaceHolderTextBlock", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "I_PlaceHolderTextBlock_{InternalName}", true)]
	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(Icons),
		InternalNameDescription = "Id", InternalNameVisible = true)]
	public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
	{
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder layout = new StringBuilder();
			string innerUserRegion = (string)this.GetControlNameFromId("UserRegion");
			SDForm palette = this.FormDesignerPart.RootElement as SDForm;
			XmlNode currentLayoutNode = palette.GetCurrentLayoutFromXML(layoutRoot);

			layout.Append(SDLayoutHelper.BeginTable(innerUserRegion, null, null));

			// Searches every descendant of the current layout for a table whose controlName
			// attribute equals the region's control name; a missing layout also leads to the
			// placeholder branch.
			XmlNode innerLayout = currentLayoutNode != null
				? currentLayoutNode.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", innerUserRegion))
				: null;
			// Copying only InnerXml keeps the earlier designed content, because the outer table
			// tags come from BeginTable and EndTable.
			if (innerLayout != null)
				layout.Append(innerLayout.InnerXml);
			else
			{
				layout.Append(SDLayoutHelper.BeginTableRow());
				layout.Append(SDLayoutHelper.BeginTableCell());

				layout.Append(SDLayoutHelper.TextBlock(this.GetControlNameFromId("PlaceHolderTextBlock"),
				  "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false, null));

				layout.Append(SDLayoutHelper.EndTableCell());
				layout.Append(SDLayoutHelper.EndTableRow());
			}

			// Closes the table opened before the branch, in both cases.
			layout.Append(SDLayoutHelper.EndTable());

			return layout.ToString();
		}

		#region Overrides of BaseDesignerNode
		public override int GetHelpPageId()
		{
			return 19931;
		}
		#endregion
	}
}
