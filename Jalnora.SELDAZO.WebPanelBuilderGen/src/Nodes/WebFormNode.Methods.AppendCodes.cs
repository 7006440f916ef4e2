/*
 * Appends generated event code for the web form root node into StringBuilders, one method per
 * concern: rows-per-page setup for each grid, line separator user control start, SDT load and
 * refresh steps for one grid, and wizard start. Work that belongs to child nodes is found with
 * SelectElements or SelectSingleElement queries ("//" searches the whole tree, ".//" only below
 * this node) and handed to that node's own Append method. CodeUpdateSDTRoutines emits its steps in
 * a fixed order: multi-row updates, paging, the no-results message, and then the
 * grid-type-specific load or refresh.
 */
using System.Linq;
using System.Text;
using Artech.Common;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Core.UI;
using LanviRa.Utils.Strings;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Architecture.Common.Services;
using Artech.GXplorer.Common;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Resources;
using Artech.Common.Framework;
using Artech.Architecture.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class WebFormNode
	{
		#region AppendInitializeCode routines
		private void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
		{
            // Coupled grids are skipped entirely, so they get neither the guarded rows-per-page
            // load nor the default assignment below.
            foreach (BaseGridNode baseGridNode in SelectGrids())
            {
                if (baseGridNode.IsCoupled)
                    continue;

				string rowsPerPageLoaded = baseGridNode.GetRowsPerPageLoaded();
				// Example: loaded flag X, SDT grid G and rows variable R produce "If not &X", then
				// SELDAZOLoadRowsPerPage.Call(&PgmName, !"G", &R, &X), then "EndIf".
				if (!rowsPerPageLoaded.IsNullOrEmpty())
				{
					// Update related variables from Grid node (rows per page control)
					sb.AppendLine($"If not &{rowsPerPageLoaded}");

					if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
					{
						sb.AppendLine("SELDAZOLoadRowsPerPage.Call(&PgmName, !\"" + baseGridNode.GetGrid() + "\", &" + baseGridNode.GetRowsPerPage() + ", &" + rowsPerPageLoaded + ")");
					}
					else if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						sb.AppendLine(baseGridNode.GetGrid() + ".Rows = &" + baseGridNode.GetRowsPerPage());
					}
					else
					{
						// Grid types other than SDTGrid and WithBaseTable copy the rows value into
						// the grid settings variable instead of the grid.
						sb.AppendLine("&" + baseGridNode.GetGridSettingsRowsPerPage() + " = &" + baseGridNode.GetRowsPerPage());
					}
					sb.AppendLine("EndIf");
				}

                // Emitted after the guarded block, so for grids with these buttons the variable is
                // set to DefaultRowsPerPage; with R and 10 this is "&R = 10".
                if (baseGridNode.HasRowsPerPguiButtons())
                {
                    sb.AppendLine(string.Format("&{0} = {1}", baseGridNode.GetRowsPerPage(), baseGridNode.DefaultRowsPerPage));
                }
            }
		}
        #endregion

        private void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
        {
            if (ShouldGenerateLineSeparatorUserControl())
            {
                // The list variable is created once, before any LineSeparator node appends its own
                // start code.
                sb.AppendLine(string.Format("&{0} = new()", LineSeparatorControlsList.Get()));
                //recursively search for all LineSeparator nodes in the tree
                foreach (LineSeparatorNode lsNode in this.SelectElements("//LineSeparator"))
                {
                    lsNode.AppendLineSeparatorUserControlStartCode(sb);
                }
            }
        }

        #region CodeUpdateSDTRoutines
		private void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
		{
			// ".//" limits the search to Attributes nodes below this node, and nodes without a
			// user SDT get no Do line.
			foreach (AttributesNode attributesNode in this.SelectElements(".//Attributes"))
			{
				if (string.IsNullOrEmpty(attributesNode.GetUserSDT())) continue;
				sbRefresh.AppendLine("\r\nDo " + attributesNode.UserSDTLoad());
			}
		}
		private void CodeUpdateSDTRoutines(StringBuilder sbRefresh, BaseGridNode baseGridNode)
		{
			// For multi-row grids the text, where-string and parameter updates come before every
			// paging line.
			if (IsMultiRowGrid(baseGridNode))
			{
				UpdateMultiRowText(sbRefresh, baseGridNode);
				UpdateStringWhere(sbRefresh, baseGridNode);
				UpdateParameters(sbRefresh, baseGridNode);
			}

            // Only add paging functionality if rows per page is not unlimited, i.e. not 0
            if (baseGridNode.DefaultRowsPerPage > 0)
            {
                if (baseGridNode.LabelShowing())
                {
                    sbRefresh.AppendLine("Do " + baseGridNode.UpdateFilterSummary());
                }
                if (baseGridNode.NextCurrentPage())
                {
                    // The paging controls routine is skipped for single-result services and
                    // coupled grids, even when NextCurrentPage is true.
                    if (!baseGridNode.IsSingleResultService() && !baseGridNode.IsCoupled)
                    {
                        sbRefresh.AppendLine("Do " + baseGridNode.UpdatePagingControls());
                    }
                }

	            // Updated GXPager control (only for classic grids)
	            if (baseGridNode.HasGXPagerControl)
	            {
		            sbRefresh.AppendLine($"{baseGridNode.Get("GXGrid")}.PagingControls = &{baseGridNode.Get("GXPagingControls")}");
	            }
            }

            if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
				if (baseGridNode.HasLastGridSDTResultsMessage())
				{
					// The no-results table is shown only on page 1 with an empty SDT collection;
					// every other case hides it, including an empty later page.
					sbRefresh.AppendLine($"If &{baseGridNode.CurrentPage} = 1 and &{baseGridNode.SDTVariable}.Count = 0");
					sbRefresh.AppendLine($"{baseGridNode.Get("NoResultsFoundTableName")}.Visible = True");
					sbRefresh.AppendLine("Else");
					sbRefresh.AppendLine($"{baseGridNode.Get("NoResultsFoundTableName")}.Visible = False");
					sbRefresh.AppendLine("EndIf");
				}
            }

            // With no web screen, or for a stand-alone pop-up web block without a grid, no load or
            // refresh code is emitted for any grid type.
            if (HasWebScreen() && !this.IsStandAlonePopUpWebBlockWithoutGrid)
			{
				// SDTGrid and NonBaseTableWithServiceName emit the same Do of the grid's
				// UserSDTLoad routine.
				if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
				{
					sbRefresh.AppendLine("Do " + baseGridNode.UserSDTLoad());
				}
				else if (baseGridNode.GridType == BaseGridNode.GridType_Enum.NonBaseTableWithServiceName)
				{
					sbRefresh.AppendLine("Do " + baseGridNode.UserSDTLoad());
				}
				else if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				{
					// For WithBaseTable grids, the single-result service check comes before the
					// coupled check, so a coupled single-result grid takes the single-result path.
					if (baseGridNode.IsSingleResultService())
					{
						GenerateGridSingleResultServicesRefreshCode(baseGridNode, sbRefresh);
					}
					else
					{
						if (baseGridNode.IsCoupled)
						{
							GenerateGridCoupledRefreshCode(baseGridNode, sbRefresh);
						}
						else
						{
							GenerateGridClassicRefreshCode(baseGridNode, sbRefresh);
						}
					}
				}
			}
		}
        #endregion

		public string GetMethodParameters(Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute method)
		{
			// Returns null for every method definition.
			return null;
		}

		public bool KeepUserParameters(Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute method)
		{
			// Returns false for every method definition.
			return false;
		}

		private void AppendWizardMainStartCode(StringBuilder sb)
		{
			WizardMainNode wizardMainNode = GetWizardMainNode();
			// With no WizardMain node in the tree nothing is appended.
			if (wizardMainNode != null)
			{
				wizardMainNode.AppendWizardMainStartCode(sb);
			}
		}

		internal int GetWizardNodesQuantity()
		{
			// Counts WizardMain nodes anywhere in the tree, while GetWizardMainNode returns only
			// one match.
			return SelectElements("//WizardMain").Count;
		}

		internal WizardMainNode GetWizardMainNode()
		{
			return SelectSingleElement("//WizardMain") as WizardMainNode;
		}
    }
}
