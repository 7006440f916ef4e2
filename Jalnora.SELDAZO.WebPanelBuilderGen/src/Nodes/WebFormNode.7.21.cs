/*
 * Builds the text of a web form's Refresh event by appending generated code fragments to one
 * StringBuilder through many helper methods on this node and its grids. The class attributes
 * declare the controls, methods and variables that the generated code refers to by key. The output
 * takes one of two shapes, chosen by whether the designer's root node is stand-alone. The
 * stand-alone shape wraps object security code around wizard loading, the user's start routine,
 * initialization and full per-grid refresh code. The other shape only loads each grid and updates
 * paging, selection and confirm state. Both shapes call the user's RefreshPage routine and end
 * with dynamic layout code.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Drawing.Design;
	using System.Runtime.CompilerServices;
	using System.Text;

	using LanviRa.Resources;

	using Artech.Architecture.Common.Collections;
	using Artech.Architecture.Common.Descriptors;
	using Artech.Architecture.Common.Diagnostics;
	using Artech.Architecture.Common.Exceptions;
	using Artech.Architecture.Common.Helpers;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Properties;
	using Artech.Architecture.Common.Services;
	using Artech.Architecture.Common.Types;
	using Artech.Architecture.UI.Framework.Services;
	using Artech.Architecture.UI.Framework.SolutionExplorer;
	using Artech.Common.Properties;
	using Artech.Common.Properties.UI;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Client;
	using Artech.Genexus.Common.Dependency;
	using Artech.Genexus.Common.Descriptors;
	using Artech.Genexus.Common.Entities;
	using Artech.Genexus.Common.Expressions;
	using Artech.Genexus.Common.Helpers;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Objects.Procedure;
	using Artech.Genexus.Common.Objects.Reorganization;
	using Artech.Genexus.Common.Objects.Types;
	using Artech.Genexus.Common.Parts.Calls;
	using Artech.Genexus.Common.Parts.SDT;
	using Artech.Genexus.Common.Parts.TransactionCode;
	using Artech.Genexus.Common.Parts.UI;
	using Artech.Genexus.Common.Parts.Variables;
	using Artech.Genexus.Common.Parts.WebForm;
	using Artech.Genexus.Common.Types;
	using Artech.GXplorer.Common;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.Helpers.PopOver;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Designers.Parts.EventRules;
	using Jalnora.SELDAZO.ObjectDesigner.Descriptors;
	using Jalnora.SELDAZO.ObjectDesigner.Editors;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Expressions;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
#pragma warning disable 0219, 162
	// Each attribute pairs an internal key with a name used in the generated code. For example,
	// the keys StartPage and RefreshPage, which GenerateRefreshEvent passes to GetMethodName, are
	// declared below with the event names 'U_StartPage' and 'U_RefreshPage'.
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.LineSeparatorUserControl, ControlVisibilityType_Enum.Generated, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.LineSeparatorUserControl, ControlVisibilityType_Enum.Generated, "PopOver_Section", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.LineSeparatorUserControl, ControlVisibilityType_Enum.Generated, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.LineSeparatorUserControl, ControlVisibilityType_Enum.Generated, "ContextHelpUserControl", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.LineSeparatorUserControl, ControlVisibilityType_Enum.Generated, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.LineSeparatorUserControl, ControlVisibilityType_Enum.Generated, "K2BT_ModalWindow", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.LineSeparatorUserControl, ControlVisibilityType_Enum.Generated, "K2BT_ConfirmDialog", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.LineSeparatorUserControl, ControlVisibilityType_Enum.Generated, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.LineSeparatorUserControl, ControlVisibilityType_Enum.Generated, "PopOver_WC", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Generated, MethodVisibilityType_Enum.Generated, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Generated, MethodVisibilityType_Enum.Generated, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Generated, MethodVisibilityType_Enum.Generated, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Generated, MethodVisibilityType_Enum.Generated, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Generated, MethodVisibilityType_Enum.Generated, "'ConfirmNo'", true)]
	[MethodDef("Start", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_RefreshPage'", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Generated, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Generated, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Standard, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Generated, "ControlsListItem", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Standard, "InCollection", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Standard, "ControlsList", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Standard, "MultiRowCurrentIndex", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Generated, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Generated, "LineSeparatorControlsListItem", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Generated, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Generated, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Generated, "Window", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Generated, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Standard, "ConfirmationSubId", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Generated, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Standard, "ActivityList", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Generated, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Generated, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Generated, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Generated, "GridColumn", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Generated, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Generated, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Generated, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Generated, "ModalEventProgramName", true)]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Generated, "PopOverControls", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Generated, "PopOverControlsItem", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Generated, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Generated, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Generated, "AttributeName", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Generated, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Generated, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Generated, "GridColumns", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Generated, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Generated, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Generated, "WizardItemInCollection", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Generated, "ConfirmationRequired", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Generated, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Generated, "ServerDateVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Generated, "GridStateFilterValue", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Generated, "WizardMainSDT", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Standard, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Generated, "WizardData", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Standard, "ActivityListItem", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Generated, "WizardStepCompleted", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof (Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region Events

		// Returns the complete Refresh event body as one string. Fragments are appended in a fixed
		// order, so reordering the calls changes the order of statements in the generated event.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateRefreshEvent() 
		{
			// The choice between the two shapes depends on the root node of the current designer
			// instance, not on this node. The as-cast yields null when that root is not a
			// WebFormNode.
			bool standAlone = IsStandAlone(GetRootNode(GetDesignerInstance()) as WebFormNode);
			StringBuilder cnt = new StringBuilder();
			// Refresh code contributed by the layout is emitted first in both shapes, ahead of any
			// security or initialization code.
			AppendEventCodeFromLayout(cnt, "Refresh");
			if (standAlone) {
				// Opens the security block that AppendEndObjectSecurityCode closes at the end of
				// this branch. Everything generated in between lands inside that block.
				AppendStartObjectSecurityCode(cnt);
				// Wizard data is loaded only when a wizard main node exists, and it is emitted
				// before the call to the user's StartPage routine.
				if (GetWizardMainNode() != null) {
					AppendWizardSDTLoad(cnt);
				}
				// The user's start routine is called before the generated confirm, grid,
				// attribute, variable and action initialization that follows.
				cnt.AppendLine("Do " + GetMethodName("StartPage"));
				InitializeConditionalConfirm(cnt);
				CodeGridsInitialization(cnt);
				AppendMultipleSelectionInitializationCode(cnt);
				CodeAttributesInitialization(cnt);
				CodeVariablesInitialization(cnt);
				CodeInitializeStandAloneActionsRefresh(cnt);
				// Each grid in turn gets its optional refresh initialization, selection updates,
				// SDT-based refresh code, refresh state, optional GET-request block, refresh code
				// and, for SDT grids only, load code.
				foreach (BaseGridNode grid in SelectGrids()) {
					if (grid.RequiresRefreshInitialization()) {
						grid.AppendRefreshInitialization(cnt);
					}
					CodeUpdateMultipleSelectionVariables(cnt, grid);
					CodeUpdateRunTimeSelection(cnt, grid);
					AppendRefreshCodeForGridsBasedOnSDT(cnt, grid);
					// AppendRefreshStateCode takes no grid and is also called after the loop. With
					// N grids, refresh state code is emitted N+1 times; with two grids, for
					// example, it appears three times.
					AppendRefreshStateCode(cnt);
					// The GET-request code is first built in a separate buffer. This lets the
					// If/EndIf guard be written only when the grid actually produced text.
					if (grid.HasGetRequestCode()) {
						StringBuilder sb = new StringBuilder();
						grid.AppendGetRequestCode(sb);
						// If AppendGetRequestCode appends nothing, no "If &HttpRequest.Method =
						// HttpMethod.Get" line is emitted at all, so the output never contains an
						// empty guarded block.
						if (!string.IsNullOrEmpty(sb.ToString())) {
							cnt.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
							cnt.Append(sb);
							cnt.AppendLine("EndIf");
						}
					}
					grid.AppendRefreshCode(cnt);
					// In this branch only SDT grids get load code, and it comes after their
					// refresh code. In the other branch every grid gets load code.
					if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid) {
						grid.AppendLoadCode(cnt);
					}
				}
				// Combo actions are set up after the grid loop and before security checks, so that
				// they follow all grid code.
				CodeInitializeComboActions(cnt);
				CodeCheckAllSecurity(cnt);
				CodeUpdateAttributesSDTRoutines(cnt);
				AppendActionGroupVisibilityUpdates(cnt);
				// The user's RefreshPage routine runs after the security checks, the attribute SDT
				// routines and the action group visibility updates. A final refresh state and the
				// closing security code follow it.
				cnt.AppendLine("Do " + GetMethodName("RefreshPage"));
				AppendRefreshStateCode(cnt);
				AppendEndObjectSecurityCode(cnt);
			} else {
				// In this branch each grid is loaded first and then has its paging controls
				// updated. Paging updates are emitted only in this branch.
				foreach (BaseGridNode grid in SelectGrids()) {
					grid.AppendLoadCode(cnt);
					CodeUpdatePagingControls(cnt, grid);
					CodeUpdateMultipleSelectionVariables(cnt, grid);
					CodeUpdateRunTimeSelection(cnt, grid);
					AppendRefreshCodeForGridsBasedOnSDT(cnt, grid);
				}
				// Conditional confirm variables are updated here, whereas the stand-alone branch
				// initializes them through InitializeConditionalConfirm.
				CodeUpdateConditionalConfirmVariables(cnt);
				CodeInitializeComboActions(cnt);
				// The attribute SDT routines come before the security checks here, the reverse of
				// the order used in the stand-alone branch.
				CodeUpdateAttributesSDTRoutines(cnt);
				CodeCheckAllSecurity(cnt);
				cnt.AppendLine("Do " + GetMethodName("RefreshPage"));
			}
			// Dynamic layout code for Refresh is appended after either branch, so it is always the
			// last part of the returned event text.
			AppendDynamicLayoutStandardCode(cnt, "Refresh");
			return cnt.ToString();
		}
		#endregion
	}
#pragma warning restore 0219, 162
}
