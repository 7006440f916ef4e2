/*
 * Builds the GeneXus event source text for a web form node's Start event, along with the helpers
 * that feed it. GenerateStartEvent writes everything into one StringBuilder in a fixed order. It
 * starts with any Start code copied from the layout object, then adds one of two sequences, and
 * ends with the dynamic layout code. Which sequence it adds depends on whether a WebFormNode sits
 * above this node. The class attributes declare the variables, controls and methods that the
 * helpers look up by id when they emit names and calls.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Core.AttributesHandling;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.UserControls;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Layout.WindowNavigation;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each definition maps an id used in code to a generated name. For example,
    // GetVariableName("HttpRequest"), GetControlName("TableConditionalConfirm") and
    // CallMethod("OpenPage") resolve through these entries. A name containing {InternalName} is
    // per-instance rather than fixed.
    [VariableDef("Message", VariableVisibilityType_Enum.ReadOnly, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.ReadOnly, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.ReadOnly, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.ReadWrite, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.ReadWrite, "InCollection", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.ReadOnly, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.ReadOnly, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.ReadWrite, "GridState", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.ReadOnly, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.ReadOnly, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.ReadOnly, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.ReadOnly, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.ReadWrite, "ConfirmationSubId", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.ReadWrite, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.ReadWrite, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.ReadWrite, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.ReadOnly, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.ReadOnly, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.ReadOnly, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.ReadWrite, "ControlsList", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.ReadOnly, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.ReadOnly, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.ReadOnly, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.ReadOnly, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.ReadOnly, "FoundColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.ReadOnly, "ColumnTitle", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.ReadOnly, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.ReadOnly, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.ReadOnly, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.ReadOnly, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.ReadOnly, "GridColumn", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.ReadOnly, "ServerNowVariable", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.ReadOnly, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.ReadOnly, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.ReadOnly, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.ReadOnly, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.ReadOnly, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.ReadOnly, "PopOverControlsItem", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.ReadOnly, "WizardItemIndex", true)]
    [VariableDef("ActivityLogProperties")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "PopOver_Section", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "TableConditionalConfirm", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "LineSeparatorUserControl", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("StartPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.BlockStart, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.BlockStart, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.BlockStart, "'U_OpenPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Procedure, MethodVisibilityType_Enum.BlockStart, "'U_WizardConfirm'", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "Refresh", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    public class WebFormNode : BaseDesignerRootNode,
                               IVariablesGenerator,
                               IMethodsGenerator,
                               IWebFormGenerator,
                               IRulesGenerator,
                               IGetCommands,
                               INodeGetDefaultValue,
                               IAbstractWebFormGenerator,
                               ISelectWebFormGenerator,
                               INodeIsVisibleProperty,
                               ILanviRaPreview,
                               IHTMLFormProcessor,
                                IDynamicVariablesGenerator,
                                IPopOverGenerator
    {
        // The attribute binds this generator to the "Start" method definition declared above. The
        // text it returns becomes the body of that event.
        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            // One buffer collects every fragment, so the order of the Append calls below is the
            // order of the generated lines.
            var sb = new StringBuilder();

            // Generate event code from layout page
            bool isWebComponentParentNode = GetParentNodeOfType<WebFormNode>() is WebFormNode;

            // Event code from the layout object goes in first, ahead of both branches, so it runs
            // before any generated initialization.
            AppendEventCodeFromLayout(sb, "Start");

            // True when GetParentNodeOfType finds a WebFormNode above this node. Only this path
            // loads wizard SDT data, and it does so only when IsInsideWizard also holds.
            if (isWebComponentParentNode)
            {
                // This opens the object-security block. AppendEndObjectSecurityCode at the end of
                // the branch closes it, so everything between them is wrapped in the same security
                // code.
                AppendStartObjectSecurityCode(sb);
                AppendInitializeGridRowsPerPageCode(sb);
                AppendWizardMainStartCode(sb);
                AppendWizardStepStartCode(sb);

                // Wizard SDT loading is added only inside a wizard, after the wizard start code
                // and before OpenPage is called.
                if (IsInsideWizard())
                {
                    AppendWizardSDTLoad(sb);
                }

                // OpenPage is called before grid, action, context-help and popover initialization.
                // That initialization therefore sees whatever state the user code in OpenPage set.
                sb.Append("Do " + CallMethod("OpenPage"));

                // Grid Start Event Initialization Code
                AppendStartEventGridInitializationCode(sb);

                AppendStandaloneActionStartEventInitializationCode(sb);
                AppendContextHelpCode(sb);

                // When a conditional confirm exists, the generated code hides its table at start.
                if (HasConditionalConfirm())
                {
                    sb.Append(GetControlName("TableConditionalConfirm") + ".Visible=False");
                }

                AppendLineSeparatorUserControlStartCode(sb);
                AppendAttributesSectionsInitializationCode(sb);

                // Popover component code is emitted only when popover controls exist. A form
                // without them gets no popover lines.
                if (HasPopOverControls())
                {
                    AppendPopOverControlsCode(sb);
                }

                // Activity logging is appended last, just inside the security block, using the
                // configured value, the default items, the item list and the underlying KB object.
                IncorporateActivityLogCode(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KBObject, sb);
                AppendEndObjectSecurityCode(sb);
            }
            else
            {
                // This initialization is emitted outside the HTTP method check, so it runs on
                // every request, not only on GET.
                InitializeConditionalConfirm(sb);
                CodeGridsInitialization(sb);
                CodeAttributesInitialization(sb);
                AppendMultipleSelectionInitializationCode(sb);
                CodeVariablesInitialization(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);

                // This opens a GeneXus If on the HttpRequest variable's Method. Everything until
                // the EndIf on the closing line runs only for GET requests.
                sb.Append(string.Format("\r\nIf &{0}.Method = K2BHttpMethod.Get", GetVariableName("HttpRequest")));
                // The security block opens and closes inside the If. Because of this, EndIf must
                // be appended only after AppendEndObjectSecurityCode.
                AppendStartObjectSecurityCode(sb);
                sb.Append(string.Format("\r\n\tDo {0}", CallMethod("OpenPage")));

                // Each grid returned by SelectGrids gets its own start code, in selection order,
                // inside the GET block. With no grids, nothing is added here.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    AppendGridStartEventCode(grid, sb);
                }

                IncorporateActivityLogCode(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KBObject, sb);
                AppendEndObjectSecurityCode(sb);
                sb.Append("\r\nEndIf");
                // StartPage is called after EndIf, so it runs for every request method, unlike
                // OpenPage, which runs only for GET.
                sb.AppendFormat("\r\nDo {0}", CallMethod("StartPage"));
            }

            // Dynamic layout code for "Start" is appended after either branch, so it is the last
            // fragment in the event.
            AppendDynamicLayoutStandardCode(sb, "Start");

            // The result is the concatenated text, with no further formatting.
            return sb.ToString();
        }

        // Exposes the web panel as a KBObject for the activity log calls.
        private KBObject KBObject => (KBObject)WebPanel;

        // Delegates to the popover extension method on StringBuilder, passing this node and false.
        private void AppendPopOverControlsCode(StringBuilder sb)
        {
            sb.AppendPopOverComponentCode(this, false);
        }

        // SelectElements("//Attributes") returns matching nodes from the whole tree, not just
        // direct children. Each match is cast to AttributesNode by the foreach, so a result of
        // another type would throw. An empty selection adds nothing.
        private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
        {
            foreach(AttributesNode attributesNode in SelectElements("//Attributes"))
            {
                AppendAttributesSectionAttributesId(attributesNode, sb);
            }
        }

        // Copies the body of the layout's event whose name matches methodId into sb. If the layout
        // type has no events code, the source is blank, or no event matches, nothing is added.
        private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
        {
            // The layout object is cast to a WebPanel so that its properties and parts can be
            // read.
            var layoutObject = (Jalnora.Genexus.Common.Objects.WebPanel)GetLayoutObject();

            // The layout's LanviRa_LayoutTypeHasEventsCode property gates the whole lookup. When
            // it is false, the Events part is not read at all.
            if (layoutObject.GetPropertyValue<bool>("LanviRa_LayoutTypeHasEventsCode"))
            {
                // Generate code for event
                string eventsSource = layoutObject.Parts.Get<EventsPart>().Source;

                // Source made only of whitespace counts as empty and returns early, before
                // parsing.
                if (string.IsNullOrEmpty(eventsSource.Trim()))
                    return;

                // Event names are compared ordinally and ignoring case, so "start" or "START" in
                // the layout matches methodId "Start". Only the first match is used. If that match
                // is not a MethodCode, the "as" cast yields null.
                MethodCode methodCode = CodeFragment.GetParsedEventLines(eventsSource).FirstOrDefault(m => string.Compare(m.MethodName, methodId, StringComparison.OrdinalIgnoreCase) == 0) as MethodCode;

                // When no match exists, the method returns without adding anything.
                if (methodCode != null)
                {
                    // Unconditional lines of the layout event are appended before its grid-related
                    // lines, so the generated code keeps that order.
                    this.AppendUnconditionalEventCodeFromLayout(sb, methodCode);
                    this.AppendGridRelatedEventCodeFromLayout(sb, methodCode);
                }
            }
        }
    }
}
