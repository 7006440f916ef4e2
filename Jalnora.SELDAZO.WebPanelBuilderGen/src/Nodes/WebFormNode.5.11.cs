/*
 * Declares the WebForm designer node and builds the text of its Refresh event. The class
 * attributes list the events, controls and variables the node contributes, each under a logical
 * name paired with a target name string. GenerateRefreshEvent feeds a single StringBuilder through
 * helper calls in a fixed order, so the call order is the order of statements in the emitted
 * event. The sequence runs from initialization, through a first pass over grids, layout and wizard
 * code, and a second grid pass for filters and SDT grids, to security, visibility and dynamic
 * layout code, and ends with a call to the RefreshPage method. AppendActionGroupVisibilityUpdates
 * adds visibility calls for action groups that sit outside grids.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System.Linq;
    using Jalnora.SELDAZO.Common.CodeParseHelper;// For [MethodDef]
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;

    // Registers the node kind "WebForm", with its icon resource and Title as the caption property.
    // Each MethodDef, ControlDef and VariableDef below pairs a logical name (first argument) with
    // a target name string. For MethodDef, the second and third arguments give the method type and
    // visibility.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]

    #region Base Events

    //PopOverClearComponentHook
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent")]
    //PopOverActivateComponentHook
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent")]
    //ModalCancelledGlobalEventHook
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled")]
    //TransactionConfirmedGlobalEventHook
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed")]
    //ModalWindowCloseEventHook
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose")]
    #endregion // Base Events

    #region Base Controls

    [ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    #endregion // Base Controls

    #region Wizards Events

    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked")]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked")]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'")]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'")]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm")]
    [MethodDef("StartPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'")]
    #endregion // Wizards Events

    #region Base Variables

    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn")] 
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns")]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration")]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem")]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName")]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl")]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    #endregion // Base Variables

    #region Confirm Dialog Variables
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem")]
    #endregion // Confirm Dialog Variables

    #region Contextual Help Variables
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem")]
    #endregion // Contextual Help Variables

    #region Wizard Variables

    [VariableDef("ActivityLogProperty"),
     VariableDef("ActivityLogProperties"),
     VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage"),
     VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false),
     VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false),
     VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex"),
     VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted"),
     VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT"),
     VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection"),
     VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData")]
    #endregion // Wizard Variables

    #region SDT Declaration
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin")]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey")]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue")]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable")]        
    #endregion
    #region Multiple Selection Variables
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}")]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}")]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}")]
    #endregion // Multiple Selection Variables

    #region Dynamic Layout Variables
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn")]
    #endregion // Dynamic Layout Variables

    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]

    #region Associated Objects Variables

    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    #endregion
    #region Generate Methods

    [MethodDef("OpenPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
    #endregion // Generate Methods
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
    {
        #region Public Methods
        // NoInlining stops the JIT from inlining this method. The implementer attribute uses the
        // same "Refresh" string as the Refresh MethodDef declared on the class.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            // Every helper appends to this one builder, so moving a call changes where its
            // statements land in the generated Refresh event.
            System.Text.StringBuilder sbRefresh = new System.Text.StringBuilder();

            this.CodeAttributesInitialization(sbRefresh);
            this.CodeVariablesInitialization(sbRefresh);
            this.CodeUpdateAttributesSDTRoutines(sbRefresh);
            this.InitializeConditionalConfirm(sbRefresh);
            this.CodeInitializeStandAloneActionsRefresh(sbRefresh);
            this.CodeInitializeComboActions(sbRefresh);
            this.CodeGridsInitialization(sbRefresh);

            // First grid pass: each grid gets its multiple-selection initialization and variable
            // update before the conditional confirm variables are written. With no grids, nothing
            // is appended here.
            foreach (BaseGridNode grid in this.SelectGrids())
            {
                this.AppendMultipleSelectionInitializationCode(sbRefresh);
                this.CodeUpdateMultipleSelectionVariables(sbRefresh,grid);
            }

            this.CodeUpdateConditionalConfirmVariables(sbRefresh);
            this.AppendRefreshInitializationCode(sbRefresh);
            // owner is non-null only when the wizard main node is a WebFormNode. If
            // GetWizardMainNode returns null or a node of another type, isWizardMainPage is false.
            WebFormNode owner = this.GetWizardMainNode() as WebFormNode;
            bool isWizardMainPage = (owner != null);
            // Code that layout elements contribute to the Refresh event is placed after all
            // initialization and before the wizard SDT load.
            this.AppendEventCodeFromLayout(sbRefresh, "Refresh");

            // This test checks only for a non-null main node, without the cast used above. A main
            // node that is not a WebFormNode still gets the wizard SDT load here, but it skips the
            // dynamic form data load further down.
            if (GetWizardMainNode() != null)
            {
                this.AppendWizardSDTLoad(sbRefresh);
            }
            // Second grid pass: for each grid it emits the multiple-selection code again, then
            // adds that grid's filter and SDT refresh code.
            foreach (BaseGridNode grid in this.SelectGrids())
            {
                this.AppendMultipleSelectionInitializationCode(sbRefresh);
                this.CodeUpdateMultipleSelectionVariables(sbRefresh, grid);
                // Only grids with the Normal filter type get the grid configuration call and the
                // inline filter conditions.
                if (grid.FilterType == BaseGridNode.FiltersType_Enum.Normal)
                {
                    this.AppendApplyGridConfigurationInvokation(sbRefresh, grid);                    
                    // Under the DVelop generator the inline filter block is skipped, but the grid
                    // configuration invocation above is still emitted.
                    if (this.WebFormGenerator != WebFormGenerators_Enum.DVelop)
                    {
                        // Filter conditions are collected in a separate builder first, so their
                        // emptiness can be checked before any If/EndIf wrapper is written.
                        System.Text.StringBuilder sbWhere = new System.Text.StringBuilder();
                        this.AppendGridFilterConditions(grid, sbWhere);
                        // When a grid yields no conditions, no wrapper is emitted at all. That
                        // grid contributes only its configuration invocation and, for SDT grids,
                        // the SDT refresh code.
                        if (sbWhere.ToString() !="")
                        {
                            // In the generated event, the paging control updates and filter code
                            // run only for GET requests. The EndIf two lines down closes this
                            // block.
                            sbRefresh.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
                            CodeUpdatePagingControls(sbRefresh, grid);
                            this.AppendGridFilterConditionsCode(sbRefresh, sbWhere);
                            sbRefresh.AppendLine("EndIf");
                        }
                    }
                }
                // SDT-based grids get extra refresh code whatever their filter type. This check
                // runs for DVelop grids as well.
                if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                {
                    this.AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, grid);
                }
            }

            // Combo action initialization is emitted a second time, after all grid code.
            this.CodeInitializeComboActions(sbRefresh);
            bool webForm = true;

            if (webForm)
            {
                // The start and end object security calls enclose the action group visibility,
                // wizard form data and dynamic layout code written between them.
                this.CodeCheckAllSecurity(sbRefresh);
                this.AppendStartObjectSecurityCode(sbRefresh);
                this.AppendActionGroupVisibilityUpdates(sbRefresh);
            }        
            if (isWizardMainPage)
            {
                // This is reached only when the wizard main node is a WebFormNode (see owner
                // above).
                this.AppendWizardLoadSDTDynFormData(sbRefresh);
            }

            if (webForm)
            {
                // Dynamic layout code is emitted for the "Refresh" event, the same event name
                // passed to the layout code earlier.
                this.AppendDynamicLayoutStandardCode(sbRefresh, "Refresh");
                this.AppendEndObjectSecurityCode(sbRefresh);
                // The last statement of the event calls the resolved name of the RefreshPage
                // method, declared above with target name 'U_RefreshPage'.
                sbRefresh.AppendLine("Do " + this.GetMethodName("RefreshPage"));
            }
            // The result is the concatenated text, which is empty only if every helper appended
            // nothing.
            return sbRefresh.ToString(); 
        }
        #endregion

        #region Private Methods
        // Emits one call to each action group's UpdateVisibility method, but only under the DVelop
        // generator. With any other generator the loop runs and appends nothing.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendActionGroupVisibilityUpdates(System.Text.StringBuilder sbRefresh)
        {
            // Selects ActionGroup elements through the ".//ActionGroup" path and drops any that
            // sit anywhere inside a grid node. Groups inside grids are not handled here.
            foreach (ActionGroupNode actionGroup in this.SelectElements<ActionGroupNode>(".//ActionGroup").Where(g => !g.IsInsideParentType<BaseGridNode>()))
            {
                // Because the generator is tested per group, a page with three non-grid action
                // groups under DVelop gets three "Do" lines, in selection order.
                if(this.WebFormGenerator==WebFormGenerators_Enum.DVelop)
                {
                    sbRefresh.AppendLine("Do " + actionGroup.GetMethodName("UpdateVisibility"));
                }
            }
        }
        #endregion
    }
}
