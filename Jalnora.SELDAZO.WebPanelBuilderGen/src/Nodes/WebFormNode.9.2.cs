/*
 * Generates the text of the web panel's Refresh event for the SELDAZO designer. WebFormNode is a
 * partial class: its attributes declare the controls, variables and methods that generated code
 * may refer to, and GenerateRefreshEvent uses many helper methods from the class's other parts to
 * write code into one StringBuilder. The method picks one of two paths: a full refresh that runs
 * every initialization step between object-security markers, or a shorter pass that only reloads
 * grids and refreshes dependent state. Both paths start with the layout's own Refresh code and end
 * with the dynamic-layout code.
 */
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
    // Each ControlDef, VariableDef and MethodDef gives a logical name, a kind or visibility, and
    // the name used in the generated object; several variable names contain the {InternalName}
    // placeholder. The names given here, such as StartPage and RefreshPage, are the keys passed to
    // GetMethodCall below.
    [ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "Start", false)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Editable, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Editable, "'U_OpenPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "Refresh", false)]
    [NodeDefinition("WebForm", false, "WebPanel", CaptionProperties = "Title", InternalNameVisible = false)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Editable, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Editable, "'U_RefreshPage'", false)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ConfirmNo'", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("HttpRequest")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    public partial class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode, 
    Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, 
    Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator, 
    Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, 
    Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator, 
    Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview, 
    Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator, 
    Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm {
        #region Start
        // NoInlining keeps the JIT from inlining this method, so it always runs as its own stack
        // frame.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent() {
            // The owner object's designer root decides which branch runs, not this node alone. The
            // as cast gives null when that root is not a WebFormNode, and null is then passed on
            // to IsFullRefreshRequired.
            bool fullRefresh = IsFullRefreshRequired(GetDesignerRoot(GetOwnerObject(this)) as WebFormNode);
            StringBuilder code = new StringBuilder();
            // The layout's hand-written Refresh code goes first in both branches, so it comes
            // before all generated code.
            AppendEventCodeFromLayout(code, "Refresh");
            if (fullRefresh) {
                // This is paired with AppendEndObjectSecurityCode at the end of the branch; every
                // full-refresh statement is written between the two, so new steps must be added
                // before the end call.
                AppendStartObjectSecurityCode(code);
                // Wizard data is loaded only when a wizard main node exists, and the load is
                // written before the StartPage call, so the user subroutine already sees the
                // loaded SDT.
                if (GetWizardMainNode() != null) {
                    AppendWizardSDTLoad(code);
                }
                // StartPage is declared above as the editable subroutine 'U_StartPage', so user
                // code runs here, before the grid, attribute and variable initialization that
                // follows.
                code.AppendLine("Do " + GetMethodCall("StartPage"));
                InitializeConditionalConfirm(code);
                CodeGridsInitialization(code);
                AppendMultipleSelectionInitializationCode(code);
                CodeAttributesInitialization(code);
                CodeVariablesInitialization(code);
                CodeInitializeStandAloneActionsRefresh(code);
                AppendCollectionViewInitializationCodeRefreshEvent(code);
                // Each grid gets its own block in a fixed order: multiple-selection variables,
                // grid configuration, SDT-based refresh, the optional GET-request load, grid
                // refresh, grid state, and finally the load for SDT grids.
                foreach (BaseGridNode grid in SelectGrids()) {
                    CodeUpdateMultipleSelectionVariables(code, grid);
                    AppendApplyGridConfigurationInvokation(code, grid);
                    AppendRefreshCodeForGridsBasedOnSDT(code, grid);
                    code.AppendLine();
                    if (RequiresGetRequestLoad(grid)) {
                        // The GET-request code is built in a separate builder so the If/EndIf
                        // wrapper is written only when there is a body. If
                        // AppendGetRequestLoadCode appends nothing, no empty conditional appears
                        // in the output.
                        StringBuilder getRequestCode = new StringBuilder();
                        AppendGetRequestLoadCode(grid, getRequestCode);
                        if (!string.IsNullOrEmpty(getRequestCode.ToString())) {
                            // The guard compares the HttpRequest standard variable's Method with
                            // HttpMethod.Get, so this block runs only on GET requests and not on
                            // postbacks.
                            code.AppendLine("If " + GetStandardVariableName(LanviRa.Utils.StandardVariables.HttpRequest) + ".Method = HttpMethod.Get");
                            code.Append(getRequestCode);
                            code.AppendLine("EndIf");
                        }
                    }
                    AppendGridRefreshCode(grid, code);
                    AppendGridStateRefreshCode(grid, code);
                    // In this branch only SDT grids get explicit load code, written after grid
                    // state refresh. The shorter branch below writes load code for every grid, as
                    // its first step.
                    if (GetGridType(grid) == BaseGridNode.GridType_Enum.SDTGrid) {
                        AppendGridLoadCode(grid, code);
                    }
                }
                // These steps run once, after all grids are processed, so they can use any
                // per-grid state set up in the loop.
                CodeInitializeComboActions(code);
                // Here the security check comes before the SDT update routines; the shorter branch
                // writes these two steps in the opposite order.
                CodeCheckAllSecurity(code);
                CodeUpdateAttributesSDTRoutines(code);
                AppendActionGroupVisibilityUpdates(code);
                InitializeContextualDefaults(code);
                // The user's 'U_RefreshPage' subroutine is called after all generated
                // initialization, so it can override values set above. A blank line follows before
                // the security end marker.
                code.AppendLine("Do " + GetMethodCall("RefreshPage"));
                code.AppendLine();
                AppendEndObjectSecurityCode(code);
            } else {
                // The shorter path skips security markers, StartPage and initialization. For each
                // grid it writes the load, then the paging-control update (which only this branch
                // has), then the same selection, configuration and SDT refresh steps as the full
                // path.
                foreach (BaseGridNode grid in SelectGrids()) {
                    AppendGridLoadCode(grid, code);
                    CodeUpdatePagingControls(code, grid);
                    CodeUpdateMultipleSelectionVariables(code, grid);
                    AppendApplyGridConfigurationInvokation(code, grid);
                    AppendRefreshCodeForGridsBasedOnSDT(code, grid);
                }
                // This branch updates the conditional-confirm variables, while the full path
                // initializes them through InitializeConditionalConfirm.
                CodeUpdateConditionalConfirmVariables(code);
                CodeInitializeComboActions(code);
                CodeUpdateAttributesSDTRoutines(code);
                CodeCheckAllSecurity(code);
                // RefreshPage is the last generated call in both branches, so user refresh logic
                // always sees the updated grids and security state.
                code.AppendLine("Do " + GetMethodCall("RefreshPage"));
            }
            // Dynamic-layout code for Refresh is appended after either branch, so it always comes
            // last in the event text.
            AppendDynamicLayoutStandardCode(code, "Refresh");
            // The result is the whole event body as one string; with no generated steps it is just
            // whatever the layout and dynamic-layout helpers wrote, and can be empty.
            return code.ToString();
        }
        #endregion Start
    }
}
