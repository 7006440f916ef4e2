/*
 * The WebFormNode class supplies generated GeneXus-style source for the "WebForm" designer node,
 * and this part holds its class-level declarations plus a few text generators. The attributes on
 * the class register the methods, variables and controls the node contributes, each under a key
 * and a generated name. GenerateConfirmCancelEventContents assembles event code for a declined
 * conditional confirmation. It uses a Do Case block keyed on the ConfirmationSubId variable to
 * call each matching action's or the wizard's ConfirmNo subroutine, then clears that variable and
 * hides the confirm dialog. The three static generators return fixed comment stubs used as bodies
 * of the user-facing page subroutines.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;

    using System.Linq;
    using System.Text;

    using Artech.Genexus.Common;
    using Artech.Udm.Framework;
    using Artech.Architecture.Common.Services;
    using Artech.Architecture.Common.Collections;
    using Artech.Architecture.Common.Objects;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.WebPanelBuilderGen;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using LanviRa.Utils;

    // Each MethodDef gives a key, a method type, a visibility, the event or subroutine name
    // written into the generated code, and a flag; each VariableDef and ControlDef likewise pairs
    // a key with a generated name. Some names, such as SELDAZOFilterValuesSDT_{InternalName},
    // carry an {InternalName} token. Keys declared here are the ones used in code below:
    // GetVariableName("ConfirmationSubId") and GetControlName("ConditionalConfirmDialog") refer to
    // the ConfirmationSubId variable and the K2BT_ConfirmDialog control declared in this list.
    [NodeDefinition
         ("WebForm",
          false,
          "WebPanel",
          InternalNameVisible = false,
          CaptionProperties = "Title")]
    [Common.CodeParseHelper.MethodDef("RefreshPage", Common.CodeParseHelper.MethodType_Enum.Null, Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [Common.CodeParseHelper.MethodDef("ConfirmYes", Common.CodeParseHelper.MethodType_Enum.WebEvent, Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [Common.CodeParseHelper.MethodDef("ConfirmNo", Common.CodeParseHelper.MethodType_Enum.WebEvent, Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [Common.CodeParseHelper.MethodDef("UserWizardConfirm", Common.CodeParseHelper.MethodType_Enum.Null, Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [Common.CodeParseHelper.MethodDef("StartPage", Common.CodeParseHelper.MethodType_Enum.Null, Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [Common.CodeParseHelper.MethodDef("OpenPage", Common.CodeParseHelper.MethodType_Enum.Null, Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [Common.CodeParseHelper.MethodDef("ConfirmDialogCancel", Common.CodeParseHelper.MethodType_Enum.WebEvent, Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [Common.CodeParseHelper.MethodDef("ConfirmDialogOK", Common.CodeParseHelper.MethodType_Enum.WebEvent, Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [Common.CodeParseHelper.MethodDef("ModalWindowCloseEvent", Common.CodeParseHelper.MethodType_Enum.WebEvent, Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
    [Common.CodeParseHelper.MethodDef("GlobalWizardConfirm", Common.CodeParseHelper.MethodType_Enum.WebEvent, Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [Common.CodeParseHelper.MethodDef("TransactionConfirmedGlobalEvent", Common.CodeParseHelper.MethodType_Enum.WebEvent, Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [Common.CodeParseHelper.MethodDef("ModalCancelledGlobalEvent", Common.CodeParseHelper.MethodType_Enum.WebEvent, Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
    [Common.CodeParseHelper.MethodDef("PopOverActivateComponent", Common.CodeParseHelper.MethodType_Enum.WebEvent, Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
    [Common.CodeParseHelper.MethodDef("PopOverClearComponent", Common.CodeParseHelper.MethodType_Enum.WebEvent, Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
    [Common.CodeParseHelper.MethodDef("Start", Common.CodeParseHelper.MethodType_Enum.WebEvent, Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "Start", false)]
    [Common.CodeParseHelper.MethodDef("Refresh", Common.CodeParseHelper.MethodType_Enum.WebEvent, Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "Refresh", false)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.WithAccessToStaticMethods, "Message", false)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.WithAccessToStaticMethods, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.WithAccessToStaticMethods, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.WithAccessToStaticMethods, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.WithAccessToStaticMethods, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.WithAccessToStaticMethods, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.WithAccessToStaticMethods, "GridStateKey", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.WithAccessToStaticMethods, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.WithAccessToStaticMethods, "CurrentColumn", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.WithAccessToStaticMethods, "GridStateFilterValue", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.WithAccessToStaticMethods, "GridColumns", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.WithAccessToStaticMethods, "WizardData", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.WithAccessToStaticMethods, "WizardMainSDT", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.WithAccessToStaticMethods, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.WithAccessToStaticMethods, "WizardItemInCollection", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.WithAccessToStaticMethods, "WizardStepCompleted", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.WithAccessToStaticMethods, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.WithAccessToStaticMethods, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.WithAccessToStaticMethods, "ModalEventReturnValues", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.WithAccessToStaticMethods, "AttributeName", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.WithAccessToStaticMethods, "SavedGridView", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.WithAccessToStaticMethods, "FoundColumn", true)]
    [VariableDef("HttpRequest")]
    [VariableDef("OutFile")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.WithAccessToStaticMethods, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.WithAccessToStaticMethods, "PopOverControlsItem", true)]
    [VariableDef("Session")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.WithAccessToStaticMethods, "PopOverSelectedUrl", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.WithAccessToStaticMethods, "Window", false)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.WithAccessToStaticMethods, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.WithAccessToStaticMethods, "ControlsListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.WithAccessToStaticMethods, "GridColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.WithAccessToStaticMethods, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.WithAccessToStaticMethods, "GridColumnSelectedByDefault", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.WithAccessToStaticMethods, "ConfirmMessage", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.WithAccessToStaticMethods, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("Guid")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.WithAccessToStaticMethods, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.WithAccessToStaticMethods, "ServerDateVariable", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Builds the text run when a conditional confirmation is declined, or returns null when
        // the form has no conditional confirm at all. The result has up to two parts: an optional
        // Do Case block that calls the matching ConfirmNo subroutine, then two reset lines that
        // are emitted whenever the method gets past the first check.
        private string GenerateConfirmCancelEventContents()
        {
            // Early exit with null rather than an empty string, so any caller must treat null as
            // "no event body to emit".
            if (!HasConditionalConfirm())
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            // The XPath searches all descendant Action elements and keeps only those with Confirm
            // exactly "Conditional" and GenerateConfirmNoSubroutine exactly "True". These are
            // plain string comparisons, so other spellings or casing do not match and such actions
            // get no case branch.
            IEnumerable<ActionNode> actions = this.SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\" and @GenerateConfirmNoSubroutine = \"True\"]");

            // The Do Case block is written only if at least one branch will go inside it, which
            // avoids emitting an empty Do Case/EndCase pair. With no matching actions and no
            // wizard ConfirmNo, the output is just the two reset lines.
            if (actions.Any() || HasWizardWithConfirmNo())
            {
                sb.AppendLine(@"Do Case");
                foreach (ActionNode action in actions.OfType<ActionNode>())
                {
                    // Each action's branch is keyed on its UserSub value. For example, UserSub
                    // "DeleteRow" and ConfirmNo "DeleteRowNo" produce the lines Case
                    // &ConfirmationSubId = !"DeleteRow" and Do DeleteRowNo, assuming the variable
                    // name resolves to ConfirmationSubId. The value is inserted into the literal
                    // without escaping.
                    sb.AppendLine("Case &" + GetVariableName("ConfirmationSubId") + " = !\"" + action.GetPropertyValue("UserSub") + "\"");
                    sb.AppendLine("Do " + action.GetPropertyValue("ConfirmNo"));
                }
                // The wizard branch is added after all action branches. If an action's UserSub
                // equals the wizard's FinishSub, the action's case comes first.
                if (HasWizardWithConfirmNo())
                {
                    // This relies on GetWizardMainNode returning a node whenever
                    // HasWizardWithConfirmNo is true. The wizard branch is keyed on FinishSub
                    // rather than UserSub, matching the value the wizard uses as its confirmation
                    // id.
                    WizardMainNode wizardMainNode = GetWizardMainNode();
                    sb.AppendLine("Case &" + GetVariableName("ConfirmationSubId") + " = !\"" + wizardMainNode.GetPropertyValue("FinishSub") + "\"");
                    sb.AppendLine("Do " + wizardMainNode.GetPropertyValue("ConfirmNo"));
                }
                sb.AppendLine(@"EndCase");
            }

            // Clearing the id after dispatch stops a later confirmation from being routed by a
            // stale value. This line is outside the if block, so it is emitted even when no Do
            // Case block was.
            sb.AppendLine("&" + GetVariableName("ConfirmationSubId") + " = \"\"");
            // Hides the dialog control declared as ConditionalConfirmDialog. It is placed after
            // the dispatch, so the ConfirmNo subroutines run before the dialog is hidden in the
            // generated code.
            sb.AppendLine(GetControlName("ConditionalConfirmDialog") + ".Visible = False");
            return sb.ToString();
        }

        #region UI Methods

        /// <summary>
        /// RefreshPage (Type.Null, VisibilityType.Public)
        /// </summary>
        [BaseDesignerNodeMethodImplementer("RefreshPage")]
        static public  string GenerateRefreshPageSubroutine()
        {
            // The returned text is a single comment line written as the body of the subroutine
            // registered for the RefreshPage key ('U_RefreshPage'). The method is static and
            // ignores node state, so every form gets the same stub.
            return @"// This Method Will Be Invoked on Page PostBack";
        }

        /// <summary>
        /// StartPage (Type.Null, VisibilityType.Public)
        /// </summary>
        [BaseDesignerNodeMethodImplementer("StartPage")]
        static public string GenerateStartPageSubroutine()
        {
            // Same pattern as the RefreshPage stub; the attribute ties this text to the StartPage
            // key, whose generated name is 'U_StartPage'.
            return @"// This Method Will Be Invoked every Page Load";
        }

        /// <summary>
        /// OpenPage (Type.Null, VisibilityType.Public)
        /// </summary>
        [BaseDesignerNodeMethodImplementer("OpenPage")]
        static public string GenerateOpenPageSubroutine()
        {
            // Stub body for the OpenPage key ('U_OpenPage'). Only the comment wording differs from
            // the other two stubs; any actual page-load behavior comes from whatever code is
            // generated around it.
            return @"// This Method Will Be Invoked on Page Load only once";
        }

        #endregion
    }
}
