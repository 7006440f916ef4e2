/*
 * Builds the text of a web form's Refresh event and returns it as one string. Layout code comes
 * first. After that, the first event returned by GetFirstEvent decides which of two sequences
 * follows. In the first sequence, a full set of start-up steps is wrapped in object-security code:
 * wizard load, StartPage call, grid, attribute and variable set-up, per-grid routines, combo
 * actions, security checks and the RefreshPage call. In the second, only the per-grid updates,
 * confirm variables, combo actions, security checks and the RefreshPage call are written. Both
 * finish with the dynamic-layout code for "Refresh".
 */
using System.Linq;
using System.Text;
using Artech.Genexus.Common.Objects;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Entities;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.WebFormHelper;
using Jalnora.SELDAZO.ObjectDesigner.WebFormHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Helpers.Actions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.WebDependencies;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The class attributes declare the controls, methods and variables that this node works with,
    // each paired with a name in the generated code. The "Refresh" entry is the method that
    // GenerateRefreshEvent fills in through its implementer attribute. Some variable names contain
    // "{InternalName}" rather than a fixed name.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.HTMLControlNotResolved, ControlVisibilityType_Enum.Web, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.HTMLControlNotResolved, ControlVisibilityType_Enum.Web, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.HTMLControlNotResolved, ControlVisibilityType_Enum.Web, "ContextHelpUserControl", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.HTMLControlNotResolved, ControlVisibilityType_Enum.Web, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.HTMLControlNotResolved, ControlVisibilityType_Enum.Web, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.HTMLControlNotResolved, ControlVisibilityType_Enum.Web, "TableConditionalConfirm", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.HTMLControlNotResolved, ControlVisibilityType_Enum.Web, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.HTMLControlNotResolved, ControlVisibilityType_Enum.Web, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.HTMLControlNotResolved, ControlVisibilityType_Enum.Web, "I_ButtonConfirmNo", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.HTMLControlNotResolved, ControlVisibilityType_Enum.Web, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.HTMLControlNotResolved, ControlVisibilityType_Enum.Web, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.HTMLControlNotResolved, ControlVisibilityType_Enum.Web, "PopOver_WC", true)]
    [MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.NotConfigureable, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.NotConfigureable, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.NotConfigureable, "'U_OpenPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.HTMLControlNotResolved, MethodVisibilityType_Enum.Web, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.HTMLControlNotResolved, MethodVisibilityType_Enum.Web, "'ConfirmNo'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.HTMLControlNotResolved, MethodVisibilityType_Enum.Web, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.NotConfigureable, "'U_WizardConfirm'", true)]
    [MethodDef("Refresh", MethodType_Enum.HTMLControlNotResolved, MethodVisibilityType_Enum.Standard, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.HTMLControlNotResolved, MethodVisibilityType_Enum.Standard, "Start", false)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.HTMLControlNotResolved, MethodVisibilityType_Enum.Standard, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.HTMLControlNotResolved, MethodVisibilityType_Enum.Standard, "PopOver_UC.ClearComponent", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.NotConfigureable, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.NotConfigureable, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.NotConfigureable, "Message", false)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.NotConfigureable, "WizardStepCompleted", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.NotConfigureable, "GridStateKey", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.NotConfigureable, "TrnContextAtt", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.HTMLControlNotResolved, "GridState", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.NotConfigureable, "WizardMainSDT", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.NotConfigureable, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.NotConfigureable, "WizardItemInCollection", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.NotConfigureable, "WizardData", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.NotConfigureable, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.NotConfigureable, "ServerDateVariable", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NotConfigureable, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.HTMLControlNotResolved, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.NotConfigureable, "ControlsListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.HTMLControlNotResolved, "ConfirmationSubId", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NotConfigureable, "ConfirmationRequired", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.NotConfigureable, "GridStateFilterValue", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.HTMLControlNotResolved, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.HTMLControlNotResolved, "ActivityListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.HTMLControlNotResolved, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.HTMLControlNotResolved, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.NotConfigureable, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.HTMLControlNotResolved, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.NotConfigureable, "LineSeparatorControlsListItem", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.NotConfigureable, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.NotConfigureable, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.NotConfigureable, "PopOverSelectedUrl", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.NotConfigureable, "GridColumns", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.NotConfigureable, "GridColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.NotConfigureable, "FoundColumn", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.NotConfigureable, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.NotConfigureable, "CurrentColumn", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.NotConfigureable, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.NotConfigureable, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.NotConfigureable, "ColumnTitle", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.NotConfigureable, "AttributeName", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.NotConfigureable, "GridColumnSelectedByDefault", true)]
    public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, Common.Helpers.PopOver.IPopOverGenerator, Common.IForm
    {
        // The caller gets back only the generated text. Nothing is written to the node here, so
        // calling this method more than once should give the same text as long as the node's
        // properties and grids stay the same.
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            // FirstOrDefault gives null for an empty sequence, and the "as" cast gives null for an
            // item that is not a WebFormNode. In either case IsFirstEventSimpleActionCall receives
            // null, and its result alone picks the branch below.
            bool firstEventSimpleActionCall = IsFirstEventSimpleActionCall(System.Linq.Enumerable.FirstOrDefault(GetFirstEvent()) as WebFormNode);

            // Every helper call below appends to this single builder, so the order of the calls is
            // the order of the statements in the generated event.
            StringBuilder eventBody = new StringBuilder();
            // This is the first append, so in both branches the layout code for "Refresh" comes
            // before every other generated statement.
            AppendEventCodeFromLayout(eventBody, "Refresh");
            if (firstEventSimpleActionCall)
            {
                // The start-security code opens the block that the end-security call at the bottom
                // of this branch closes. Both must stay in this branch, and everything in between
                // is generated inside that block.
                AppendStartObjectSecurityCode(eventBody);
                // The wizard SDT load is written only when a wizard main node exists. It is
                // emitted before the StartPage call, so in the generated event it runs first.
                if (GetWizardMainNode() != null)
                {
                    AppendWizardSDTLoad(eventBody);
                }

                // The configured StartPage property is passed through GetMethodName and written as
                // a Do call. AppendFormat adds no line ending, so the leading "\r\n" starts the
                // call on its own line. If the name resolves to 'U_StartPage', the text is "\r\nDo
                // 'U_StartPage'".
                eventBody.AppendFormat("\r\nDo {0}", GetMethodName(GetPropertyValue<string>("StartPage")));
                InitializeConditionalConfirm(eventBody);
                // Grids, multiple selection, attributes, variables and standalone actions are set
                // up in this fixed order after StartPage and the conditional confirm. A later step
                // in the generated code can therefore rely on anything an earlier one set up.
                CodeGridsInitialization(eventBody);
                AppendMultipleSelectionInitializationCode(eventBody);
                CodeAttributesInitialization(eventBody);
                CodeVariablesInitialization(eventBody);
                CodeInitializeStandAloneActionsRefresh(eventBody);

                // For each grid, the multiple selection, runtime selection and SDT routines are
                // appended in that order, and a blank line follows to separate one grid's block
                // from the next.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    CodeUpdateMultipleSelectionVariables(eventBody, grid);
                    CodeUpdateRunTimeSelection(eventBody, grid);
                    CodeUpdateSDTRoutines(eventBody, grid);
                    eventBody.AppendLine();
                    if (grid.IsMainGrid)
                    {
                        // The main grid's form-component settings are collected in their own
                        // builder, so the If/EndIf wrapper is written only when there is something
                        // to put in it. An empty result adds no empty conditional.
                        StringBuilder getRequestCode = new StringBuilder();
                        AppendFormComponentSettingProperties(grid, getRequestCode);
                        if (!string.IsNullOrEmpty(getRequestCode.ToString()))
                        {
                            // In the generated code, this condition makes the main grid's settings
                            // apply only to GET requests, not to postbacks.
                            eventBody.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
                            eventBody.Append(getRequestCode);
                            eventBody.AppendLine("EndIf");
                        }
                    }
                }
                // Combo actions, the overall security check and the attribute SDT routines come
                // after all per-grid code. This lets them work on grids that have already been
                // prepared.
                CodeInitializeComboActions(eventBody);
                CodeCheckAllSecurity(eventBody);
                CodeUpdateAttributesSDTRoutines(eventBody);
                // RefreshPage is called after all generated initialization, so the user's own
                // refresh code runs last inside the security block.
                eventBody.AppendFormat("\r\nDo {0}", GetMethodName(GetPropertyValue<string>("RefreshPage")));
                // This line break ends the Do line before the end-security code is added, so the
                // closing statement starts on a fresh line.
                eventBody.AppendLine();
                AppendEndObjectSecurityCode(eventBody);
            }
            else
            {
                // This branch writes no StartPage call, security wrapper or one-time set-up code.
                // Each grid instead gets its dynamic form-component code and paging-control update
                // ahead of the same selection and SDT routines used in the other branch.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    AppendDynamicFormComponentCode(grid, eventBody);
                    CodeUpdatePagingControls(eventBody, grid);
                    CodeUpdateMultipleSelectionVariables(eventBody, grid);
                    CodeUpdateRunTimeSelection(eventBody, grid);
                    CodeUpdateSDTRoutines(eventBody, grid);
                }
                // Here the conditional-confirm variables are updated rather than initialized,
                // since the initialization call belongs only to the first branch.
                CodeUpdateConditionalConfirmVariables(eventBody);
                // In this branch the attribute SDT routines come before the security check, the
                // reverse of the order in the other branch.
                CodeInitializeComboActions(eventBody);
                CodeUpdateAttributesSDTRoutines(eventBody);
                CodeCheckAllSecurity(eventBody);
                // As in the other branch, the RefreshPage call is the last statement that the
                // branch itself writes.
                eventBody.AppendFormat("\r\nDo {0}", GetMethodName(GetPropertyValue<string>("RefreshPage")));
            }
            // Both branches end with the dynamic-layout code for "Refresh", so it always follows
            // the RefreshPage call in the returned text.
            AppendDynamicLayoutStandardCode(eventBody, "Refresh");
            return eventBody.ToString();
        }
    }
}
