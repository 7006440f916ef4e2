/*
 * Builds the source text of the generated Refresh event for a web form node and returns it as one
 * string. Every helper appends to the same StringBuilder, so the order of calls is the order of
 * statements in the output. Event code from the layout comes first. The code then takes one of two
 * branches, chosen by whether the parent node is another WebFormNode. A full form gets security
 * brackets and per-grid paging code, while a nested form gets variable and grid initialization.
 * Both branches end with dynamic layout code.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each MethodDef, VariableDef and ControlDef pairs a key with a kind, a visibility, a name
    // text and a flag. Keys such as Refresh and RefreshPage are the ones used by the Refresh
    // generator below, through its implementer attribute and its Sub calls.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("StartPage", MethodType_Enum.Routine, MethodVisibilityType_Enum.UserDefined, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "'ConfirmYes'", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Interface, "Start", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "'ConfirmNo'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Routine, MethodVisibilityType_Enum.UserDefined, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Routine, MethodVisibilityType_Enum.UserDefined, "'U_OpenPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Interface, "Refresh", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Routine, MethodVisibilityType_Enum.UserDefined, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Interface, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Interface, "PopOver_UC.ActivateComponent", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IWebFormGenerator, IVariablesGenerator,
                               IDynamicVariablesGenerator, IMethodsGenerator, IRulesGenerator, IGetCommands,
                               INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
                               INodeIsVisibleProperty, ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor,
                               IPopOverGenerator, IForm
    {
        // Ties this generator to the Refresh entry declared among the MethodDef attributes on the
        // class.
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            StringBuilder sb;
            // True only when the parent node is itself a WebFormNode. If Parent is null or any
            // other node type, the value is false and the full branch runs.
            bool isRefreshChildWorkPanel = (Parent is WebFormNode);
            sb = new StringBuilder();
            // Layout-supplied Refresh code is appended before anything else, so it always opens
            // the generated event in both branches.
            AppendEventCodeFromLayout(sb, "Refresh");

            if (!isRefreshChildWorkPanel)
            {
                // Opens a security block that is closed by AppendEndObjectSecurityCode at the end
                // of this branch. Every fragment appended in between lands inside that block, so
                // the two calls must stay paired and in this order.
                AppendStartObjectSecurityCode(sb);
                // A pop-over form leaves out the call to the RefreshPage sub here. The nested
                // branch below emits that call unconditionally.
                if (!this.IsPopOver())
                {
                    // Emits a line break, then "Do " followed by the text that Sub returns for the
                    // RefreshPage key.
                    sb.AppendFormat("\r\nDo {0}", Sub("RefreshPage"));
                }
                CodeUpdateAttributesSDTRoutines(sb);
                CodeInitializeComboActions(sb);
                CodeUpdateRefreshControls(sb);

                InitializeConditionalConfirm(sb);

                // Wizard data-loading code is generated only when a wizard main node is found.
                // Without one, nothing wizard-related is added to the event.
                if (GetWizardMainNode() != null)
                {
                    AppendWizardSDTLoad(sb);
                }

                AppendMultipleSelectionInitializationCode(sb);

                // MoveNext tests whether SelectGrids yields at least one grid without walking the
                // whole sequence. The stand-alone actions refresh code is therefore emitted once,
                // and only for forms that have grids. SelectGrids is enumerated again by the loop
                // below.
                if (SelectGrids().GetEnumerator().MoveNext())
                {
                    CodeInitializeStandAloneActionsRefresh(sb);

                    foreach (BaseGridNode grid in SelectGrids())
                    {
                        // For each grid, paging code is emitted first, then multiple-selection
                        // variables, then run-time selection code. With two grids, this group of
                        // three appears twice, once per grid.
                        CodeUpdatePagingControls(sb, grid);
                        CodeUpdateMultipleSelectionVariables(sb, grid);
                        CodeUpdateRunTimeSelection(sb, grid);
                    }
                }

                // Here the SDT update code is generated for the whole form by passing this node.
                // The nested branch passes each grid instead.
                CodeUpdateSDTRoutines(sb, this);
                CodeUpdateConditionalConfirmVariables(sb);
                // The security check is appended last inside the block, after all the refresh
                // code, and just before the block is closed.
                CodeCheckAllSecurity(sb);
                AppendEndObjectSecurityCode(sb);
            }
            else
            {
                // A nested form gets no security block. Instead, its variables and grids are
                // initialized before the RefreshPage call is emitted.
                CodeVariablesInitialization(sb);
                CodeGridsInitialization(sb);
                sb.AppendFormat("\r\nDo {0}", Sub("RefreshPage"));

                foreach (BaseGridNode grid in SelectGrids())
                {
                    CodeUpdateMultipleSelectionVariables(sb, grid);

                    // A separate builder collects the HTTP request code for this grid so that its
                    // emptiness can be tested before anything is written to the main output.
                    StringBuilder httpMethodConditionSb = new StringBuilder();
                    CodeUpdateHTTPRequestEvaluation(grid, httpMethodConditionSb);
                    // The If/EndIf wrapper is emitted only when the grid produced some request
                    // code. This keeps an empty conditional block out of the event.
                    if (!String.IsNullOrEmpty(httpMethodConditionSb.ToString()))
                    {
                        // The guard limits the grid's request code to GET requests.
                        Statement(sb, "If &HttpRequest.Method = HttpMethod.Get");
                        Statement(sb, httpMethodConditionSb.ToString());
                        Statement(sb, "EndIf");
                    }
                    CodeUpdateSDTRoutines(sb, grid);
                    CodeUpdateRunTimeSelection(sb, grid);
                    // Refresh-control and combo-action code are generated inside the grid loop
                    // here. They are emitted once per grid, and not at all when the nested form
                    // has no grids. In the full branch, by contrast, they are emitted exactly
                    // once.
                    CodeUpdateRefreshControls(sb);
                    CodeInitializeComboActions(sb);
                }
                // After all grids are processed, the security check is appended, followed by
                // attribute initialization.
                CodeCheckAllSecurity(sb);
                CodeAttributesInitialization(sb);
            }
            // Both branches end with dynamic layout code, so it always closes the generated event.
            InitializeDynamicLayoutCode(sb);
            AppendDynamicLayoutStandardCode(sb, "Refresh");

            // Returns the accumulated text. Even when no helper appends anything, the result is an
            // empty string rather than null.
            return sb.ToString();
        }
    }
}
