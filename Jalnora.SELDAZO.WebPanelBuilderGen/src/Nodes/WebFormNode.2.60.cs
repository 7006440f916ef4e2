/*
 * Produces the event-language source text for a web form node: the conditional-confirm Yes and No
 * events, three placeholder subroutines, and the Refresh event. The class attributes declare the
 * controls, variables and methods that the generated text refers to. Each method tagged with
 * BaseDesignerNodeMethodImplementer returns the body for the MethodDef of the same name, and some
 * return null when there is nothing to emit. GenerateRefreshEvent appends its fragments in a fixed
 * order, and that order differs depending on whether this node is the designer's main form.
 */
using System;
using System.Linq;
using System.Text;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Attributes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // These declarations supply the names that the generators look up through Name(...) and
    // VariableName(...). For example, TableConditionalConfirm is the table the confirm events
    // hide, and ConfirmationSubId selects which action a confirmation answers.
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.LayoutSection, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.LayoutSection, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.LayoutSection, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.LayoutSection, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmNo", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.LayoutSection, ControlVisibilityType_Enum.Visible, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.LayoutSection, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.LayoutSection, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.LayoutSection, ControlVisibilityType_Enum.Visible, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.LayoutSection, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
    public class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
        Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator
    {
        #region methods

        // Conditional Confirm code section
        [ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("ConfirmYes")]
        public string GenerateConfirmYesEvent()
        {
            // The Yes handler first hides the confirm table and then opens a Do Case block,
            // whether or not any case gets added.
            StringBuilder builder = new StringBuilder();
            // This flag records whether any conditional action matched, because a Do Case with no
            // branches is thrown away.
            bool hasConditionalConfirm = false;
            builder.AppendFormat("{0}.Visible = False", Name("TableConditionalConfirm"));
            builder.Append("\r\nDo Case");
            // The XPath selects every descendant Action whose Confirm attribute is "Conditional",
            // at any depth. Each match adds exactly one Case branch.
            foreach (ActionNode confirmYes in SelectElements(".//Action[@Confirm = \"Conditional\"]"))
            {
                // Each branch is keyed on the action's UserSub method name. If that name were
                // U_Save, the branch would read Case &ConfirmationSubId = !"U_Save".
                builder.AppendFormat("\r\n\tCase &{0} = !\"{1}\"", VariableName("ConfirmationSubId"), confirmYes.MethodName("UserSub"));
                // An action inside a grid calls its SetRowPosition routine instead of calling
                // UserSub directly. Either way, the Case key remains the UserSub name.
                if (confirmYes.IsInGrid)
                    builder.AppendFormat("\r\n\t\tDo {0}", confirmYes.MethodName("SetRowPosition"));
                else
                    builder.AppendFormat("\r\n\t\tDo {0}", confirmYes.MethodName("UserSub"));
                // Setting the flag inside the loop means one matching action is enough for the
                // block to be returned.
                hasConditionalConfirm = true;
            }
            // EndCase is appended before the check below, so the text returned is always a closed
            // Do Case block.
            builder.Append("\r\nEndCase");
            // If there are no conditional actions, the method returns null instead of a block that
            // contains only the header, the hide statement and EndCase.
            if (!hasConditionalConfirm)
                return null;
            return builder.ToString();
        }

        [ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("ConfirmNo")]
        public string GenerateConfirmNoEvent()
        {
            // The No handler resets ConfirmationSubId to an empty string and hides the confirm
            // table. It returns null when HasConditionalConfirm reports that no such action
            // exists.
            if (HasConditionalConfirm())
                return string.Format("&{0} = \"\"\r\n{1}.Visible = False", VariableName("ConfirmationSubId"), Name("TableConditionalConfirm"));
            else
                return null;
        }
        // end of Conditional Confirm code section

        // Refresh Page
        [ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("RefreshPage")]
        public static string GenerateRefreshPageSubroutine()
        {
            // The returned text becomes the default body of the RefreshPage subroutine. The method
            // is static, so its result never depends on node state.
            return "// This Method Will Be Invoked on Page PostBack";
        }

        // Start Page
        [ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("StartPage")]
        public static string GenerateStartPageSubroutine()
        {
            // This fixed text is the default body of the StartPage subroutine.
            return "// This Method Will Be Invoked every Page Load";
        }

        // OpenPage
        [ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("OpenPage")]
        public static string GenerateOpenPageSubroutine()
        {
            // This fixed text is the default body of the OpenPage subroutine.
            return "// This Method Will Be Invoked on Page Load only once";
        }

        // The Refresh event takes one of two paths. The main form gets full initialization, while
        // any other form only refreshes its grids and shared state. Both paths end by calling the
        // RefreshPage subroutine and then appending the dynamic layout code.
        [ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            // The root node is cast with 'as', so if the root is not a WebFormNode, IsMainForm
            // receives null.
            bool isMainForm = IsMainForm(Designer.GetRootNode() as WebFormNode);
            StringBuilder builder = new StringBuilder();
            // Refresh code gathered from the layout comes first on both paths.
            AppendEventCodeFromLayout(builder, "Refresh");

            if (isMainForm)
            {
                // Security code is emitted before any data loading or calls into user code.
                AppendMainObjectSecurityCode(builder);

                // Wizard data is loaded only when a wizard main node exists, and this happens
                // before the StartPage call so that the subroutine can use it.
                if (GetWizardMainNode() != null)
                {
                    AppendWizardSDTLoad(builder);
                }

                // The call target is read from the StartPage property, not hard-coded. This lets
                // the name declared in MethodDef be overridden.
                builder.AppendFormat("\r\nDo {0}", PropertyValueAsString("StartPage"));

                // Conditional-confirm initialization comes after StartPage and before grids,
                // attributes and variables are initialized.
                InitializeConditionalConfirm(builder);

                //Initialize Grids variables
                CodeGridsInitialization(builder);

                // Initialize multiple selection attributes
                AppendMultipleSelectionInitializationCode(builder);

                CodeAttributesInitialization(builder);

                // variables initialization
                CodeVariablesInitialization(builder);

                // Initialize standalone actions 
                CodeInitializeStandAloneActionsRefresh(builder);

                // Each grid gets its multiple-selection, runtime-selection and SDT update code,
                // followed by a blank line. These steps run whether or not the grid has first-load
                // code.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    CodeUpdateMultipleSelectionVariables(builder, grid);
                    CodeUpdateRunTimeSelection(builder, grid);
                    CodeUpdateSDTRoutines(builder, grid);
                    builder.AppendLine();

                    // A grid with no first-load code skips the wrapper entirely.
                    if (!grid.HasFirstLoadCode)
                        continue;

                    StringBuilder gridBuilder = new StringBuilder();
                    grid.AppendFirstLoadCode(gridBuilder);
                    // The grid may still produce empty text, and the check here avoids emitting an
                    // empty If block.
                    if (string.IsNullOrEmpty(gridBuilder.ToString()))
                        continue;

                    // First-load code is guarded so that it runs only when the request method is
                    // GET. For example, a grid's initial load runs on the first page request and
                    // not on postbacks.
                    builder.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
                    builder.Append(gridBuilder);
                    builder.AppendLine("EndIf");
                }

                // On the main form, combo actions, the security check and attribute SDT updates
                // come after the grid loop. Security is checked before the attribute SDT updates
                // here.
                CodeInitializeComboActions(builder);
                CodeCheckAllSecurity(builder);
                CodeUpdateAttributesSDTRoutines(builder);
                // RefreshPage is called after all generated initialization, so user code sees the
                // state that has already been prepared.
                builder.AppendFormat("\r\nDo {0}", PropertyValueAsString("RefreshPage"));
            }
            else
            {
                // On a non-main form, each grid emits its own refresh code and paging updates
                // ahead of the same per-grid selection and SDT steps used on the main form.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    grid.AppendRefreshCode(builder);
                    CodeUpdatePagingControls(builder, grid);
                    CodeUpdateMultipleSelectionVariables(builder, grid);
                    CodeUpdateRunTimeSelection(builder, grid);
                    CodeUpdateSDTRoutines(builder, grid);
                }

                // Only this path updates the conditional-confirm variables. The main form instead
                // initializes them through InitializeConditionalConfirm.
                CodeUpdateConditionalConfirmVariables(builder);
                CodeInitializeComboActions(builder);
                // On this path the order is reversed: attribute SDT updates come before the
                // security check.
                CodeUpdateAttributesSDTRoutines(builder);
                CodeCheckAllSecurity(builder);
                builder.AppendFormat("\r\nDo {0}", PropertyValueAsString("RefreshPage"));
            }

            // Dynamic layout code is appended after both paths, so it follows the RefreshPage
            // call.
            AppendDynamicLayoutStandardCode(builder, "Refresh");
            return builder.ToString();
        }
        #endregion
    }
}
