/*
 * Builds the generated source text of the form's Refresh event and returns it as one string.
 * GenerateRefreshEvent first adds any Refresh code from the layout, then takes one of two paths. A
 * form that no web form encloses gets the full sequence: security start, optional wizard SDT load,
 * StartPage, initialization, per-grid refresh, checks and RefreshPage. A nested form gets only
 * per-grid refresh, the update routines and RefreshPage. Both paths end with the dynamic layout
 * standard code, and the generated statements appear in the order they are appended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Nodo Form
	/// </summary>
	public partial class WebFormNode
	{
		#region Refresh event

		/// <summary>
		/// Genera el método Refresh
		/// </summary>
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public String GenerateRefreshEvent()
		{
			StringBuilder sbRefresh;

			IEnumerator<BaseGridNode> grids;

			// The `as` cast gives null when the root's parent is missing or is not a WebFormNode,
			// so either case counts as the main form.
			bool isMainForm = IsMainForm(RootElement.Parent as WebFormNode);

			sbRefresh = new StringBuilder();
			AppendEventCodeFromLayout(sbRefresh, "Refresh");

			if (isMainForm)
			{
				// This security start is closed by AppendEndObjectSecurityCode near the end of
				// this branch, so everything appended between them sits inside that wrapper.
				AppendStartObjectSecurityCode(sbRefresh);

				if (GetWizardMainNode() != null)
				{
					AppendWizardSDTLoad(sbRefresh);
				}

				// StartPage is called after the security start and any wizard load, but before the
				// grid, attribute and variable initialization.
				sbRefresh.AppendLine("Do " + GetEventNameFromId("StartPage"));

				InitializeConditionalConfirm(sbRefresh);

				CodeGridsInitialization(sbRefresh);
				AppendMultipleSelectionInitializationCode(sbRefresh);
				CodeAttributesInitialization(sbRefresh);
				CodeVariablesInitialization(sbRefresh);
				CodeInitializeStandAloneActionsRefresh(sbRefresh);

				// The enumerator is walked by hand and disposed in finally, which has the same
				// effect as a foreach loop.
				grids = SelectGrids().GetEnumerator();
				try
				{
					while (grids.MoveNext())
					{
						BaseGridNode gridNode = grids.Current;

						StringBuilder sbApplyCode;

						CodeUpdateMultipleSelectionVariables(sbRefresh, gridNode);
						AppendApplyGridConfigurationInvokation(sbRefresh, gridNode);
						AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, gridNode);
						sbRefresh.AppendLine();

						if (gridNode.HasApplyCode())
						{
							// Generacion de codigo Apply
							sbApplyCode = new StringBuilder();
							gridNode.CodeApplyStatement(sbApplyCode);

							if (!String.IsNullOrEmpty(sbApplyCode.ToString()))
							{
								// The generated code runs the apply statements only when the HTTP
								// request method is Get.
								sbRefresh.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
								sbRefresh.Append(sbApplyCode);
								sbRefresh.AppendLine("EndIf");
							}
						}

						gridNode.CodeRefreshEvent(sbRefresh);

						// SDT grids also get their grid refresh code here, after CodeRefreshEvent.
						// In the nested path, every grid gets it first.
						if (gridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
						{
							gridNode.AppendGridRefreshCode(sbRefresh);
						}
					}
				}
				finally
				{
					if (grids != null) grids.Dispose();
				}

				CodeInitializeComboActions(sbRefresh);

				CodeCheckAllSecurity(sbRefresh);

				CodeUpdateAttributesSDTRoutines(sbRefresh);
				AppendActionGroupVisibilityUpdates(sbRefresh);

				sbRefresh.AppendLine("Do " + GetEventNameFromId("RefreshPage"));
				sbRefresh.AppendLine();
				AppendEndObjectSecurityCode(sbRefresh);
			}
			else
			{
				// Nested forms add paging control updates for each grid and skip the apply and
				// CodeRefreshEvent code.
				grids = SelectGrids().GetEnumerator();
				try
				{
					while (grids.MoveNext())
					{
						BaseGridNode gridNode = grids.Current;
						gridNode.AppendGridRefreshCode(sbRefresh);

						CodeUpdatePagingControls(sbRefresh, gridNode);
						CodeUpdateMultipleSelectionVariables(sbRefresh, gridNode);
						AppendApplyGridConfigurationInvokation(sbRefresh, gridNode);
						AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, gridNode);
					}
				}
				finally
				{
					if (grids != null) grids.Dispose();
				}

				CodeUpdateConditionalConfirmVariables(sbRefresh);

				CodeInitializeComboActions(sbRefresh);

				CodeUpdateAttributesSDTRoutines(sbRefresh);

				CodeCheckAllSecurity(sbRefresh);

				sbRefresh.AppendLine("Do " + GetEventNameFromId("RefreshPage"));
			}

			AppendDynamicLayoutStandardCode(sbRefresh, "Refresh");

			return sbRefresh.ToString();
		}

		private void AppendActionGroupVisibilityUpdates(StringBuilder sbRefresh)
		{
			IEnumerator<ActionGroupNode> groups;

			// Only the Web generator emits these calls. Each group outside any grid gets a call to
			// its own UpdateVisibility event.
			if (this.WebFormGenerator == WebFormGenerators_Enum.Web)
			{
				groups = SelectElements<ActionGroupNode>(".//ActionGroup")
					.Where(g => !g.IsInsideParentType<BaseGridNode>())
					.GetEnumerator();

				try
				{
					while (groups.MoveNext())
					{
						ActionGroupNode group = groups.Current;
						sbRefresh.AppendLine("Do " + group.GetEventNameFromId("UpdateVisibility"));
					}
				}
				finally
				{
					if (groups != null) groups.Dispose();
				}
			}
		}
		#endregion
	
		// GenerateRefreshEvent passes the web form that encloses this form's root. A form no
		// other web form encloses (null) is the main form and gets the full refresh sequence.
		private static bool IsMainForm(WebFormNode enclosingForm)
		{
			return enclosingForm == null;
		}
}
}
