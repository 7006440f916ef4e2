/*
 * Builds, as text, the body of the web form's generated Refresh event. The branch is chosen by
 * whether the designed part is a login form. The full branch encloses its output between
 * object-security start and end code. It calls the StartPage and RefreshPage subroutines, runs
 * form-wide initialization, and emits per-grid selection, configuration, state-loading, refresh
 * and load code. The login branch emits a shorter per-grid sequence and skips security wrapping
 * and StartPage. Both end with dynamic layout code, and the order of every append is the order of
 * statements in the generated event.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Linq;
	using System.Text;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.Helpers.PopOver;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
	using LanviRa.Resources;

	/// <summary>
	/// Nodo WebPanel
	/// </summary>
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible=false, CaptionProperties = "Title")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.LocalDefinition, "WizardStepCompleted", isTemp: true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.LocalDefinition, "PopOverSelectedUrl", isTemp: true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.LocalDefinition, "FoundColumn", isTemp: true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.LocalDefinition, "PopOverControlsItem", isTemp: true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.LocalDefinition, "ModalWindowOrigin", isTemp: true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.LocalDefinition, "MultipleFilterItem_{InternalName}", isTemp: true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.LocalDefinition, "GridColumns", isTemp: true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.LocalDefinition, "CurrentColumn", isTemp: true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.LocalDefinition, "AttributeName", isTemp: true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.LocalDefinition, "WizardItemInCollection", isTemp: true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.LocalDefinition, "WizardItemIndex", isTemp: true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.LocalDefinition, "SavedGridView", isTemp: true)]
	[VariableDef("Session")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.LocalDefinition, "ColumnTitle", isTemp: true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.LocalDefinition, "SELDAZOFilterValuesSDTItem_{InternalName}", isTemp: true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.LocalDefinition, "WizardMainSDT", isTemp: true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.WebVar, ControlVisibilityType_Enum.LocalDefinition, "K2BT_ModalWindowComponent", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.LocalDefinition, "GridColumnSelectedByDefault", isTemp: true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.LocalDefinition, "GridConfiguration", isTemp: true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.LocalDefinition, "SELDAZOFilterValuesSDT_{InternalName}", isTemp: true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.LocalDefinition, "GridColumn", isTemp: true)]
	[ControlDef("ModalWindow", ControlType_Enum.WebVar, ControlVisibilityType_Enum.LocalDefinition, "K2BT_ModalWindow", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Global, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Global, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Global, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Global, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Global, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Collection, "ControlsList", isTemp: true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.LocalDefinition, "ControlsListItem", isTemp: true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.LocalDefinition, "ConfirmMessage", isTemp: true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.WebVar, ControlVisibilityType_Enum.LocalDefinition, "K2BT_ConfirmDialog", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Collection, "ConfirmationSubId", isTemp: true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Global, MethodVisibilityType_Enum.Global, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.LocalDefinition, "ConfirmationRequired", isTemp: true)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Collection, "ActivityListItem", isTemp: true)]
	[MethodDef("Refresh", MethodType_Enum.Global, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Collection, "ActivityList", isTemp: true)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Global, MethodVisibilityType_Enum.Global, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Global, MethodVisibilityType_Enum.Global, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Global, MethodVisibilityType_Enum.Global, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Global, MethodVisibilityType_Enum.Global, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Collection, "LineSeparatorControlsList", isTemp: true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebVar, ControlVisibilityType_Enum.LocalDefinition, "PopOver_WC", true)]
	[MethodDef("Start", MethodType_Enum.Global, MethodVisibilityType_Enum.Public, "Start", false)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.WebVar, ControlVisibilityType_Enum.LocalDefinition, "PopOver_UC", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Collection, "GridState", isTemp: true)]
	[ControlDef("PopOverSection", ControlType_Enum.WebVar, ControlVisibilityType_Enum.LocalDefinition, "PopOver_Section", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.LocalDefinition, "ModalEventProgramName", isTemp: true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.LocalDefinition, "WizardData", isTemp: true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.LocalDefinition, "ModalEventReturnValues", isTemp: true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.LocalDefinition, "ServerNowVariable", isTemp: true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.LocalDefinition, "GridStateFilterValue", isTemp: true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.LocalDefinition, "ServerDateVariable", isTemp: true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.LocalDefinition, "GridStateKey", isTemp: true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.WebVar, ControlVisibilityType_Enum.LocalDefinition, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebVar, ControlVisibilityType_Enum.LocalDefinition, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.LocalDefinition, "HttpRequest", isTemp: false)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.WebVar, ControlVisibilityType_Enum.LocalDefinition, "LineSeparatorUserControl", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.LocalDefinition, "LineSeparatorControlsListItem", isTemp: true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Collection, "MultiRowCurrentIndex", isTemp: true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.LocalDefinition, "TrnContext", isTemp: false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.LocalDefinition, "TrnContextAtt", isTemp: false)]
	[VariableDef("Message", VariableVisibilityType_Enum.LocalDefinition, "Message", isTemp: false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Collection, "InCollection", isTemp: true)]
	[VariableDef("Window", VariableVisibilityType_Enum.LocalDefinition, "Window", isTemp: false)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.LocalDefinition, "PopOverControls", isTemp: true)]
	public partial class WebFormNode : BaseDesignerRootNode,
										IAbstractWebFormGenerator,
										IVariablesGenerator,
										IMethodsGenerator,
										ISelectWebFormGenerator,
										IRulesGenerator,
										IVariablesDefinitionGenerator,
										IGetCommands,
										INodeGetDefaultValue,
										IWebFormGenerator,
										INodeIsVisibleProperty,
										ILanviRaPreview,
										IHTMLFormProcessor,
										IDynamicVariablesGenerator,
										IPopOverGenerator,
										IForm
	{
		#region Generator

		#region Refresh

		/// <summary>
		/// Refresh Event code
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			// A single builder collects the whole event body; every helper below appends to it in
			// place, so the call order here is the statement order of the output.
			StringBuilder sbRefresh = new StringBuilder();

			// True only when the designed part, taken from the node returned by
			// GetTransactionOrKbToBeDesigned (cast with as), is a LoginFormNode; it picks which of
			// the two branches writes the event.
			bool isLoginForm = GetDesignedPartFromNode(GetTransactionOrKbToBeDesigned() as WebFormNode) is LoginFormNode;

			// Code placed on the layout for the Refresh event is written first in both branches,
			// ahead of any generated logic.
			AppendEventCodeFromLayout(sbRefresh, "Refresh");
			if (!isLoginForm)
			{
				// Opens the object-security block; AppendEndObjectSecurityCode closes it at the
				// end of this branch, and the two calls must stay paired so the generated
				// statements between them remain enclosed.
				AppendStartObjectSecurityCode(sbRefresh);

				// The wizard data load is written only when a wizard main node exists, and it
				// comes before the StartPage call so it runs first in the generated event.
				if (GetWizardMainNode() != null)
					AppendWizardSDTLoad(sbRefresh);

				// The subroutine name comes from GetMethodName rather than a literal, so the call
				// matches the name under which StartPage is actually generated.
				sbRefresh.AppendLine("Do " + GetMethodName("StartPage"));

				// Form-wide initialization runs before any per-grid code: conditional confirm,
				// grids, multiple selection, attributes, variables, then stand-alone actions.
				InitializeConditionalConfirm(sbRefresh);
				CodeGridsInitialization(sbRefresh);
				AppendMultipleSelectionInitializationCode(sbRefresh);
				CodeAttributesInitialization(sbRefresh);
				CodeVariablesInitialization(sbRefresh);
				CodeInitializeStandAloneActionsRefresh(sbRefresh);

				// For each grid the order is multiple-selection variables, grid configuration,
				// refresh for SDT-based grids, a blank line, optional saved-state load, the grid's
				// own refresh code, and finally load code for SDT grids.
				foreach (BaseGridNode grid in this.SelectGrids())
				{
					CodeUpdateMultipleSelectionVariables(sbRefresh, grid);
					AppendApplyGridConfigurationInvokation(sbRefresh, grid);
					AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, grid);
					sbRefresh.AppendLine();

					// Saved grid state is considered only for grids that enable it; other grids go
					// straight to their refresh code.
					if (grid.GridStateEnabled)
					{
						// Code for refreshing grids.
						StringBuilder sbGridRefresh = new StringBuilder();
						// State-loading code goes into a separate builder first, so the output can
						// be checked before anything is written to the event.
						grid.AppendLoadGridStateCode(sbGridRefresh);

						// An enabled grid that produces no state code adds nothing, so no empty
						// If/EndIf block is emitted.
						if (!string.IsNullOrEmpty(sbGridRefresh.ToString()))
						{
							// The saved state is restored only when the request method is GET; on
							// any other method the wrapped code is skipped at run time.
							sbRefresh.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
							sbRefresh.Append(sbGridRefresh);
							sbRefresh.AppendLine("EndIf");
						}
					}

					// Refresh code is appended after any state load, so in the generated event it
					// runs with the restored state already applied.
					grid.AppendRefreshCode(sbRefresh);

					// Only SDT grids get load code in this branch, and it follows their refresh
					// code; the login branch instead writes load code first for every grid.
					if (grid.GridVariable == BaseGridNode.GridType_Enum.SDTGrid)
						grid.AppendLoadCode(sbRefresh);
				}

				// After the grids: combo actions, security checks for all elements, attribute SDT
				// routines, then visibility updates for action groups outside grids.
				CodeInitializeComboActions(sbRefresh);
				CodeCheckAllSecurity(sbRefresh);
				CodeUpdateAttributesSDTRoutines(sbRefresh);
				AppendActionGroupVisibilityUpdates(sbRefresh);

				// RefreshPage is called after all generated refresh logic, followed by a blank
				// line and then the closing security code.
				sbRefresh.AppendLine("Do " + GetMethodName("RefreshPage"));
				sbRefresh.AppendLine();

				AppendEndObjectSecurityCode(sbRefresh);
			}
			else
			{
				// Login branch: every grid, whatever its type, gets load code first, then
				// paging-control updates, which the full branch does not emit, then the same
				// selection, configuration and SDT refresh steps.
				foreach (BaseGridNode grid in this.SelectGrids())
				{
					grid.AppendLoadCode(sbRefresh);
					CodeUpdatePagingControls(sbRefresh, grid);
					CodeUpdateMultipleSelectionVariables(sbRefresh, grid);
					AppendApplyGridConfigurationInvokation(sbRefresh, grid);
					AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, grid);
				}

				// This branch updates the conditional confirm variables instead of initializing
				// them. Security checks come after the attribute SDT routines here, the reverse of
				// the full branch.
				CodeUpdateConditionalConfirmVariables(sbRefresh);
				CodeInitializeComboActions(sbRefresh);
				CodeUpdateAttributesSDTRoutines(sbRefresh);
				CodeCheckAllSecurity(sbRefresh);

				// The login branch also ends its generated logic with RefreshPage, but without
				// security wrapping or a trailing blank line.
				sbRefresh.AppendLine("Do " + GetMethodName("RefreshPage"));
			}

			// Dynamic layout code for Refresh is appended after either branch, so it is always the
			// last part of the event.
			AppendDynamicLayoutStandardCode(sbRefresh, "Refresh");

			return sbRefresh.ToString();
		}

		// Writes a call to each action group's UpdateVisibility method, only when the form is
		// generated as the main object. It selects every ActionGroup element below this node and
		// drops any group nested inside a BaseGridNode, so grid action groups get no call from
		// here. With three groups, one of them inside a grid, two Do lines are written. For any
		// other generator value nothing is appended.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void AppendActionGroupVisibilityUpdates(StringBuilder sbRefresh)
		{
			if (WebFormGenerator == WebFormGenerators_Enum.MainObject)
			{
				foreach (ActionGroupNode g in SelectElements<ActionGroupNode>(".//ActionGroup").Where(g => !g.IsInsideParentType<BaseGridNode>()))
				{
					sbRefresh.AppendLine("Do " + g.GetMethodName("UpdateVisibility"));
				}
			}
		}
		#endregion

		#endregion
	}
}
