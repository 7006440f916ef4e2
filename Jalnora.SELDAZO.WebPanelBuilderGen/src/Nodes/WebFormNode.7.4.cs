/*
 * Generates the text of the Refresh event for a web form designer node, one partial piece of the
 * larger WebFormNode class. GenerateRefreshEvent builds the event body in a single StringBuilder
 * that it passes down to many helpers; each helper appends its own block, so the order of the
 * calls sets the order of the statements in the generated event. After shared setup code, a loop
 * over the form's grids adds per-grid refresh code. AppendActionGroupVisibilityUpdates then adds
 * visibility updates for action groups that sit outside grids. The class-level VariableDef,
 * MethodDef and ControlDef attributes declare names the emitted text uses, such as HttpRequest,
 * StartPage and RefreshPage.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Collections;
    using LanviRa.Resources;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common;
    using LanviRa.UI;
    using LanviRa.String;
    using Artech.Common.Helpers;
    using Artech.Common.Diagnostics;
    using Artech.Common.Helpers.Resources;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using Jalnora.SELDAZO.Common.Helpers.Parsers;
    using LanviRa.Messages;
    using Jalnora.SELDAZO.Common.Messages;
    using Jalnora.SELDAZO.ObjectDesigner.Common;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.UDM.Bl.Processor;



    /// <summary>
    /// Designer node
    /// </summary>
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Session")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "Window", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "Message", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Guid")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "GridColumns", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "GridColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("K2BFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDT_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("K2BFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "AttributeName", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalEventReturnValues", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "ModalEventReturnValues", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalEventProgramName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "ModalEventProgramName", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalWindowOrigin", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "ModalWindowOrigin", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "WizardData", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ControlsList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "GridState", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridConfiguration", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "GridConfiguration", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("OutFile")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperty")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperties")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ActivityList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ActivityListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ConfirmationSubId", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "InCollection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "MultiRowCurrentIndex", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "TrnContext", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]


    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Code, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "Start", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "Refresh", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Code, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("GlobalWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("TransactionConfirmedGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ModalCancelledGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Code, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ModalWindowCloseEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmDialogCancel", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmDialogOK", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Code, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]


    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebUserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebUserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ModalWindow", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebUserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ModalWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebUserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebUserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebUserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebUserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebUserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ConditionalConfirmDialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebUserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]

    public partial class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode, 
        Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, 
        Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator,
        Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor,
        Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
        Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty,
        Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator,
        Jalnora.SELDAZO.Common.IForm,
        Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator {

        #region Codes
        // Marks this method as the one that produces the code for the method named "Refresh",
        // which a MethodDef entry above declares as an internal event. NoInlining keeps the JIT
        // from inlining this method into its callers. The method returns generated source text and
        // has no other effect on the node.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("Refresh")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GenerateRefreshEvent()
        {
            // createDS is true whenever this object is a WebFormNode, and it picks which of the
            // two sequences below is emitted. The first branch emits the full setup: security,
            // wizard data, initializations, per-grid filters and grid state. The second branch
            // emits a shorter grid-focused sequence.
            bool createDS = this is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode;
            var sbRefresh = new StringBuilder();
            // Layout-defined Refresh code always goes first, in both branches, before any security
            // or initialization text. Anything appended later therefore follows it in the
            // generated event.
            AppendEventCodeFromLayout(sbRefresh, "Refresh");
            if (createDS) {
                // Opens the object security code here. AppendEndObjectSecurityCode, near the end
                // of this branch, appends the matching closing code, so every statement emitted in
                // between sits between the two.
                AppendStartObjectSecurityCode(sbRefresh);
                // Wizard SDT loading is emitted only when the form has a wizard main node. A form
                // without a wizard gets no wizard load code at all.
                if (GetWizardMainNode() != null) {
                    AppendWizardSDTLoad(sbRefresh);
                }
                // Emits a call to the user StartPage routine. Helper.GetEventName turns the
                // declared method name into the event name used in the generated code. The call
                // comes before the grid, attribute and variable initializations appended below, so
                // in the generated event it runs ahead of them.
                sbRefresh.Append("Do ").AppendLine(Helper.GetEventName(this, "StartPage"));
                // Appends the initialization blocks in a fixed order: conditional confirm, grids,
                // multiple selection, attributes, variables, then stand-alone actions. Each helper
                // writes into the same builder, so moving a call moves its block.
                InitializeConditionalConfirm(sbRefresh);
                CodeGridsInitialization(sbRefresh);
                AppendMultipleSelectionInitializationCode(sbRefresh);
                CodeAttributesInitialization(sbRefresh);
                CodeVariablesInitialization(sbRefresh);
                CodeInitializeStandAloneActionsRefresh(sbRefresh);
                // The loop gets the grids from SelectGrids and walks them with an explicit
                // enumerator. The finally block disposes of the enumerator even if a helper throws
                // partway through a grid.
                IEnumerator<BaseGridNode> grids = this.SelectGrids().GetEnumerator();

                try { 
                    while (grids.MoveNext()) {
                        BaseGridNode grid = grids.Current;
                        // For each grid, the code appended is, in this order: multiple-selection
                        // variable updates, the grid configuration call, SDT-based refresh code
                        // and a blank line. After that come the optional filter reset and the
                        // grid-state filter attributes. SDT grids then get their grid-state load
                        // code last.
                        CodeUpdateMultipleSelectionVariables(sbRefresh, grid);
                        AppendApplyGridConfigurationInvokation(sbRefresh, grid);
                        AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, grid);
                        sbRefresh.AppendLine();
                        // Filter reset code is considered only for grids that have filters. It is
                        // first written into a separate builder so the code can find out whether
                        // the reset produced any text.
                        if (GridHasFilters(grid)) {
                            var sbIfFilters = new StringBuilder();
                            CodeResetFilters(grid, sbIfFilters);
                            // The If/EndIf wrapper is added only when CodeResetFilters wrote
                            // something. A grid with filters but nothing to reset therefore gets
                            // no empty conditional block.
                            if (!string.IsNullOrEmpty(sbIfFilters.ToString())) {
                                // The emitted condition runs the filter reset only when the
                                // request method is GET. The reset is skipped for requests that
                                // use other methods.
                                sbRefresh.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
                                sbRefresh.Append(sbIfFilters);
                                sbRefresh.AppendLine("EndIf");
                            }
                        }
                        // Grid-state filter attributes are set up for every grid, whether or not
                        // it has filters. This comes after any reset block, so in the generated
                        // code the reset runs first.
                        InitGridStateFilterAttributes(sbRefresh, grid);
                        // In this branch, grid state is loaded only for grids whose type is
                        // SDTGrid. Other grid types get no CodeLoadGridState output here.
                        if (grid.Type == BaseGridNode.GridType_Enum.SDTGrid) {
                            CodeLoadGridState(grid, sbRefresh);
                        }
                    }
                } finally {
                    // Matches the disposal done by a foreach loop. The same pattern is used again
                    // in the second branch.
                    if (grids != null) {
                        grids.Dispose();
                    }
                }
                // After all grids, the code adds combo action setup, the full security check, the
                // attribute SDT update routines and the action group visibility updates. The user
                // RefreshPage routine is called after all of these.
                CodeInitializeComboActions(sbRefresh);
                CodeCheckAllSecurity(sbRefresh);
                CodeUpdateAttributesSDTRoutines(sbRefresh);
                AppendActionGroupVisibilityUpdates(sbRefresh);
                // RefreshPage is emitted after the initializations, grid code and security checks
                // above. In the generated event, the user routine therefore runs once that code
                // has run.
                sbRefresh.Append("Do ").AppendLine(Helper.GetEventName(this, "RefreshPage"));
                sbRefresh.AppendLine();
                // Closes the security section opened by AppendStartObjectSecurityCode at the top
                // of this branch. A blank line is appended just before it.
                AppendEndObjectSecurityCode(sbRefresh);
            } else {
                // The second sequence emits no security start or end code, no StartPage call and
                // no filter reset. It handles grids first and then the form-level updates.
                IEnumerator<BaseGridNode> grids = this.SelectGrids().GetEnumerator();

                try { 
                    while (grids.MoveNext()) {
                        BaseGridNode grid = grids.Current;
                        // Here grid-state loading comes first for every grid, whatever its type.
                        // Paging controls are updated before the multiple-selection, configuration
                        // and SDT refresh code.
                        CodeLoadGridState(grid, sbRefresh);
                        CodeUpdatePagingControls(sbRefresh, grid);
                        CodeUpdateMultipleSelectionVariables(sbRefresh, grid);
                        AppendApplyGridConfigurationInvokation(sbRefresh, grid);
                        AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, grid);
                    }
                } finally {
                    if (grids != null) {
                        grids.Dispose();
                    }
                }
                // The form-level steps here differ from the first branch. Conditional confirm
                // variables are updated rather than initialized, and the attribute SDT routines
                // come before the security check instead of after it.
                CodeUpdateConditionalConfirmVariables(sbRefresh);
                CodeInitializeComboActions(sbRefresh);
                CodeUpdateAttributesSDTRoutines(sbRefresh);
                CodeCheckAllSecurity(sbRefresh);
                // As in the first branch, the user RefreshPage routine is called after the
                // generated grid and form updates.
                sbRefresh.Append("Do ").AppendLine(Helper.GetEventName(this, "RefreshPage"));
            }
            // Dynamic layout standard code for the Refresh event is appended last in both
            // branches. It comes after the RefreshPage call.
            AppendDynamicLayoutStandardCode(sbRefresh, "Refresh");
            // The result is the whole event body as one string. If every helper appended nothing,
            // it is empty.
            return sbRefresh.ToString();            
        }
        #endregion

        // Appends one call per action group to that group's UpdateVisibility routine, for groups
        // that are not inside a grid. The calls are added to the Refresh event text being built by
        // GenerateRefreshEvent.
        private void AppendActionGroupVisibilityUpdates(StringBuilder sbRefresh)
        {
            // ".//ActionGroup" selects ActionGroup elements at any depth below this node. The
            // Where filter drops groups that have a BaseGridNode among their ancestors, so action
            // groups inside grids get no call from here.
            IEnumerator<ActionGroupNode> actionGroups = this.SelectElements<ActionGroupNode>(".//ActionGroup").Where(g => !g.IsInsideParentType<BaseGridNode>()).GetEnumerator();
            // When the form uses the Structured web form generator, no UpdateVisibility calls are
            // emitted. For any other generator value, the groups are enumerated.
            if (WebFormGenerator != Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Structured) { 
                try { 
                    while (actionGroups.MoveNext()) {
                        ActionGroupNode actionGroup = actionGroups.Current;
                        // Each group adds one "Do" line naming its own UpdateVisibility event,
                        // resolved by Helper.GetEventName against that group. Three groups outside
                        // grids give three lines, in the order the selection returns them.
                        sbRefresh.Append("Do ").AppendLine(Helper.GetEventName(actionGroup, "UpdateVisibility"));
                    }
                } finally { 
                    // The enumerator is disposed in the finally block, so it is released even if
                    // appending to the builder throws.
                    if (actionGroups != null) {
                        actionGroups.Dispose();
                    }
                }
            }
        }
    }
}
