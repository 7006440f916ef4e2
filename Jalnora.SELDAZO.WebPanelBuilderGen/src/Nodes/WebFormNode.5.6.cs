/*
 * Builds the source text of the form's generated Refresh event, in GeneXus-style procedural
 * syntax, by chaining helper methods that append to one StringBuilder. The class attributes
 * declare the variables, controls, events and subroutines that the generated code may reference by
 * logical name, and GenerationDefinition resolves those logical names to emitted names.
 * GenerateRefreshEvent chooses one of two sequences depending on whether GetParent finds a
 * WebFormNode, walks every grid returned by SelectGrids, and ends both sequences with the dynamic
 * layout code. AppendActionGroupVisibilityUpdates adds visibility calls for action groups, and
 * only when generating a web panel.
 */
using System;
using System.Linq;
using Artech.Common.Framework.IO;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework.Extensions;
using Artech.Architecture.Common.Security;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Controls.Documenter;
using System.Text;
using Artech.Architecture.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanel.EventContext;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef, ControlDef and MethodDef pairs a logical name used by the generator with
    // the name written into the generated object. Some emitted names carry an {InternalName}
    // placeholder, and a few VariableDef entries give only the logical name.
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("Session")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindowComponent", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindow", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "K2BT_ConfirmDialog", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
        IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
        ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Returns the generated source for the Refresh event, which the implementer attribute
        // binds to the Refresh entry declared in the class attributes. Layout event code comes
        // first and the branch-specific body follows; dynamic layout code for Refresh is always
        // appended last, so callers receive one string in that order.
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            StringBuilder sbRefresh;

            // Asks GetParent for a WebFormNode; whether the result is null selects which of the
            // two generation sequences below is used.
            WebFormNode webForm = this.GetParent<WebFormNode>() as WebFormNode;

            sbRefresh = new StringBuilder();

            // Event code that layout nodes contribute for Refresh is emitted before anything else,
            // in both branches.
            AppendEventCodeFromLayout(sbRefresh, "Refresh");

            // When a WebFormNode is found, only refresh-time updates are generated. This path adds
            // no start or end security code, no StartPage call and no initialization blocks.
            if (webForm != null)
            {
                // Each grid receives, in this order: its own refresh code, paging control updates,
                // multiple-selection variable updates, the apply-grid-configuration invocation and
                // the SDT-grid refresh code.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    grid.AppendGridRefreshCode(sbRefresh);

                    CodeUpdatePagingControls(sbRefresh, grid);

                    CodeUpdateMultipleSelectionVariables(sbRefresh, grid);

                    AppendApplyGridConfigurationInvokation(sbRefresh, grid);

                    AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, grid);
                }

                // These form-wide updates follow the grid loop, so they are emitted after all of
                // the per-grid code.
                CodeUpdateConditionalConfirmVariables(sbRefresh);

                CodeInitializeComboActions(sbRefresh);

                //Update Attributes SDTs to aid with control refreshing
                CodeUpdateAttributesSDTRoutines(sbRefresh);

                // In this branch the security checks come after the attribute SDT routines.
                CodeCheckAllSecurity(sbRefresh);

                // Ends this branch with a call to the RefreshPage subroutine; the class attributes
                // pair RefreshPage with 'U_RefreshPage'.
                sbRefresh.AppendLine("Do " + GenerationDefinition.GetMethod("RefreshPage"));
            }
            else
            {
                // The top-level sequence opens with start object security code and closes with end
                // object security code. Everything appended between the two calls lands between
                // them in the output.
                AppendStartObjectSecurityCode(sbRefresh);

                // Wizard SDT loading is emitted only when a wizard main node exists, and it is
                // placed ahead of the StartPage call.
                if (GetWizardMainNode() != null)
                    AppendWizardSDTLoad(sbRefresh);

                // The StartPage call is written before any of the initialization code, so every
                // initializer that follows appears after it in the generated event.
                sbRefresh.AppendLine("Do " + GenerationDefinition.GetMethod("StartPage"));

                InitializeConditionalConfirm(sbRefresh);

                //GRIDS INITIALIZATION ['ONREFRESH']
                CodeGridsInitialization(sbRefresh);

                AppendMultipleSelectionInitializationCode(sbRefresh);

                CodeAttributesInitialization(sbRefresh);

                //Standard Actions Initialization (Visibility/Enabled/Security/etc)
                CodeVariablesInitialization(sbRefresh);

                //Standalone Actions Initialization
                CodeInitializeStandAloneActionsRefresh(sbRefresh);

                // Unlike the other branch, this loop emits no paging updates. It also calls the
                // grid's own refresh code only for SDT grids.
                var gridNodesForRefresh = SelectGrids();
                foreach (BaseGridNode gridNode in gridNodesForRefresh)
                {
                    CodeUpdateMultipleSelectionVariables(sbRefresh, gridNode);

                    AppendApplyGridConfigurationInvokation(sbRefresh, gridNode);

                    AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, gridNode);

                    // The blank line separates the configuration code from the GET-only block and
                    // the grid control refresh code that follow.
                    sbRefresh.AppendLine();

                    // For grids flagged to load data on GET, the refresh code is wrapped in a
                    // request-method check, so it runs only for GET requests in the generated
                    // object.
                    if (gridNode.LoadsDataOnGetRequest)
                    {
                        // The refresh code is first built in a separate buffer so that it can be
                        // tested for emptiness before the If wrapper is written.
                        StringBuilder refreshGridSDTCode = new StringBuilder();
                        AppendRefreshCode(gridNode, refreshGridSDTCode);

                        // Whitespace-only output counts as empty. For example, if
                        // AppendRefreshCode writes only a newline, no If/EndIf pair is emitted at
                        // all.
                        if (!string.IsNullOrWhiteSpace(refreshGridSDTCode.ToString()))
                        {
                            // &HttpRequest refers to the HttpRequest variable declared in the
                            // class attributes.
                            sbRefresh.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
                            sbRefresh.Append(refreshGridSDTCode);
                            sbRefresh.AppendLine("EndIf");
                        }
                    }

                    // Control refresh code is emitted for every grid, whatever its type and
                    // whether or not it loads data on GET.
                    gridNode.AppendGridControlsRefreshCode(sbRefresh);

                    // Only SDT grids receive AppendGridRefreshCode in this branch, and it comes
                    // after their control refresh code.
                    if (gridNode.GridTypeEnum == BaseGridNode.GridType_Enum.SDTGrid)
                    {
                        gridNode.AppendGridRefreshCode(sbRefresh);
                    }
                }

                // After the grid loop come the combo actions, then the security check, then the
                // attribute SDT routines. The last two appear in the reverse of the order used in
                // the other branch.
                CodeInitializeComboActions(sbRefresh);

                //Security Check
                CodeCheckAllSecurity(sbRefresh);

                //Update Attributes SDTs to aid with control refreshing
                CodeUpdateAttributesSDTRoutines(sbRefresh);

                // Action group visibility updates are emitted only on this top-level path,
                // immediately before the RefreshPage call.
                AppendActionGroupVisibilityUpdates(sbRefresh);

                sbRefresh.AppendLine("Do " + GenerationDefinition.GetMethod("RefreshPage"));

                // A blank line separates the RefreshPage call from the closing security code.
                sbRefresh.AppendLine();

                AppendEndObjectSecurityCode(sbRefresh);
            }

            // Appended in both branches; on the top-level path it follows the end object security
            // code.
            AppendDynamicLayoutStandardCode(sbRefresh, "Refresh");

            return sbRefresh.ToString();
        }

        // Emits one Do call per action group in the form, and only when generating a web panel.
        // Action groups for which IsInsideParentType<BaseGridNode> is true are skipped.
        private void AppendActionGroupVisibilityUpdates(StringBuilder sbRefresh)
        {
            if (WebFormGenerator == WebFormGenerators_Enum.WebPanel)
            {
                // The relative path .//ActionGroup selects action groups at any depth below this
                // node, and the Where clause then removes those placed inside a grid.
                foreach (ActionGroupNode actionGroup in
                    SelectElements<ActionGroupNode>(".//ActionGroup").Where(g => !g.IsInsideParentType<BaseGridNode>()))
                {
                    // Each group's UpdateVisibility subroutine name is resolved from that group's
                    // own GenerationDefinition. If no group matches, nothing is appended.
                    sbRefresh.AppendLine("Do " + actionGroup.GenerationDefinition.GetMethod("UpdateVisibility"));
                }
            }
        }
    }
}
