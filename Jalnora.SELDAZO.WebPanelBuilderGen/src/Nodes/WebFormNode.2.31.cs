/*
 * Part of the WebFormNode partial class that turns a web form design node into generated code
 * text. The class attributes declare the variables, methods and controls the generated panel uses,
 * each by a key, a visibility and a generated name. The methods here are each tagged with the key
 * of a declared MethodDef and return source text for that method. The two confirmation generators
 * scan Action nodes beneath this node and emit a Do Case that dispatches on the ConfirmationSubId
 * variable. The three page subroutines return a single fixed comment line.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Resources;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Collections;

using Jalnora.SELDAZO.Common;
using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.GeneratorHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef pairs a key with a visibility and the name the variable gets in generated
    // code, plus a flag; a key and its generated name can differ, as SelectedByDefault maps to
    // GridColumnSelectedByDefault. Names holding {InternalName} are templates rather than literal
    // names, and the last two entries give only a key.
    [VariableDef("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]

    [MethodDef("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Backend, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Backend, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDef("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Backend, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PublicInWeb, "Start", false)]
    [MethodDef("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PublicInWeb, "Refresh", false)]

    [MethodDef("ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]

    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PublicInWeb, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PublicInWeb, "PopOver_UC.ClearComponent", true)]

    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Backend, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]

    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]

    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]

    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]

    [ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]

    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons),
        InternalNameVisible = false, CaptionProperties = "Title")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Builds the ConfirmYes event body. It hides the TableConditionalConfirm control, then
        // emits one Case per Action element anywhere beneath this node whose Confirm attribute is
        // Conditional. Each Case compares the ConfirmationSubId variable with that action's
        // UserSub, optionally runs the action's SetRowPosition, then runs the UserSub. With one
        // action whose UserSub is DoDelete and SetRowPosition is SetRow, the body is the hide
        // line, Do Case, a Case testing for DoDelete, Do SetRow, Do DoDelete, and EndCase. Returns
        // null when no action matched, so no body is produced at all.
        [BaseDesignerNodeMethodImplementer("ConfirmYes")]
        public string GenerateConfirmYesEvent()
        {
            // Set once any action matches; it alone decides whether the built text or null is
            // returned.
            Boolean conditionalConfirm = false;
            StringBuilder sb = new StringBuilder();
            // GetControlRef supplies the reference text for the control declared under the
            // TableConditionalConfirm key, so the generated name is taken from the ControlDef
            // rather than written here.
            sb.AppendFormat("{0}.Visible = False", GetControlRef("TableConditionalConfirm"));
            // Lines here start with an explicit CR LF instead of ending with one, so the text
            // begins with the hide statement and ends with EndCase without a trailing line break.
            sb.Append("\r\nDo Case");
            // The XPath .//Action matches descendants at any depth, not only direct children. The
            // foreach casts each match to ActionNode, so a match of any other node type throws
            // InvalidCastException.
            foreach (ActionNode act in this.SelectElements(".//Action[@Confirm = \"Conditional\"]"))
            {
                // The UserSub goes into the generated code as a quoted literal, so each Case fires
                // only when the stored sub id equals that action's sub name exactly.
                sb.AppendFormat("\r\n\tCase &{0} = !\"{1}\"", this.ConfirmationSubId, act.UserSub);
                // SetRowPosition is optional; an empty value emits no Do line, and a non-empty one
                // is emitted before the UserSub so it runs first.
                if (act.SetRowPosition.Length > 0)
                {
                    sb.AppendFormat("\r\n\t\tDo {0}", act.SetRowPosition);
                }
                sb.AppendFormat("\r\n\t\tDo {0}", act.UserSub);
                conditionalConfirm = true;
            }
            // EndCase is appended even when the loop ran zero times, but that text is discarded
            // below because the flag stays false.
            sb.Append("\r\nEndCase");
            if (conditionalConfirm)
            {
                return sb.ToString();
            }
            return null;
        }

        // Builds the ConfirmNo event body, and only when HasConditionalConfirm returns true;
        // otherwise null is returned. Unlike ConfirmYes, the generated text always resets
        // ConfirmationSubId and hides TableConditionalConfirm, even when no action asks for a
        // ConfirmNo subroutine.
        [BaseDesignerNodeMethodImplementer("ConfirmNo")]
        public string GenerateConfirmNoEvent()
        {
            // Declared outside the branch but only assigned and read inside it.
            Jalnora.Common.Collections.IBaseCollection<BaseDesignerNode> lsActions = null;

            if (this.HasConditionalConfirm())
            {
                StringBuilder sb = new StringBuilder();
                // Narrower than the ConfirmYes query: an action must also have
                // GenerateConfirmNoSubroutine equal to the exact string True, since the XPath
                // comparison is case-sensitive.
                lsActions = this.SelectElements(".//Action[@Confirm = \"Conditional\" and @GenerateConfirmNoSubroutine = \"True\"]");
                // The Do Case block is skipped when no action qualifies, so an empty Do Case never
                // appears in the output.
                if (lsActions.Any<BaseDesignerNode>())
                {
                    sb.AppendLine("Do Case");
                    foreach (ActionNode act in lsActions)
                    {
                        // AppendLine ends each line with Environment.NewLine rather than the
                        // explicit CR LF used in ConfirmYes, and the Case lines carry no tab
                        // indentation.
                        sb.AppendLine("Case &" + this.ConfirmationSubId + " = !\"" + act.UserSub + "\"");
                        // Runs the action's ConfirmNo subroutine, not its UserSub, so a rejected
                        // confirmation calls a different routine than an accepted one.
                        sb.AppendLine("Do " + act.ConfirmNo);
                    }
                    sb.AppendLine("EndCase");
                }
                // Emitted after the dispatch so the generated code clears the stored sub id once
                // the No branch has run; with no qualifying actions this reset and the hide line
                // are the whole body.
                sb.AppendLine("&" + this.ConfirmationSubId + " = \"\"");
                // Hides the confirmation table last, after any ConfirmNo routine has run.
                sb.AppendLine(GetControlRef("TableConditionalConfirm") + ".Visible = False");
                return sb.ToString();
            }
            else
            {
                return null;
            }                    
        }

        // Static because the body does not depend on the node; the returned text is a single
        // comment line that becomes the entire generated RefreshPage body.
        [BaseDesignerNodeMethodImplementer("RefreshPage")]
        public static String GenerateRefreshPageSubroutine()
        {
            // The returned text is generated code, so its wording appears in the generated method.
            return "// This Method Will Be Invoked on Page PostBack";
        }

        // Supplies the StartPage body as a single comment line, in the same way as RefreshPage.
        [BaseDesignerNodeMethodImplementer("StartPage")]
        public static String GenerateStartPageSubroutine()
        {
            return "// This Method Will Be Invoked every Page Load";
        }

        // Supplies the OpenPage body as a single comment line; the three page subroutines differ
        // only in this text.
        [BaseDesignerNodeMethodImplementer("OpenPage")]
        public static String GenerateOpenPageSubroutine()
        {
            return "// This Method Will Be Invoked on Page Load only once";
        }
    }
}
