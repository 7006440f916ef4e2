/*
 * Declares, through class attributes, the controls, variables, events and subroutines that the
 * WebForm node defines, and supplies generator text for some of those methods.
 * GenerateConfirmCancelEventContents searches this node's descendant Action elements and builds a
 * Do Case block. It sends a cancelled conditional confirmation to the matching action's ConfirmNo
 * subroutine, then hides the confirm dialog. The three static generators each return one fixed
 * line, and each has a BaseDesignerNodeMethodImplementer argument that matches the key of a
 * MethodDef entry. No state is kept between calls: the confirm text is rebuilt from the current
 * node tree each time.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    
    // Each ControlDef, VariableDef and MethodDef starts with a key and, where given, a visibility
    // and a generated name, which may differ from the key: StepCompleted becomes
    // WizardStepCompleted and ContextualHelpControlsList becomes ControlsList. Get is called with
    // the key ("ConditionalConfirmDialog"), not the generated name (K2BT_ConfirmDialog). Three
    // variable names contain an {InternalName} placeholder, and the others are fixed text. The
    // four Subroutine entries (OpenPage, RefreshPage, StartPage, UserWizardConfirm) have quoted
    // generated names such as 'U_OpenPage'.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.PrivateNoCleanUp, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.PrivateNoCleanUp, "ColumnTitle", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PrivateNoCleanUp, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PrivateNoCleanUp, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PrivateNoCleanUp, "ControlsListItem", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.PrivateNoCleanUp, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.PrivateNoCleanUp, "FoundColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.PrivateNoCleanUp, "GridColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.PrivateNoCleanUp, "GridColumns", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.PrivateNoCleanUp, "GridConfiguration", true)]
    [VariableDef("Guid")]
    [VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PrivateNoCleanUp, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.PrivateNoCleanUp, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.PrivateNoCleanUp, "HttpRequest", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.PrivateNoCleanUp, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.PrivateNoCleanUp, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PrivateNoCleanUp, "LineSeparatorControlsListItem", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.PrivateNoCleanUp, "Message", false)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.PrivateNoCleanUp, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.PrivateNoCleanUp, "ModalEventReturnValues", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.PrivateNoCleanUp, "ModalWindowOrigin", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PrivateNoCleanUp, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
    [VariableDef("OutFile")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PrivateNoCleanUp, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PrivateNoCleanUp, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.PrivateNoCleanUp, "PopOverSelectedUrl", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.PrivateNoCleanUp, "SavedGridView", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PrivateNoCleanUp, "GridColumnSelectedByDefault", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PrivateNoCleanUp, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PrivateNoCleanUp, "ServerNowVariable", true)]
    [VariableDef("Session")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.PrivateNoCleanUp, "WizardStepCompleted", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.PrivateNoCleanUp, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PrivateNoCleanUp, "TrnContextAtt", false)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.PrivateNoCleanUp, "WizardData", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PrivateNoCleanUp, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PrivateNoCleanUp, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PrivateNoCleanUp, "WizardMainSDT", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.PrivateNoCleanUp, "Window", false)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_OpenPage'", false)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_RefreshPage'", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_StartPage'", false)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_WizardConfirm'", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Builds the body of the cancel handler for conditional confirmations. It returns null
        // when HasConditionalConfirm is false, so a caller receives either null or text that ends
        // with the dialog-hiding line. NoInlining stops the JIT from inlining this method; the
        // other methods here carry it too.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateConfirmCancelEventContents()
        {
            if (HasConditionalConfirm())
            {
                var sb = new StringBuilder();
                // The ".//" path searches every descendant of this node, not only its direct
                // children. Both attributes must hold as exact strings, so an action with Confirm
                // "Conditional" but GenerateConfirmNoSubroutine "False" or missing is left out.
                IEnumerable<BaseDesignerNode> actions = SelectElements(@".//Action[@Confirm = ""Conditional"" and @GenerateConfirmNoSubroutine = ""True""]");
                // With at least one matching action, a Do Case block with one Case per action is
                // built. With none, the else branch writes only the reset line and no Do Case.
                if (actions.Any())
                {
                    sb.AppendLine("Do Case");
                    using (IEnumerator<BaseDesignerNode> enumerator = actions.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            // The cast assumes every node the Action selector matches is an
                            // ActionNode; a node of any other type would throw
                            // InvalidCastException here.
                            var action = (ActionNode)enumerator.Current;
                            // Cases appear in the order SelectElements returns the actions.
                            // Example: an action with UserSub Save and ConfirmNo 'U_SaveNo', where
                            // ConfirmationSubId gives ConfirmationSubId, produces Case
                            // &ConfirmationSubId = !"Save" followed by Do 'U_SaveNo'. Two actions
                            // with the same UserSub would produce two Case lines with the same
                            // test.
                            sb.AppendLine(string.Format("Case &{0} = !\"{1}\"", this.ConfirmationSubId, action.UserSub));
                            sb.AppendLine(string.Format("Do {0}", action.ConfirmNo));
                        }
                    }
                    // Actions without a cancel subroutine match no branch, so their pending sub id
                    // is cleared here.
                    sb.AppendLine("Otherwise");
                    sb.AppendLine(string.Format("&{0} = \"\"", this.ConfirmationSubId));
                    sb.AppendLine("EndCase");
                }
                else
                {
                    // No action has a cancel subroutine, so the pending id is always reset to an
                    // empty string, with no case test.
                    sb.AppendLine(string.Format("&{0} = \"\"", this.ConfirmationSubId));
                }
                // Appended after both branches, so the dialog is hidden whether a case ran, the
                // Otherwise ran, or no Do Case was built. The control name comes from Get with the
                // ControlDef key.
                sb.AppendLine(this.Get("ConditionalConfirmDialog") + ".Visible = False");
                return sb.ToString();
            }
            else
            {
                return null;
            }
        }

        // Static and independent of node state, so every form gets the same body text. The
        // attribute argument RefreshPage matches the MethodDef of that key, whose generated name
        // is 'U_RefreshPage' and whose type is Subroutine.
        [MethodImpl(MethodImplOptions.NoInlining), BaseDesignerNodeMethodImplementer("RefreshPage")]
        public static string GenerateRefreshPageSubroutine()
        {
            // Returns this one fixed line as the whole body, with no trailing newline, unlike the
            // AppendLine output of the confirm-cancel generator.
            return "// This Method Will Be Invoked on Page PostBack";
        }

        // Same shape as the RefreshPage generator. The argument StartPage matches the MethodDef
        // whose generated name is 'U_StartPage', and the returned line is fixed, so it ignores the
        // node's contents.
        [MethodImpl(MethodImplOptions.NoInlining), BaseDesignerNodeMethodImplementer("StartPage")]
        public static string GenerateStartPageSubroutine()
        {
            return "// This Method Will Be Invoked every Page Load";
        }

        // Same shape again. The argument OpenPage matches the MethodDef whose generated name is
        // 'U_OpenPage', and the single returned line, with no trailing newline, is the entire
        // generated body.
        [MethodImpl(MethodImplOptions.NoInlining), BaseDesignerNodeMethodImplementer("OpenPage")]
        public static string GenerateOpenPageSubroutine()
        {
            return "// This Method Will Be Invoked on Page Load only once";
        }
    }
}
