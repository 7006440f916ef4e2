/*
 * Builds the source text of the generated Start event for a web panel by appending statement lines
 * to a StringBuilder. GenerateStartEvent picks one of two sequences, depending on whether the
 * part's root node is stateless. The stateless sequence emits security, grid, wizard,
 * page-opening, confirmation, separator, attribute, pop-over and activity-log code, then
 * grid-settings code. The other sequence emits initialization code, wraps security, OpenPage,
 * per-grid start code and activity logging in a test for an HTTP GET request, and then calls
 * StartPage. The class attributes list controls, methods and variables under keys such as OpenPage
 * and TableConditionalConfirm, the same keys the code passes to GetMethodName, GetControlName and
 * GetVariableName.
 */
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
    // Each ControlDef, MethodDef and VariableDef pairs a lookup key with a name string. Several
    // variable names contain {InternalName}, so their final name carries a per-node part instead
    // of a single fixed name.
    [ControlDef("ButtonConfirmYes", ControlType_Enum.None, ControlVisibilityType_Enum.Default, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.None, ControlVisibilityType_Enum.Default, "I_ButtonConfirmNo", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.Default, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.Default, "ContextHelpUserControl", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.None, ControlVisibilityType_Enum.Default, "Section_CondConf_Dialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.None, ControlVisibilityType_Enum.Default, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.None, ControlVisibilityType_Enum.Default, "PopOver_Section", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.None, ControlVisibilityType_Enum.Default, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.None, ControlVisibilityType_Enum.Default, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.None, ControlVisibilityType_Enum.Default, "TableConditionalConfirm", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Extern, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.None, MethodVisibilityType_Enum.None, "'ConfirmNo'", true)]
    [MethodDef("OpenPage", MethodType_Enum.Extern, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Extern, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.None, MethodVisibilityType_Enum.None, "'ConfirmYes'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.None, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.None, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.None, MethodVisibilityType_Enum.None, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Extern, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.None, ControlVisibilityType_Enum.Default, "PopOver_UC", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons" + ", " + "WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.None, ControlVisibilityType_Enum.Default, "PopOver_WC", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.WorkCopyOnly, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.WorkCopyOnly, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.WorkCopyOnly, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.None, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.None, "InCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.WorkCopyOnly, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.WorkCopyOnly, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.WorkCopyOnly, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.WorkCopyOnly, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.WorkCopyOnly, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.None, "GridState", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.None, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.None, "ActivityList", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.WorkCopyOnly, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.WorkCopyOnly, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.None, "ConfirmationSubId", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.WorkCopyOnly, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.WorkCopyOnly, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.None, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.None, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.WorkCopyOnly, "ControlsListItem", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.WorkCopyOnly, "WizardData", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.WorkCopyOnly, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.WorkCopyOnly, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.WorkCopyOnly, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.WorkCopyOnly, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.WorkCopyOnly, "CurrentColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.WorkCopyOnly, "GridColumn", true)]
    [MethodDef("Start", MethodType_Enum.None, MethodVisibilityType_Enum.Private, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.None, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.WorkCopyOnly, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.WorkCopyOnly, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.WorkCopyOnly, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.WorkCopyOnly, "FoundColumn", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.WorkCopyOnly, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.WorkCopyOnly, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.WorkCopyOnly, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.WorkCopyOnly, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.WorkCopyOnly, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.WorkCopyOnly, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.WorkCopyOnly, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.WorkCopyOnly, "PopOverSelectedUrl", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    public partial class WebFormNode :
        BaseDesignerRootNode,
        IVariablesGenerator,
        IMethodsGenerator,
        IWebFormGenerator,
        IRulesGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
        INodeGetDefaultValue,
        IAbstractWebFormGenerator,
        ISelectWebFormGenerator,
        INodeIsVisibleProperty,
        Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview,
        LayoutNodes.IHTMLFormProcessor,
        IDynamicVariablesGenerator,
        Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator,
        Common.IForm {



        // Returns the whole Start event body as one string and is bound to the "Start" key by the
        // implementer attribute. Both branches begin with the layout's own Start code and end with
        // the dynamic layout standard code, so generated statements always sit between those two
        // blocks.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent() {
            // Statelessness is read from the part's root node, not from this node, so every node
            // in the part sees the same answer.
            bool isStateless = IsStateless(Part.RootNode as WebFormNode);

            StringBuilder sb = new StringBuilder();
            // Layout-defined Start code is appended first, so it comes before any generated
            // statement in both branches.
            AppendEventCodeFromLayout(sb, "Start");

            if (isStateless) {
                // The start-security block opened here is closed by AppendEndObjectSecurityCode
                // further down. Everything appended between the two calls lands inside that
                // security block.
                AppendStartObjectSecurityCode(sb);
                AppendInitializeGridRowsPerPageCode(sb);

                // Wizard main and step start code is always appended. Loading the wizard SDT is
                // added only when this panel sits inside a wizard.
                AppendWizardMainStartCode(sb);
                AppendWizardStepStartCode(sb);

                if (IsInsideWizard()) {
                    AppendWizardSDTLoad(sb);
                }

                // OpenPage is called after security, rows-per-page and wizard setup, and before
                // grid and standalone-action initialization. That order lets those later
                // statements see whatever OpenPage sets.
                sb.AppendLine("Do " + GetMethodName("OpenPage"));

                AppendStartEventGridInitializationCode(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);
                AppendStartCommonCode(sb);

                // When the panel uses a conditional confirmation, its table starts hidden, so it
                // is not shown until later code makes it visible.
                if (HasConditionalConfirm()) {
                    sb.AppendLine($"{GetControlName("TableConditionalConfirm")}.Visible=False");
                }

                AppendLineSeparatorUserControlStartCode(sb);
                AppendAttributesSectionsInitializationCode(sb);

                // Pop-over start code is emitted only when the panel has pop-over controls, so
                // panels without them get no extra statements.
                if (HasPopOverControls()) {
                    AppendPopOverControlsCode(sb);
                }

                // Activity-log code goes inside the security block, before it is closed.
                ActivityLogHelper.AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KBObject, sb);

                AppendEndObjectSecurityCode(sb);
                // Grid-settings code follows the end of the security block, so it is emitted
                // outside it.
                AppendGridSettingsInitializationCode(sb);
            }
            else {
                // In the non-stateless branch, initialization of confirmation, grids, attributes,
                // multiple selection, variables and standalone actions comes first. None of it is
                // guarded by the GET test.
                InitializeConditionalConfirm(sb);
                CodeGridsInitialization(sb);
                CodeAttributesInitialization(sb);
                AppendMultipleSelectionInitializationCode(sb);
                CodeVariablesInitialization(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);

                //Open the page only when it is requested through HTTP GET
                sb.AppendLine(string.Format("\r\nIf &{0}.Method = K2BHttpMethod.Get", GetVariableName("HttpRequest")));

                AppendStartObjectSecurityCode(sb);

                // OpenPage is the only line here written with a leading tab, and it runs only
                // inside the GET guard.
                sb.AppendLine(string.Format("\r\n\tDo {0}", GetMethodName("OpenPage")));

                // Each grid appends its own start code inside the GET guard, in the order
                // SelectGrids returns the grids.
                foreach (BaseGridNode grid in SelectGrids()) {
                    grid.AppendStartCode(sb);
                }

                ActivityLogHelper.AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KBObject, sb);

                AppendEndObjectSecurityCode(sb);

                // Closes the GET guard. Security end code and activity-log code are emitted before
                // it, so both stay guarded.
                sb.Append("\r\nEndIf");

                // StartPage is appended after EndIf, so it runs on every request, GET or not.
                sb.AppendFormat("\r\nDo {0}", GetMethodName("StartPage"));
            }

            // Dynamic layout standard code is appended last in both branches.
            AppendDynamicLayoutStandardCode(sb, "Start");

            return sb.ToString();
        }

        // Appends per-grid appearance statements. The settings are read once from the part's
        // WebPanelDesignerSettings and shared by all grids.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendGridSettingsInitializationCode(StringBuilder sb) {
            WebPanelDesignerSettings settings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)Part)
                .GetSettingsProperties<WebPanelDesignerSettings>();

            // The generator test does not depend on the grid. When WebFormGenerator differs from
            // the enum's default value, every grid is skipped and nothing is appended.
            foreach (BaseGridNode grid in SelectGrids()) {
                if (WebFormGenerator != default(WebFormGenerators_Enum)) {
                    continue;
                }

                // Writes a fixed BackColorStyle value of 3 for each grid's Grid control.
                sb.Append(string.Format("\r\n{0}.BackColorStyle = {1}", grid.GetControlName("Grid"), 3));

                if (grid.HideGridSettings) {
                    // Hiding grid settings hides the outer settings table, and may relabel the
                    // settings label.
                    sb.Append("\r\n" + grid.GetControlName("GridSettingsContentOuterTable") + ".Visible = False");

                    // The label caption is written only when a tooltip title is set and grid
                    // settings are enabled. For example, a default title "Config" and a tooltip
                    // "Options" produce Caption = "Config" + !" Options" in the generated code.
                    if (!string.IsNullOrEmpty(settings.ConfigurationButtonTooltipTitle) && grid.IsGridSettingsEnabled) {
                        sb.Append($"\r\n{grid.GetControlName("GridSettingsLabel")}.Caption = \"{settings.ConfigurationButtonDefaultTitle}\" + !\" {settings.ConfigurationButtonTooltipTitle}\"");
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendPopOverControlsCode(StringBuilder sb) {
            // Delegates to PopOverHelper, passing this node as the pop-over source and false as
            // the flag.
            PopOverHelper.AppendPopOverStartCode(sb, this, false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendAttributesSectionsInitializationCode(StringBuilder sb) {
            // Visits every node that matches the "//Attributes" selection. Each one appends its
            // own visibility initialization, in selection order, and no code is emitted when there
            // are no matches.
            foreach (AttributesNode attribNode in SelectElements("//Attributes")) {
                attribNode.CodeInitializeAttributesVisibleValue(sb);
            }
        }

    }
}
