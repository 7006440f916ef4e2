/*
 * Builds the text of the Refresh event that a web form designer node emits into generated form
 * code, and declares on the class the variables, controls, events and subroutines that the node
 * manages. GenerateRefreshEvent collects code fragments in one StringBuilder, in a fixed order.
 * Refresh code taken from the layout comes first. Then one of two sequences runs, depending on
 * whether the form is stand-alone, and dynamic layout code is appended last. Each Append and Code
 * helper writes its lines into the shared builder, so the order of calls is the order of the
 * emitted statements.
 */
#region Usings
using System;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Security;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Artech.Common;
using Artech.Common.Helpers;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.WebFormHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.UDM.NodeParents;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes declare the generated variables, controls, events and subroutines under a
    // designer key with a target name. Names that contain {InternalName} carry a placeholder token
    // rather than a fixed name. The "Refresh" and "StartPage" style entries are the keys that
    // GenerateRefreshEvent and GetRuleName use.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    //local variables
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("OutFile")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    //Controls
    [ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    //Methods
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, @"GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, @"GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, @"'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, @"'ConfirmNo'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, @"GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_WizardConfirm'", true)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_OpenPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_RefreshPage'", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
      IRulesGenerator, IVariablesDefinitionGenerator,
      Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator
      , INodeIsVisibleProperty, ILanviRaPreview,
      IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region Events

        // The "Refresh" key matches the MethodDef for the Start/Refresh-style Refresh event
        // declared above, which binds this method's returned text to that event. The result is the
        // full event body as one string with AppendLine line breaks.
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public String GenerateRefreshEvent()
        {
            StringBuilder stringBuilder = null;

            // This flag selects one of two emitted sequences. The stand-alone path adds security
            // bracketing, wizard loading, initialization and per-grid setup. The other path only
            // reloads grids and updates dependent state.
            bool isStandAlone = DesignerHelper.IsStandAlone(Instance.RootNode as WebFormNode);
            stringBuilder = new StringBuilder();
            // Layout-supplied Refresh code goes in before any generated code, so it runs first in
            // both branches.
            AppendEventCodeFromLayout(stringBuilder, "Refresh");

            if (isStandAlone)
            {
                // This opens the object security block that AppendEndObjectSecurityCode closes at
                // the end of this branch. Everything emitted in between sits inside it, so the two
                // calls must stay paired and in this order.
                AppendStartObjectSecurityCode(stringBuilder);

                // Wizard SDT loading is emitted only when a wizard main node exists. Without one,
                // no wizard variables are referenced in this event.
                if (GetWizardMainNode() != null)
                {
                    AppendWizardSDTLoad(stringBuilder);
                }

                // This emits a call to the subroutine that GetRuleName returns for the StartPage
                // key. It comes after security and wizard loading but before any generated
                // initialization, so that user code sees loaded wizard data and runs ahead of the
                // initializers.
                stringBuilder.AppendLine("Do " + GetRuleName("StartPage"));
                // Conditional confirm setup is initialized once here.
                // CodeInitializeConditionalConfirm is also emitted for each grid and again after
                // RefreshPage, so its code can appear several times in one event.
                InitializeConditionalConfirm(stringBuilder);
                // Grid, multiple-selection, attribute and variable initialization follow, in that
                // order, before any per-grid refresh work is emitted.
                CodeGridsInitialization(stringBuilder);
                AppendMultipleSelectionInitializationCode(stringBuilder);
                CodeAttributesInitialization(stringBuilder);
                CodeVariablesInitialization(stringBuilder);
                CodeInitializeStandAloneActionsRefresh(stringBuilder);

                // Each grid gets, in order: multiple-selection variable updates, grid
                // configuration application, SDT-based refresh code and confirm initialization.
                // Then come optional GET-only initialization, refresh code and, for SDT grids
                // only, load code. With no grids, nothing is emitted for this loop.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    CodeUpdateMultipleSelectionVariables(stringBuilder, grid);
                    AppendApplyGridConfigurationInvokation(stringBuilder, grid);
                    AppendRefreshCodeForGridsBasedOnSDT(stringBuilder, grid);
                    CodeInitializeConditionalConfirm(stringBuilder);

                    if (grid.ShowControl)
                    {
                        // Grid initialization is built in a separate builder first, so the code
                        // can check whether anything was produced before wrapping it.
                        StringBuilder gridInitializationCode = new StringBuilder();
                        NonSBL_InitializeGridCode(grid, gridInitializationCode);

                        // The If/EndIf wrapper is emitted only when initialization code exists, so
                        // empty conditional blocks never appear. A grid with ShowControl false
                        // gets no initialization at all.
                        if (!String.IsNullOrEmpty(gridInitializationCode.ToString()))
                        {
                            // Wrapping in an HTTP method check limits grid initialization to GET
                            // requests, using the HttpRequest variable declared on the class.
                            // Later requests that use another method skip it.
                            stringBuilder.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
                            stringBuilder.Append(gridInitializationCode);
                            stringBuilder.AppendLine("EndIf");
                        }
                    }

                    // Refresh code for the grid is emitted whether or not the grid is shown.
                    AppendGridRefreshCode(grid, stringBuilder);

                    // In the stand-alone path, only SDT grids get load code, placed after their
                    // refresh code. The non-stand-alone path loads every grid, and does it first.
                    if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                    {
                        AppendGridLoadCode(grid, stringBuilder);
                    }
                }
                // After all grids, combo actions, the all-security check, attribute SDT routines
                // and action group visibility are emitted. Visibility updates therefore follow the
                // security check.
                CodeInitializeComboActions(stringBuilder);
                CodeCheckAllSecurity(stringBuilder);
                CodeUpdateAttributesSDTRoutines(stringBuilder);
                AppendActionGroupVisibilityUpdates(stringBuilder);
                // The RefreshPage subroutine call comes after the generated grid and security
                // updates. The confirm initialization that follows and the closing security block
                // are the last stand-alone statements.
                stringBuilder.AppendLine("Do " + GetRuleName("RefreshPage"));
                CodeInitializeConditionalConfirm(stringBuilder);
                AppendEndObjectSecurityCode(stringBuilder);
            }
            else
            {
                // In the non-stand-alone path, each grid is loaded, then its paging controls,
                // multiple-selection variables, configuration and SDT refresh code are updated.
                // Paging updates appear only in this branch.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    AppendGridLoadCode(grid, stringBuilder);
                    CodeUpdatePagingControls(stringBuilder, grid);
                    CodeUpdateMultipleSelectionVariables(stringBuilder, grid);
                    AppendApplyGridConfigurationInvokation(stringBuilder, grid);
                    AppendRefreshCodeForGridsBasedOnSDT(stringBuilder, grid);
                }
                // Confirm variables are updated here rather than initialized as in the stand-alone
                // path. Attribute SDT routines are emitted before the security check in this
                // branch, the reverse of the stand-alone order.
                CodeUpdateConditionalConfirmVariables(stringBuilder);
                CodeInitializeComboActions(stringBuilder);
                CodeUpdateAttributesSDTRoutines(stringBuilder);
                CodeCheckAllSecurity(stringBuilder);
                // RefreshPage is called last in this branch too. No StartPage call or security
                // block is emitted here.
                stringBuilder.AppendLine("Do " + GetRuleName("RefreshPage"));
            }
            // Dynamic layout code is appended after either branch, so it always ends the event
            // body.
            AppendDynamicLayoutStandardCode(stringBuilder, "Refresh");

            return stringBuilder.ToString();
        }

        #endregion
    }
}
