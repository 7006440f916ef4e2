/*
 * Builds the source text of the generated web form's Refresh event. The class attributes declare
 * the events, subroutines, controls and variables that generated code refers to by name.
 * GenerateRefreshEvent fills one StringBuilder in a fixed order. It starts with the layout's own
 * Refresh code. Then it emits either a full initialization sequence or a shorter per-grid reload,
 * chosen by the root node's InitializeInRefresh flag, and it ends with the dynamic layout code.
 * AppendActionGroupVisibilityUpdates is one step of the initialization sequence and adds a
 * visibility call for each action group outside a grid.
 */
using System;
using Artech.Common.Helpers.Structure;
using System.Text;
using Artech.Genexus.Common.Objects;
using System.Linq;
using LanviRa.Resources;
using Artech.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each MethodDef, ControlDef and VariableDef gives a member its key, its kind and visibility,
	// the name used in generated code and a boolean flag. Subroutine names are quoted, such as
	// 'U_RefreshPage'. The filter variables carry an {InternalName} placeholder in their generated
	// names.
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Extensible, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Extensible, "PopOver_UC.ClearComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Extensible, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Extensible, "K2BT_ModalWindow.OnClose", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Extensible, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
	[VariableDef("Guid")]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Protected, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Protected, "ModalWindowOrigin", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Extensible, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Extensible, "Start", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
	public partial class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		#region Refresh Event
		// The "Refresh" key matches the Refresh event declared by the MethodDef attributes on the
		// class. This method therefore supplies that event's body.
		[ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("Refresh")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GenerateRefreshEvent()
		{
			// The flag is read from the instance's root node, not from this node, so every node
			// reads the root form's setting.
			bool initializeInRefresh = (Instance.Root as WebFormNode).InitializeInRefresh;
			StringBuilder sbRefresh = new StringBuilder();
			// Refresh code defined in the layout is written first, so it runs before any generated
			// code in the event.
			AppendEventCodeFromLayout(sbRefresh, "Refresh");

			// When true, Refresh carries the full page setup: security, wizard, grids, attributes,
			// variables and actions. When false, it only reloads grids and updates state that can
			// change between refreshes.
			if (initializeInRefresh)
			{
				// Opens the object security block. AppendEndObjectSecurityCode closes it at the
				// end of this branch, so everything between them is enclosed by the two parts.
				AppendStartObjectSecurityCode(sbRefresh);
				// Wizard SDT loading is emitted only when a wizard main node exists. It is emitted
				// before the StartPage call, so that call comes after the load in the generated
				// code.
				if (GetWizardMainNode() != null)
				{
					AppendWizardSDTLoad(sbRefresh);
				}
				// Calls the user subroutine declared for the StartPage key, whose generated name
				// is 'U_StartPage'. The steps below are emitted after it.
				sbRefresh.AppendLine("Do " + GetMethodName("StartPage"));
				InitializeConditionalConfirm(sbRefresh);
				CodeGridsInitialization(sbRefresh);
				AppendMultipleSelectionInitializationCode(sbRefresh);
				CodeAttributesInitialization(sbRefresh);
				CodeVariablesInitialization(sbRefresh);
				CodeInitializeStandAloneActionsRefresh(sbRefresh);
				// For each grid, the order is: multiple selection variables, grid configuration,
				// SDT-based refresh code, an optional grid state load, initialization, and finally
				// loading for SDT grids only.
				foreach (BaseGridNode grid in SelectGrids())
				{
					CodeUpdateMultipleSelectionVariables(sbRefresh, grid);
					AppendApplyGridConfigurationInvokation(sbRefresh, grid);
					AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, grid);
					sbRefresh.AppendLine();
					if (grid.HasGridState)
					{
						// The grid state code goes into its own builder so it can be tested for
						// emptiness. If the grid appends nothing, no If/EndIf wrapper is emitted.
						StringBuilder sbGridState = new StringBuilder();
						grid.AppendLoadGridStateCode(sbGridState);
						if (!string.IsNullOrEmpty(sbGridState.ToString()))
						{
							// The grid state load is wrapped in a GET request check. It runs on
							// the page's initial GET and is skipped for requests with other
							// methods, such as POST postbacks.
							sbRefresh.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
							sbRefresh.Append(sbGridState);
							sbRefresh.AppendLine("EndIf");
						}
					}
					grid.AppendInitializationCode(sbRefresh);
					// In this branch only SDT grids get load code. Other grid types are
					// initialized but not loaded here.
					if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
					{
						grid.AppendLoadCode(sbRefresh);
					}
				}
				CodeInitializeComboActions(sbRefresh);
				// Security checks come after combo action initialization and before the attribute
				// SDT routines. The other branch runs the last two in the opposite order.
				CodeCheckAllSecurity(sbRefresh);
				CodeUpdateAttributesSDTRoutines(sbRefresh);
				AppendActionGroupVisibilityUpdates(sbRefresh);
				// The user's RefreshPage subroutine is called after all generated setup and before
				// the security block closes, so it sees the initialized state.
				sbRefresh.AppendLine("Do " + GetMethodName("RefreshPage"));
				sbRefresh.AppendLine();
				AppendEndObjectSecurityCode(sbRefresh);
			}
			else
			{
				// Without initialization in Refresh, every grid gets load code regardless of type,
				// followed by its paging controls. None of the initialization, grid state or
				// action group visibility steps are emitted.
				foreach (BaseGridNode grid in SelectGrids())
				{
					grid.AppendLoadCode(sbRefresh);
					CodeUpdatePagingControls(sbRefresh, grid);
					CodeUpdateMultipleSelectionVariables(sbRefresh, grid);
					AppendApplyGridConfigurationInvokation(sbRefresh, grid);
					AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, grid);
				}
				// Only the conditional confirmation variables are updated here. The full
				// InitializeConditionalConfirm call belongs to the initialization branch.
				CodeUpdateConditionalConfirmVariables(sbRefresh);
				CodeInitializeComboActions(sbRefresh);
				CodeUpdateAttributesSDTRoutines(sbRefresh);
				CodeCheckAllSecurity(sbRefresh);
				// RefreshPage is called in both branches. Here it follows the security check, with
				// no surrounding security block.
				sbRefresh.AppendLine("Do " + GetMethodName("RefreshPage"));
			}
			// Dynamic layout code is appended last in both branches, after the RefreshPage call.
			AppendDynamicLayoutStandardCode(sbRefresh, "Refresh");
			return sbRefresh.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendActionGroupVisibilityUpdates(StringBuilder sbRefresh)
		{
			// Visibility updates are emitted only when WebFormGenerator equals the enum's default
			// value. For any other generator, nothing is appended.
			if (WebFormGenerator != default(WebFormGenerators_Enum))
			{
				return;
			}

			// Selects action groups below this node with the ".//ActionGroup" path and skips any
			// that have a grid ancestor. Each remaining group gets one call to its own
			// UpdateVisibility method, in selection order.
			foreach (ActionGroupNode group in base.SelectElements<ActionGroupNode>(".//ActionGroup").Where(g => !g.IsInsideParentType<BaseGridNode>()))
			{
				sbRefresh.AppendLine("Do " + group.GetMethodName("UpdateVisibility"));
			}
		}
		#endregion
	}
}
