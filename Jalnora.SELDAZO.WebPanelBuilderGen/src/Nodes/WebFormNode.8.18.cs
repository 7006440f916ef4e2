/*
 * Builds the generated source text of a web form's Refresh event and declares, through class
 * attributes, the variables, controls and events that the generated object uses.
 * GenerateRefreshEvent threads one StringBuilder through many helpers, so the order of the calls
 * is the order of the emitted code. Layout-defined Refresh code comes first. Then one of two
 * branches runs, chosen by whether the form resolves as called from a modal. Dynamic layout code
 * comes last. AppendActionGroupVisibilityUpdates is used only by the non-modal branch, and only
 * for the PARTS generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Registers this node as the WebForm designer node and lists the variables, controls and
	// methods it declares, each with a visibility and a generated name; some generated names embed
	// an {InternalName} placeholder instead of a fixed text.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Local, "ConfirmationSubId", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Local, "MultiRowCurrentIndex", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Local, "ControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Local, "LineSeparatorControlsList", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Local, "InCollection", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Protected, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Protected, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Local, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Local, "ActivityListItem", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Local, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
	#region CONTROLS
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Local, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Local, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Local, "ContextHelpUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Local, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Local, "LineSeparatorUserControl", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Local, "K2BT_ModalWindowComponent", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Local, "PopOver_UC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Local, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Local, "PopOver_WC", true)]
	#endregion
	#region MODAL_CONFIRM
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "K2BT_ModalWindow.OnClose", true)]
	#endregion
	#region WIZARDS
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.RuleAttribute, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
	#endregion
	#region POPOVER
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "PopOver_UC.ClearComponent", true)]
	#endregion
	#region CONFIRM MESSAGE
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "GlobalEvents.K2BT_ModalCancelled", true)]
	#endregion
	#region STVARIABLEDEF
	[VariableDef("Guid")]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	#endregion
	#region STMETHODDEF
	[MethodDef("StartPage", MethodType_Enum.RuleAttribute, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.RuleAttribute, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.RuleAttribute, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "Refresh", false)]
	#endregion
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region EVENTS
		#region ON REFRESH
		// The implementer attribute ties this method to the name Refresh, the same name as the
		// Refresh event MethodDef declared on the class.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			// One builder collects the whole event; every helper below appends to it in place, so
			// moving a call moves its code in the output.
			StringBuilder sbRefresh = new StringBuilder();
			// Code the user defined for Refresh in the layout is emitted before any generated
			// initialisation.
			AppendEventCodeFromLayout(sbRefresh, "Refresh");

			// The branch depends on whether a modal call defining this form resolves to a form
			// through its parent. A null from either lookup sends generation to the full
			// initialisation branch.
			bool webFormCalledFromModal = WebNodeUtils.GetFormFromParentBPC(ModalEventNode.GetCallDefiningModal(this) as WebFormNode) != null;
			//Para webpanel comprobar si se llamó desde Modal. Si no se llamó desde un Modal se debe inicializar la carga de los grids
			if (!webFormCalledFromModal)
			{
				// Opens the object security block; the matching AppendEndObjectSecurityCode call
				// at the end of this branch closes it, so everything between them lands inside the
				// block.
				AppendStartObjectSecurityCode(sbRefresh);
				// Wizard SDT loading is emitted only when the form has a wizard main node, and
				// always ahead of the StartPage call.
				if (GetWizardMainNode() != null)
				{
					AppendWizardSDTLoad(sbRefresh);
				}
				// The routine name comes from GetMethodName for the StartPage entry declared on
				// the class, so renaming the MethodDef changes the emitted Do target.
				sbRefresh.Trno("Do " + GetMethodName("StartPage"));
				InitializeConditionalConfirm(sbRefresh);
				// Grid, multiple-selection, attribute, variable and stand-alone action
				// initialisation are emitted in this fixed order, all before the per-grid loop.
				CodeGridsInitialization(sbRefresh);
				AppendMultipleSelectionInitializationCode(sbRefresh);
				CodeAttributesInitialization(sbRefresh);
				CodeVariablesInitialization(sbRefresh);
				CodeInitializeStandAloneActionsRefresh(sbRefresh);
				// Per grid, the order is: runtime filter update, selection variables, runtime
				// selection, SDT refresh, a blank line, optional filter initialisation, where
				// update and, for SDT grids only, the conditional update.
				foreach (BaseGridNode grid in SelectGrids())
				{
					if (grid.IsRuntimeFiltered())
					{
						// Runtime filter update code is emitted only for grids that report
						// IsRuntimeFiltered.
						grid.CodeUpdateRunTimeFilter(sbRefresh);
					}
					CodeUpdateMultipleSelectionVariables(sbRefresh, grid);
					CodeUpdateRunTimeSelection(sbRefresh, grid);
					AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, grid);
					// The blank line only separates each grid's refresh code from its filter and
					// where code in the output.
					sbRefresh.AppendLine();
					if (grid.HasRuntimeFilterInitialization())
					{
						// Filter initialisation is generated into a separate builder first so it
						// can be tested for emptiness before being wrapped.
						StringBuilder sbFilterInit = new StringBuilder();
						grid.CodeUpdateDinamicGridRuntimeFilterInit(sbFilterInit);
						// If the grid yields no initialisation text, no If/EndIf pair is emitted,
						// so no empty conditional block appears in the output.
						if (!string.IsNullOrEmpty(sbFilterInit.ToString()))
						{
							// The wrapper makes the initialisation run only when the HTTP request
							// method is GET.
							sbRefresh.Trno("If &HttpRequest.Method = HttpMethod.Get");
							sbRefresh.Append(sbFilterInit);
							sbRefresh.Trno("EndIf");
						}
					}
					grid.CodeUpdateWhereIfNeeded(sbRefresh);
					// In this branch the conditional grid update applies only to SDT grids; the
					// modal branch emits it for every grid.
					if (grid.GetGridType() == BaseGridNode.GridType_Enum.SDTGrid)
					{
						grid.AppendConditionGridUpdate(sbRefresh);
					}
				}
				// Order here is combo actions, then the security check, then attribute SDT
				// routines; the modal branch emits the last two in the reverse order.
				CodeInitializeComboActions(sbRefresh);
				CodeCheckAllSecurity(sbRefresh);
				CodeUpdateAttributesSDTRoutines(sbRefresh);
				// Action group visibility updates are emitted only in this branch, after
				// security checks. Visibility routines therefore run once security has been
				// applied.
				AppendActionGroupVisibilityUpdates(sbRefresh);
				// RefreshPage is the last routine called before the security block closes.
				sbRefresh.Trno("Do " + GetMethodName("RefreshPage"));
				sbRefresh.AppendLine();
				AppendEndObjectSecurityCode(sbRefresh);
			}
			else
			{
				// When called from a modal, only grid refresh logic is emitted: conditional
				// updates, paging, selection and SDT refresh. The start, wizard, filter and
				// security-block steps are left out.
				foreach (BaseGridNode grid in SelectGrids())
				{
					// Every grid gets its conditional update here regardless of grid type, and
					// paging controls are updated only in this branch.
					grid.AppendConditionGridUpdate(sbRefresh);
					CodeUpdatePagingControls(sbRefresh, grid);
					CodeUpdateMultipleSelectionVariables(sbRefresh, grid);
					CodeUpdateRunTimeSelection(sbRefresh, grid);
					AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, grid);
				}
				// Conditional confirm variables are only updated here. The other branch
				// initialises them through InitializeConditionalConfirm instead.
				CodeUpdateConditionalConfirmVariables(sbRefresh);
				// No object security block and no action group visibility calls are emitted on
				// this path, though CodeCheckAllSecurity still is.
				CodeInitializeComboActions(sbRefresh);
				CodeUpdateAttributesSDTRoutines(sbRefresh);
				CodeCheckAllSecurity(sbRefresh);
				// Both branches end their generated logic with the RefreshPage call, so that
				// routine runs whichever path is generated.
				sbRefresh.Trno("Do " + GetMethodName("RefreshPage"));
			}
			// Dynamic layout code for Refresh is appended after either branch, making it the tail
			// of the event.
			AppendDynamicLayoutStandardCode(sbRefresh, "Refresh");

			// Returns the accumulated text; if no helper appended anything, this is an empty
			// string.
			return sbRefresh.ToString();
		}
		#endregion
		#endregion

		#region ACTIONGROUP
		// Emits a Do call to each action group's visibility routine, for action groups that are
		// not nested in a grid.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendActionGroupVisibilityUpdates(StringBuilder sbRefresh)
		{
			// For any generator other than PARTS, nothing is appended and the builder is left
			// unchanged.
			if (WebFormGenerator != WebFormGenerators_Enum.PARTS)
			{
				return;
			}

			// Selects ActionGroup descendants of this node and drops any group that has a
			// BaseGridNode ancestor, so groups inside grids get no call here.
			IEnumerator<ActionGroupNode> enumerator = SelectElements<ActionGroupNode>(".//ActionGroup").Where(g => !g.IsInsideParentType<BaseGridNode>()).GetEnumerator();
			// The try/finally disposes the enumerator even if code generation throws mid-loop;
			// this is the same disposal a foreach would perform.
			try
			{
				while (enumerator.MoveNext())
				{
					ActionGroupNode gr = enumerator.Current;

					// Each group contributes one line that calls its own UpdateVisibility method
					// name; with no matching groups, nothing is emitted.
					sbRefresh.Trno("Do " + gr.GetMethodName("UpdateVisibility"));
				}
			}
			finally
			{
				// The enumerator is always assigned by GetEnumerator above, so this check only
				// guards the Dispose call.
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
		}
		#endregion
	}
}
