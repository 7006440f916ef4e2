/*
 * Builds the table markup for a user-region node in a panel layout. It asks the owning form for
 * the current layout within the given layout XML, then looks for a table already saved under this
 * node's control name. If that table exists, its rows are reused. Otherwise, a one-cell table
 * holding a placeholder text block is emitted.
 */
using System.Text;
using System.Linq;
using System.Xml;
using System.Drawing.Design;
using System.Drawing;
using System.ComponentModel.Design;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.VisualStudio;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices;
using Jalnora.Common.Properties;
using Jalnora.Packages.Patterns;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.UI;
using Jalnora.SELDAZO.Common.Utils.Reflection;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("PlaceHolderTextBlock", ControlType_Enum.GridCells, ControlVisibilityType_Enum.Always, "I_PlaceHolderTextBlock_{InternalName}", true)]
	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Id", InternalNameVisible = true)]
	[ControlDef("UserRegion", ControlType_Enum.GridCells, ControlVisibilityType_Enum.Always, "I_UserRegion_{InternalName}", true)]
	public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
	{
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode tableOutput = null;

			// The lookup can yield null, and that case is handled below the same way as a missing
			// table.
			tableOutput = (((this.FormDesignerPart).RootElement)as SDForm).GetCurrentLayoutFromXML(layoutRoot);

			StringBuilder result = new StringBuilder();

			string controlName = base.GetControlNameFromId("UserRegion");

			result.Append(SDLayoutHelper.BeginTable(controlName));

			XmlNode table = null;
			if (tableOutput != null)
				table = tableOutput.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", controlName));

			if (table == null)
			{
				result.Append(SDLayoutHelper.BeginTableRow());
				result.Append(SDLayoutHelper.BeginTableCell());
				result.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.TextBlock(base.GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false, null));
				result.Append(SDLayoutHelper.EndTableCell());
				result.Append(SDLayoutHelper.EndTableRow());
			}
			else
			{
				// Only the inner XML is copied, so the saved rows land inside the table opened
				// above instead of nesting a second table.
				result.Append(table.InnerXml);
			}

			result.Append(SDLayoutHelper.EndTable());

			return result.ToString();
		}
		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId() { return 19931; }
	}
}
