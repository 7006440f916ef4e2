using System.Text;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("Session")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "PopOver_UC.ClearComponent", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "K2BT_ModalWindow.OnClose", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Refresh", false)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Start", false)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Builds the GeneXus source text of the form's Start event by appending generated commands
        // to one buffer in a fixed order; the order of the appended blocks is the order in which
        // the generated event runs them.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            StringBuilder sb = null;
            // Read once so that the multiple-selection setup before the attribute initialization
            // and the page subroutine call and line separator code near the end all depend on the
            // same answer.
            bool isStartWebPanelFirstRun = IsStartWebPanelFirstRun();

            sb = new StringBuilder();

            // Layout code for the Start event comes first, so every block appended below runs
            // after the code the designer placed in the layout.
            AppendEventCodeFromLayout(sb, "Start");

            if (isStartWebPanelFirstRun)
            {
                // Only on the first run of a start web panel; later runs skip the
                // multiple-selection and standalone action initialization.
                AppendMultipleSelectionInitializationCode(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);
            }
           
            // Attributes and variables are initialized before the rows-per-page, wizard and grid
            // code below, so that code can read their values.
            CodeAttributesInitialization(sb);
			CodeVariablesInitialization(sb);

            AppendInitializeGridRowsPerPageCode(sb);

            // Wizard main, step and SDT load code is emitted only when the form sits inside a
            // wizard, in that order, and before grid initialization.
            if (IsInsideWizard())
            {
                AppendWizardMainStartCode(sb);
                AppendWizardStepStartCode(sb);
                AppendWizardSDTLoad(sb);
            }

            CodeGridsInitialization(sb);

            if (HasConditionalConfirm())
            {
                InitializeConditionalConfirm(sb);

                // The conditional confirm dialog starts hidden once its initialization has been
                // emitted.
                sb.AppendCmdLine(ControlName("ConditionalConfirmDialog") + ".Visible=False");
            }

            AppendPopOverControlsCode(sb);

            AppendAttributesSectionsInitializationCode(sb);

            // Multi-row grid settings are bound to the modal window and its web component only
            // when some K2B control on the form has an add-item action.
            if (ContainsK2BControlWithAddItem())
                CodeMultiRowGridSettings(sb, ControlName("ModalWindow"), ControlName("ModalWebComponent"));

            AppendGridSettingsInitializationCode(sb);

            AppendStartEventGridInitializationCode(sb);

            // Everything up to the matching EndIf runs only for GET requests, so the security
            // check, active filter checks and activity log are not repeated on other request
            // methods.
            sb.AppendCmdLine($"If &{VariableName("HttpRequest")}.Method = K2BHttpMethod.Get");

            // The security block opens before the per-grid filter checks and the activity log and
            // closes after them, so both sit inside it.
            AppendStartObjectSecurityCode(sb);

            // One active filter check is emitted for each grid returned by SelectGrids; with no
            // grids nothing is emitted here.
            foreach (var grid in SelectGrids())
            {
                GridHelper.AppendCheckGridCompletelyActiveFilterCode(grid, sb);
            }

			InitializeNewActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetParentKB(),
									 sb);

            AppendEndObjectSecurityCode(sb);

            // Closes the If opened for the GET request check.
            sb.AppendCmdLine("EndIf");

            // On the first run a single page subroutine is called: StartPage only when web panels
            // open in the same tab, the form is not inside a wizard and this is the start web
            // panel; OpenPage in every other case.
            if (isStartWebPanelFirstRun)
            {
                if (IsInsideWizard())
                {
                    sb.AppendCmdLine("Do " + GetSubIdForMethod("OpenPage"));
                }
                else if (AreWebPanelsOpenedInSameTab())
                {
                    if (IsStartWebPanel())
                    {
                        sb.AppendCmdLine("Do " + GetSubIdForMethod("StartPage"));
                    }
                    else
                    {
                        sb.AppendCmdLine("Do " + GetSubIdForMethod("OpenPage"));
                    }
                }
                else
                {
                    sb.AppendCmdLine("Do " + GetSubIdForMethod("OpenPage"));
                }
            }

            if (isStartWebPanelFirstRun)
            {
                AppendLineSeparatorUserControlStartCode(sb);
            }

            // Dynamic layout standard code is appended last, after every generated block above.
            AppendDynamicLayoutStandardCode(sb, "Start");

            return sb.ToString();
        }

        // Emits per-grid settings code, and only when the form generator is GeneXus; for any other
        // generator every grid is skipped and nothing is written.
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void AppendGridSettingsInitializationCode(StringBuilder sb)
        {
            WebPanelDesignerSettings mainWpDesignerSettings = null;

            // The designer settings are read once from the form part and shared by every grid in
            // the loop.
            mainWpDesignerSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

            foreach (BaseGridNode grid in SelectGrids())
            {
                if (WebFormGenerator != WebFormGenerators_Enum.GeneXus)
                    continue;

                // Every grid handled here gets BackColorStyle 3, before any of the checks below
                // can skip the rest of the grid.
                sb.AppendCmdLine(string.Format("{0}.BackColorStyle = {1}", ControlName(grid, "Grid"), 3));

                // When grid preferences are enabled and the grid title is visible, the settings
                // table stays as generated and no label caption is written.
                if (IsGridPreferencesEnabled() && IsGridTitleVisible(grid))
                    continue;

                // In every other case the grid settings content table is hidden.
                sb.AppendCmdLine(ControlName(grid, "GridSettingsContentOuterTable") + ".Visible = False");

                // With an empty or null rows-per-page setting no caption is written.
                if (string.IsNullOrEmpty(mainWpDesignerSettings.GridSettingsRowsPerPage.Value))
                    continue;

                if (IsGridTitleVisible(grid))
                {
                    // The caption joins the label text and the rows-per-page text as two string
                    // literals, the second preceded by "!" so it is not marked for translation;
                    // with label "Rows" and value "10" the line reads GridSettingsLabel.Caption =
                    // "Rows" + !" 10".
                    sb.AppendCmdLine(ControlName(grid, "GridSettingsLabel") + ".Caption = \"" + mainWpDesignerSettings.GridSettingsLabel.Value + "\" + " + "!\" " + mainWpDesignerSettings.GridSettingsRowsPerPage.Value + "\"");
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendPopOverControlsCode(StringBuilder sb)
        {
            PopOverHelper.AppendPopOverControlsCode(sb, this, false);
        }
    }
}
