/*
 * Builds the designer-language source of a web panel's Refresh event as text in a StringBuilder.
 * The attribute lists on the class declare the events, user controls, variables and node behaviour
 * this node contributes; GenerateRefreshEvent calls the StartPage and RefreshPage definitions by
 * name. The generator first emits layout-specific Refresh code, then IsParallel picks one of two
 * paths. One path is a full sequence inside start and end object-security code: initialization,
 * per-grid loading and security checks. The other is a shorter per-grid update of paging,
 * selection and confirm state. Both paths emit the RefreshPage call and end with dynamic layout
 * standard code. AppendActionGroupVisibilityUpdates is called from the full path and adds
 * visibility-update calls for action groups placed outside grids.
 */
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.SditoolsHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.NodesBase;
using Jalnora.SELDAZO.ObjectDesigner.Generator.NodesBase.CodeGeneration;
using Jalnora.SELDAZO.ObjectDesigner.Generator.NodesBase.NodesSDT;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Methods

    // Each MethodDef gives a method key, its kind (event or definition), its visibility, the name
    // used in generated code and a flag. GenerateRefreshEvent invokes the StartPage and
    // RefreshPage definitions through Call by these keys.
    [MethodDef("Start", MethodType_Enum.EVENT, MethodVisibilityType_Enum.STANDARD, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.EVENT, MethodVisibilityType_Enum.STANDARD, "Refresh", false)]
    [MethodDef("StartPage", MethodType_Enum.DEFINITION, MethodVisibilityType_Enum.PUBLIC, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.DEFINITION, MethodVisibilityType_Enum.PUBLIC, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.DEFINITION, MethodVisibilityType_Enum.PUBLIC, "'U_OpenPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.DEFINITION, MethodVisibilityType_Enum.PUBLIC, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'ConfirmYes'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.STANDARD, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.STANDARD, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.STANDARD, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.STANDARD, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.STANDARD, "PopOver_UC.ClearComponent", true)]
    #endregion

    #region UserControls
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PUBLIC, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PUBLIC, "ContextHelpUserControl", true)]
    [ControlDef("ModalWindow", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PUBLIC, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PUBLIC, "K2BT_ModalWindowComponent", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PUBLIC, "PopOver_WC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PUBLIC, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PUBLIC, "PopOver_Section", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PUBLIC, "K2BT_ConfirmDialog", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PUBLIC, "PopOver_UC", true)]
    #endregion

    #region Variables
    [VariableDef("InCollection", VariableVisibilityType_Enum.PUBLIC, "InCollection", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NO_PUBLIC, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.PUBLIC, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.PUBLIC, "ActivityList", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.PUBLIC, "ConfirmationSubId", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.NO_PUBLIC, "ControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.PUBLIC, "ControlsList", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NO_PUBLIC, "ConfirmMessage", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.NO_PUBLIC, "TrnContext", false)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.NO_PUBLIC, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.NO_PUBLIC, "WizardMainSDT", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.NO_PUBLIC, "WizardStepCompleted", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.NO_PUBLIC, "WizardItemIndex", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.NO_PUBLIC, "SavedGridView", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.PUBLIC, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.NO_PUBLIC, "GridStateKey", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.NO_PUBLIC, "TrnContextAtt", false)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.NO_PUBLIC, "GridStateFilterValue", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.NO_PUBLIC, "WizardData", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.NO_PUBLIC, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.NO_PUBLIC, "ServerDateVariable", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.NO_PUBLIC, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.NO_PUBLIC, "ModalEventReturnValues", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.NO_PUBLIC, "ModalWindowOrigin", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.NO_PUBLIC, "GridColumn", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.NO_PUBLIC, "GridColumnSelectedByDefault", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.NO_PUBLIC, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.NO_PUBLIC, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.NO_PUBLIC, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("Guid")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.NO_PUBLIC, "GridColumns", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.NO_PUBLIC, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.NO_PUBLIC, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.NO_PUBLIC, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.NO_PUBLIC, "AttributeName", true)]
    [VariableDef("Session")]
    [VariableDef("Window", VariableVisibilityType_Enum.NO_PUBLIC, "Window", false)]
    [VariableDef("OutFile")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.NO_PUBLIC, "HttpRequest", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.NO_PUBLIC, "Message", false)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.NO_PUBLIC, "LineSeparatorControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.PUBLIC, "LineSeparatorControlsList", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.PUBLIC, "MultiRowCurrentIndex", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.NO_PUBLIC, "ColumnTitle", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.NO_PUBLIC, "PopOverSelectedUrl", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.NO_PUBLIC, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.NO_PUBLIC, "PopOverControlsItem", true)]
    #endregion

    #region Behavior of the node
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    #endregion

    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        /// <summary>
        /// Binds this generator to the "Refresh" event declared among the MethodDef attributes. The
        /// returned string is the event body, and the order of the Append calls below is the order
        /// of the statements in that body.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            // Read once so that a single branch is taken for the whole body.
            bool isParallel = IsParallel();
            StringBuilder sb = new StringBuilder();
            // Layout-defined Refresh code comes first in both branches, ahead of any generated
            // statements.
            AppendEventCodeFromLayout(sb, "Refresh");
            if (isParallel)
            {
                // Opens the parallel body with object-security code. The matching
                // AppendEndObjectSecurityCode call near the end of this branch closes it, so every
                // statement emitted in between sits between the two.
                this.AppendStartObjectSecurityCode(sb);
                // Wizard data loading is emitted only when a wizard main node exists. Because it
                // comes here, it precedes the StartPage call in the output.
                if (this.GetWizardMainNode() != null)
                {
                    AppendWizardSDTLoad(sb);
                }
                // Call turns the "StartPage" key into its call text, and the generated line runs
                // that definition before any grid, attribute or variable initialization emitted
                // below.
                sb.AppendLine($"Do {Call("StartPage")}");
                // Conditional confirm is initialized here; the other branch emits
                // CodeUpdateConditionalConfirmVariables instead.
                this.InitializeConditionalConfirm(sb);
                this.CodeGridsInitialization(sb);
                this.AppendMultipleSelectionInitializationCode(sb);
                this.CodeAttributesInitialization(sb);
                this.CodeVariablesInitialization(sb);
                this.CodeInitializeStandAloneActionsRefresh(sb);
                // For each grid, emits selection-variable updates, the grid-configuration call and
                // SDT-based refresh code, followed by an empty line.
                foreach (BaseGridNode baseGridNode in this.SelectGrids())
                {
                    this.CodeUpdateMultipleSelectionVariables(sb, baseGridNode);
                    this.AppendApplyGridConfigurationInvokation(sb, baseGridNode);
                    this.AppendRefreshCodeForGridsBasedOnSDT(sb, baseGridNode);
                    sb.AppendLine();
                    // Cropping grids get their load-caller variables written into a separate
                    // builder first. The HttpRequest.Method check is emitted only when that
                    // builder holds text, so a grid with nothing to load produces no empty
                    // If/EndIf pair.
                    if (baseGridNode.AppliesCropping)
                    {
                        StringBuilder sbLoadCaller = new StringBuilder();
                        baseGridNode.AppendLoadCallerVariables(sbLoadCaller);
                        if (!string.IsNullOrEmpty(sbLoadCaller.ToString()))
                        {
                            // In the generated code, this condition limits the load-caller
                            // variable code to GET requests.
                            sb.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
                            sb.Append(sbLoadCaller);
                            sb.AppendLine("EndIf");
                        }
                    }
                    // After-apply load code is emitted for each grid, whether or not it crops.
                    baseGridNode.AppendLoadCallerAfterApply(sb);
                    // In this branch only SDT grids get load-caller initialization, placed after
                    // the after-apply code. The other branch emits it for each grid at the start
                    // of its loop.
                    if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                    {
                        baseGridNode.AppendLoadCallerInitialization(sb);
                    }
                }
                // Once all grids are handled, combo actions, security checks, attribute SDT
                // routines and action group visibility are emitted, in that order.
                this.CodeInitializeComboActions(sb);
                this.CodeCheckAllSecurity(sb);
                this.CodeUpdateAttributesSDTRoutines(sb);
                this.AppendActionGroupVisibilityUpdates(sb);
                // RefreshPage is called after all generated updates and before the closing
                // security code.
                sb.AppendLine($"Do {Call("RefreshPage")}");
                sb.AppendLine();
                this.AppendEndObjectSecurityCode(sb);
            }
            else
            {
                // This branch skips start-of-page work (security wrapper, StartPage,
                // initializations). For each grid it emits load-caller initialization,
                // paging-control updates, selection updates, the configuration call and SDT
                // refresh code, in that order.
                foreach (BaseGridNode bgridNode in this.SelectGrids())
                {
                    bgridNode.AppendLoadCallerInitialization(sb);
                    this.CodeUpdatePagingControls(sb, bgridNode);
                    this.CodeUpdateMultipleSelectionVariables(sb, bgridNode);
                    this.AppendApplyGridConfigurationInvokation(sb, bgridNode);
                    this.AppendRefreshCodeForGridsBasedOnSDT(sb, bgridNode);
                }
                // Conditional confirm state is updated here rather than initialized as in the
                // parallel branch.
                this.CodeUpdateConditionalConfirmVariables(sb);
                this.CodeInitializeComboActions(sb);
                // Attribute SDT routines come before CodeCheckAllSecurity in this branch, the
                // reverse of the parallel order.
                this.CodeUpdateAttributesSDTRoutines(sb);
                this.CodeCheckAllSecurity(sb);
                sb.AppendLine($"Do {Call("RefreshPage")}");
            }
            // Dynamic layout standard code is appended after either branch, so it ends the
            // generated Refresh body.
            this.AppendDynamicLayoutStandardCode(sb, "Refresh");
            return sb.ToString();
        }

        /// <summary>
        /// Writes one UpdateVisibility call per qualifying action group into the given builder.
        /// Nothing is written when the form is not generated with the responsive generator.
        /// </summary>
        private void AppendActionGroupVisibilityUpdates(StringBuilder sbRefresh)
        {
            // The WebFormGenerator check is the only gate. Any other generator value leaves
            // sbRefresh unchanged.
            if (
                WebFormGenerator == WebFormGenerators_Enum.Responsive
            )
            {
                // ".//ActionGroup" selects ActionGroup elements at any depth below this node.
                // Groups with a BaseGridNode ancestor are dropped. For example, with one group in
                // the form body and one inside a grid, only the first gets a call.
                var actionGroupsDefaultStyle = SelectElements<ActionGroupNode>(".//ActionGroup").Where(
                    g => !g.IsInsideParentType<BaseGridNode>()
                );
                foreach (ActionGroupNode node in actionGroupsDefaultStyle)
                {
                    // node.Call resolves the group's own UpdateVisibility method, so each selected
                    // group contributes one "Do" line in selection order.
                    sbRefresh.AppendLine($"Do {node.Call("UpdateVisibility")}");
                }
            }
        }
    }
}
