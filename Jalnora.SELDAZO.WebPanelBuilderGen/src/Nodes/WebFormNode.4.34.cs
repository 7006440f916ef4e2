/*
 * Generates the source text of a web form's Start event by appending code fragments to one
 * StringBuilder. Event code that the layout object defines for Start goes first and dynamic layout
 * code goes last. Between them, the fragments depend on whether the layout object is itself a
 * WebFormNode. Helpers read grids, Attributes sections and designer settings from this node or its
 * layout object. Each fragment starts with a CRLF, so fragments joined in order form one line per
 * statement.
 */
using System;
using System.Linq;
using System.Text;

using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // These attributes declare the controls, variables and methods this node can generate. The ids
    // used with Get in the code below, such as "OpenPage", "StartPage", "HttpRequest" and
    // "TableConditionalConfirm", match ids declared here.
    [ControlDef("ButtonConfirmYes", ControlType_Enum.K2BALL, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes")]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.K2BALL, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo")]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.K2BALL, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl")]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.K2BALL, ControlVisibilityType_Enum.Public, "ContextHelpUserControl")]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.K2BALL, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.K2BALL, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container")]
    [ControlDef("PopOverSection", ControlType_Enum.K2BALL, ControlVisibilityType_Enum.Public, "PopOver_Section")]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.K2BALL, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner")]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.K2BALL, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable")]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.K2BALL, ControlVisibilityType_Enum.Public, "TableConditionalConfirm")]
    [MethodDef("RefreshPage", MethodType_Enum.Information, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'ConfirmNo'")]
    [MethodDef("OpenPage", MethodType_Enum.Information, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Information, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'ConfirmYes'")]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.ExternalEvent, "PopOver_UC.ActivateComponent")]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.ExternalEvent, "PopOver_UC.ClearComponent")]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "GlobalEvents.SELDAZO_WizardConfirm")]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Information, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.K2BALL, ControlVisibilityType_Enum.Public, "PopOver_UC")]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.K2BALL, ControlVisibilityType_Enum.Public, "PopOver_WC")]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex")]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection")]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue")]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey")]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired")]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage")]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle")]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn")]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.ExternalEvent, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.ExternalEvent, "Refresh", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}")]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted")]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex")]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Builds the text of the Start event, the method declared with id "Start" above. The
        // layout's own Start code is placed first so it runs before the generated initialization,
        // and the dynamic layout code is appended after either branch. The result is a plain
        // string. An empty layout event part still yields the generated fragments.
        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            // The name is kept as written, but the flag is true exactly when the layout object is
            // a WebFormNode. That includes the case where the layout object is this node.
            bool isNoLayoutBase = this.GetLayoutObject() is WebFormNode;
            StringBuilder sb = new StringBuilder();
            AppendEventCodeFromLayout(sb, "Start");

            if (isNoLayoutBase)
            {
                AppendStartObjectSecurityCode(sb);
                AppendInitializeGridRowsPerPageCode(sb);
                AppendWizardMainStartCode(sb);
                AppendWizardStepStartCode(sb);
                // The wizard data load is emitted only when the node sits inside a wizard. The
                // main-wizard and step start code above is appended without this check.
                if (IsInsideWizard())
                    AppendWizardSDTLoad(sb);

                sb.Append("\r\nDo " + Get("OpenPage"));
                AppendStartEventGridInitializationCode(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);

                // This call appends nothing to sb. It is made for its effect on node state, in the
                // middle of generation, after the grid and standalone action code has been added.
                RefreshYUIAutocompleteIValue();

                // The conditional confirmation table is hidden at start whenever the form uses
                // conditional confirmation.
                if (HasConditionalConfirm())
                    sb.Append("\r\n" + Get("TableConditionalConfirm") + ".Visible=False");

                AppendLineSeparatorUserControlStartCode(sb);
                AppendAttributesSectionsInitializationCode(sb);

                // This is a reference comparison. PopOver control code is added only when the
                // layout is a different WebFormNode, not when this node is its own layout.
                if (GetLayoutObject() != this)
                    AppendPopOverControlsCode(sb);

                AppendActivityLogCode(sb);
                AppendEndObjectSecurityCode(sb);
                AppendGridSettingsInitializationCode(sb);
            }
            else
            {
                // This path runs when the layout is not a WebFormNode. Grid, attribute,
                // multiple-selection and variable initialization are emitted unconditionally,
                // before any request check.
                InitializeConditionalConfirm(sb);
                CodeGridsInitialization(sb);
                CodeAttributesInitialization(sb);
                AppendMultipleSelectionInitializationCode(sb);
                CodeVariablesInitialization(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);

                // The security, OpenPage, grid-state restore and activity log code below is
                // wrapped in an If. It runs only when the HTTP request method is Get.
                sb.Append("\r\nIf &" + GetRound("HttpRequest") + ".Method = SELDAZOHttpMethod.Get");
                AppendStartObjectSecurityCode(sb);
                sb.AppendFormat("\r\n\tDo {0}", Get("OpenPage"));

                AppendGridStateRestoreCode(sb);
                AppendActivityLogCode(sb);
                AppendEndObjectSecurityCode(sb);

                sb.Append("\r\nEndIf");
                // StartPage is called after the EndIf, so it runs for every request method.
                sb.AppendFormat("\r\nDo {0}", Get("StartPage"));
            }

            AppendDynamicLayoutStandardCode(sb, "Start");

            return sb.ToString();
        }

        private void AppendGridSettingsInitializationCode(StringBuilder sb)
        {
            // The settings are read once, before the loop. The cast to FormDesignerPart throws if
            // the layout object is not one, even when no grid exists.
            WebPanelDesignerSettings settings = ((FormDesignerPart)GetLayoutObject()).GetSettingsProperties<WebPanelDesignerSettings>();

            foreach (BaseGridNode baseGrid in this.SelectGrids())
            {
                if (WebFormGenerator != WebFormGenerators_Enum.GeneXus11) continue;
                sb.Append(string.Format("\r\n{0}.BackColorStyle = {1}", baseGrid.Get("Grid"), 3));
                // The remaining steps apply only to grids with more than one line per row.
                if (baseGrid.LinesPerRow <= 1) continue;
                sb.Append("\r\n" + baseGrid.Get("GridSettingsContentOuterTable") + ".Visible = False");
                if (string.IsNullOrEmpty(settings.GridSettings_ColumnsAccordingToGridActivity)) continue;
                if (!baseGrid.ShowExportSettingsButton) continue;
                sb.Append("\r\n" + baseGrid.Get("GridSettingsLabel") + ".Caption = \"" + settings.GridSettings_Download + "\" + !\" " + settings.GridSettings_ColumnsAccordingToGridActivity + "\"");
            }
        }

        // Delegates the PopOver code to the shared generator, passing this node and a false flag.
        private void AppendPopOverControlsCode(StringBuilder sb)
        {
            PopOverGeneratorBase.AppendPopOverControlsCode(sb, this, false);
        }

        // The XPath "//Attributes" selects Attributes elements at any depth. The foreach cast
        // throws if a selected element is not an AttributesNode.
        private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
        {
            foreach (AttributesNode node in SelectElements("//Attributes"))
            {
                node.AppendInitializationCode(sb);
            }
        }

        // Copies the layout's handler for methodId into sb and then always adds the grid-related
        // layout code. When the layout object is not an IHTMLFormProcessor, only the grid-related
        // part is appended.
        private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
        {
            if (GetLayoutObject() is IHTMLFormProcessor processor)
            {
                string eventsCode = processor.LayoutEventsPart.EventsCode;
                // Null, empty or whitespace-only events code skips parsing entirely.
                if (!string.IsNullOrEmpty(eventsCode?.Trim()))
                {
                    // Only the first parsed MethodCode whose MethodId matches is used. Later
                    // handlers with the same id are ignored. If none matches, nothing is appended
                    // here.
                    MethodCode code = CodeFragment.GetParsedEventLines(eventsCode).FirstOrDefault(cf => cf is MethodCode && ((MethodCode)cf).MethodId == methodId) as MethodCode;
                    if (code != null)
                        AppendUnconditionalEventCodeFromLayout(sb, code);
                }
            }

            // Runs even when the layout has no events code or no matching handler.
            AppendGridRelatedEventCodeFromLayout(sb, methodId);
        }
    }
}
