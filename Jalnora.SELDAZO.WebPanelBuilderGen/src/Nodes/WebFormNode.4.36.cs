/*
 * Builds the text of the web form's Start event by appending code fragments to one StringBuilder
 * in a fixed order. First comes any Start code written in the layout, then initialization of
 * security, grids, variables, attributes, multiple selection, the wizard or grid start,
 * conditional confirm, line separators and attribute sections. Next comes a block that runs only
 * on GET requests; it opens the page, sets up pop-over controls, starts each grid level and writes
 * activity log code. A call to StartPage and the dynamic layout code close the event. The private
 * helpers hand work to the pop-over generator and to the Attributes child nodes, and they parse
 * the layout's events part to find the method whose ID matches.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using LanviRa.Resources;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each MethodDef, ControlDef and VariableDef pairs an identifier with a visibility and the
    // name used in generated code. Some variable names carry an {InternalName} placeholder.
    // Several of these identifiers, such as OpenPage, StartPage, HttpRequest and
    // TableConditionalConfirm, are read by the Start generator below and written into its output.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, 
        CaptionProperties = "Title")]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Block, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Block, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Block, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Block, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Block, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Block, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Block, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Block, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Block, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Block, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Block, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Block, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue,
        IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region Generate Events
        #region Generate Start Event
        // Implements the "Start" entry declared in the MethodDef list. The returned string is the
        // whole event body, so the order of the append calls below is the order of statements in
        // the generated event.
        [BaseDesignerNodeMethodImplementer("Start")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateStartEvent()
        {
            StringBuilder sb;

			sb = new StringBuilder();
			// Code written by hand in the layout's own Start event is copied in first, ahead of
			// everything generated.
			this.AppendEventCodeFromLayout(sb, "Start");

			// Security start code is added here only for work-with-for-web objects, while the
			// matching end code below is appended in every case.
			if (IsWorkWithForWeb())
            {
                this.AppendStartObjectSecurityCode(sb);
            }
            
			// Rows-per-page initialization is written before the base class emits its grid
			// initialization.
			this.AppendInitializeGridRowsPerPageCode(sb);

            base.CodeGridsInitialization(sb);

            this.AppendEndObjectSecurityCode(sb);

            this.CodeVariablesInitialization(sb);

            this.CodeAttributesInitialization(sb);

			AppendMultipleSelectionInitializationCode(sb);

			// The two branches exclude each other. A form inside a wizard loads the wizard SDT and
			// adds wizard main start code, and it gets no grid start-event initialization at this
			// point.
			if (IsInsideWizard())
            {
                AppendWizardSDTLoad(sb);
                AppendWizardMainStartCode(sb);
            }
            else
            {
                this.AppendStartEventGridInitializationCode(sb);								
            }

			AppendStandaloneActionStartEventInitializationCode(sb);
            this.AppendStandaloneActionStartEventInitializationCode(sb);	

            sb.AppendLine();

			// When a conditional confirm exists, the confirm table is hidden at start. This writes
			// a line such as Name.Visible=False, where Name is the control name held in
			// TableConditionalConfirm, and the confirm is then initialized.
			if (HasConditionalConfirm())
            {
                sb.AppendLine(TableConditionalConfirm + ".Visible=False");
                InitializeConditionalConfirm(sb);
            }

            base.AppendLineSeparatorUserControlStartCode(sb);

            AppendAttributesSectionsInitializationCode(sb);

			// Wizard step start code comes after the attribute sections and before the GET-only
			// block, so it runs for every request method.
			this.AppendWizardStepStartCode(sb);

			// Everything up to the EndIf appended at the end of this block runs only when the HTTP
			// method is GET. The leading line break keeps the If on its own line after the
			// preceding fragments.
			sb.AppendLine("\r\nIf &" + HttpRequest + ".Method = K2BHttpMethod.Get");
            // The security start code opened here is closed by the end code appended just before
            // EndIf, so the whole GET block sits inside it.
            this.AppendStartObjectSecurityCode(sb);
            // OpenPage is the first call in the GET block, so it runs before pop-over setup, grid
            // starts and activity logging.
            sb.AppendLine("\r\n\tDo " + OpenPage);

			// Pop-over control code is emitted only when the form has at least one pop-over
			// control, and otherwise nothing is added.
			if (IsThereAnyPopOverControl())
			{
                AppendPopOverControlsCode(sb);
            }

            #region start grids
            // Writes one "Do <start level method>;" per grid, in the order SelectGrids returns
            // them. For example, two grids produce two Do lines, one after the other.
            foreach (BaseGridNode grid in SelectGrids())
            {
                sb.Append("\r\nDo " + grid.GridStartLevelMethodId + ";");
            }
            #endregion

            // Activity log code comes after the page has been opened and the grids started, which
            // places it after the load inside the GET block.
            ActivityLogActions.AddActivityLogCodeAfterLoad(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this, sb);

            this.AppendEndObjectSecurityCode(sb);
            sb.Append("\r\nEndIf");

            // StartPage is called after the EndIf, so it runs on every request and not only on
            // GET.
            sb.AppendFormat("\r\nDo {0}", this.StartPage);

            // Dynamic layout standard code for Start is appended last, after all other generated
            // statements.
            AppendDynamicLayoutStandardCode(sb, "Start");

            return (sb.ToString());
        }
        #endregion
        #endregion
        #region Generate Help

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendPopOverControlsCode(StringBuilder sb)
        {
            // Passes this node as the source of the controls. The generator writes the pop-over
            // code straight into the same builder.
            IPopOverGenerator.AppendPopOverControlsCode(sb, this, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
        {
            // Each node matched by the //Attributes selector appends its own section
            // initialization, in the order the selector returns them.
            foreach (AttributesNode attributesNode in SelectElements("//Attributes"))
            {
                attributesNode.AppendAttributesSectionsInitializationCode(sb);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
        {
            // Appends nothing unless the layout object is a WebPanel whose
            // LanviRa_LayoutTypeHasEventsCode property is true.
            if (this.GetLayoutObject() is WebPanel webPanel && webPanel.GetPropertyValue<bool>("LanviRa_LayoutTypeHasEventsCode"))
            {
                // The events part is read as one block of text and then parsed. Empty or
                // whitespace-only text is skipped without parsing.
                string eventsCode = webPanel.Parts.Get<EventsPart>().ToString();

                if (!string.IsNullOrWhiteSpace(eventsCode))
                {
                    var parsedMethods = CodeFragment.GetParsedEventLines(eventsCode);
                    // Takes the first parsed entry that is a MethodCode whose MethodID equals
                    // methodId, and any later entries with the same ID are ignored. The result is
                    // null when no entry matches.
                    MethodCode parsedMethod = parsedMethods.FirstOrDefault(m => m is MethodCode && ((MethodCode)m).MethodID == methodId) as Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode;

                    if (parsedMethod != null)
                    {
                        // The unconditional part of the matched method is appended before its
                        // grid-related part, which keeps the two in the same order the layout's
                        // code would run them.
                        AppendUnconditionalEventCodeFromLayout(sb, parsedMethod);
                        AppendGridRelatedEventCodeFromLayout(sb, parsedMethod);
                    }
                }
            }
        }
        #endregion
    }
}
