/*
 * Builds event-code text for a web panel: refresh-time initialization of action nodes, reset lines
 * for the conditional-confirm state, and the bodies of the confirm accept and cancel events. The
 * class attributes declare the controls, variables and event methods this node contributes, and
 * each BaseDesignerNodeMethodImplementer attribute ties a generator method to one of those
 * MethodDef names. Accept and cancel bodies are routed by WebFormGenerator. Under GX they go to
 * 'ConfirmYes' and 'ConfirmNo', and under SELDAZO to the dialog's OnOKClicked and OnCancelClicked.
 * Each method returns null when its generator doesn't match, so for any other generator value
 * neither event gets a body. The accept body is a Do Case on ConfirmationSubId that dispatches to
 * the subroutine of the action or wizard finish that asked for confirmation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using System.Xml.Serialization;

using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Language.Parser;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.CoreSys.Descriptors;
using Jalnora.Genexus.Common.CoreSys;
using Jalnora.Genexus.Common.Types;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;

using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutItems.ComponentInputs;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Language.Stmt;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each definition below pairs a logical key with a name and a visibility. Keys used by the
    // methods in this file, such as ConfirmationRequired, ConfirmationSubId,
    // ConditionalConfirmDialog, ConfirmYes and ConfirmDialogOK, all appear in this list, so
    // renaming a key here must be matched in those lookups.
    [ControlDef("ModalWebComponent", ControlType_Enum.Content, ControlVisibilityType_Enum.Public , "K2BT_ModalWindowComponent", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Content, ControlVisibilityType_Enum.Public , "K2BT_ModalWindow", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Content, ControlVisibilityType_Enum.Public , "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Content, ControlVisibilityType_Enum.Public , "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Content, ControlVisibilityType_Enum.Public , "LineSeparatorUserControl", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Content, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Content, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Content, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Template, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Template, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Template, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Template, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Template, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Template, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Template, "ModalWindowOrigin", true)]
    [CodeParseHelper.MethodDef("Start", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "Start", false)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Template, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Template, "ModalEventReturnValues", true)]
    [CodeParseHelper.MethodDef("StartPage", CodeParseHelper.MethodType_Enum.Class, CodeParseHelper.MethodVisibilityType_Enum.PublicCapitalized, "'U_StartPage'", false)]
    [CodeParseHelper.MethodDef("OpenPage", CodeParseHelper.MethodType_Enum.Class, CodeParseHelper.MethodVisibilityType_Enum.PublicCapitalized, "'U_OpenPage'", false)]
    [CodeParseHelper.MethodDef("Refresh", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "Refresh", false)]
    [NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
    [CodeParseHelper.MethodDef("TransactionConfirmedGlobalEvent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [CodeParseHelper.MethodDef("PopOverClearComponent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [CodeParseHelper.MethodDef("PopOverActivateComponent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Content, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [CodeParseHelper.MethodDef("ModalWindowCloseEvent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [CodeParseHelper.MethodDef("ModalCancelledGlobalEvent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [CodeParseHelper.MethodDef("UserWizardConfirm", CodeParseHelper.MethodType_Enum.Class, CodeParseHelper.MethodVisibilityType_Enum.PublicCapitalized, "'U_WizardConfirm'", true)]
    [CodeParseHelper.MethodDef("ConfirmDialogCancel", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [CodeParseHelper.MethodDef("ConfirmDialogOK", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [CodeParseHelper.MethodDef("RefreshPage", CodeParseHelper.MethodType_Enum.Class, CodeParseHelper.MethodVisibilityType_Enum.PublicCapitalized, "'U_RefreshPage'", false)]
    [CodeParseHelper.MethodDef("GlobalWizardConfirm", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [CodeParseHelper.MethodDef("ConfirmYes", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [CodeParseHelper.MethodDef("ConfirmNo", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Template, "TrnContextAtt", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Template, "TrnContext", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Template, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Template, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("Message", VariableVisibilityType_Enum.Template, "Message", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Template, "Window", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Template, "ServerDateVariable", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Template, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Template, "WizardItemIndex", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Template, "WizardData", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Template, "ServerNowVariable", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Template, "WizardStepCompleted", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Template, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Template, "WizardMainSDT", true)]
    [VariableDef("HttpRequest")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Template, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Template, "AttributeName", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Template, "ControlsListItem", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Template, "CurrentColumn", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Template, "LineSeparatorControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Template, "ConfirmMessage", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Template, "PopOverControlsItem", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Template, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Template, "FoundColumn", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Template, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Template, "GridColumns", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Template, "GridConfiguration", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator
        , IRulesGenerator, IVariablesDefinitionGenerator
        , IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, Common.Helpers.PopOver.IPopOverGenerator, IForm
    {

        // Appends one line of Refresh-event initialization code for each matched element that
        // implements IInitialize. It covers Action elements first, then Actions elements. Because
        // StringBuilder.AppendLine appends only a line break for a null string, an element that
        // returns no code still adds an empty line.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeInitializeStandAloneActionsRefresh(StringBuilder sb)
        {
            // The .//Action path matches Action descendants at any depth below this node, not only
            // direct children, so actions nested inside grids or containers are included.
            foreach (IInitialize action in SelectElements<IInitialize>(@".//Action"))
            {
                // Every call passes an empty string and two nulls alongside Event_Type.Refresh, so
                // each element's code depends only on its own state and the event type.
                sb.AppendLine(action.Initialize(string.Empty, Event_Type.Refresh, null, null));
            }
            // This second pass runs after all Action elements, so Actions-level initialization
            // always follows the individual actions in the output.
            foreach (IInitialize action in SelectElements<IInitialize>(@".//Actions"))
            {
                sb.AppendLine(action.Initialize(string.Empty, Event_Type.Refresh, null, null));
            }
        }

        // Writes nothing unless the form has a conditional confirm. Otherwise it resets the
        // confirmation flag and, for non-SELDAZO generators, hides the ConfirmationSubId variable.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void InitializeConditionalConfirm(StringBuilder sb)
        {
            if (HasConditionalConfirm())
            {
                // The variable name comes from the property lookup. If it resolves to
                // ConfirmationRequired, the emitted line is &ConfirmationRequired = False.
                sb.AppendLine("&" + this.GetPropertyValue("ConfirmationRequired") + " = False");

                // ConfirmationSubId is hidden only for generators other than SELDAZO. Under
                // SELDAZO no Visible line is written for it.
                if (WebFormGenerator != WebFormGenerators_Enum.SELDAZO)
                {
                    sb.AppendLine("&" + this.GetPropertyValue("ConfirmationSubId") + ".Visible = False");
                }
            }
        }

        // The returned string becomes the body of the 'ConfirmYes' event, or null when that event
        // gets none.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ConfirmYes")]
        public string GenerateConfirmYesEvent()
        {
            // The 'ConfirmYes' event gets a body only under the GX generator and returns null
            // otherwise. ConfirmDialogOK covers the SELDAZO generator with the same contents.
            if (WebFormGenerator == WebFormGenerators_Enum.GX)
            {
                // This can still be null when there are no conditional actions and no wizard with
                // confirm.
                return GenerateConfirmOKEventContents();
            }
            return null;
        }

        // Fills the confirm dialog's OnOKClicked event and is the SELDAZO counterpart of
        // GenerateConfirmYesEvent.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ConfirmDialogOK")]
        public string GenerateConfirmDialogOKEvent()
        {
            // Under SELDAZO the accept logic hangs on the confirm dialog's OnOKClicked event
            // instead of 'ConfirmYes'. Exactly one of the two receives the body, depending on the
            // generator.
            if (WebFormGenerator == WebFormGenerators_Enum.SELDAZO)
            {
                // This can still be null when nothing on the form needs confirmation.
                return GenerateConfirmOKEventContents();
            }
            return null;
        }

        // Builds the shared accept body for both generators. It hides the confirm dialog and then
        // runs the subroutine whose name was stored in ConfirmationSubId, choosing among
        // conditional actions and the wizard finish subroutine.
        [MethodImpl(MethodImplOptions.NoInlining)]
        string GenerateConfirmOKEventContents()
        {
            // Selects Action descendants whose Confirm attribute equals Conditional. The match is
            // on the exact string, so any other value leaves the action out.
            IEnumerable<ActionNode> conditionalActions = SelectElements<ActionNode>(@".//Action[@Confirm = ""Conditional""]");

            // With no conditional actions and no wizard confirm, it returns null instead of an
            // empty Do Case block.
            if (!conditionalActions.Any() && !HasWizardWithConfirm())
            {
                return null;
            }

            // Each emitted line ends with a line break, so the result is ready to be placed as an
            // event body.
            StringBuilder actionCode = new StringBuilder();
            // The dialog is hidden before the case runs, so it closes whichever subroutine is
            // chosen. This line has no & prefix, unlike the variable lines, and its name comes
            // from GetUDP rather than GetPropertyValue.
            actionCode.AppendLine(this.GetUDP("ConditionalConfirmDialog") + ".Visible = False");
            // The block stays open until the EndCase below. One case is emitted per conditional
            // action, plus one for the wizard when it has confirm.
            actionCode.AppendLine("Do Case");

            foreach (ActionNode conditionalAction in conditionalActions.OfType<ActionNode>())
            {
                // For an action with UserSub DoDelete, and ConfirmationSubId resolving to the same
                // name, this emits Case &ConfirmationSubId = !"DoDelete".
                actionCode.AppendLine("Case &" + this.GetPropertyValue("ConfirmationSubId") + " = !\"" + conditionalAction.GetPropertyValue("UserSub") + "\"");

                // When SetRowPosition is set, the action's row-positioning subroutine is run in place
                // of UserSub (it runs the user event on the stored row), and the continue keeps UserSub
                // from also being emitted for this case. The case condition still tests UserSub, so
                // the stored id is UserSub either way.
                if (conditionalAction.BoolOrFalse("SetRowPosition"))
                {
                    actionCode.AppendLine("Do " + conditionalAction.SetRowPosition);
                    continue;
                }

                // Without SetRowPosition, the case calls the same subroutine whose name it
                // compared, for example Do DoDelete.
                actionCode.AppendLine("Do " + conditionalAction.GetPropertyValue("UserSub"));
            }
            // The wizard case is added after all action cases. When there are no conditional
            // actions, it is the only case in the block.
            if (HasWizardWithConfirm())
            {
                // If FinishSub is FinishWizard, this emits Case &ConfirmationSubId =
                // !"FinishWizard", followed by Do FinishWizard on the next line.
                actionCode.AppendLine("Case &" + this.GetPropertyValue("ConfirmationSubId") + " = !\"" + GetWizardMainNode().GetPropertyValue("FinishSub") + "\"");
                actionCode.AppendLine("Do " + GetWizardMainNode().GetPropertyValue("FinishSub"));
            }
            // The block is closed in every path that reaches here, since reaching it means at
            // least one case was written.
            actionCode.AppendLine("EndCase");
            // Returns all lines, hide, Do Case, cases and EndCase, as a single string.
            return actionCode.ToString();
        }

        // Cancel counterpart of GenerateConfirmYesEvent. Under GX it returns the text from
        // GenerateConfirmCancelEventContents for 'ConfirmNo', and null for any other generator.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ConfirmNo")]
        public string GenerateConfirmNoEvent()
        {
            if (WebFormGenerator == WebFormGenerators_Enum.GX)
            {
                // The same cancel contents are used for the SELDAZO OnCancelClicked event, so the
                // two generators differ only in which event receives them.
                return GenerateConfirmCancelEventContents();
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ConfirmDialogCancel")]
        public string GenerateConfirmDialogCancelEvent()
        {
            // The cancel body goes to OnCancelClicked only under the SELDAZO generator. The
            // 'ConfirmNo' path covers GX.
            if (WebFormGenerator == WebFormGenerators_Enum.SELDAZO)
            {
                // Returns whatever GenerateConfirmCancelEventContents produces, including null,
                // without changing it.
                return GenerateConfirmCancelEventContents();
            }
            // A null here means OnCancelClicked gets no body for GX or any non-SELDAZO generator.
            return null;
        }
    }
}
