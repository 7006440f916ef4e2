/*
 * Builds the GeneXus-style source text of the Refresh event for a web form node as one string. The
 * class-level attributes declare the named controls, methods and variables the form uses.
 * GenerateRefreshEvent walks the form's grids and settings and appends generated statements to a
 * single StringBuilder in a fixed order. The order is: layout code first, then a branch for main
 * or non-main forms, then dynamic layout code. The main-form branch adds the start-up work, such
 * as security, wizard loading, initialization and the StartPage call, around the per-grid refresh
 * routines. The non-main branch only emits the per-grid refresh and update routines.
 */
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Validation.UIInterop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Interfaces;
using Jalnora.SELDAZO.WebPanelBuilderGen.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Layout.Html;
using Jalnora.SELDAZO.WebPanelBuilderGen.Layout.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.RuleProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Structure.Events;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseGridNodes;
using Jalnora.Elderen.Common;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ComponentWizard;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Interop.EventEditor.EventArgs;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Collections;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using GxCommon = Jalnora.Elderen.Common;
using SELDAZOCommon = Jalnora.SELDAZO.Common;
using SELDAZOHelperCommon = Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.SELDAZOControlsCommon;
using SELDAZOUtils = Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Utils;
using GxKbDefinition = Jalnora.Elderen.Common.Objects.KbDefinition;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attribute list registers by name each control, method and variable the generated code
    // may refer to, with its kind, visibility, generated name and a trailing flag. Names such as
    // "Refresh", "StartPage", "RefreshPage" and "HttpRequest" are the ones GenerateRefreshEvent
    // below refers to, so renaming one here must be matched there.
    [ControlDef("ButtonConfirmYes", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.Default, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.Default, "I_ButtonConfirmNo", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Default, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Default, "ContextHelpUserControl", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Section, ControlVisibilityType_Enum.Default, "Section_CondConf_Dialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Default, "PopOver_Section", true)]


    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Section, ControlVisibilityType_Enum.Default, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "TableConditionalConfirm", true)]

    [MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.NoBeatify, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.BaseEvent, MethodVisibilityType_Enum.BaseEvent, "'ConfirmNo'", true)]
    [MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.NoBeatify, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.NoBeatify, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.BaseEvent, MethodVisibilityType_Enum.BaseEvent, "'ConfirmYes'", true)]

    [MethodDef("PopOverActivateComponent", MethodType_Enum.BaseEvent, MethodVisibilityType_Enum.Call, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.BaseEvent, MethodVisibilityType_Enum.Call, "PopOver_UC.ClearComponent", true)]


    // Colaboration of the Global Events with this Panel
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.BaseEvent, MethodVisibilityType_Enum.BaseEvent, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.NoBeatify, "'U_WizardConfirm'", true)]

    [ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Default, "PopOver_UC", true)]


    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel",
            typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Default, "PopOver_WC", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.SERVICES, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.SERVICES, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.SERVICES, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Default, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Default, "InCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.SERVICES, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.SERVICES, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.SERVICES, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.SERVICES, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.SERVICES, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Default, "GridState", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Default, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Default, "ActivityList", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.SERVICES, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.SERVICES, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Default, "ConfirmationSubId", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.SERVICES, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.SERVICES, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Default, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Default, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.SERVICES, "ControlsListItem", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.SERVICES, "WizardData", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.SERVICES, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.SERVICES, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.SERVICES, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.SERVICES, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.SERVICES, "CurrentColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.SERVICES, "GridColumn", true)]

    [MethodDef("Start", MethodType_Enum.BaseEvent, MethodVisibilityType_Enum.Call, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.BaseEvent, MethodVisibilityType_Enum.Call, "Refresh", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.SERVICES, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.SERVICES, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.SERVICES, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.SERVICES, "FoundColumn", true)]

    [VariableDef("StepCompleted", VariableVisibilityType_Enum.SERVICES, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.SERVICES, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.SERVICES, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.SERVICES, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.SERVICES, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.SERVICES, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.SERVICES, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.SERVICES, "PopOverSelectedUrl", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
                                       IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview,
                                       IHTMLFormProcessor, IDynamicVariablesGenerator,
                                       Common.Helpers.PopOver.IPopOverGenerator, IForm
    {
        // The attribute uses the same "Refresh" key as the MethodDef("Refresh", ...) declared on
        // the class. The returned string is the complete body text, not executed code.
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            // Which branch runs is decided from the model's root node rather than from this
            // instance. The "as" cast yields null when the root is not a WebFormNode, and that
            // null is passed on to IsMainForm unchanged.
            bool isMainForm = SELDAZOUtils.IsMainForm(Model.RootNode as WebFormNode);
            StringBuilder sourceBuilder = new StringBuilder();
            // Layout-supplied Refresh code always goes first, before either branch. Dynamic layout
            // code for the same event is appended last, so both branches sit between these two
            // calls.
            AppendEventCodeFromLayout(sourceBuilder, "Refresh");

            if (isMainForm)
            {
                // In the main-form branch everything up to AppendEndObjectSecurityCode is emitted
                // between the start and end security calls. New steps for main forms should be
                // added inside that pair.
                AppendStartObjectSecurityCode(sourceBuilder);
                // The wizard SDT load is emitted only when a wizard main node exists; otherwise
                // the step is skipped entirely.
                if (GetWizardMainNode() != null)
                {
                    AppendWizardSDTLoad(sourceBuilder);
                }
                // A CRLF is written before "Do" so the call starts on its own line even if the
                // previous append did not end with a newline. The target name comes from the
                // StartPage MethodDef via its visibility, not from a literal.
                sourceBuilder.AppendFormat("\r\nDo {0}", VisibilityHelper.CalculateMethodNameByVisibility(this, "StartPage"));

                // Initialization steps run in this order after StartPage: conditional confirm,
                // grids, multiple selection, attributes, variables, stand-alone actions. The
                // per-grid update routines below are emitted after all of them.
                InitializeConditionalConfirm(sourceBuilder);
                CodeGridsInitialization(sourceBuilder);
                AppendMultipleSelectionInitializationCode(sourceBuilder);
                CodeAttributesInitialization(sourceBuilder);
                CodeVariablesInitialization(sourceBuilder);
                CodeInitializeStandAloneActionsRefresh(sourceBuilder);

                // For each grid, three update routines are appended and then a blank line. The
                // blank line separates one grid's block from the next in the output.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    CodeUpdateMultipleSelectionVariables(sourceBuilder, grid);
                    CodeUpdateRunTimeSelection(sourceBuilder, grid);
                    CodeUpdateSDTRoutines(sourceBuilder, grid);
                    sourceBuilder.AppendLine();
                    // Grid request-refresh code is produced into a separate builder first. That
                    // way it can be inspected before anything is written to the main output.
                    if (grid.HasGetRequestRefreshCode())
                    {
                        StringBuilder gridSourceBuilder = new StringBuilder();
                        grid.AppendGetRequestRefreshCode(gridSourceBuilder);
                        // Even when the grid reports it has request-refresh code, the result can
                        // be empty. In that case nothing is emitted, so no empty If/EndIf pair
                        // appears.
                        if (gridSourceBuilder.ToString() != "")
                        {
                            // The grid's code is wrapped so it runs only when the page is
                            // requested with GET. It relies on the HttpRequest variable declared
                            // on this class.
                            sourceBuilder.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
                            sourceBuilder.Append(gridSourceBuilder);
                            sourceBuilder.AppendLine("EndIf");
                        }
                    }
                }
                // After the grids, the main branch emits combo actions, then the security check,
                // then the attribute SDT routines. The non-main branch emits the last two in the
                // opposite order.
                CodeInitializeComboActions(sourceBuilder);
                CodeCheckAllSecurity(sourceBuilder);
                CodeUpdateAttributesSDTRoutines(sourceBuilder);

                // RefreshPage is called after all generated update code, then a line break is
                // added. The end-security code therefore starts on a new line.
                sourceBuilder.AppendFormat("\r\nDo {0}", VisibilityHelper.CalculateMethodNameByVisibility(this, "RefreshPage"));
                sourceBuilder.AppendLine();
                AppendEndObjectSecurityCode(sourceBuilder);
            }
            else
            {
                // Non-main forms get per-grid refresh code and paging-control updates, which the
                // main branch does not emit. They get no security bracket, wizard load, StartPage
                // call or initialization steps.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    grid.AppendRefreshCode(sourceBuilder);
                    CodeUpdatePagingControls(sourceBuilder, grid);
                    CodeUpdateMultipleSelectionVariables(sourceBuilder, grid);
                    CodeUpdateRunTimeSelection(sourceBuilder, grid);
                    CodeUpdateSDTRoutines(sourceBuilder, grid);
                }
                // Only the update of the conditional-confirm variables is emitted here. The main
                // branch initializes conditional confirm instead.
                CodeUpdateConditionalConfirmVariables(sourceBuilder);
                CodeInitializeComboActions(sourceBuilder);
                CodeUpdateAttributesSDTRoutines(sourceBuilder);
                CodeCheckAllSecurity(sourceBuilder);

                // Unlike the main branch, no newline follows this call. Whatever
                // AppendDynamicLayoutStandardCode writes comes directly after the method name.
                sourceBuilder.AppendFormat("\r\nDo {0}", VisibilityHelper.CalculateMethodNameByVisibility(this, "RefreshPage"));
            }

            // Dynamic layout code for "Refresh" is appended after both branches. It closes the
            // sequence that began with AppendEventCodeFromLayout.
            AppendDynamicLayoutStandardCode(sourceBuilder, "Refresh");
            // The result is the whole event text in one string. An empty string is possible only
            // if every append step wrote nothing.
            return sourceBuilder.ToString();
        }
    }
}
