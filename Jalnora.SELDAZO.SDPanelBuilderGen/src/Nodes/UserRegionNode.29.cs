/*
 * Builds the layout markup for a user region node as one table named after its UserRegion control.
 * When the form's current saved layout already holds a table with that control name, its inner XML
 * is reused. Otherwise the table gets one row and one cell holding a hidden, disabled placeholder
 * text block. The two ControlDef attributes match the ids that GetLayout resolves to control
 * names.
 */
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using GarmeLin.WorkWithDevices.Model;
using SERECOMMON = Jalnora.Packages.Patterns;
using Jalnora.SELDAZO.ObjectDesigner.Builder;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("UserRegion", ControlType_Enum.PlaceHolder, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden, "I_UserRegion_{InternalName}", true)]
	[ControlDef("PlaceHolderTextBlock", ControlType_Enum.PlaceHolder, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden, "I_PlaceHolderTextBlock_{InternalName}", true)]
	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(Icons), InternalNameDescription = "Id", InternalNameVisible = true)]
	public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
	{
		public string GetLayout(LayoutSize s,XmlNode layoutRoot)
		{
			SDForm form = FormDesignerPart.RootElement as SDForm;
			// The root element is expected to be an SDForm, which picks the current layout out of
			// layoutRoot.
			XmlNode currentLayout = form.GetCurrentLayoutFromXML(layoutRoot);
		 StringBuilder output = new StringBuilder();
			string controlName = (string)GetControlNameFromId("UserRegion");
			output.Append(SDLayoutHelper.BeginTable(controlName, null, null));
			// The XPath matches any descendant table whose controlName attribute equals this
			// control's name; with no current layout the search is skipped and the placeholder
			// branch runs.
			XmlNode fieldElement = currentLayout != null ? currentLayout.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", controlName)) : null;
			if (fieldElement != null)
			{
				// Only the inner XML is copied, because the table's start tag is already written
				// above.
				output.Append(fieldElement.InnerXml);
			}
			else
			{
				// Render the User Region PlaceHolder
				output.Append(SDLayoutHelper.BeginTableRow());
				output.Append(SDLayoutHelper.BeginTableCell());
				output.Append(SDLayoutHelper.TextBlock(GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", visible:false, invisibleMode:InvisibleModeEnum.CollapseSpace, enabled:false, null));
				output.Append(SDLayoutHelper.EndTableCell());
				output.Append(SDLayoutHelper.EndTableRow());
			}
			// Closes the table opened before the branch, so both paths return one balanced table.
			output.Append(SDLayoutHelper.EndTable());
			return output.ToString();
		}
		public override int GetHelpPageId()
		{
			return 19931;
		}
	}
}
