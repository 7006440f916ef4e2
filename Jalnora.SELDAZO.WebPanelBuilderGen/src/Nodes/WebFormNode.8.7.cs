/*
 * Builds the GeneXus-style source text of a generated web panel's Refresh event, in one part of
 * the WebFormNode designer node. The class attributes declare the variables, controls and methods
 * the generated code may refer to, each mapped to the name it gets in output. GenerateRefreshEvent
 * passes a single StringBuilder through a fixed sequence of helper methods, each appending its
 * fragment, and returns the joined text. Which sequence runs depends on whether the form has a
 * main grid. Because each helper only appends, the order of calls is the order of statements in
 * the generated event, so reordering calls changes the emitted program.
 */
using System;
using System.Text;

using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Manager;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Helpers.Structure.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.ControlTypes.CompareUDPControls;
using LanviRa.Utils.UI.Controls;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef, ControlDef and MethodDef pairs a key used by the generator with the name
    // written into generated code. Some names, such as "K2BFilterValuesSDT_{InternalName}",
    // contain an {InternalName} placeholder rather than a fixed name.
    [VariableDef("Guid")]
    
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.External, "K2BFilterValuesSDTItem_{InternalName}")]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.External, "MultipleFilterItem_{InternalName}")]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.External, "K2BFilterValuesSDT_{InternalName}")]    
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.External, "GridColumnSelectedByDefault")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.External, "GridColumn")]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.External, "ModalWindowOrigin")]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Generic, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", appendCode: true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Generic, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", appendCode: true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Generic, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", appendCode: true)]        
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.External, "ModalEventReturnValues")]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.External, "ModalEventProgramName")]

    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.External, "GridConfiguration")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.External, "CurrentColumn" )]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.External, "GridColumns")]    

    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.External, "PopOverSelectedUrl")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.External, "FoundColumn")]

    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Generic, "ContextHelpUserControl")]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Generic, "LineSeparatorUserControl")]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Generic, ControlVisibilityType_Enum.Generic, "K2BT_ConfirmDialog")]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Generic, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", appendCode: true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Generic, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", appendCode: true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Generic, MethodVisibilityType_Enum.Generic, "K2BT_ConfirmDialog.OnCancelClicked", appendCode: true)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.SubroutineOnly, "'U_RefreshPage'", appendCode: false)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Generic, MethodVisibilityType_Enum.Generic, "K2BT_ConfirmDialog.OnOKClicked", appendCode: true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Generic, MethodVisibilityType_Enum.Generic, "'ConfirmNo'", appendCode: true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.SubroutineOnly, "'U_WizardConfirm'", appendCode: true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Generic, MethodVisibilityType_Enum.Generic, "GlobalEvents.K2B_WizardConfirm", appendCode: true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Generic, MethodVisibilityType_Enum.Generic, "'ConfirmYes'", appendCode: true)]
    [MethodDef("Refresh", MethodType_Enum.Generic, MethodVisibilityType_Enum.Private, "Refresh", appendCode: false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.SubroutineOnly, "'U_OpenPage'", appendCode: false)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.SubroutineOnly, "'U_StartPage'", appendCode: false)]
    [MethodDef("Start", MethodType_Enum.Generic, MethodVisibilityType_Enum.Private, "Start", appendCode: false)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Generic, ControlVisibilityType_Enum.Generic, "PopOver_UC")]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.External, "ServerDateVariable")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.External, "ServerNowVariable")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.External, "WizardData")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.External, "GridStateFilterValue")]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.External, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.External, "GridStateKey")]
    [VariableDef("GridState", VariableVisibilityType_Enum.Generic, "GridState")]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.External, "SavedGridView")] 
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.External, "WizardItemIndex")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.External, "WizardStepCompleted")]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.External, "WizardMainSDT")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.External, "WizardItemInCollection")]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.External, "TrnContext", false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.External, "ConfirmMessage")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Generic, "ControlsList")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.External, "ControlsListItem")]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Generic, "ConfirmationSubId")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Generic, "ActivityList")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Generic, "ActivityListItem")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.External, "ConfirmationRequired")]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Generic, "InCollection")]
    [VariableDef("Window", VariableVisibilityType_Enum.External, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.External, "Message", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Generic, "MultiRowCurrentIndex")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Generic, "LineSeparatorControlsList")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.External, "LineSeparatorControlsListItem")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.External, "HttpRequest", false)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Generic, "PopOver_WC")]
    [ControlDef("ModalWindow", ControlType_Enum.Generic, ControlVisibilityType_Enum.Generic, "K2BT_ModalWindow")]
    [ControlDef("ModalWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Generic, "K2BT_ModalWindowComponent")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Generic, ControlVisibilityType_Enum.Generic, "Table_LineSeparator_ContextHelp_Container")]
    [ControlDef("PopOverSection", ControlType_Enum.Generic, ControlVisibilityType_Enum.Generic, "PopOver_Section")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.External, "AttributeName")]
    [VariableDef("Session")]
    [VariableDef("OutFile")]     
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.External, "ColumnTitle")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.External, "PopOverControls")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.External, "PopOverControlsItem")]
    public partial class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Common.IForm
    {
        // The attribute uses the same "Refresh" key as the MethodDef for the Refresh event
        // declared on the class, which is marked appendCode: false. The method emits the whole
        // event body as text. Layout code for "Refresh" comes first and dynamic layout code comes
        // last, and one of two grid-handling sequences runs between them.
        [BaseDesignerNodeMethodImplementer("Refresh")]  
        public string GenerateRefreshEvent()
        {
            // Shared buffer for the whole event. Every helper below appends to it in place, so the
            // text comes out in call order.
            StringBuilder Code = new StringBuilder();

            // Event code taken from the layout for "Refresh" is placed ahead of all generated
            // statements.
            AppendEventCodeFromLayout(Code, "Refresh");

            // The main-grid test is made on the result of GetWebFormGenerator cast to WebFormNode,
            // not on this node directly. That branch opens object security, calls the start and
            // refresh subroutines, and closes security. The else branch has no security wrapper
            // and no StartPage call.
            if (EvaluationHelper_Three.HasMainGrid(this.GetWebFormGenerator() as WebFormNode))
            {
                // Paired with AppendEndObjectSecurityCode at the end of this branch. Everything
                // appended in between sits inside the security block, so a new step must be added
                // between the two calls.
                AppendStartObjectSecurityCode(Code);

                // Wizard SDT loading is emitted only when a wizard main node exists. It is placed
                // before the 'U_StartPage' call, so that subroutine runs after the load.
                if (GetWizardMainNode() != null)
                {
                    AppendWizardSDTLoad(Code);
                }
                // Emits a call to the StartPage method, which the class attributes map to the
                // subroutine 'U_StartPage'.
                AppendDo(Code, Name, "StartPage");

                // Page-level initialization runs once, before the per-grid loop. In order it sets
                // up conditional confirm, grids, multiple selection, attributes, variables, then
                // stand-alone action refresh.
                InitializeConditionalConfirm(Code);
                CodeGridsInitialization(Code);
                AppendMultipleSelectionInitializationCode(Code);
                CodeAttributesInitialization(Code);
                CodeVariablesInitialization(Code);
                CodeInitializeStandAloneActionsRefresh(Code);

                // Scratch buffer for one grid's HTML text block code. It is assigned again for
                // each grid that has such variables, so no text carries over from an earlier grid.
                StringBuilder EndifIfCode;
                // For each grid the emitted order is: multiple selection variables, the grid
                // configuration call, SDT-based refresh code, a blank line, the optional GET-only
                // HTML block, the grid's own refresh code, then load code for SDT grids.
                foreach (BaseGridNode gridSel in SelectGrids())
                {
                    CodeUpdateMultipleSelectionVariables(Code, gridSel);
                    AppendApplyGridConfigurationInvokation(Code, gridSel);
                    AppendRefreshCodeForGridsBasedOnSDT(Code, gridSel);
                    Code.AppendLine();
                    if (gridSel.HasHTMLTextBlockVariables)
                    {
                        EndifIfCode = new StringBuilder();
                        gridSel.CodeVariablesHTMLTextBlock(EndifIfCode);
                        // The If/EndIf is written only when the grid produced some text. If
                        // CodeVariablesHTMLTextBlock appends nothing, ToString gives "" and no
                        // empty If block appears.
                        if (!string.IsNullOrEmpty(EndifIfCode.ToString()))
                        {
                            // In the emitted code, the HTML text block assignments run only when
                            // the HttpRequest variable declared on the class reports the GET
                            // method.
                            Code.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
                            Code.Append(EndifIfCode);
                            Code.AppendLine("EndIf");
                        }
                    }
                    gridSel.AppendRefreshCode(Code);
                    // In this branch only SDT grids get load code, and it comes after the grid's
                    // refresh code. The else branch loads every grid, and does so first.
                    if (gridSel.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                    {
                        gridSel.AppendLoadGridCode(Code);
                    }
                }

                // These steps run after all grids are handled. Here the security check comes
                // before the attribute SDT routines, while the else branch emits them in the
                // reverse order.
                CodeInitializeComboActions(Code);
                CodeCheckAllSecurity(Code);
                CodeUpdateAttributesSDTRoutines(Code);

                // Action group visibility updates are emitted after the security checks and before
                // the user's refresh subroutine.
                AppendActionGroupVisibilityUpdates(Code);

                // Emits a call to RefreshPage, mapped to the subroutine 'U_RefreshPage'. This is
                // the last statement inside the security block.
                AppendDo(Code, Name, "RefreshPage");
                Code.AppendLine();

                AppendEndObjectSecurityCode(Code);
            }
            else
            {
                // Without a main grid, each grid gets its load code first, then paging controls,
                // multiple selection, grid configuration and SDT refresh. The HTML text block and
                // AppendRefreshCode steps of the other branch are not emitted here.
                foreach (BaseGridNode gridSel in SelectGrids())
                {
                    gridSel.AppendLoadGridCode(Code);
                    CodeUpdatePagingControls(Code, gridSel);
                    CodeUpdateMultipleSelectionVariables(Code, gridSel);
                    AppendApplyGridConfigurationInvokation(Code, gridSel);
                    AppendRefreshCodeForGridsBasedOnSDT(Code, gridSel);
                }
                // This branch updates the conditional confirm variables instead of initializing
                // them as the main-grid branch does.
                CodeUpdateConditionalConfirmVariables(Code);
                CodeInitializeComboActions(Code);
                CodeUpdateAttributesSDTRoutines(Code);
                CodeCheckAllSecurity(Code);

                AppendDo(Code, Name, "RefreshPage");
            }

            // Appended after either branch, so the dynamic layout's standard code for "Refresh"
            // always closes the event text.
            AppendDynamicLayoutStandardCode(Code, "Refresh");
            return Code.ToString();
        }
    }
}
