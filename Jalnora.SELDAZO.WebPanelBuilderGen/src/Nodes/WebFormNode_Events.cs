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
    public partial class WebFormNode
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
                sb.AppendCmdLine(GetControlNameFromId("ConditionalConfirmDialog") + ".Visible=False");
            }

            AppendPopOverControlsCode(sb);

            AppendAttributesSectionsInitializationCode(sb);

            // The modal window and its web component (where an add-item action opens its
            // component) start closed, holding the placeholder component, only when some K2B
            // control on the form has an add-item action.
            if (ContainsSELDAZOControlWithAddItem())
                Jalnora.SELDAZO.Common.Helpers.ModalWindowHelper.AppendCloseModalCode(sb, GetControlNameFromId("ModalWindow"), GetControlNameFromId("ModalWebComponent"));

            AppendGridSettingsInitializationCode(sb);

            AppendStartEventGridInitializationCode(sb);

            // Everything up to the matching EndIf runs only for GET requests, so the security
            // check, active filter checks and activity log are not repeated on other request
            // methods.
            sb.AppendCmdLine($"If &{GetVariableNameFromId("HttpRequest")}.Method = K2BHttpMethod.Get");

            // The security block opens before the per-grid filter checks and the activity log and
            // closes after them, so both sit inside it.
            AppendStartObjectSecurityCode(sb);

            // Each grid's filters get their start code here, on the first load only: their
            // initial values, then their visibility and previous values. With no grids, or a grid
            // without filters, nothing is emitted here.
            foreach (var grid in SelectGrids())
            {
                FiltersNode gridFilters = grid.GetChildByType<FiltersNode>();
                if (gridFilters != null)
                {
                    gridFilters.AppendStartEventBeforeLoadStateFilterInitializationCode(sb);
                    gridFilters.AppendStartEventAfterLoadStateInitializationCode(sb);
                }
            }

			LanviRa.Utils.ActivityLog.LogObjectAccess(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KBObject,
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
                    sb.AppendCmdLine("Do " + GetEventNameFromId("OpenPage"));
                }
                else if (AreWebPanelsOpenedInSameTab())
                {
                    if (IsStartWebPanel())
                    {
                        sb.AppendCmdLine("Do " + GetEventNameFromId("StartPage"));
                    }
                    else
                    {
                        sb.AppendCmdLine("Do " + GetEventNameFromId("OpenPage"));
                    }
                }
                else
                {
                    sb.AppendCmdLine("Do " + GetEventNameFromId("OpenPage"));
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
            mainWpDesignerSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            foreach (BaseGridNode grid in SelectGrids())
            {
                if (WebFormGenerator != WebFormGenerators_Enum.GeneXus)
                    continue;

                // Every grid handled here gets BackColorStyle 3, before any of the checks below
                // can skip the rest of the grid.
                sb.AppendCmdLine(string.Format("{0}.BackColorStyle = {1}", grid.GetControlNameFromId("Grid"), 3));

                // When grid preferences are enabled and the grid title is visible, the settings
                // table stays as generated and no label caption is written.
                if (IsGridPreferencesEnabled() && IsGridTitleVisible(grid))
                    continue;

                // In every other case the grid settings content table is hidden.
                sb.AppendCmdLine(grid.GetControlNameFromId("GridSettingsContentOuterTable") + ".Visible = False");

                // With an empty or null rows-per-page setting no caption is written.
                if (string.IsNullOrEmpty(mainWpDesignerSettings.RowsPerPage))
                    continue;

                if (IsGridTitleVisible(grid))
                {
                    // The caption joins the label text and the rows-per-page text as two string
                    // literals, the second preceded by "!" so it is not marked for translation;
                    // with label "Rows" and value "10" the line reads GridSettingsLabel.Caption =
                    // "Rows" + !" 10".
                    sb.AppendCmdLine(grid.GetControlNameFromId("GridSettingsLabel") + ".Caption = \"" + mainWpDesignerSettings.GridSettingsLabel + "\" + " + "!\" " + mainWpDesignerSettings.RowsPerPage + "\"");
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendPopOverControlsCode(StringBuilder sb)
        {
            PopOverHelper.AppendPopOverPlainCode(sb, this, false);
        }
    
        // Grid preferences (the user's page size and order kept per grid) are on when the
        // designer settings save the grid state.
        private bool IsGridPreferencesEnabled()
        {
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SaveGridState;
        }

        // A grid shows a title when it has one.
        private static bool IsGridTitleVisible(BaseGridNode grid)
        {
            return !string.IsNullOrEmpty(grid.Title);
        }

        // The page-level start code (selection and stand-alone action set-up, the page subroutine
        // call, line separators) is written once, by the main form: the form no other web form
        // encloses (as the Refresh event decides with IsMainForm).
        private bool IsStartWebPanelFirstRun()
        {
            return IsMainForm(RootElement.Parent as WebFormNode);
        }

        // Reads the designer setting OpenWebPanelsInSameTab.
        private bool AreWebPanelsOpenedInSameTab()
        {
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().OpenWebPanelsInSameTab;
        }

        // The start web panel is the one marked as a main program
        // (the object's "IsMain" property).
        private bool IsStartWebPanel()
        {
            return KBObject != null && LanviRa.Utils.PropertiesDefinition.MainObjectProperty.Instance.GetValue(KBObject);
        }
}
}
