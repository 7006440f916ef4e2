/*
 * Builds the generator-language source text for this web form's Refresh event and registers,
 * through class attributes, the methods, variables and controls the form declares.
 * GenerateRefreshEvent writes everything into one StringBuilder: code from the layout first, then
 * one of two bodies chosen by whether this node counts as the main form, then dynamic-layout code
 * last. The main-form body runs a fixed sequence of initialization, per-grid refresh, security and
 * visibility steps between the start and end object-security blocks.
 * AppendActionGroupVisibilityUpdates is one of those steps and emits a call per action group that
 * sits outside any grid.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Utils;
using BaseDesignerRootNode = Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode;
using DesignerMethod = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Designer node

    // The attributes register this node type and each designer method, variable and control by a
    // key plus the name used in generated code. Refresh below asks for entries by key, such as
    // StartPage and RefreshPage. Three variable names carry an {InternalName} token rather than a
    // fixed name.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    [DesignerMethod("GlobalWizardConfirm", MethodType_Enum.Transaction, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
    [DesignerMethod("ModalCancelledGlobalEvent", MethodType_Enum.Transaction, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
    [DesignerMethod("TransactionConfirmedGlobalEvent", MethodType_Enum.Transaction, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [DesignerMethod("PopOverActivateComponent", MethodType_Enum.Transaction, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
    [DesignerMethod("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
    [DesignerMethod("PopOverClearComponent", MethodType_Enum.Transaction, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
    [DesignerMethod("ConfirmYes", MethodType_Enum.Transaction, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [DesignerMethod("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [DesignerMethod("ConfirmDialogOK", MethodType_Enum.Transaction, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [DesignerMethod("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [DesignerMethod("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
    [DesignerMethod("ConfirmDialogCancel", MethodType_Enum.Transaction, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [DesignerMethod("Refresh", MethodType_Enum.Transaction, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [DesignerMethod("ConfirmNo", MethodType_Enum.Transaction, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [DesignerMethod("Start", MethodType_Enum.Transaction, MethodVisibilityType_Enum.Public, "Start", false)]
    [DesignerMethod("ModalWindowCloseEvent", MethodType_Enum.Transaction, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Public, "ModalEventProgramName", true)]
    [ControlDef("PopOverSection", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ProtectedOrInternal, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ProtectedOrInternal, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ProtectedOrInternal, "PopOver_WC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ProtectedOrInternal, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ProtectedOrInternal, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ProtectedOrInternal, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ProtectedOrInternal, "ContextHelpUserControl", true)]
    [ControlDef("ModalWindow", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ProtectedOrInternal, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ProtectedOrInternal, "K2BT_ModalWindowComponent", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Public, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Public, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Protected, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Public, "GridStateFilterValue", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Public, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Public, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Public, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Public, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Public, "WizardItemInCollection", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Public, "GridStateKey", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Public, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Protected, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Protected, "MultiRowCurrentIndex", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Public, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Public, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Public, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Protected, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Public, "Window", false)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Protected, "ActivityListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Protected, "ConfirmationSubId", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Protected, "ActivityList", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Public, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Public, "ModalEventReturnValues", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Public, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Public, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Public, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Public, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Public, "PopOverControlsItem", true)]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Public, "PopOverSelectedUrl", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Public, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Public, "AttributeName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Public, "GridConfiguration", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Public, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview,
      IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Produces the Refresh event body as one string. The implementer tag links it to the
        // Refresh entry declared on the class. The order of the appended blocks is the order the
        // statements run in the generated event, so moving a call changes runtime behaviour, not
        // only layout.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            // With `as`, a designer root that is not a WebFormNode reaches IsMainForm as null
            // instead of throwing. The result picks which of the two bodies below is emitted.
            bool isMainForm = IsMainForm(Designer.RootNode as WebFormNode);
            StringBuilder sbRefresh = new StringBuilder();
            // Layout-supplied Refresh code is appended before either branch, so it runs ahead of
            // all generated initialization.
            AppendEventCodeFromLayout(sbRefresh, "Refresh");
            if (isMainForm)
            {
                // Opens the object-security block that AppendEndObjectSecurityCode closes at the
                // end of this branch. Everything in between sits inside it.
                AppendStartObjectSecurityCode(sbRefresh);
                // Wizard data is loaded only when a wizard main node exists, and it comes before
                // the StartPage call so the user routine can see it.
                if (GetWizardMainNode() != null)
                {
                    AppendWizardSDTLoad(sbRefresh);
                }
                // Emits a call to the routine name that GetMethodName gives for the StartPage
                // entry. The user hook runs after security and wizard loading but before any grid
                // or variable initialization.
                sbRefresh.AppendLine("Do " + GetMethodName("StartPage"));
                InitializeConditionalConfirm(sbRefresh);
                CodeGridsInitialization(sbRefresh);
                AppendMultipleSelectionInitializationCode(sbRefresh);
                CodeAttributesInitialization(sbRefresh);
                CodeVariablesInitialization(sbRefresh);
                CodeInitializeStandAloneActionsRefresh(sbRefresh);
                // Each grid gets its steps in this order: multiple-selection variables, grid
                // configuration, SDT-based refresh, a blank separator line, request filters, grid
                // state, and then SDT-grid refresh.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    CodeUpdateMultipleSelectionVariables(sbRefresh, grid);
                    AppendApplyGridConfigurationInvokation(sbRefresh, grid);
                    AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, grid);
                    sbRefresh.AppendLine();
                    // Request filters are written into a separate builder first. The If/EndIf
                    // wrapper is emitted only if that builder ends up non-empty. A grid that
                    // reports filters but appends nothing therefore leaves no empty If block.
                    if (grid.HasFiltersFromRequest())
                    {
                        StringBuilder requestFiltersCode = new StringBuilder();
                        grid.AppendFiltersFromRequestCode(requestFiltersCode);
                        if (!string.IsNullOrEmpty(requestFiltersCode.ToString()))
                        {
                            // The generated guard applies request filters only on GET requests, so
                            // other request methods skip them.
                            sbRefresh.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
                            sbRefresh.Append(requestFiltersCode);
                            sbRefresh.AppendLine("EndIf");
                        }
                    }
                    grid.AppendGridStateCode(sbRefresh);
                    // In the main form only SDT grids receive AppendGridRefreshCode, and they
                    // receive it after their grid state code. The other branch calls it for every
                    // grid, as the first step.
                    if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                    {
                        grid.AppendGridRefreshCode(sbRefresh);
                    }
                }
                // After all grids are handled, combo actions, the full security check and the
                // attribute-SDT routines are emitted in that order. This branch runs the security
                // check before the attribute routines, and the non-main branch uses the reverse
                // order.
                CodeInitializeComboActions(sbRefresh);
                CodeCheckAllSecurity(sbRefresh);
                CodeUpdateAttributesSDTRoutines(sbRefresh);
                // Action-group visibility updates are emitted only in the main-form body.
                AppendActionGroupVisibilityUpdates(sbRefresh);
                // The RefreshPage user hook runs after all generated refresh work and before the
                // security block is closed.
                sbRefresh.AppendLine("Do " + GetMethodName("RefreshPage"));
                sbRefresh.AppendLine();
                AppendEndObjectSecurityCode(sbRefresh);
            }
            else
            {
                // The non-main body has no security wrapper, wizard load, StartPage call, request
                // filters or grid state. For each grid it emits the grid's refresh code first,
                // then paging controls, selection variables, configuration and SDT refresh.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    grid.AppendGridRefreshCode(sbRefresh);
                    CodeUpdatePagingControls(sbRefresh, grid);
                    CodeUpdateMultipleSelectionVariables(sbRefresh, grid);
                    AppendApplyGridConfigurationInvokation(sbRefresh, grid);
                    AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, grid);
                }
                // Here the conditional-confirm variables are updated, whereas the main form
                // initializes them.
                CodeUpdateConditionalConfirmVariables(sbRefresh);
                CodeInitializeComboActions(sbRefresh);
                CodeUpdateAttributesSDTRoutines(sbRefresh);
                CodeCheckAllSecurity(sbRefresh);
                sbRefresh.AppendLine("Do " + GetMethodName("RefreshPage"));
            }
            // Dynamic-layout code is appended last for both branches, after the RefreshPage call.
            AppendDynamicLayoutStandardCode(sbRefresh, "Refresh");
            return sbRefresh.ToString();
        }

        // Emits a call to each action group's visibility routine, but only for form-level groups
        // and only for one generator setting.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendActionGroupVisibilityUpdates(StringBuilder sbRefresh)
        {
            // Every WebFormGenerator value except the enum's zero-valued member returns early with
            // nothing appended.
            if (WebFormGenerator != default(WebFormGenerators_Enum))
            {
                return;
            }
            // The ".//ActionGroup" query finds groups at any depth below this node. Groups nested
            // inside a BaseGridNode are dropped, so each remaining group gets one "Do" line naming
            // its UpdateVisibility method.
            foreach (ActionGroupNode g in this.SelectElements<ActionGroupNode>(".//ActionGroup").Where(g => !g.IsInsideParentType<BaseGridNode>()))
            {
                sbRefresh.AppendHavingFormatLine("Do {0}", g.GetActionMethodName("UpdateVisibility"));
            }
        }
    }

    #endregion
}
