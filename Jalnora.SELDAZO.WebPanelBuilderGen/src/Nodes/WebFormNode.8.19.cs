/*
 * Builds the text of a form's generated Refresh event as a string, for a designer root node whose
 * class attributes declare the controls, methods and variables the generated form exposes.
 * GenerateRefreshEvent takes one of two paths depending on WizardMode. The full path wraps the
 * event in object security code, calls the start and user refresh subroutines, initializes grids,
 * attributes and variables, and then walks every grid. The reduced path only reloads each grid and
 * its related state before the user refresh call. Both paths begin with the layout's own Refresh
 * code and end with the dynamic layout standard code for the same event, and
 * AppendActionGroupVisibilityUpdates adds its calls on the full path only. Every helper appends to
 * one shared StringBuilder, so the order of the calls is the order of the lines in the generated
 * event.
 */
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Node WebFormNode
    /// </summary>
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]

    [ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.DynamicControlForDesign, "PopOver_UC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.DynamicControlForDesign, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.DynamicControlForDesign, "ContextHelpUserControl", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.DynamicControlForDesign, "PopOver_Section", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.DynamicControlForDesign, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.DynamicControlForDesign, "LineSeparatorUserControl", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.DynamicControlForDesign, "PopOver_WC", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.DynamicControlForDesign, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.DynamicControlForDesign, "K2BT_ModalWindow", true)]

    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.DynamicMethodForDesign, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserMethodForDesign, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedMethodForDesign, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.DynamicMethodForDesign, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.DynamicMethodForDesign, "'ConfirmNo'", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedMethodForDesign, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedMethodForDesign, "PopOver_UC.ClearComponent", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedMethodForDesign, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedMethodForDesign, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedMethodForDesign, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserMethodForDesign, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserMethodForDesign, "'U_StartPage'", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedMethodForDesign, "Start", false)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.DynamicMethodForDesign, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserMethodForDesign, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.DynamicMethodForDesign, "K2BT_ConfirmDialog.OnOKClicked", true)]

    //** BEGIN VARIABLE_REDEFINITION
    [VariableDef("Session")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "WizardMainSDT", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.DynamicVariableForDesign, "GridState", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "HttpRequest", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.DynamicVariableForDesign, "MultiRowCurrentIndex", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "GridStateKey", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "SavedGridView", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "FoundColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "GridColumn", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "WizardItemInCollection", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "ControlsListItem", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.DynamicVariableForDesign, "InCollection", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.DynamicVariableForDesign, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "LineSeparatorControlsListItem", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "PopOverSelectedUrl", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "GridColumns", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "AttributeName", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.DynamicVariableForDesign, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.DynamicVariableForDesign, "ActivityListItem", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "WizardData", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "ServerNowVariable", true)]
    [VariableDef("Guid")]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "GridConfiguration", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "GridColumnSelectedByDefault", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.DynamicVariableForDesign, "ControlsList", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "Window", false)]
    [VariableDef("OutFile")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "ColumnTitle", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "CurrentColumn", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "TrnContextAtt", false)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "ModalEventReturnValues", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "ModalWindowOrigin", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.DynamicVariableForDesign, "ConfirmationSubId", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.ProtectedDynamicVariableForDesign, "ConfirmMessage", true)]
    //** END VARIABLE_REDEFINITION
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region Public Methods
        // The attribute marks this method as the implementer of "Refresh", which the MethodDef
        // list on the class declares as an event. The method returns the complete event body as
        // one string, built only by appending fragments in sequence.
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            // When WizardMode is true the else branch runs instead. That branch omits the security
            // wrapping, the start page call, the wizard data load, the form-wide initialization,
            // the QID block and the action group visibility updates.
            bool bPartialGeneration = WizardMode;

            // Each helper below writes into this builder, so moving a call changes where its lines
            // land in the generated event.
            StringBuilder sbRefresh = new StringBuilder();

            // The layout's Refresh code is appended before any branching, so on both paths it
            // comes ahead of the security start code and everything else.
            AppendEventCodeFromLayout(sbRefresh, "Refresh");

            if (!bPartialGeneration)
            {
                //SECURITY
                AppendStartObjectSecurityCode(sbRefresh);

                // A null wizard main node means no wizard data is involved, and no SDT load line
                // is emitted. Otherwise the load is placed after the security start, ahead of the
                // start page call.
                if (this.GetWizardMainNode() != null)
                {
                    AppendWizardSDTLoad(sbRefresh);
                }

                // Emits "Do " followed by whatever text the StartPage property holds. It runs
                // after security start and wizard loading but before any grid or variable
                // initialization.
                sbRefresh.AppendLine("Do " + this.GetPropertyValue("StartPage"));

                //Initialize conditional confirm
                this.InitializeConditionalConfirm(sbRefresh);

                // The initialization sequence runs in this fixed order: grids, multiple selection,
                // attributes, then variables, each appending its own lines.
                CodeGridsInitialization(sbRefresh);
                AppendMultipleSelectionInitializationCode(sbRefresh);
                CodeAttributesInitialization(sbRefresh);
                CodeVariablesInitialization(sbRefresh);

                // Standalone action refresh code is placed after variable initialization and
                // before the per-grid loop.
                CodeInitializeStandAloneActionsRefresh(sbRefresh);

                // The loop body runs once per grid returned by SelectGrids. With no grids, none of
                // its lines are emitted, including the ellipsis update inside it.
                foreach (BaseGridNode node in SelectGrids())
                {
                    // Multi-row filter initialization is emitted only for grids that report
                    // multi-row filters, and it comes before that grid's selection code.
                    if (HasMultiRowFilters(node))
                    {
                        InitializeMultiRowFilters(node, sbRefresh);
                    }

                    //INITIALIZE MULTIPLE SELECTION VARIABLES
                    CodeUpdateMultipleSelectionVariables(sbRefresh, node);

                    //INITIALIZE NON SDT GRID RUN TIME SELECTION
                    CodeUpdateRunTimeSelection(sbRefresh, node);

                    // SDT-based refresh code is requested for every grid, and the helper is given
                    // the node so it can decide what applies.
                    AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, node);

                    // Because this call sits inside the loop, the ellipsis update is emitted once
                    // per grid, e.g. three times for a form with three grids. It is emitted once
                    // more after the user refresh call further down.
                    this.CodeUpdateAllDynamicEllipsisControl(sbRefresh);

                    // Only grids for which NeedsQIDUpdate returns true get a QID block. All other
                    // grids go straight to the grid variable update.
                    if (NeedsQIDUpdate(node))
                    {
                        // The QID code is built in a separate builder first so its text can be
                        // passed to CheckForQIDUsage before anything is committed to the event.
                        StringBuilder sbQID = new StringBuilder();
                        AppendQIDCode(node, sbQID);

                        // When CheckForQIDUsage returns true for that text, the whole block is
                        // dropped for this grid. Otherwise it is emitted inside a condition.
                        if (!CheckForQIDUsage(sbQID.ToString()))
                        {
                            // The emitted If limits the QID code to requests whose method is GET,
                            // and the matching EndIf is appended after the block.
                            sbRefresh.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
                            sbRefresh.Append(sbQID);
                            sbRefresh.AppendLine("EndIf");
                        }
                    }

                    // Grid variable updates are emitted after the optional QID block, for every
                    // grid, whatever its type.
                    CodeUpdateGridVariables(node, sbRefresh);

                    //LOAD
                    if (node.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                    {
                        // On this path only grids of type SDTGrid get load code. The partial path
                        // loads every grid regardless of type.
                        CodeUpdateGrid(node, sbRefresh);
                    }
                }

                // Add html code for actions defined in Depends On property
                CodeInitializeComboActions(sbRefresh);

                //SECURITY
                CodeCheckAllSecurity(sbRefresh);

                // Refresh AttributesSDTs
                CodeUpdateAttributesSDTRoutines(sbRefresh);

                // Action group visibility calls follow the security checks and attribute SDT
                // routines, so they come just before the user's refresh subroutine.
                AppendActionGroupVisibilityUpdates(sbRefresh);

                // Call the user's Refresh code
                sbRefresh.AppendLine("Do " + this.GetPropertyValue("RefreshPage"));

                // This second ellipsis update comes after the user refresh call, so it follows any
                // changes that code makes. It is emitted even when the form has no grids.
                this.CodeUpdateAllDynamicEllipsisControl(sbRefresh);

                //SECURITY
                AppendEndObjectSecurityCode(sbRefresh);
            }
            else
            {
                // The partial loop emits load code first and paging controls second, with paging
                // appearing only on this path. It then adds the same selection and SDT-based code
                // as the full path, so the per-grid order differs from the full path.
                foreach (BaseGridNode node in SelectGrids())
                {
                    //LOAD
                    CodeUpdateGrid(node, sbRefresh);

                    //PAGING CONTROLS
                    CodeUpdatePagingControls(sbRefresh, node);

                    //INITIALIZE MULTIPLE SELECTION VARIABLES
                    CodeUpdateMultipleSelectionVariables(sbRefresh, node);

                    //INITIALIZE NON SDT GRID RUN TIME SELECTION
                    CodeUpdateRunTimeSelection(sbRefresh, node);

                    // As on the full path, the helper receives each grid node and emits the
                    // SDT-based refresh code that applies to it.
                    AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, node);
                }

                // Add initialization of conditional confirm dialog
                CodeUpdateConditionalConfirmVariables(sbRefresh);

                // Add html code for actions defined in Depends On property
                CodeInitializeComboActions(sbRefresh);

                // Refresh AttributesSDTs
                CodeUpdateAttributesSDTRoutines(sbRefresh);

                //SECURITY
                CodeCheckAllSecurity(sbRefresh);

                // Call the user's Refresh code
                sbRefresh.AppendLine("Do " + this.GetPropertyValue("RefreshPage"));
            }

            // Dynamic layout standard code is appended on both paths, after every other fragment,
            // including the user refresh call.
            AppendDynamicLayoutStandardCode(sbRefresh, "Refresh");

            // The returned text is the whole event; the builder is not kept beyond this call.
            return sbRefresh.ToString();
        }
        #endregion

        // Emits one call per action group outside any grid to that group's visibility subroutine.
        // It is used only on the full Refresh path.
        private void AppendActionGroupVisibilityUpdates(StringBuilder sbRefresh)
        {
            // Only the GenexusDefault generator receives these calls. For any other generator
            // value, the method returns without appending anything.
            if (this.WebFormGenerator != WebFormGenerators_Enum.GenexusDefault)
                return;

            // The ".//ActionGroup" path matches ActionGroup elements at any depth below this node,
            // and groups nested inside a grid are filtered out. For example, two top-level groups
            // plus one inside a grid yield two emitted lines.
            foreach (ActionGroupNode group in SelectElements<ActionGroupNode>(".//ActionGroup").Where(g => !g.IsInsideParentType<BaseGridNode>()))
            {
                // Each emitted line is "Do " followed by the group's UpdateVisibility property
                // value, in the order in which SelectElements returns the groups.
                sbRefresh.AppendLine("Do " + group.GetPropertyValue("UpdateVisibility"));
            }
        }
    }
}
