/*
 * Generates the source text of a web form's Refresh event by assembling code fragments from the
 * form's layout, grids, actions and security helpers into one StringBuilder. GenerateRefreshEvent
 * picks one of two orderings depending on whether the form has object security. The secured path
 * wraps initialization, per-grid refresh, combo and security checks, and a call to the RefreshPage
 * subroutine between start and end security code. The other path only refreshes grids and page
 * state before calling RefreshPage. Both paths begin with layout event code and end with dynamic
 * layout code. AppendActionGroupVisibilityUpdates adds visibility calls for action groups outside
 * grids and is used only by the secured path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Objects;
using API = Jalnora.SELDAZO.Common.Connection;
using Jalnora.SELDAZO.ObjectDesigner.CodeGenerator.V3;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderCommon;
using LanviRa.Utils.UI.YesNoChecks;
using Jalnora.Genexus.Common;
using Rules = Jalnora.SELDAZO.ObjectDesigner.Extensions.Rules;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Jalnora.SELDAZO.Common.Helpers;
using static Jalnora.SELDAZO.Common.Helpers.ActionGroupNode_Helper;
using VariableDef = Jalnora.SELDAZO.ObjectDesigner.Extensions.VariableDef;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.Properties;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Extensions.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderCommon.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes register the events, subroutines, variables and controls the node exposes,
	// pairing a designer name with the name written into generated code; for example StartPage
	// maps to the subroutine 'U_StartPage' and HttpRequest to the variable used in the GET guard
	// below. A few variable names carry an {InternalName} token.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ConfirmYes'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_StartPage'", false)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[VariableDefAttribute("ModalEventProgramName", VariableVisibilityType_Enum.Hidden, "ModalEventProgramName", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "Refresh", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ConfirmNo'", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "Start", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "K2BT_ModalWindow.OnClose", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Hidden, "ConfirmMessage", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Generic, ControlVisibilityType_Enum.Hidden, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Generic, ControlVisibilityType_Enum.Hidden, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Hidden, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Generic, ControlVisibilityType_Enum.Hidden, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Generic, ControlVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Hidden, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Hidden, "ContextHelpUserControl", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Generic, ControlVisibilityType_Enum.Hidden, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Hidden, "K2BT_ModalWindowComponent", true)]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Hidden, "ServerNowVariable", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData", true)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Hidden, "ServerDateVariable", true)]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.Visible, "GridState", true)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Hidden, "GridStateFilterValue", true)]
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Hidden, "WizardStepCompleted", true)]
	[VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.Hidden, "SavedGridView", true)]
	[VariableDefAttribute("ActivityLogProperties")]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Hidden, "WizardItemIndex", true)]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Hidden, "WizardMainSDT", true)]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Hidden, "WizardItemInCollection", true)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Hidden, "GridStateKey", true)]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsListItem", true)]
	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Hidden, "HttpRequest", false)]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Visible, "LineSeparatorControlsList", true)]
	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Visible, "ControlsList", true)]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hidden, "ControlsListItem", true)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Visible, "MultiRowCurrentIndex", true)]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Hidden, "TrnContext", false)]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Hidden, "TrnContextAtt", false)]
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.Hidden, "Message", false)]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Visible, "InCollection", true)]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.Hidden, "Window", false)]
	[VariableDefAttribute("ActivityLogProperty")]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Hidden, "ConfirmationRequired", true)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Visible, "ConfirmationSubId", true)]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Hidden, "GridColumnSelectedByDefault", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn", true)]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList", true)]
	[VariableDefAttribute("ModalWindowOrigin", VariableVisibilityType_Enum.Hidden, "ModalWindowOrigin", true)]
	[VariableDefAttribute("ModalEventReturnValues", VariableVisibilityType_Enum.Hidden, "ModalEventReturnValues", true)]
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Hidden, "MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Hidden, "ColumnTitle", true)]
	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Hidden, "PopOverControls", true)]
	[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hidden, "PopOverControlsItem", true)]
	[VariableDefAttribute("Session")]
	[VariableDefAttribute("Guid")]
	[VariableDefAttribute("OutFile")]
	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Hidden, "PopOverSelectedUrl", true)]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Hidden, "CurrentColumn", true)]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Hidden, "AttributeName", true)]
	[VariableDefAttribute("GridConfiguration", VariableVisibilityType_Enum.Hidden, "GridConfiguration", true)]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Hidden, "FoundColumn", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region Code generation

#pragma warning disable 0108

		//Implementes Refresh event
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			// Security is read from the root node of the designer part, not from this instance;
			// the as cast yields null when that root is not a WebFormNode.
			bool hasObjectSecurity = ObjectSecurityHelper.HasObjectSecurity(GetDesignerPart().RootNode as WebFormNode);
			StringBuilder sbRefresh = new StringBuilder();
			// Layout-supplied Refresh code is written first, so in the secured branch it comes
			// before the start of the object security code.
			AppendEventCodeFromLayout(sbRefresh, "Refresh");

			if (hasObjectSecurity)
			{
				// Everything from here up to AppendEndObjectSecurityCode is emitted between the
				// security start and end code, and the order of these calls is the order of
				// statements in the generated Refresh event.
				AppendStartObjectSecurityCode(sbRefresh);

				// The wizard SDT load is emitted only when a wizard main node exists, and its code
				// comes before the StartPage call.
				if (GetWizardMainNode() != null)
					AppendWizardSDTLoad(sbRefresh);

				// Calls the subroutine declared as StartPage; the initialization steps that follow
				// are placed after this call in the generated code.
				sbRefresh.AppendLine($"Do {GetMethodName("StartPage")}");
				InitializeConditionalConfirm(sbRefresh);
				CodeGridsInitialization(sbRefresh);
				AppendMultipleSelectionInitializationCode(sbRefresh);
				CodeAttributesInitialization(sbRefresh);
				CodeVariablesInitialization(sbRefresh);
				CodeInitializeStandAloneActionsRefresh(sbRefresh);

				// For each grid returned by SelectGrids, selection variables, grid configuration
				// and SDT-based refresh are emitted before the grid's own refresh code.
				foreach (BaseGridNode gridNode in SelectGrids())
				{
					CodeUpdateMultipleSelectionVariables(sbRefresh, gridNode);
					AppendApplyGridConfigurationInvokation(sbRefresh, gridNode);
					AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, gridNode);
					sbRefresh.AppendLine();

					if (gridNode.GeneratesSDTRefreshCode())
					{
						// The SDT refresh code is collected in a separate builder so it can be
						// tested for content before being wrapped; for a grid that writes only
						// whitespace, Trim leaves length 0 and no empty If/EndIf pair is written.
						StringBuilder sbSDTRefreshCode = new StringBuilder();
						gridNode.AppendGridRefreshCodeSDT(sbSDTRefreshCode);

						if (sbSDTRefreshCode.ToString().Trim().Length != 0)
						{
							// In the generated code this SDT refresh runs only on GET requests,
							// checked through the &HttpRequest variable declared in the class
							// attributes.
							sbRefresh.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
							sbRefresh.Append(sbSDTRefreshCode);
							sbRefresh.AppendLine("EndIf");
						}
					}

					gridNode.AppendRefreshCode(sbRefresh);

					// In this branch only grids of type SDTGrid get the SDT load invocation, and
					// it comes after their refresh code; the unsecured branch emits it first, for
					// every grid.
					if (gridNode.GetGridType() == BaseGridNode.GridType_Enum.SDTGrid)
						gridNode.AppendSDTLoadInvocation(sbRefresh);
				}

				CodeInitializeComboActions(sbRefresh);
				CodeCheckAllSecurity(sbRefresh);
				CodeUpdateAttributesSDTRoutines(sbRefresh);
				// Action group visibility updates are emitted only in this branch, just before the
				// RefreshPage call.
				AppendActionGroupVisibilityUpdates(sbRefresh);
				sbRefresh.AppendLine($"Do {GetMethodName("RefreshPage")}");
				sbRefresh.AppendLine();
				// RefreshPage is called before the security end code, so the call stays inside the
				// secured block.
				AppendEndObjectSecurityCode(sbRefresh);
			}
			else
			{
				// Without object security, no StartPage call or initialization code is emitted;
				// each grid gets its SDT load invocation, paging controls update, selection
				// variables, grid configuration and SDT-based refresh, in that order.
				foreach (BaseGridNode gridNode in SelectGrids())
				{
					gridNode.AppendSDTLoadInvocation(sbRefresh);
					CodeUpdatePagingControls(sbRefresh, gridNode);
					CodeUpdateMultipleSelectionVariables(sbRefresh, gridNode);
					AppendApplyGridConfigurationInvokation(sbRefresh, gridNode);
					AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, gridNode);
				}

				// Conditional confirm variables are updated here rather than initialized, and
				// security checks come after the attribute SDT routines, the reverse of the
				// secured branch's order.
				CodeUpdateConditionalConfirmVariables(sbRefresh);
				CodeInitializeComboActions(sbRefresh);
				CodeUpdateAttributesSDTRoutines(sbRefresh);
				CodeCheckAllSecurity(sbRefresh);
				sbRefresh.AppendLine($"Do {GetMethodName("RefreshPage")}");
			}

			// Dynamic layout code for Refresh is appended in both branches; when security is on it
			// lands after the end security code.
			AppendDynamicLayoutStandardCode(sbRefresh, "Refresh");

			return sbRefresh.ToString();
		}

		// This emits an UpdateVisibility call for each action group that is not inside a grid. It
		// emits nothing unless the form uses the SELDAZOFlow generator.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendActionGroupVisibilityUpdates(StringBuilder sbRefresh)
		{
			if (WebFormGenerator == WebFormGenerators_Enum.SELDAZOFlow)
			{
				// ToList fixes the filtered set of groups before any code is written.
				List<ActionGroupNode> ungroupedActionGroups =
						SelectElements<ActionGroupNode>(".//ActionGroup")
						.Where(g => !g.IsInsideParentType<BaseGridNode>()).ToList();

				foreach (ActionGroupNode actionGroupNode in ungroupedActionGroups)
				{
					// Each call uses the name the group itself resolves for UpdateVisibility;
					// calls follow the order in which SelectElements returns the groups, and an
					// empty list adds nothing.
					sbRefresh.AppendLine($"Do {actionGroupNode.GetMethodName("UpdateVisibility")}");
				}
			}
		}
		#endregion
	}
}
