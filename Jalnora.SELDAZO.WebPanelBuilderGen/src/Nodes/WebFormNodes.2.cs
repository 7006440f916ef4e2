/*
 * Produces source text for a web form's Start and Refresh events and for its confirm-dialog
 * events. The attributes on the class declare the methods, variables and controls that this
 * generation works with. The two initialization helpers find descendant Action, ActionGroup and
 * Actions nodes with SelectElements. Each helper appends one line per node to a StringBuilder that
 * the caller owns and later reads. The confirm generators check WebFormGenerator, share
 * GenerateConfirmOKEventContents, and return null when the generator kind does not match.
 * InitializeConditionalConfirm appends reset lines only when the form has a conditional confirm.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using LanviRa.Resources.Properties;
using LanviRa.Utils;
using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each MethodDef is a key that a generator method can claim through
    // BaseDesignerNodeMethodImplementer. GenerateConfirmDialogOKEvent and GenerateConfirmYesEvent
    // below claim ConfirmDialogOK and ConfirmYes in this way. The string argument holds the
    // handler name, such as K2BT_ConfirmDialog.OnOKClicked or 'ConfirmYes'.
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, @"K2BT_ModalWindow.OnClose", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, @"PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, @"PopOver_UC.ActivateComponent", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, @"GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, @"GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, @"K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, @"K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, @"'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, @"'ConfirmNo'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, @"'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, @"'U_StartPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Public, @"'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, @"GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, @"'U_OpenPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, @"Refresh", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, @"Start", false)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Variable, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Variable, "ModalEventProgramName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Variable, "ColumnTitle", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Variable, "GridConfiguration", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Variable, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Variable, "PopOverControlsItem", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Variable, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Variable, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Variable, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Variable, "PopOverSelectedUrl", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Variable, "AttributeName", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Variable, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Variable, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Variable, "WizardData", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Variable, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Variable, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Variable, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Parameter, "GridState", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Variable, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Variable, "WizardItemIndex", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Variable, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Variable, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Variable, "WizardItemInCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Variable, "TrnContext", false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Variable, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Parameter, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Variable, "ControlsListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Parameter, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Parameter, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Parameter, "ActivityListItem", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Variable, "ConfirmationRequired", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Parameter, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Variable, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Variable, "Message", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Parameter, "MultiRowCurrentIndex", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Parameter, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Variable, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Variable, "HttpRequest", false)]
    [VariableDef("Guid")]
    [VariableDef("Session")]
    [VariableDef("OutFile")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Variable, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Variable, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Variable, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Variable, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Variable, "GridColumn", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Variable, "ModalWindowOrigin", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, @"PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, @"PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, @"PopOver_Section", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, @"K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, @"K2BT_ModalWindowComponent", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, @"Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, @"K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, @"LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, @"ContextHelpUserControl", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Appends the Start-event initialization for standalone actions to sb. It returns nothing,
        // so the caller reads the result from the builder. NoInlining tells the JIT not to inline
        // this method.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void AppendStandaloneActionStartEventInitializationCode(StringBuilder sb)
        {
            // Start runs three passes in a fixed order: standalone ActionGroup nodes first, then
            // standalone Action nodes, then every Actions element. Each pass appends its initialization code
            // to sb, so the generated lines come out in that same order.
            var stcActions = SelectElements<ActionGroupNode>(".//ActionGroup").GetEnumerator();
            // The enumerator is advanced by hand. The Current value is read only after MoveNext
            // has returned true.
            while (stcActions.MoveNext())
            {
                ActionGroupNode actionGroup = stcActions.Current;
                // Groups that are not standalone are skipped completely. For example, with group A
                // standalone and group B not, only A's Initialize result adds a line.
                if (actionGroup.IsStandAlone)
                {
                    // Initialize Global and Standalone variables used in StandAlone Actions
                    sb.AppendLine(actionGroup.Initialize(string.Empty, Event_Type.Start));
                }
            }

            // Like the ActionGroup pass above, only elements matched by .//Action that are
            // flagged IsStandAlone append their Start initialization.
            var itActions = base.SelectElements<IInitialize>(".//Action").GetEnumerator();
            while (itActions.MoveNext())
            {
                IInitialize action = itActions.Current;
                if (action.IsStandAlone)
                {
                    sb.AppendLine(action.Initialize(string.Empty, Event_Type.Start));   // Initialize Global and Standalone variables used in Stand Alone Actions
                }
            }

            // The same enumerator variable is reused for a third pass. Unlike the two passes
            // above, this one has no IsStandAlone test, so every element matched by .//Actions
            // appends its Start initialization.
            itActions = base.SelectElements<IInitialize>(".//Actions").GetEnumerator();
            while (itActions.MoveNext())
            {
                IInitialize actions = itActions.Current;
                sb.AppendLine(actions.Initialize(string.Empty, Event_Type.Start));   // Initialize Global and Standalone variables used in Stand Alone Action Group
            }
        }

        // This is the Refresh-event counterpart of
        // AppendStandaloneActionStartEventInitializationCode. It has only two passes, the Action
        // elements and then the Actions elements. It has no separate ActionGroup pass, so its
        // output is in Action-then-Actions order.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeInitializeStandAloneActionsRefresh(StringBuilder sb)
        {
            // One enumerator variable serves both passes. It is reassigned, not redeclared, before
            // the .//Actions loop.
            IEnumerator<IInitialize> it;

            // Initialize Global and Standalone variables used in StandAlone Actions
            it = base.SelectElements<IInitialize>(".//Action").GetEnumerator();
            // For Refresh, only actions flagged IsStandAlone are initialized, as in the Start
            // pass. Dropping this test would also emit Refresh
            // code for actions that are not standalone.
            while (it.MoveNext())
            {
                // Current is of type IInitialize, so any element that implements it contributes
                // here, whatever its concrete node type. Each one passes Event_Type.Refresh
                // instead of Start.
                IInitialize action = it.Current;
                if (action.IsStandAlone)
                {
                    sb.AppendLine(action.Initialize(string.Empty, Event_Type.Refresh));
                }
            }

            // Initialize Global and Comparand standalone variables used in Stand Alone Action Groups referenced in standalone Conditional rules
            it = base.SelectElements<IInitialize>(".//Actions").GetEnumerator();
            // No IsStandAlone filter is applied in this loop. Every element matched by .//Actions
            // appends its Refresh initialization, as in the last Start pass.
            while (it.MoveNext())
            {
                IInitialize actions = it.Current;
                sb.AppendLine(actions.Initialize(string.Empty, Event_Type.Refresh));
            }
        }

        // Produces the body of the ConfirmDialogOK event. It does so only when the form uses the
        // JavascriptStandardDisplayConfirms generator, and it returns null for every other
        // generator value. Together with GenerateConfirmYesEvent, this means that for any single
        // WebFormGenerator value at most one of the two events gets the shared OK contents.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ConfirmDialogOK")]
        public string GenerateConfirmDialogOKEvent()
        {
            // This guard keeps the OK logic out of the dialog event when the server-side flow
            // handles confirmation through ConfirmYes.
            if (WebFormGenerator != WebFormGenerators_Enum.JavascriptStandardDisplayConfirms)
            {
                return null;
            }

            return GenerateConfirmOKEventContents();
        }

        // This is the server-side counterpart of GenerateConfirmDialogOKEvent. It returns the same
        // GenerateConfirmOKEventContents text, but only under WebFormGenerators_Enum.ServerSide.
        // When the generator is neither this value nor JavascriptStandardDisplayConfirms, both
        // methods return null.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ConfirmYes")]
        public string GenerateConfirmYesEvent()
        {
            if (WebFormGenerator != WebFormGenerators_Enum.ServerSide)
            {
                return null;
            }

            // Both confirm generators delegate to the same helper, so the OK behavior is the same
            // whichever event carries it.
            return GenerateConfirmOKEventContents();
        }

        // Appends conditional-confirm reset lines to sb. When HasConditionalConfirm returns false,
        // nothing at all is appended.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void InitializeConditionalConfirm(StringBuilder sb)
        {
            if (HasConditionalConfirm())
            {
                // The line is built by concatenating strings. With a ConfirmationSubId of ConfSub,
                // the emitted text is "&ConfSub.ConfirmationRequired = False", where the leading
                // ampersand prefixes the variable name.
                sb.AppendLine("&" + ConfirmationSubId + ".ConfirmationRequired = False");
                // Only the JavascriptStandardDisplayConfirms generator gets an extra line. Every
                // other value, ServerSide included, falls to the default branch and emits only the
                // ConfirmationRequired reset above.
                switch (WebFormGenerator)
                {
                    case WebFormGenerators_Enum.JavascriptStandardDisplayConfirms:
                        {
                            // The confirm element named by ConfirmationSubId is also hidden, so
                            // under this generator the output holds two lines: the reset first and
                            // then the Visible line.
                            sb.AppendLine("&" + ConfirmationSubId + ".Visible = False");
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
        }
    }
}
