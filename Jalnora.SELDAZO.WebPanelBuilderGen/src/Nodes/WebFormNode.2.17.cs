/*
 * Builds the generated source text of a web form's Refresh event, and declares through class
 * attributes the variables, controls and methods the form contributes to the generated object.
 * GenerateRefreshEvent appends fragments to one StringBuilder in a fixed order. The form's layout
 * code comes first, then a branch chosen by whether the root form is the main form, then the
 * dynamic layout code. The main-form branch runs StartPage, initializes confirmation, grids,
 * attributes and variables, emits per-grid code, and ends with RefreshPage inside object security
 * code. The other branch only refreshes each grid and then calls RefreshPage.
 */
using System;
using System.Linq;
using System.Text;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Extensions;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes list what the generated object gets: VariableDef entries for variables,
	// ControlDef entries for controls and MethodDef entries for events and routines, each with a
	// visibility kind and the name used in generated code. Some generated names contain an
	// {InternalName} token. The "Refresh" MethodDef is the one GenerateRefreshEvent implements
	// below.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]

	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
	
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]

	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]

	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]

	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true)]
	
	[VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Protected, "ModalWindowOrigin", true)]	

	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]

	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]

	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true)]

	//PopOverVariables
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
	
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]

	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]

	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
	//Multiple Selection
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]

	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
	[VariableDef("Session")] //Session object necessary for GET

	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]

	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]

	[VariableDef("Guid")]
	[VariableDef("OutFile")]

	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]

	[ControlDef("PopOverSection", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
	
	[MethodDef("Start", MethodType_Enum.Private, MethodVisibilityType_Enum.UserControlVariable, "Start", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Web, MethodVisibilityType_Enum.Web, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Private, MethodVisibilityType_Enum.UserControlVariable, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Private, MethodVisibilityType_Enum.UserControlVariable, "PopOver_UC.ClearComponent", true)]
	[MethodDef("Refresh", MethodType_Enum.Private, MethodVisibilityType_Enum.UserControlVariable, "Refresh", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Private, MethodVisibilityType_Enum.UserControlEvent, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Private, MethodVisibilityType_Enum.UserControlEvent, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Private, MethodVisibilityType_Enum.UserControlVariable, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Private, MethodVisibilityType_Enum.UserControlVariable, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Private, MethodVisibilityType_Enum.UserControlVariable, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Private, MethodVisibilityType_Enum.UserControlEvent, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Private, MethodVisibilityType_Enum.UserControlEvent, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Private, MethodVisibilityType_Enum.UserControlEvent, "'ConfirmNo'", true)]
	[MethodDef("OpenPage", MethodType_Enum.Web, MethodVisibilityType_Enum.Web, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Web, MethodVisibilityType_Enum.Web, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Web, MethodVisibilityType_Enum.Web, "'U_RefreshPage'", false)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Linked by name to the "Refresh" MethodDef on the class, so the text returned here
		// becomes that event's body.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			// The branch depends on the root node of this node's parent, read through an as-cast
			// to WebFormNode, not on this node alone.
			bool isMainForm = (this.Parent.RootNode as WebFormNode).IsMainForm();
			StringBuilder sbRefresh = new StringBuilder();
			// Layout-defined Refresh code is written first in both branches, so everything below
			// runs after it in the generated event.
			AppendEventCodeFromLayout(sbRefresh, "Refresh");

			if (isMainForm)
			{
				// Opens the object security code that AppendEndObjectSecurityCode closes at the
				// end of this branch; everything the main-form branch emits sits between the two.
				AppendStartObjectSecurityCode(sbRefresh);
				// The wizard SDT is loaded only when the form has a wizard main node; otherwise no
				// wizard code is emitted.
				if (GetWizardMainNode() != null)
				{
					AppendWizardSDTLoad(sbRefresh);
				}
				// StartPage is called before any grid, attribute or variable initialization, so
				// its effects come before all the generated initialization code.
				sbRefresh.AppendLine("Do " + GetUniqueProcedureName("StartPage"));
				InitializeConditionalConfirm(sbRefresh);
				CodeGridsInitialization(sbRefresh);
				AppendMultipleSelectionInitializationCode(sbRefresh);
				CodeAttributesInitialization(sbRefresh);
				CodeVariablesInitialization(sbRefresh);
				CodeInitializeStandAloneActionsRefresh(sbRefresh);

				// Rebuilt for each grid that reports GET-request code, so each grid's GET code is
				// wrapped separately.
				StringBuilder sbGetRequestCode = null;
				foreach (BaseGridNode dataProvider in SelectGrids())
				{
					CodeUpdateMultipleSelectionVariables(sbRefresh, dataProvider);
					AppendApplyGridConfigurationInvokation(sbRefresh, dataProvider);
					AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, dataProvider);
					sbRefresh.AppendLine();

					if (dataProvider.HasGetRequestCode())
					{
						sbGetRequestCode = new StringBuilder();
						dataProvider.AppendGetRequestCode(sbGetRequestCode);
						// A grid can report GET-request code yet append nothing. The empty check
						// then skips the If/EndIf pair, so no empty conditional is written. With
						// two grids where only one appends text, exactly one If
						// &HttpRequest.Method = HttpMethod.Get block appears.
						if (!string.IsNullOrEmpty(sbGetRequestCode.ToString()))
						{
							sbRefresh.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
							sbRefresh.Append(sbGetRequestCode);
							sbRefresh.AppendLine("EndIf");
						}
					}

					// Initialization code is emitted for every grid, but refresh code only for
					// SDT-based grids, and only after that grid's initialization.
					dataProvider.AppendGridInitializationCode(sbRefresh);
					if (dataProvider.GridType == BaseGridNode.GridType_Enum.SDTGrid)
					{
						dataProvider.AppendGridRefreshCode(sbRefresh);
					}
				}

				// Runs after the grid loop, so combo actions, security checks and attribute SDT
				// routines come after all per-grid code.
				CodeInitializeComboActions(sbRefresh);
				CodeCheckAllSecurity(sbRefresh);
				CodeUpdateAttributesSDTRoutines(sbRefresh);
				// Writes nothing unless the generator is TableView.
				AppendActionGroupVisibilityUpdates(sbRefresh);
				// RefreshPage is called after all generated refresh logic, and before the closing
				// security code.
				sbRefresh.AppendLine("Do " + GetUniqueProcedureName("RefreshPage"));
				sbRefresh.AppendLine();
				AppendEndObjectSecurityCode(sbRefresh);
			}
			else
			{
				// On a form that is not the main form, grids are not initialized again: each
				// grid's refresh code comes first, followed by its paging controls update, which
				// only this branch emits. The remaining per-grid steps follow in the same order as
				// in the main branch.
				foreach (BaseGridNode dataProvider in SelectGrids())
				{
					dataProvider.AppendGridRefreshCode(sbRefresh);
					CodeUpdatePagingControls(sbRefresh, dataProvider);
					CodeUpdateMultipleSelectionVariables(sbRefresh, dataProvider);
					AppendApplyGridConfigurationInvokation(sbRefresh, dataProvider);
					AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, dataProvider);
				}

				// This branch updates conditional-confirm variables rather than initializing them,
				// and checks security after the attribute SDT routines, the reverse of the main
				// branch's order.
				CodeUpdateConditionalConfirmVariables(sbRefresh);
				CodeInitializeComboActions(sbRefresh);
				CodeUpdateAttributesSDTRoutines(sbRefresh);
				CodeCheckAllSecurity(sbRefresh);
				// Even with no grids and nothing else to emit, the result still contains this
				// RefreshPage call.
				sbRefresh.AppendLine("Do " + GetUniqueProcedureName("RefreshPage"));
			}
			// Dynamic layout code is appended after either branch, so for the main form it comes
			// after the closing security code.
			AppendDynamicLayoutStandardCode(sbRefresh, "Refresh");

			return sbRefresh.ToString();
		}

		// Adds a call to each action group's UpdateVisibility routine, so group visibility is
		// recalculated on every refresh of a TableView form.
		private void AppendActionGroupVisibilityUpdates(StringBuilder sbRefresh)
		{
			// For any generator other than TableView nothing is appended.
			if (this.WebFormGenerator != WebFormGenerators_Enum.TableView)
			{
				return;
			}

			// Selects ActionGroup elements anywhere below this node, skipping groups placed inside
			// a grid. For a form with three action groups, one of them inside a grid, two Do lines
			// are written, in the order the selection returns them.
			foreach (ActionGroupNode action in base.SelectElements<ActionGroupNode>(".//ActionGroup").Where(g => !g.IsInsideParentType<BaseGridNode>()))
			{
				// The procedure name comes from the group's own GetUniqueProcedureName, not the
				// form's, so each group calls its own routine.
				sbRefresh.AppendLine("Do " + action.GetUniqueProcedureName("UpdateVisibility"));
			}
		}
	}
}
