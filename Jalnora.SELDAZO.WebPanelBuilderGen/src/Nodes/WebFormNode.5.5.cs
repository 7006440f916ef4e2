/*
 * Produces the source text of a web form's Refresh event by appending generated lines to one
 * StringBuilder through helper methods of this node and of its grid nodes. GenerateRefreshEvent
 * picks one of two sequences depending on whether the node's parent is a WebFormNode. A main form
 * gets security wrapping, wizard loading, initialization and full per-grid refresh code. A nested
 * form gets a shorter per-grid update. Both sequences start with layout-supplied Refresh code,
 * call RefreshPage near the end and finish with dynamic layout code, while
 * AppendActionGroupVisibilityUpdates adds action-group visibility calls for the main form.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.ExtensionMethods;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The MethodDef entries in this list include the StartPage, RefreshPage and Refresh keys,
	// which the code below passes to GetMethodName and to the method implementer attribute.
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Normal, ControlVisibilityType_Enum.Default, "K2BT_ModalWindowComponent", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicVirtual, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicVirtual, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicVirtual, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Local, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicVirtual, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicVirtual, "PopOver_UC.ClearComponent", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Normal, ControlVisibilityType_Enum.Default, "K2BT_ModalWindow", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Normal, ControlVisibilityType_Enum.Default, "K2BT_ConfirmDialog", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[MethodDef("OpenPage", MethodType_Enum.Local, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicVirtual, "Refresh", false)]
	[VariableDef("Guid")]
	[MethodDef("StartPage", MethodType_Enum.Local, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Local, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Normal, ControlVisibilityType_Enum.Default, "PopOver_WC", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicVirtual, "Start", false)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Normal, ControlVisibilityType_Enum.Default, "PopOver_UC", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Normal, ControlVisibilityType_Enum.Default, "PopOver_Section", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("Session")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Default, "ContextHelpUserControl", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Normal, ControlVisibilityType_Enum.Default, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Default, "LineSeparatorUserControl", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("OutFile")]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
	public partial class WebFormNode : BaseDesignerRootNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, IForm
	{
		// Returns the whole generated Refresh event body as a single string. The implementer
		// attribute binds this method to the "Refresh" key declared among the MethodDef attributes
		// on the class.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			// The `as` cast yields null both when the parent is some other node type and when
			// there is no parent, so either case is treated as the main form.
			bool isMainForm = (Instance.Parent as WebFormNode) == null;
			StringBuilder sbRefresh = new StringBuilder();
			// Layout-supplied Refresh code always comes first, ahead of any generated step, in
			// both the main-form and nested-form sequences.
			AppendEventCodeFromLayout(sbRefresh, "Refresh");

			if (isMainForm)
			{
				// The security start appended here and AppendEndObjectSecurityCode at the end of
				// this branch bracket every main-form line between them.
				AppendStartObjectSecurityCode(sbRefresh);
				// The wizard data load is emitted only when a wizard main node exists. It sits
				// before the StartPage call, so in the generated event the load runs first.
				if (GetWizardMainNode() != null)
				{
					AppendWizardSDTLoad(sbRefresh);
				}
				// The emitted line is "Do " followed by the resolved name. If GetMethodName
				// returned 'U_StartPage', the line would read Do 'U_StartPage'.
				sbRefresh.AppendLine("Do " + GetMethodName("StartPage"));
				// These initialization calls run once for the whole form and before the grid loop,
				// so their generated code precedes any per-grid refresh code.
				InitializeConditionalConfirm(sbRefresh);
				CodeGridsInitialization(sbRefresh);
				AppendMultipleSelectionInitializationCode(sbRefresh);
				CodeAttributesInitialization(sbRefresh);
				CodeVariablesInitialization(sbRefresh);
				CodeInitializeStandAloneActionsRefresh(sbRefresh);

				// For each grid, multiple-selection variables and grid configuration are emitted
				// before the SDT-based refresh code, and a blank line separates them from the
				// GET-request and grid refresh code that follow.
				foreach (BaseGridNode gridNode in SelectGrids())
				{
					CodeUpdateMultipleSelectionVariables(sbRefresh, gridNode);
					AppendApplyGridConfigurationInvokation(sbRefresh, gridNode);
					AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, gridNode);
					sbRefresh.AppendLine();
					// HasGetRequestRefreshCode being true does not guarantee output. The code is
					// therefore built in a separate builder first, and emptiness is checked before
					// anything is added to the main builder.
					if (gridNode.HasGetRequestRefreshCode())
					{
						StringBuilder getRequestCode = new StringBuilder();
						gridNode.AppendGetRequestRefreshCode(getRequestCode);
						// Wrapping only non-empty code keeps an empty If/EndIf pair out of the
						// event. For example, if the grid appends nothing, no HttpRequest
						// condition is emitted for it.
						if (!string.IsNullOrEmpty(getRequestCode.ToString()))
						{
							// The grid's GET-only code is placed inside a condition on the
							// generated &HttpRequest.Method, so it runs only for GET requests and
							// not on other refreshes.
							sbRefresh.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
							sbRefresh.Append(getRequestCode.ToString());
							sbRefresh.AppendLine("EndIf");
						}
					}
					gridNode.AppendRefreshCode(sbRefresh);
					// In the main form, standard refresh code is added only for SDT grids. The
					// nested-form loop below adds it for every grid regardless of type.
					if (gridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
					{
						gridNode.AppendRefreshStandardCode(sbRefresh);
					}
				}

				// After all grids are processed, combo actions, security checks, attribute SDT
				// routines and action-group visibility are emitted, and the call to RefreshPage
				// follows them.
				CodeInitializeComboActions(sbRefresh);
				CodeCheckAllSecurity(sbRefresh);
				CodeUpdateAttributesSDTRoutines(sbRefresh);
				AppendActionGroupVisibilityUpdates(sbRefresh);
				sbRefresh.AppendLine("Do " + GetMethodName("RefreshPage"));
				sbRefresh.AppendLine();
				AppendEndObjectSecurityCode(sbRefresh);
			}
			else
			{
				// Per grid, a nested form emits standard refresh code first and then
				// paging-control updates. Neither appears in the main-form loop, which in turn
				// adds GET-request and AppendRefreshCode output that this loop leaves out.
				foreach (BaseGridNode gridNode in SelectGrids())
				{
					gridNode.AppendRefreshStandardCode(sbRefresh);
					CodeUpdatePagingControls(sbRefresh, gridNode);
					CodeUpdateMultipleSelectionVariables(sbRefresh, gridNode);
					AppendApplyGridConfigurationInvokation(sbRefresh, gridNode);
					AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, gridNode);
				}

				// A nested form updates the conditional-confirm variables, whereas the main form
				// initializes them. The security check here also comes after the attribute SDT
				// routines, the reverse of the main-form order.
				CodeUpdateConditionalConfirmVariables(sbRefresh);
				CodeInitializeComboActions(sbRefresh);
				CodeUpdateAttributesSDTRoutines(sbRefresh);
				CodeCheckAllSecurity(sbRefresh);
				sbRefresh.AppendLine("Do " + GetMethodName("RefreshPage"));
			}

			// Dynamic layout code is appended after either branch, so it is always the last part
			// of the returned text.
			AppendDynamicLayoutStandardCode(sbRefresh, "Refresh");
			return sbRefresh.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendActionGroupVisibilityUpdates(StringBuilder sbRefresh)
		{
			// Visibility calls are generated for only one WebFormGenerator value. For any other
			// value the method returns without appending anything.
			if (WebFormGenerator != WebFormGenerators_Enum.GeneXus7)
			{
				return;
			}

			// The ".//ActionGroup" selection covers nested action groups, and the filter drops any
			// group inside a grid node. When no group qualifies, the method appends nothing.
			foreach (ActionGroupNode actionGroup in base.SelectElements<ActionGroupNode>(".//ActionGroup").Where(g => !g.IsInsideParentType<BaseGridNode>()))
			{
				// Each remaining group gets one call line built from its own resolved
				// UpdateVisibility method name, in the order the selection returns the groups.
				sbRefresh.AppendLine("Do " + actionGroup.GetMethodName("UpdateVisibility"));
			}
		}
	}
}
