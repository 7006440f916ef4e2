/*
 * Builds the layout markup for a user region node as one table named after its UserRegion control.
 * If the current layout already holds a table with that control name, its inner rows are reused.
 * Otherwise one row with a disabled placeholder text block is written. The control definitions on
 * the class supply both names that GetLayout looks up.
 */
using System.Linq;
using System.Text;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers.Environment;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Udm.Framework;
using System.Xml;
using Jalnora.Common;
using Jalnora.Genexus.Common;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition(NodeType.UserRegion, false, "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Id", InternalNameVisible = true)]
	[ControlDef(TypeName.UserRegion, ControlType_Enum.Present, ControlVisibilityType_Enum.Both, "I_UserRegion_{InternalName}", true)]
	[ControlDef(TypeName.PlaceHolderTextBlock, ControlType_Enum.Present, ControlVisibilityType_Enum.Both, "I_PlaceHolderTextBlock_{InternalName}", true)]
	public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
	{
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode currentLayout = (FormDesignerPart.RootElement as SDForm).GetCurrentLayoutFromXML(layoutRoot);

			StringBuilder builder = new StringBuilder();

			string userRegionControlName = (string)GetControlNameFromId("UserRegion");

			builder.Append(SDLayoutHelper.BeginTable(userRegionControlName, null, null));

			// When there is no current layout, nothing can be reused, so the search is skipped and
			// the placeholder path runs.
			XmlNode existingTable = currentLayout != null
				? currentLayout.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", userRegionControlName))
				: null;

			if (existingTable != null)
			{
				// Only the inner XML is copied, because BeginTable and EndTable already write the
				// table's own opening and closing tags around it.
				builder.Append(existingTable.InnerXml);
			}
			else
			{
				// The placeholder is one row with one cell holding a disabled text block that
				// collapses its space when hidden.
				builder.Append(SDLayoutHelper.BeginTableRow());
				builder.Append(SDLayoutHelper.BeginTableCell());
				builder.Append(SDLayoutHelper.TextBlock(GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false/*enabled*/, null));
				builder.Append(SDLayoutHelper.EndTableCell());
				builder.Append(SDLayoutHelper.EndTableRow());
			}

			builder.Append(SDLayoutHelper.EndTable());

			return builder.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19931;
		}
	}
}
