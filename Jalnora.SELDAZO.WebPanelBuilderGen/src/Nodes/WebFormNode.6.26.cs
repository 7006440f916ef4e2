/*
 * Generates source text for the web form's conditional confirmation and page-lifecycle hooks,
 * returned as strings or appended to a caller's StringBuilder. Actions marked Confirm =
 * "Conditional" are found by searching the node's descendants. ConfirmYes writes a Do Case that
 * compares the &ConfirmationSubId variable with each action's UserSub and runs the matching
 * subroutine. ConfirmNo runs an action's ConfirmNo subroutine only when that action opts in, then
 * clears the sub id and hides the confirmation table. The three page subroutines return fixed
 * comment text, and InitializeConditionalConfirm emits the start-up values for the confirmation
 * state.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;

using Jalnora.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.UI.Framework.Services;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.PropertyDescriptors;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Parsers;
using LanviRa.Utils;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common.BatchProcess;
using Jalnora.SELDAZO.Common.UIControls.Grid;
using SELDAZO.Packages.Editors.UI.WebPanel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each attribute pairs a logical name with a visibility and the name written into the
    // generated code. Several logical names are read below as members, such as ConfirmationSubId,
    // ConfirmationRequired and TableConditionalConfirm, and the ConfirmYes, ConfirmNo,
    // RefreshPage, StartPage and OpenPage method definitions match the names in the
    // BaseDesignerNodeMethodImplementer attributes further down.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDefAttribute("Message", VariableVisibilityType_Enum.GeneratedOnly, "Message", false)]
    [VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.GeneratedOnly, "TrnContext", false)]
    [VariableDefAttribute("Window", VariableVisibilityType_Enum.GeneratedOnly, "Window", false)]
    [VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Local, "MultiRowCurrentIndex")]
    [VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Local, "InCollection")]
    [VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.GeneratedOnly, "TrnContextAtt", false)]
    [VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.GeneratedOnly, "ServerDateVariable")]
    [VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.GeneratedOnly, "ServerNowVariable")]
    [VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.GeneratedOnly, "GridStateFilterValue")]
    [VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.GeneratedOnly, "GridStateKey")]
    [VariableDefAttribute("GridState", VariableVisibilityType_Enum.Local, "GridState")]
    [VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Local, "ActivityListItem")]
    [VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Local, "ActivityList")]
    [VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.GeneratedOnly, "ConfirmationRequired")]
    [VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.GeneratedOnly, "ConfirmMessage")]
    [VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Local, "ConfirmationSubId")]
    [VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.GeneratedOnly, "LineSeparatorControlsListItem")]
    [VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.GeneratedOnly, "HttpRequest", false)]
    [VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Local, "LineSeparatorControlsList")]
    [VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Local, "ControlsList")]
    [VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.GeneratedOnly, "ControlsListItem")]
    [VariableDefAttribute("WizardData", VariableVisibilityType_Enum.GeneratedOnly, "WizardData")]
    [VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.GeneratedOnly, "ColumnTitle")]
    [VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.GeneratedOnly, "GridColumnSelectedByDefault")]
    [VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.GeneratedOnly, "AttributeName")]
    [VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.GeneratedOnly, "GridColumns")]
    [VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.GeneratedOnly, "CurrentColumn")]
    [VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.GeneratedOnly, "GridColumn")]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.LayoutItemMethods, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.LayoutItemMethods, "Refresh", false)]
    [VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.GeneratedOnly, "MultipleFilterItem_{InternalName}")]
    [VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.GeneratedOnly, "SELDAZOFilterValuesSDT_{InternalName}")]
    [VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.GeneratedOnly, "SELDAZOFilterValuesSDTItem_{InternalName}")]
    [VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.GeneratedOnly, "FoundColumn")]
    [VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.GeneratedOnly, "WizardStepCompleted")]
    [VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.GeneratedOnly, "SavedGridView")]
    [VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.GeneratedOnly, "WizardItemIndex")]
    [VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.GeneratedOnly, "WizardMainSDT")]
    [VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.GeneratedOnly, "WizardItemInCollection")]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'ConfirmNo'")]
    [MethodDef("OpenPage", MethodType_Enum.Parameters, MethodVisibilityType_Enum.Parameters, "'U_OpenPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Parameters, MethodVisibilityType_Enum.Parameters, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Parameters, MethodVisibilityType_Enum.Parameters, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'ConfirmYes'")]
    [ControlDefAttribute("ButtonConfirmYes", ControlType_Enum.Variable, ControlVisibilityType_Enum.Variable, "I_ButtonConfirmYes")]
    [ControlDefAttribute("ButtonConfirmNo", ControlType_Enum.Variable, ControlVisibilityType_Enum.Variable, "I_ButtonConfirmNo")]
    [ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.Variable, "LineSeparatorUserControl")]
    [ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.Variable, "ContextHelpUserControl")]
    [ControlDefAttribute("Section_CondConf_Dialog", ControlType_Enum.Variable, ControlVisibilityType_Enum.Variable, "Section_CondConf_Dialog")]
    [ControlDefAttribute("Section_CondConf_DialogInner", ControlType_Enum.Variable, ControlVisibilityType_Enum.Variable, "Section_CondConf_Dialog_Inner")]
    [ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Variable, ControlVisibilityType_Enum.Variable, "Table_LineSeparator_ContextHelp_Container")]
    [ControlDefAttribute("Confirm_Hidden_ActionsTable", ControlType_Enum.Variable, ControlVisibilityType_Enum.Variable, "Confirm_Hidden_ActionsTable")]
    [ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.Variable, ControlVisibilityType_Enum.Variable, "TableConditionalConfirm")]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.LayoutItemMethods, "PopOver_UC.ActivateComponent")]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.LayoutItemMethods, "PopOver_UC.ClearComponent")]
    [ControlDefAttribute("PopOverUserControlName", ControlType_Enum.Variable, ControlVisibilityType_Enum.Variable, "PopOver_UC")]
    [ControlDefAttribute("PopOverWebComponent", ControlType_Enum.Variable, ControlVisibilityType_Enum.Variable, "PopOver_WC")]
    [ControlDefAttribute("PopOverSection", ControlType_Enum.Variable, ControlVisibilityType_Enum.Variable, "PopOver_Section")]
    [VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.GeneratedOnly, "PopOverControls")]
    [VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.GeneratedOnly, "PopOverControlsItem")]
    [VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.GeneratedOnly, "PopOverSelectedUrl")]
    //--------------------------
    //---ACTIVITY LOGS
    //---------------------------
    [VariableDefAttribute("ActivityLogProperties")]
    [VariableDefAttribute("ActivityLogProperty")]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "GlobalEvents.SELDAZO_WizardConfirm")]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Parameters, MethodVisibilityType_Enum.Parameters, "'U_WizardConfirm'")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator,
        IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
        INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region CONDITIONAL CONFIRM
        // Builds the ConfirmYes event body. It hides the confirmation table, then writes one Case
        // per conditional action. Example: with actions whose UserSub is "Delete" and "Approve",
        // where "Approve" has SetRowPosition "SetRowApprove", the output holds Case &<subid> =
        // !"Delete" followed by Do Delete, and Case &<subid> = !"Approve" followed by Do
        // SetRowApprove, then EndCase.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ConfirmYes")]
        public string GenerateConfirmYesEvent()
        {
            StringBuilder sb = new StringBuilder();
            // Set to true as soon as any action writes a Case, and used only to decide whether to
            // close the block and return it.
            bool generateGxExitLevel = false;
            // The hide statement is written first, so it runs before any action subroutine.
            sb.AppendFormat(("{0}.Visible = False"), this.TableConditionalConfirm);
            sb.Append("\r\nDo Case");
            // The leading ".//" searches all descendants, not only direct children, and the
            // foreach casts every match to ActionNode.
            foreach (ActionNode actionNode in this.SelectElements(".//Action[@Confirm = \"Conditional\"]"))
            {
                // The sub id variable is compared with the action's UserSub literal, which is
                // written with a leading ! as shown.
                sb.AppendFormat("\r\n\tCase &{0} = !\"{1}\"", this.ConfirmationSubId, actionNode.UserSub);
                // SetRowPosition takes precedence over UserSub as the called routine. Only null is
                // tested, so an empty SetRowPosition still replaces UserSub.
                if (actionNode.SetRowPosition != null)
                {
                    sb.AppendFormat("\r\n\t\tDo {0}", actionNode.SetRowPosition);
                }
                else
                {
                    sb.Append("\r\n\t\tDo " + actionNode.UserSub);
                }
                generateGxExitLevel = true;
            }
            // With no conditional actions the builder holds an open Do Case with no Case lines, so
            // EndCase is added only when at least one Case was written.
            if (generateGxExitLevel)
            {
                sb.Append("\r\nEndCase");
                return sb.ToString();
            }
            // Null rather than an empty string is returned when no conditional action exists.
            return null;
        }

        // Builds the ConfirmNo event body, or returns null when HasConditionalConfirm reports
        // false. Unlike ConfirmYes, it uses AppendLine, so every statement ends with
        // Environment.NewLine and the result ends with a line break.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ConfirmNo")]
        public string GenerateConfirmNoEvent()
        {
            if (!HasConditionalConfirm())
                return null;
            StringBuilder sb = new StringBuilder();            
            // The search is narrowed to conditional actions whose GenerateConfirmNoSubroutine
            // attribute equals the exact string "True". Other conditional actions get no Case
            // here.
            IBaseCollection<BaseDesignerNode> col = this.SelectElements(".//Action[@Confirm = \"Conditional\" and @GenerateConfirmNoSubroutine = \"True\"]");
            // With no opted-in actions, the Do Case block is left out entirely and only the two
            // reset lines below are emitted.
            if (col.Any())
            {
                sb.AppendLine("Do Case");
                foreach (ActionNode actionNode in col)
                {
                    sb.AppendLine("Case" + " &" + this.ConfirmationSubId  + " = !" + "\"" + actionNode.UserSub + "\"");
                    // Calls the action's ConfirmNo member as the subroutine name, not its UserSub.
                    sb.AppendLine("Do " +actionNode.ConfirmNo);
                }
                sb.AppendLine("EndCase");
            }
            // Written on every path after the check, even when no Case was emitted. Clearing the
            // sub id to an empty string means a later ConfirmYes Case cannot match the earlier
            // action, unless some action's UserSub is itself empty.
            sb.AppendLine("&" + this.ConfirmationSubId  + " = \"\"");
            // The table is hidden last, after any ConfirmNo subroutine has run.
            sb.AppendLine(this.TableConditionalConfirm + ".Visible = False");
            return sb.ToString();
        }

        // Returns the fixed body for the RefreshPage subroutine, a single generated comment line.
        // It is static and reads no node state, so the text is the same for every form. The
        // StartPage and OpenPage generators below follow the same pattern.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("RefreshPage")]
        public static string GenerateRefreshPageSubroutine()
        {
            return "// This Method Will Be Invoked on Page PostBack";
        }

        // Produces the generated comment text for the StartPage subroutine, the same for every
        // form.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("StartPage")]
        public static string GenerateStartPageSubroutine()
        {
            return "// This Method Will Be Invoked every Page Load";
        }

        // Produces the generated comment text for the OpenPage subroutine, the same for every
        // form.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("OpenPage")]
        public static string GenerateOpenPageSubroutine()
        {
            return "// This Method Will Be Invoked on Page Load only once";
        }

        // Appends the start-up values for the confirmation state to the caller's builder. Nothing
        // is appended when HasConditionalConfirm reports false.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void InitializeConditionalConfirm(StringBuilder sb)
        {
            if (HasConditionalConfirm())
            {
                // Each statement begins with "\r\n", so it is placed after whatever the builder
                // already holds and the builder does not end with a line break. The confirmation
                // flag starts as False.
                sb.AppendFormat("\r\n&{0} = False", this.ConfirmationRequired);
                // Only the LiveView generator also hides the sub id variable's control. Other
                // generators leave its visibility unchanged.
                if (this.WebFormGenerator == WebFormGenerators_Enum.LiveView)
                {
                    sb.AppendFormat("\r\n&{0}.Visible = False", this.ConfirmationSubId);
                }
            }
        }
        #endregion
    }
}
