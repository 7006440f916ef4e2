/*
 * Emits generated code text for a web form into caller-supplied StringBuilders by walking the
 * node's grid, line-separator and attribute-group child nodes. One helper writes rows-per-page
 * initialization for paging grids, another creates a separator list variable and appends each
 * separator's load code, and the last appends refresh calls for groups bound to the top level of
 * an SDT.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Text;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Helpers.PopOver;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;


	public partial class WebFormNode
	{
		/// <summary>
		/// Grids without paging or with empty page options emit nothing; each remaining grid gets
		/// its own load, fallback and assignment block.
		/// </summary>
		private void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
		{
			foreach (BaseGridNode baseGridNode in this.SelectGrids())
			{
				if (baseGridNode.ShouldGeneratePaging() && !string.IsNullOrEmpty(baseGridNode.GetPageOptionsValue()))
				{
					sb.AppendLine("SELDAZOLoadRowsPerPage.Call(&PgmName, !\"" + baseGridNode.GetControlNameFromId("Grid") + "\", &" + baseGridNode.GetVariableNameFromId("RowsPerPage") + ", &" + baseGridNode.GetVariableNameFromId("RowsPerPageLoaded") + ")");
					// The stored value is kept when the load reports success; otherwise the grid's
					// configured default from GetRowsPerPage is written in.
					sb.AppendLine("If not &" + baseGridNode.GetVariableNameFromId("RowsPerPageLoaded"));
					sb.AppendLine(string.Format("&{0} = {1}", baseGridNode.GetVariableNameFromId("RowsPerPage"), baseGridNode.GetRowsPerPage()));
					sb.AppendLine("EndIf");
					sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("GridSettingsRowsPerPage") + " = &" + baseGridNode.GetVariableNameFromId("RowsPerPage"));
					// Only base-table and SDT grids get their Rows property set; other grid types
					// only receive the settings variable.
					if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable || baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
					{
						sb.AppendLine(baseGridNode.GetControlNameFromId("Grid") + ".Rows = &" + baseGridNode.GetVariableNameFromId("RowsPerPage"));
					}
				}
			}
		}

		private void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
		{
			if (this.ShouldGenerateLineSeparatorUserControl())
			{
				// The list variable is recreated before any separator load code is appended, and
				// only when the separator user control is generated.
				sb.AppendLine(string.Format("&{0} = new()", this.GetVariableNameFromId("LineSeparatorControlsList")));
				foreach (LineSeparatorNode lineSeparatorNode in SelectElements("//LineSeparator"))
				{
					lineSeparatorNode.AppendUserControlLoadCode(sb);
				}
			}
		}

		private void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
		{
			foreach (AttributesNode attributesNode in SelectElements(".//Attributes"))
			{
				// Only groups bound to the top level of an SDT get a reload call on refresh: only
				// they generate the UserSDTLoad subroutine (a sub-level is filled through the
				// enclosing node's variable).
				if (attributesNode.BasedOnSDT != null && string.IsNullOrEmpty(attributesNode.BasedOnSDTLevel))
				{
					// Each call begins with CRLF, so it starts on its own line even when sbRefresh
					// does not end with a newline.
					sbRefresh.AppendFormat("\r\nDo {0}", attributesNode.GetEventNameFromId("UserSDTLoad"));
				}
			}
		}
	}
}
