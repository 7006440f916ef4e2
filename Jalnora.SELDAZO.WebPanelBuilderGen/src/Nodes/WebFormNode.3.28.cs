/*
 * Builds the source text of generated web-panel events for actions that need a conditional
 * confirmation, and supplies fixed placeholder bodies for the page subroutines.
 * InitializeConditionalConfirm appends reset statements to a builder the caller owns, while
 * GenerateConfirmYesEvent and GenerateConfirmNoEvent each return a whole event body or null. Both
 * event generators find their actions by an XPath query over the node tree for Action elements
 * whose Confirm attribute is "Conditional". The generated code then dispatches on the
 * ConfirmationSubId variable, comparing it against each action's UserSub value. The class
 * attributes declare the controls, methods and variables that this text refers to by name.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Collections;

using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Core.UI.Properties;
using Artech.Common.Helpers.Object;
using Artech.Architecture.Common.Helpers;
using Artech.Object.UI;
using Artech.Common.Structure.DataView;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Services;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Flows;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Eplg.Compiler;
using Artech.Architecture.Common;
using Jalnora.SELDAZO.Common.Help;
using Artech.Common.Util;
using Artech.Common;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common.Parts.UWP;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Normalizer;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.ProgressService;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
    // The generated statements below refer to TableConditionalConfirm, ConfirmationSubId and
    // ConfirmationRequired as plain string literals, so renaming any of their ControlDef or
    // VariableDef entries means changing those literals to match.
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Multiple, "I_ButtonConfirmYes")]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Multiple, "I_ButtonConfirmNo")]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Multiple, "LineSeparatorUserControl")]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Multiple, "ContextHelpUserControl")]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Multiple, "Section_CondConf_Dialog")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Multiple, "Table_LineSeparator_ContextHelp_Container")]
    [ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Multiple, "PopOver_Section")]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Multiple, "Section_CondConf_Dialog_Inner")]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Multiple, "Confirm_Hidden_ActionsTable")]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Multiple, "TableConditionalConfirm")]

    [MethodDef("RefreshPage", MethodType_Enum.Generated, MethodVisibilityType_Enum.Multiple, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Implemented, MethodVisibilityType_Enum.Single, "'ConfirmNo'")]
    [MethodDef("OpenPage", MethodType_Enum.Generated, MethodVisibilityType_Enum.Multiple, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Generated, MethodVisibilityType_Enum.Multiple, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Implemented, MethodVisibilityType_Enum.Single, "'ConfirmYes'")]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Implemented, MethodVisibilityType_Enum.Executable, "PopOver_UC.ActivateComponent")]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Implemented, MethodVisibilityType_Enum.Executable, "PopOver_UC.ClearComponent")]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Implemented, MethodVisibilityType_Enum.Single, "GlobalEvents.K2B_WizardConfirm")]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Generated, MethodVisibilityType_Enum.Multiple, "'U_WizardConfirm'")]

    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Multiple, "PopOver_UC")]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Multiple, "PopOver_WC")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Message", VariableVisibilityType_Enum.NotGenerated, "Message", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContext", VariableVisibilityType_Enum.NotGenerated, "TrnContext", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Window", VariableVisibilityType_Enum.NotGenerated, "Window", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Multiple, "MultiRowCurrentIndex", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("InCollection", VariableVisibilityType_Enum.Multiple, "InCollection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContextAtt", VariableVisibilityType_Enum.NotGenerated, "TrnContextAtt", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerDateVariable", VariableVisibilityType_Enum.NotGenerated, "ServerDateVariable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerNowVariable", VariableVisibilityType_Enum.NotGenerated, "ServerNowVariable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.NotGenerated, "GridStateFilterValue", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateKey", VariableVisibilityType_Enum.NotGenerated, "GridStateKey", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridState", VariableVisibilityType_Enum.Multiple, "GridState", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityListItem", VariableVisibilityType_Enum.Multiple, "ActivityListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityList", VariableVisibilityType_Enum.Multiple, "ActivityList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NotGenerated, "ConfirmationRequired", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NotGenerated, "ConfirmMessage", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Multiple, "ConfirmationSubId", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.NotGenerated, "LineSeparatorControlsListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("HttpRequest", VariableVisibilityType_Enum.NotGenerated, "HttpRequest", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Multiple, "LineSeparatorControlsList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Multiple, "ControlsList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.NotGenerated, "ControlsListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", VariableVisibilityType_Enum.NotGenerated, "WizardData", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ColumnTitle", VariableVisibilityType_Enum.NotGenerated, "ColumnTitle", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedByDefault", VariableVisibilityType_Enum.NotGenerated, "GridColumnSelectedByDefault", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AttributeName", VariableVisibilityType_Enum.NotGenerated, "AttributeName", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns", VariableVisibilityType_Enum.NotGenerated, "GridColumns", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("CurrentColumn", VariableVisibilityType_Enum.NotGenerated, "CurrentColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn", VariableVisibilityType_Enum.NotGenerated, "GridColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.NotGenerated, "MultipleFilterItem_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.NotGenerated, "K2BFilterValuesSDT_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.NotGenerated, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FoundColumn", VariableVisibilityType_Enum.NotGenerated, "FoundColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepCompleted", VariableVisibilityType_Enum.NotGenerated, "WizardStepCompleted", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SavedGridView", VariableVisibilityType_Enum.NotGenerated, "SavedGridView", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemIndex", VariableVisibilityType_Enum.NotGenerated, "WizardItemIndex", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardMainSDT", VariableVisibilityType_Enum.NotGenerated, "WizardMainSDT", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.NotGenerated, "WizardItemInCollection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.NotGenerated, "PopOverControls", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.NotGenerated, "PopOverControlsItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.NotGenerated, "PopOverSelectedUrl", true)]

    [MethodDef("Start", MethodType_Enum.Implemented, MethodVisibilityType_Enum.Executable, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Implemented, MethodVisibilityType_Enum.Executable, "Refresh", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperties")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperty")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator,
        IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands,
        IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
        INodeGetDefaultValue, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm {

        #region Conditional Confirm

        /// <summary>
        /// Adds nothing unless HasConditionalConfirm is true. Each appended line starts with
        /// "\r\n", so the caller's builder is expected to already hold earlier statements. It
        /// always resets &amp;ConfirmationRequired to False, and it hides the ConfirmationSubId
        /// control as well when the generator kind calls for it.
        /// </summary>
        protected void InitializeConditionalConfirm(StringBuilder sb) {
            if (HasConditionalConfirm()) {
                sb.AppendFormat("\r\n&{0} = False", "ConfirmationRequired");
                // The visibility reset is skipped when WebFormGenerator still has the enum's
                // default value. Every other generator kind also gets the hide statement.
                if (WebFormGenerator != default(WebFormGenerators_Enum)) {
                    sb.AppendFormat("\r\n&{0}.Visible = False", "ConfirmationSubId");
                }
            }
        }


        /// <summary>
        /// This method is used to dynamically ADD the confirm yes event to the web panel.
        /// </summary>
        /// <returns></returns>
        [BaseDesignerNodeMethodImplementer("ConfirmYes")]
        public string GenerateConfirmYesEvent() {
            StringBuilder sb;
            bool hasConditionalConfirm;

            // Hook up the confirm for Yes
            sb = new StringBuilder();
            // The confirmation table is hidden before the dispatch, so the dialog closes whichever
            // case runs, including when no case matches.
            sb.AppendFormat("{0}.Visible = False", "TableConditionalConfirm");
            sb.Append("\r\nDo Case");

            // A flag is needed because the builder already holds the Visible and Do Case lines, so
            // its length cannot show whether any Case was added.
            hasConditionalConfirm = false;
            // Each action whose Confirm is "Conditional" adds one Case. For example, a UserSub
            // value of X produces the line "Case &ConfirmationSubId = !\"X\"", indented one tab.
            // The action's own subroutine call follows it, indented two tabs.
            foreach (ActionNode actionNode in SelectElements(@".//Action[@Confirm = ""Conditional""]")) {
                sb.AppendFormat("\r\n\tCase &{0} = !\"{1}\"", "ConfirmationSubId", actionNode["UserSub"]);
                // When the action has GenerateConfirm set, the case calls the subroutine named by
                // its SetRowPosition property rather than UserSub. This sends the confirmed action
                // through that subroutine instead of calling its user subroutine directly.
                if (actionNode.GenerateConfirm) sb.AppendFormat("\r\n\t\tDo {0}", actionNode["SetRowPosition"]);
                else sb.AppendFormat("\r\n\t\tDo {0}", actionNode["UserSub"]);
                hasConditionalConfirm = true;
            }
            // The Do Case block is always closed, even when it is empty, but an empty block is
            // thrown away below.
            sb.Append("\r\nEndCase");

            // The result depends only on whether the XPath query matched something, not on
            // HasConditionalConfirm. Zero matching actions gives null, which the caller takes as
            // "do not add this event".
            if (hasConditionalConfirm) {
                return sb.ToString();
            }

            // No Conditional Confirmation for Yes
            return null;
        }


        /// <summary>
        /// This method is used to dynamically ADD the confirm no event to the web panel.
        /// </summary>
        /// <returns></returns>
        [BaseDesignerNodeMethodImplementer("ConfirmNo")]
        public string GenerateConfirmNoEvent() {
            StringBuilder sb;
            // Unlike the Yes event, this gate uses HasConditionalConfirm. When it is true, a
            // non-null body is returned even if no action qualifies for a case below.
            if (!HasConditionalConfirm()) {
                // No Conditional Confirmation for No
                return null;
            }

            sb = new StringBuilder();
            // The filter is narrower than the Yes event's: an action must also have
            // GenerateConfirmNoSubroutine set to "True" to get a case here.
            Jalnora.Common.Collections.IBaseCollection<BaseDesignerNode> actionWithConfirm =
                SelectElements(@".//Action[@Confirm = ""Conditional"" and @GenerateConfirmNoSubroutine = ""True""]");
            // The Do Case block is written only when at least one action matches, so an empty Case
            // list is never emitted. Lines are ended with AppendLine here, instead of the "\r\n"
            // prefixes used by the Yes event.
            if (actionWithConfirm.Any()) {
                sb.AppendLine("Do Case");
                foreach (ActionNode actionNode in actionWithConfirm) {
                    sb.AppendLine("Case &" + "ConfirmationSubId" + " = !\"" + actionNode["UserSub"] + "\"");
                    // Each matching action calls the subroutine named by its ConfirmNo property,
                    // after comparing the dispatch variable against the same UserSub literal form
                    // that the Yes event uses.
                    sb.AppendLine("Do " + actionNode["ConfirmNo"]);
                }
                sb.AppendLine("EndCase");
            }
            // These two lines are always emitted, with or without cases. They clear the dispatch
            // key to an empty string and hide the confirmation table, so declining always closes
            // the dialog.
            sb.AppendLine("&" + "ConfirmationSubId" + " = \"\"");
            sb.AppendLine("TableConditionalConfirm" + ".Visible = False");
            return sb.ToString();
        }

        #endregion

        #region Method Implementation

        /// <summary>
        /// Each of these static implementers returns a body made of only a comment line. It uses no
        /// node state, so the generated subroutine exists as an empty hook whose comment says when
        /// it runs.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("RefreshPage")]
        public static string GenerateRefreshPageSubroutine() {
            return @"// This Method Will Be Invoked on Page PostBack";
        }

        /// <summary>
        /// Returns a fixed comment text as the StartPage body. The text says the subroutine runs on
        /// every page load.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("StartPage")]
        public static string GenerateStartPageSubroutine() {
            return @"// This Method Will Be Invoked every Page Load";
        }

        /// <summary>
        /// Returns a fixed comment text as the OpenPage body. The text says it runs only once per
        /// page load, unlike StartPage.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("OpenPage")]
        public static string GenerateOpenPageSubroutine() {
            return @"// This Method Will Be Invoked on Page Load only once";
        }

        #endregion
    }
}
