/*
 * Builds the event and subroutine source text that a web form root node contributes to the object
 * it generates. The attribute block registers, by logical name, the methods, controls and
 * variables that the generator methods below refer to through helpers such as GetVariableName,
 * GetEventName and GetPropertyValue. The ConfirmYes and ConfirmNo generators emit handling for
 * actions whose confirmation is conditional, and return null when there is nothing to emit. The
 * three page subroutines get a single comment line as their body. GenerateRefreshEvent builds the
 * Refresh event in one of two layouts, chosen by whether start code runs inside Refresh for the
 * root node.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Attributes;
using Artech.Core;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Enums;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.BL.Preview;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.BL.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.BL.Preview;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using System.Security.Cryptography;
using System.Xml.XPath;
#pragma warning disable CS0162 // Unreachable code detected
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each MethodDef and ControlDef attribute pairs a logical name with a kind, a visibility and,
    // as its fourth argument, the identifier string for that member. The logical names are the
    // ones the methods below pass to GetEventName and GetPropertyValue, for example "StartPage",
    // "RefreshPage" and "TableConditionalConfirm". Some VariableDef entries further down carry an
    // {InternalName} placeholder inside their identifier string.
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("StartPage", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.User, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("RefreshPage", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.User, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("OpenPage", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.User, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("Start", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private, "Start", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("Refresh", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private, "Refresh", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("UserWizardConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.User, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("PopOverActivateComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private,
                      "PopOver_UC.ActivateComponent", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("GlobalWizardConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Global,
                      "GlobalEvents.K2B_WizardConfirm", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("ConfirmNo", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Global, "'ConfirmNo'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("ConfirmYes", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Global, "'ConfirmYes'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Section_CondConf_Dialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Div, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TableConditionalConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Confirm_Hidden_ActionsTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ButtonConfirmNo", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ButtonConfirmYes", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Section_CondConf_DialogInner", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Div, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Div, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Web, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("PopOverClearComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private,
                      "PopOver_UC.ClearComponent", true)]


    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "Message", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "TrnContext", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "Window", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Global, "MultiRowCurrentIndex", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Global, "InCollection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "GridStateFilterValue", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "ServerDateVariable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Global, "GridState", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "TrnContextAtt", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "GridStateKey", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "HttpRequest", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "ConfirmationRequired", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Global, "ConfirmationSubId", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Global, "ActivityListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Global, "ActivityList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Global, "LineSeparatorControlsList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "LineSeparatorControlsListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "ControlsListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "ConfirmMessage", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Global, "ControlsList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "CurrentColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "AttributeName", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "GridColumns", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "PopOverSelectedUrl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "FoundColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "ColumnTitle", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("K2BFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "MultipleFilterItem_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("K2BFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "K2BFilterValuesSDT_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "GridColumnSelectedByDefault", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "GridColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "ServerNowVariable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "WizardItemInCollection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "WizardMainSDT", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "WizardData", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "WizardStepCompleted", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "PopOverControls", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "PopOverControlsItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityLogProperty")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.UserVariable, "WizardItemIndex", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityLogProperties")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
    {
        #region Generate Implementation

        /// <summary>
        /// Maps to the logical method "ConfirmYes" registered above, and supplies the text of that
        /// event.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ConfirmYes")]
        public string GenerateConfirmYesEvent()
        {
            // Nothing is generated unless the form has a conditional confirm, so the method
            // returns null in that case.
            if (HasConditionalConfirm())
            {
                // The builder and the flag are only needed inside the conditional-confirm branch.
                StringBuilder sb = null;
                // Despite its name, this flag records whether at least one matching action was
                // found, not whether the current one is the first.
                bool first = false;
                sb = new StringBuilder();
                // AppendLine adds a trailing line break after "Do Case", and each Case below
                // starts with its own "\r\n", so a blank line separates them in the output.
                sb.AppendLine("\r\nDo Case");

                // Only actions whose Confirm attribute equals "Conditional" get a branch, and the
                // XPath matches them anywhere below this node. Each branch compares the
                // ConfirmationSubId variable with the action's UserSub value. For example, an
                // action whose UserSub is DoDelete, with the variable named ConfirmationSubId,
                // yields Case &ConfirmationSubId = !"DoDelete" followed by Do DoDelete.
                foreach (var action in SelectElements(".//Action[@Confirm = \"Conditional\"]"))
                {
                    sb.AppendFormat("\r\n\tCase &{0} = !\"{1}\"", GetVariableName("ConfirmationSubId"), action.Get("UserSub"));
                    // In preview mode the branch runs the subroutine held in the action's
                    // SetRowPosition value instead of UserSub. The Case test still uses UserSub in
                    // both modes.
                    if (IsPreview())
                    {
                        sb.AppendFormat("\r\n\t\tDo {0}", action.Get("SetRowPosition"));
                    }
                    else
                        sb.AppendFormat("\r\n\t\tDo {0}", action.Get("UserSub"));
                    // Marks that the Do Case block has at least one branch, so the text is worth
                    // returning.
                    if (!first) first = true;
                }
                // After the selected subroutine runs, the confirmation table is hidden again. That
                // line is appended after EndCase, so it runs whichever branch matched, or none.
                sb.AppendLine("\r\nEndCase");
                sb.AppendFormat("{0}.Visible = False", GetPropertyValue("TableConditionalConfirm"));
                // When HasConditionalConfirm is true but no Action element matches the XPath, the
                // built text holds an empty Do Case. It is thrown away and null is returned
                // instead.
                if (first)
                    return sb.ToString();
            }
            return null;
        }

        /// <summary>
        /// Supplies the "ConfirmNo" event, which cancels a pending conditional confirmation.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ConfirmNo")]
        public string GenerateConfirmNoEvent()
        {
            // Like ConfirmYes, the event exists only when the form has a conditional confirm, and
            // null is returned otherwise.
            if (HasConditionalConfirm())
            {

                // Clearing the ConfirmationSubId variable means no pending sub-id is left for
                // ConfirmYes to match. The confirmation table is then hidden. If the variable
                // resolves to ConfirmationSubId and the control to TableConditionalConfirm, the
                // result is &ConfirmationSubId = "" and, on the next line,
                // TableConditionalConfirm.Visible = False.
                return string.Format("&{0} = \"\"\r\n{1}.Visible = False", GetVariableName("ConfirmationSubId"), GetPropertyValue("TableConditionalConfirm"));
            }
            return null;
        }

        /// <summary>
        /// These three placeholders are static because their text does not depend on the node.
        /// Refresh calls the RefreshPage subroutine at the end of both of its branches.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("RefreshPage")]
        public static string GenerateRefreshPageSubroutine()
        {
            // The returned line becomes the whole body of the generated subroutine.
            return "// This Method Will Be Invoked on Page PostBack";
        }

        /// <summary>
        /// Refresh calls this subroutine only when start code runs inside Refresh, and then before
        /// any of the generated initialization.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("StartPage")]
        public static string GenerateStartPageSubroutine()
        {
            return "// This Method Will Be Invoked every Page Load";
        }

        /// <summary>
        /// No code in this file emits a call to OpenPage.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("OpenPage")]
        public static string GenerateOpenPageSubroutine()
        {
            return "// This Method Will Be Invoked on Page Load only once";
        }

        /// <summary>
        /// Builds the Refresh event text in a fixed order, and the order matters because the
        /// generated statements run top to bottom. Layout Refresh code comes first and
        /// dynamic-layout code comes last, in both branches.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            // The mode is decided from the instance's root node, cast to WebFormNode, not from
            // this node directly.
            bool startInRefresh = IsStartCodeInRefresh(Instance.RootNode as WebFormNode);

            StringBuilder sb = new StringBuilder();

            // Refresh code taken from the layout is placed ahead of everything generated here.
            AppendEventCodeFromLayout(sb, "Refresh");

            // In this mode the initialization normally associated with start runs inside Refresh.
            // It is bracketed by the object-security start and end code appended at 182 and 236.
            if (startInRefresh)
            {
                AppendStartObjectSecurityCode(sb);

                // The wizard SDT is loaded only when a wizard main node exists, and it is loaded
                // before StartPage so the user subroutine can see the loaded data.
                if (GetWizardMainNode() != null)
                {
                    AppendWizardSDTLoad(sb);
                }

                // The user StartPage subroutine runs before the conditional-confirm, grid,
                // attribute and variable initialization that follows.
                sb.AppendFormat("\r\nDo {0}", GetEventName("StartPage"));

                InitializeConditionalConfirm(sb);

                // Grid, multiple-selection, attribute and variable initialization are emitted in
                // this order, followed by initialization for stand-alone actions.
                CodeGridsInitialization(sb);

                AppendMultipleSelectionInitializationCode(sb);

                CodeAttributesInitialization(sb);

                CodeVariablesInitialization(sb);

                CodeInitializeStandAloneActionsRefresh(sb);

                // Each grid gets its multiple-selection, run-time selection and SDT update code,
                // then a blank line to separate it from the next grid. Unlike the other branch,
                // grid.AppendRefreshCode and paging updates are not emitted here.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    CodeUpdateMultipleSelectionVariables(sb, grid);

                    CodeUpdateRunTimeSelection(sb, grid);

                    CodeUpdateSDTRoutines(sb, grid);

                    sb.AppendLine();

                    // Code that must run only on GET requests is written to a separate builder
                    // first. The If &HttpRequest.Method = HttpMethod.Get … EndIf wrapper is
                    // emitted only when that builder is non-empty, so a grid that needs request
                    // code but produces none leaves no empty If block behind.
                    if (grid.RequiresGetRequestCode())
                    {
                        StringBuilder getRequestCode = new StringBuilder();
                        grid.AppendGetRequestCode(getRequestCode);
                        if (!string.IsNullOrEmpty(getRequestCode.ToString()))
                        {
                            sb.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
                            sb.Append(getRequestCode);
                            sb.AppendLine("EndIf");
                        }
                    }
                }

                // Combo actions are initialized after all grids, then security checks run, and
                // then attribute SDT routines are updated.
                CodeInitializeComboActions(sb);

                CodeCheckAllSecurity(sb);

                CodeUpdateAttributesSDTRoutines(sb);

                // The user RefreshPage subroutine runs after all generated refresh work, just
                // before the object-security end code.
                sb.AppendFormat("\r\nDo {0}", GetEventName("RefreshPage"));

                sb.AppendLine();

                // Closes the security block opened at 182, so everything appended in between falls
                // inside it.
                AppendEndObjectSecurityCode(sb);
            }
            else
            {
                // In the plain Refresh mode each grid appends its own refresh code first, followed
                // by paging-control, multiple-selection, run-time selection and SDT updates.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    grid.AppendRefreshCode(sb);

                    CodeUpdatePagingControls(sb, grid);

                    CodeUpdateMultipleSelectionVariables(sb, grid);

                    CodeUpdateRunTimeSelection(sb, grid);

                    CodeUpdateSDTRoutines(sb, grid);
                }

                // Conditional-confirm variables are only updated here; their initialization is
                // emitted only in the start-in-refresh branch.
                CodeUpdateConditionalConfirmVariables(sb);

                CodeInitializeComboActions(sb);

                // In this branch attribute SDT routines are emitted before CodeCheckAllSecurity,
                // the reverse of their order in the start-in-refresh branch.
                CodeUpdateAttributesSDTRoutines(sb);

                CodeCheckAllSecurity(sb);

                // RefreshPage is called at the end here too, but without the object-security start
                // and end code around the event.
                sb.AppendFormat("\r\nDo {0}", GetEventName("RefreshPage"));
            }

            // Dynamic-layout Refresh code is appended after the RefreshPage call in both modes.
            AppendDynamicLayoutStandardCode(sb, "Refresh");

            // Unlike the confirm generators this never returns null, and the text always holds at
            // least the Do line for RefreshPage.
            return sb.ToString();
        }

        #endregion
    }
}
