/*
 * Builds the source text of a web form's Refresh event by appending generated-language statements
 * to one StringBuilder, through helper methods that live in the class's other partial files. The
 * class attributes declare the controls, methods and variables the generated panel carries. The
 * Refresh method entry is tied to GenerateRefreshEvent by its implementer attribute. REST client
 * subpanels take a short path and return early. Other forms split on whether they have grids, then
 * emit a call to the user's refresh or start routine, re-emit grid state updates after that call,
 * and end with security checks. Because the output is a single ordered string, the order of the
 * append calls is the order in which the statements run in the generated event.
 */
using System;
using System.Linq;
using System.Text;
using LanviRa.Resources;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Composition;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common.Exceptions;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Analytics;
using Jalnora.SELDAZO.Analytics.TeamDev;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Events;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Helpers.DynamicLocator;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.ObjectsManager;
using Jalnora.SELDAZO.Common.ProjectManager.Services;
using Jalnora.SELDAZO.Common.Themes;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ContentAccess;
using Jalnora.SELDAZO.ObjectDesigner.Classes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Editor;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.HTMLComponents;
using Jalnora.SELDAZO.WebPanelBuilderGen.HTMLForms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.ThemesClasses.Constants;
using Jalnora.Packages.Editors.UI.PowerTables.GridView;
using Jalnora.Packages.Editors.UI.PowerTables.GridView.Interfaces;
using Jalnora.Packages.Editors.UI.PowerTables.GridView.Properties;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Common.Services;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Architecture.UI.Framework.Helpers.Shortcut;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, MethodDef and VariableDef entry gives a designer-side name, its kind and
    // visibility, and the name used in generated code. Some generated names carry an
    // {InternalName} token, and the MethodDef entries for user routines such as RefreshPage and
    // StartPage are what GetWebPanelMethodName is later asked to resolve when this event emits its
    // Do calls.
    [ControlDef("ButtonConfirmYes", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.DYNAMIC_GENERATED, "I_ButtonConfirmYes")]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.DYNAMIC_GENERATED, "I_ButtonConfirmNo")]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.DYNAMIC_GENERATED, "LineSeparatorUserControl")]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.DYNAMIC_GENERATED, "ContextHelpUserControl")]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.DYNAMIC_GENERATED, "Section_CondConf_Dialog")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.DYNAMIC_GENERATED, "Table_LineSeparator_ContextHelp_Container")]
    [ControlDef("PopOverSection", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.DYNAMIC_GENERATED, "PopOver_Section")]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.DYNAMIC_GENERATED, "Section_CondConf_Dialog_Inner")]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.DYNAMIC_GENERATED, "Confirm_Hidden_ActionsTable")]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.DYNAMIC_GENERATED, "TableConditionalConfirm")]
    [MethodDef("RefreshPage", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC_DYNAMIC_GENERATED, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.FUNCTION, MethodVisibilityType_Enum.PRIVATE_DYNAMIC_GENERATED, "'ConfirmNo'")]
    [MethodDef("OpenPage", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC_DYNAMIC_GENERATED, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC_DYNAMIC_GENERATED, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.FUNCTION, MethodVisibilityType_Enum.PRIVATE_DYNAMIC_GENERATED, "'ConfirmYes'")]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.FUNCTION, MethodVisibilityType_Enum.STANDARD_REDEFINED, "PopOver_UC.ActivateComponent")]
    [MethodDef("PopOverClearComponent", MethodType_Enum.FUNCTION, MethodVisibilityType_Enum.STANDARD_REDEFINED, "PopOver_UC.ClearComponent")]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.FUNCTION, MethodVisibilityType_Enum.PRIVATE_DYNAMIC_GENERATED, "GlobalEvents.SELDAZO_WizardConfirm")]
    [MethodDef("UserWizardConfirm", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC_DYNAMIC_GENERATED, "'U_WizardConfirm'")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.DYNAMIC_GENERATED, "PopOver_UC")]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.DYNAMIC_GENERATED, "PopOver_WC")]
    [VariableDef("Message", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.LOGIC, "MultiRowCurrentIndex")]
    [VariableDef("InCollection", VariableVisibilityType_Enum.LOGIC, "InCollection")]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "ServerDateVariable")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "ServerNowVariable")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "GridStateFilterValue")]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "GridStateKey")]
    [VariableDef("GridState", VariableVisibilityType_Enum.LOGIC, "GridState")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.LOGIC, "ActivityListItem")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.LOGIC, "ActivityList")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "ConfirmationRequired")]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "ConfirmMessage")]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.LOGIC, "ConfirmationSubId")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "LineSeparatorControlsListItem")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.LOGIC, "LineSeparatorControlsList")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.LOGIC, "ControlsList")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "ControlsListItem")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "WizardData")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "ColumnTitle")]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "GridColumnSelectedByDefault")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "AttributeName")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "GridColumns")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "CurrentColumn")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "GridColumn")]
    [MethodDef("Start", MethodType_Enum.FUNCTION, MethodVisibilityType_Enum.STANDARD_REDEFINED, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.FUNCTION, MethodVisibilityType_Enum.STANDARD_REDEFINED, "Refresh", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "MultipleFilterItem_{InternalName}")]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "SELDAZOFilterValuesSDT_{InternalName}")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "SELDAZOFilterValuesSDTItem_{InternalName}")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "FoundColumn")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "WizardStepCompleted")]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "SavedGridView")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "WizardItemIndex")]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "WizardMainSDT")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "WizardItemInCollection")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "PopOverControls")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "PopOverControlsItem")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.DYNAMIC_GENERATED, "PopOverSelectedUrl")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator,
        IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue,
        IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region Overriden Methods

        // The attribute links this method to the "Refresh" MethodDef declared on the class. The
        // method itself only assembles and returns text, leaving it to the caller to place that
        // text as the event body.
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            // Every helper below appends into this one builder. Only the REST subpanel path
            // returns before the shared security step at the end.
            StringBuilder refreshEventCode = new StringBuilder();

            {
                // REST client subpanels get a reduced event: server date and time init, attribute
                // init, a Do of the user's RefreshPage only if that method exists, then security.
                // No grid, wizard or layout code is emitted. Returning here keeps
                // CodeCheckAllSecurity from being appended a second time at the bottom.
                if (IsRestClientSubPanel)
                {
                    //Start main statements for REST SUBPANEL.

                    //Init the Server date and time.
                    CodeVariablesInitialization(refreshEventCode);

                    //Initialize variables and CDs.
                    CodeAttributesInitialization(refreshEventCode);

                    //Call User Refresh event:
                    if (HasUserMethod("RefreshPage"))
                        refreshEventCode.AppendFormat(Environment.NewLine + "Do {0}", GetWebPanelMethodName("RefreshPage"));

                    //Perform Security Code
                    CodeCheckAllSecurity(refreshEventCode);

                    //End of main statements for REST SUBPANEL.
                    return refreshEventCode.ToString();
                }

                //Code for multiple checkbox selection model.
                AppendMultipleSelectionInitializationCode(refreshEventCode);

                // This is read before any appends and is used only in the vertical-panel branch,
                // where it helps choose between emitting event-handler updates and calling user
                // methods.
                bool withEventHandlerSection = WebPanelEventHandlerSection.Count > 0;

                //Refresh standalonegrids.
                CodeInitializeStandAloneActionsRefresh(refreshEventCode);

                //Configure SDT routines
                AppendWizardSDTLoad(refreshEventCode);//POST Load.
                // The grid count splits the work. With grids, the full grid pipeline runs. With
                // none, only dynamic layout code and variable initialization are emitted. The same
                // test later picks RefreshPage versus StartPage and decides whether the post-call
                // update pass runs.
                if (WebPanelGrids.Count > 0)
                {
                    // Attribute SDT routines and the conditional confirm list are emitted first in
                    // the grid branch, so in the generated event they run before layout events,
                    // user methods and per-grid code.
                    CodeUpdateAttributesSDTRoutines(refreshEventCode); //Initialize the PK and other variables attributes.
                    InitializeConditionalConfirm(refreshEventCode); //Initialize the conditional confirm record list.

                    // Only SDP forms get the dynamic SDT load. Its code comes back as a string
                    // from AppendAllLoadSDT rather than being appended by the helper.
                    if (IsSDP)
                    {
                        //Initialize dynamic SDT.
                        refreshEventCode.Append(AppendAllLoadSDT());
                    }

                    //End of preliminary code
                    const string HTTP_REQUEST_HAS_GETMETHOD = "If &HttpRequest.Method = HttpMethod.Get";
                    // This is paired with HTTP_REQUEST_HAS_GETMETHOD to open and close the guard
                    // block, and both are used only around the per-grid parameters text.
                    const string HTTP_REQUEST_END_IF = "EndIf";




                    //Section: Reinitialize SDT Routines in the refresh event.
                    //This code is needed because in the refresh event, the new values are already assigned to
                    //the current record, and variables such as SDT item properties must be updated.
                    bool parentIsVerticalPanel = (this.GetParent() as LayoutTableNode).IsVerticalPanel;

                    //Output HTML events from layout
                    AppendEventCodeFromLayout(refreshEventCode, "Refresh");

                    // This branch needs the parent to be a LayoutTableNode, because the flag is
                    // read straight from the result of an as-cast. In vertical panels, forms with
                    // event-handler updates get those updates replayed here. Otherwise the user's
                    // event-handler methods are called from the Refresh event.
                    if (parentIsVerticalPanel)
                    {
                        //Add events in the user refresh event and update them in the refresh event
                        if (HasEventHandlerUpdates(withEventHandlerSection))
                        {
                            //Code added into Refresh Event to update controls sections added or changed in Event Handler's Methods
                            AppendEventHandlerUpdatesToRefreshEvent(refreshEventCode);
                        }
                        else
                        {
                            //Update User Methods
                            //Event Handler's Methods in User Code called and update in Refresh Event
                            CallUserMethodsRefreshEvent(refreshEventCode);
                        }
                    }

                    //Initialize server date
                    CodeVariablesInitialization(refreshEventCode);

                    // Each grid returned by SelectGrids gets its own fresh parameters builder, so
                    // guard content never carries over from one grid to the next. Attribute
                    // routines and multiple-selection variables are emitted for every grid,
                    // including context grids, before the type check below.
                    foreach (BaseGridNode grid in SelectGrids())
                    {
                        StringBuilder parameters = new StringBuilder();


                        //Parameters initialization (legacy).
                        CodeUpdateAttributesSDTRoutines(refreshEventCode);

                        //Then, parameters initialization for multiple selection variables.
                        CodeUpdateMultipleSelectionVariables(refreshEventCode, grid);

                        // Context grids stop here. In this loop they get no SDT, locator or filter
                        // code. The post-call loop further down still runs CodeUpdateSDTRoutines
                        // for them.
                        if (grid.GetGridType() == SELDAZOControlGridType.GridContext)
                            continue;

                        // This is the first SDT update for the grid, placed before the user
                        // routine is called. It is emitted again after that call, so the values
                        // reflect both moments.
                        CodeUpdateSDTRoutines(refreshEventCode, grid);

                        // Grids whose selection uses a locator variable need the run-time
                        // selection code refreshed with each Refresh event.
                        if (grid.UsesLocatorVariable())
                        {
                            this.CodeUpdateRunTimeSelection(refreshEventCode, grid);
                        }


                        // The filters-object visibility flag is read from the grid's property bag.
                        // When it is true, run-time selection code is emitted and the GET guard
                        // may be added.
                        if (grid.GetGridProperties().GetBoolean(Constants.NodePropertyName.GRIDFILTERSOBJECT_VISIBLE))
                        {
                            CodeUpdateRunTimeSelection(refreshEventCode, grid);

                            // The guard is emitted only when parameters holds text. In that case
                            // the text is wrapped in If &HttpRequest.Method = HttpMethod.Get ...
                            // EndIf, so those statements run only on GET requests and not on
                            // posts.
                            if (parameters.ToString() != string.Empty)
                            {
                                SDK.Language.Method.AppendCode(refreshEventCode, HTTP_REQUEST_HAS_GETMETHOD);

                                refreshEventCode.Append(parameters);

                                SDK.Language.Method.AppendCode(refreshEventCode, HTTP_REQUEST_END_IF);

                            }
                        }
                    }


                    // Once all grids are handled, the conditional confirm variables are updated
                    // and combo boxes initialized. These run after per-grid SDT code and before
                    // the user routine call.
                    CodeUpdateConditionalConfirmVariables(refreshEventCode);

                    //Initializations of combo boxes.
                    CodeInitializeComboActions(refreshEventCode);
                }
                else
                {
                    // Forms without grids append the layout's standard Refresh code, then the same
                    // date/time and attribute initialization pair used by the REST branch. Here
                    // that pair comes after the layout code.
                    AppendDynamicLayoutStandardCode(refreshEventCode, "Refresh");

                    //Init the Server date and time.
                    CodeVariablesInitialization(refreshEventCode);
                    //Initialize variables and CDs.
                    CodeAttributesInitialization(refreshEventCode);
                }

                //Call User Refresh event:
                if (GetWizardMainNode() == null)//If the node is not part of a wizard.
                {
                    // Outside a wizard, forms with grids call RefreshPage and forms without grids
                    // call StartPage. Inside a wizard (GetWizardMainNode not null), RefreshPage is
                    // always called. For example, a wizard step with zero grids still emits "Do"
                    // followed by the resolved RefreshPage name. The call is always emitted here,
                    // whether or not the user defined the method, unlike the REST branch.
                    if (WebPanelGrids.Count > 0)
                        refreshEventCode.AppendFormat("\r\nDo {0}", GetWebPanelMethodName("RefreshPage"));
                    else
                        refreshEventCode.AppendFormat("\r\nDo {0}", GetWebPanelMethodName("StartPage"));
                }
                else
                    refreshEventCode.AppendFormat("\r\nDo {0}", GetWebPanelMethodName("RefreshPage"));

                //Update multiple selection and searchable columns.
                if (WebPanelGrids.Count > 0)
                {
                    // This second pass is emitted after the user routine call. In the generated
                    // event, SDT, paging, selection and locator values are therefore recomputed
                    // from whatever state the user routine left. Unlike the first loop, context
                    // grids are not skipped here.
                    foreach (BaseGridNode grid in SelectGrids())
                    {
                        // This re-runs the grid's SDT update after the user routine.
                        CodeUpdateSDTRoutines(refreshEventCode, grid);

                        // Only grids paged through selection get next/previous page control
                        // updates.
                        if (grid.IsSelectionPaging())
                        {
                            //Update next and previous page controls
                            CodeUpdatePagingControls(refreshEventCode, grid);
                            // Run-time selection is re-emitted for a paging grid only when the
                            // form has a user refresh or start routine and the grid does not use
                            // standard search. Otherwise the pre-call selection code stands.
                            if (HasUserRefreshOrStart() && !UseStandardSearch(grid))
                                CodeUpdateRunTimeSelection(refreshEventCode, grid);
                        }
                        // Multiple-selection variables are refreshed again after the user routine,
                        // so checkbox selection state matches any changes that routine made.
                        CodeUpdateMultipleSelectionVariables(refreshEventCode, grid);

                        // Locator-based grids get their run-time selection code after the user
                        // call as well. A paging grid that also uses a locator can receive it from
                        // both this test and the one above.
                        if (grid.UsesLocatorVariable())
                            this.CodeUpdateRunTimeSelection(refreshEventCode, grid);
                    }

                    //Initialize the conditional confirm record list.
                    CodeUpdateConditionalConfirmVariables(refreshEventCode);
                }
            }

            // On the non-REST path, security checks are appended last, after every initialization,
            // user call and update.
            CodeCheckAllSecurity(refreshEventCode);
            // The assembled text is returned as a single string with no trailing processing.
            return refreshEventCode.ToString();
        }
        #endregion

    }
}
