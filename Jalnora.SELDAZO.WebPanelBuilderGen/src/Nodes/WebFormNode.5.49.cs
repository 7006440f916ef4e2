/*
 * Builds the source text of the web form's Start event. Helper methods append fragments to one
 * StringBuilder in a fixed order, so the order of calls sets the order of the generated lines. Any
 * Start code found in the layout object's Events part is written first. After that there are two
 * paths. Wizard forms get a straight sequence of steps and return early. Other forms run their
 * setup first, wrap the page-opening code in an HTTP GET check, and then call StartPage for every
 * request. The class-level attributes declare the ids that the code passes to GetVariableName,
 * GetMethodName and GetControlName, such as "HttpRequest", "OpenPage" and
 * "TableConditionalConfirm".
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Jalnora.Architecture.Application.Packages;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.DynamicProperties;
using Jalnora.Common.Framework;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Helpers.Reflection;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Common.Services.Validator;
using Jalnora.Common.UI;
using Jalnora.Common.Globalization;
using Jalnora.Common.Helpers.Strings;
using Jalnora.Core.UI.Forms.Properties;
using Jalnora.Genexus;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Layout;
using Jalnora.Genexus.Common.Parts.SD;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Layout;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using TXT = SELDAZO.Resources.TXT.WebPanelBuilderGen;

using SELDAZOVariablesRegularGenerator = SELDAZO.Generators.VariablesRegularGenerator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Rules;
using Jalnora.SELDAZO.WebPanelBuilderGen.WizardNodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using LanviRa.Utils.Constants;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region VARIABLES
    // Each VariableDef gives an id first; that id is the key the generator code uses, as with
    // "HttpRequest" below. The third argument can differ from the id: "ContextualHelpControlsList"
    // carries "ControlsList". The two ActivityLog entries give only an id.
    [VariableDef("Window", VariableVisibilityType_Enum.NoGenerate, "Window")]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.NoGenerate, "TrnContext")]
    [VariableDef("Message", VariableVisibilityType_Enum.NoGenerate, "Message")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public_NoDDO, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public_NoDDO, "InCollection", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.NoGenerate, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.NoGenerate, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public_NoDDO, "GridState", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.NoGenerate, "TrnContextAtt")]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.NoGenerate, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.NoGenerate, "HttpRequest")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NoGenerate, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public_NoDDO, "ConfirmationSubId", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public_NoDDO, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public_NoDDO, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public_NoDDO, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.NoGenerate, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.NoGenerate, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NoGenerate, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public_NoDDO, "ControlsList", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.NoGenerate, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.NoGenerate, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.NoGenerate, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.NoGenerate, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.NoGenerate, "FoundColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.NoGenerate, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.NoGenerate, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.NoGenerate, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.NoGenerate, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.NoGenerate, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.NoGenerate, "GridColumn", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.NoGenerate, "ServerNowVariable", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.NoGenerate, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.NoGenerate, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.NoGenerate, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.NoGenerate, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.NoGenerate, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.NoGenerate, "PopOverControlsItem", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.NoGenerate, "WizardItemIndex", true)]
    [VariableDef("ActivityLogProperties")]

    #endregion VARIABLES

    #region METHODS
    [MethodDef("Start", MethodType_Enum.EventNoDDO, MethodVisibilityType_Enum.NoGenerate, "Start")]
    [MethodDef("Refresh", MethodType_Enum.EventNoDDO, MethodVisibilityType_Enum.NoGenerate, "Refresh")]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.EventNoDDO, MethodVisibilityType_Enum.NoGenerate, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.EventNoDDO, MethodVisibilityType_Enum.Public_NoDDO, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.EventNoDDO, MethodVisibilityType_Enum.Public_NoDDO, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.EventNoDDO, MethodVisibilityType_Enum.Public_NoDDO, "'ConfirmYes'", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.EventNoDDO, MethodVisibilityType_Enum.NoGenerate, "PopOver_UC.ClearComponent", true)]
    [MethodDef("StartPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_StartPage'")]
    [MethodDef("RefreshPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_RefreshPage'")]
    [MethodDef("OpenPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_OpenPage'")]
    #endregion METHODS

    #region NODE DEFINITION
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    #endregion NODE DEFINITION

    #region CONTROLS
    [ControlDef("PopOverUserControlName", ControlType_Enum.NoGenerate, ControlVisibilityType_Enum.NoGenerate, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.NoGenerate, ControlVisibilityType_Enum.NoGenerate, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.NoGenerate, ControlVisibilityType_Enum.NoGenerate, "PopOver_Section", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.NoGenerate, ControlVisibilityType_Enum.NoGenerate, "Section_CondConf_Dialog", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.NoGenerate, ControlVisibilityType_Enum.NoGenerate, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.NoGenerate, ControlVisibilityType_Enum.NoGenerate, "TableConditionalConfirm", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.NoGenerate, ControlVisibilityType_Enum.NoGenerate, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.NoGenerate, ControlVisibilityType_Enum.NoGenerate, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.NoGenerate, ControlVisibilityType_Enum.NoGenerate, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.NoGenerate, ControlVisibilityType_Enum.NoGenerate, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.NoGenerate, ControlVisibilityType_Enum.NoGenerate, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.NoGenerate, ControlVisibilityType_Enum.NoGenerate, "ContextHelpUserControl", true)]

    #endregion CONTROLS

    public partial class WebFormNode : BaseDesignerRootNode,
       IVariablesGenerator, IMethodsGenerator,
       IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue,
       IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
       ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
    {
        #region EVENTS CODE
        // The attribute ties this method to the "Start" id declared by the MethodDef above. It
        // returns the whole Start event as one string. Each fragment is appended right after the
        // previous one, so moving a call changes the order of the generated code.
        [BaseDesignerNodeMethodImplementer(@"Start")]
        public string GenerateStartEvent()
        {
            // The wizard check looks at the root node cast with "as", not at this node. If the
            // root is not a WebFormNode, null is passed to IsWizardWebForm.
            bool isWizard = IsWizardWebForm(SELDAZOInfo.RootNode as WebFormNode);
            StringBuilder sb = new StringBuilder();

            // Runs before the branch, so code taken from the layout precedes the generated code in
            // both wizard and non-wizard output.
            AppendEventCodeFromLayout(sb, "Start");

            if (isWizard)
            {
                // The security opening here pairs with AppendEndObjectSecurityCode further down.
                // Everything appended between the two lands inside that block.
                AppendStartObjectSecurityCode(sb);
                AppendInitializeGridRowsPerPageCode(sb);
                AppendWizardMainStartCode(sb);
                AppendWizardStepStartCode(sb);

                // This is a separate test from isWizard, so the wizard SDT load is written only
                // when the form is a wizard and IsInsideWizard also holds.
                if (IsInsideWizard())
                    AppendWizardSDTLoad(sb);

                // On the wizard path, OpenPage is called with no HTTP method check, unlike the
                // GET-guarded call on the other path.
                sb.AppendLine("Do " + GetMethodName("OpenPage"));

                AppendStartEventGridInitializationCode(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);
                sb.AppendLine();

                // When a conditional confirmation exists, its table starts hidden in the generated
                // code.
                if (HasConditionalConfirm())
                    sb.AppendLine(GetControlName("TableConditionalConfirm") + ".Visible=False");

                AppendLineSeparatorUserControlStartCode(sb);
                AppendAttributesSectionsInitializationCode(sb);

                // Popover handler code is written only when the form has popover controls.
                if (HasPopOverControls())
                    AppendPopOverControlsCode(sb);

                // Activity log code goes before the security block is closed, so it stays inside
                // that block.
                ActivityLogHelper.AppendActivityLogCode(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KBObject, sb);
                AppendEndObjectSecurityCode(sb);
                AppendDynamicLayoutStandardCode(sb, "Start");
                // The early return keeps the non-wizard sequence out of wizard output. That
                // includes the StartPage call, which the wizard path never emits.
                return sb.ToString();
            }

            // These setup steps run before the GET block, so their generated code executes on
            // every request.
            InitializeConditionalConfirm(sb);

            CodeGridsInitialization(sb);

            CodeAttributesInitialization(sb);

            AppendMultipleSelectionInitializationCode(sb);

            CodeVariablesInitialization(sb);

            AppendStandaloneActionStartEventInitializationCode(sb);

            // Uses the HttpRequest variable's Method property. With variable name R and method
            // names O and S, the output reads "If &R.Method = SELDAZOHttpMethod.Get", then a tab
            // and "Do O", the grid and log code, "EndIf", and finally "Do S".
            sb.AppendLine(string.Format("\r\nIf &{0}.Method = SELDAZOHttpMethod.Get", GetVariableName("HttpRequest")));
            AppendStartObjectSecurityCode(sb);
            // The tab indents the OpenPage call inside the If block.
            sb.AppendLine(string.Format("\r\n\tDo {0}", GetMethodName("OpenPage")));

            // Each grid from SelectGrids appends its own Start code inside the GET block, in the
            // order the grids are returned. With no grids, nothing is added here.
            foreach (BaseGridNode grid in SelectGrids())
                grid.AppendStartEventCode(sb);

            ActivityLogHelper.AppendActivityLogCode(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KBObject, sb);
            AppendEndObjectSecurityCode(sb);
            // Uses Append, not AppendLine. The line break comes from the leading CRLF of the next
            // format string.
            sb.Append("\r\nEndIf");

            // StartPage sits after EndIf, so it runs for every request method, while OpenPage runs
            // only on GET.
            sb.AppendFormat("\r\nDo {0}", GetMethodName("StartPage"));
            // Dynamic layout code closes both paths, so it always ends the returned text.
            AppendDynamicLayoutStandardCode(sb, "Start");

            return sb.ToString();
        }
        #endregion EVENTS CODE

        #region HELPERS

        // Holds only when SELDAZOInfo is a WebFormInfo; any other type makes the cast throw
        // InvalidCastException.
        private KBObject KBObject { get => ((WebFormInfo)this.SELDAZOInfo).KBObject; }
    
        // Delegates to InitializePopOverControlsEventHandlers, passing this node and false. It is
        // only reached when HasPopOverControls is true.
        private void AppendPopOverControlsCode(StringBuilder sb)
        {
            InitializePopOverControlsEventHandlers(sb, this, false);
        }
        // Selects elements with the path "//Attributes" and writes setup code for each one, in
        // selection order. An empty selection adds nothing. The foreach cast throws
        // InvalidCastException if an element is not an AttributesNode.
        private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
        {
            foreach (AttributesNode attsNode in this.SelectElements("//Attributes"))
                AppendAttributesSectionInitializationCodeLayout(attsNode, sb);
        }


        // Copies code for the event named by methodId from the layout object's Events part into
        // sb. The cast to WebPanel throws if the layout object is of another type. Nothing is
        // appended when the layout flag is false, the events source is blank, or no parsed
        // fragment matches.
        private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
        {
            WebPanel layoutObject = (WebPanel)GetLayoutObject();

            // The flag is checked before the Events part is read, so layouts without event code
            // skip parsing entirely.
            if (!layoutObject.GetPropertyValue<bool>("LanviRa_LayoutTypeHasEventsCode"))
                return;

            string events_source = layoutObject.Parts.Get<EventsPart>().ToString();

            // Text made only of whitespace counts as empty and stops the method.
            if (string.IsNullOrEmpty(events_source.Trim()))
                return;

            // FirstOrDefault takes only the first fragment matching methodId. If that match is not
            // a MethodCode, the "as" cast yields null and nothing is appended, even if a later
            // fragment would qualify.
            MethodCode unconditionalCode = CodeFragment.GetParsedEventLines(events_source)
                .FirstOrDefault(code => code.IsMethodAndEventEqual(methodId)) as MethodCode;

            if (unconditionalCode != null)
            {
                // The unconditional part and the grid-related part come from the same parsed
                // method and are appended in that order.
                AppendUnconditionalEventCodeFromLayout(sb, unconditionalCode);
                AppendGridRelatedEventCodeFromLayout(sb, unconditionalCode);
            }
        }
        #endregion
    }
}
