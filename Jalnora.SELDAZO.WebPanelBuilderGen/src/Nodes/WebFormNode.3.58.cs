/*
 * Produces the generated event and subroutine code for a web form designer node as plain text,
 * building it in a StringBuilder through a chain of helper append calls. The class attributes
 * declare the methods, variables and controls the node contributes to the form. The Refresh and
 * Start generators each take one of two paths, chosen by whether the layout web form is a
 * MasterPageNode. Both paths start with code taken from the layout and end with dynamic layout
 * standard code. Per-grid code is emitted once for each grid that SelectGrids returns.
 */
using Artech.Architecture.UI.Framework.Configuration;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Artech.Udm.Framework;
using LanviRa.Utils;
using Monitor = System.Threading.Monitor;
using Convert = System.Convert;
using System.Text;
using System.Collections.Generic;
using System;
using Artech.Architecture.UI.Framework.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Registers the node under the name "WebForm", with an icon taken from the Icons resource
    // type, its internal name hidden, and its caption read from the Title property; the MethodDef,
    // VariableDef and ControlDef attributes below list the events, variables and controls the node
    // contributes, each mapped to the name given as its fourth argument.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]

    [MethodDef("Refresh", MethodType_Enum.SharedWithEvent, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.SharedWithEvent, MethodVisibilityType_Enum.Public, "Start", false)]

    [MethodDef("ConfirmYes", MethodType_Enum.SharedWithEvent, MethodVisibilityType_Enum.SameAsLayoutNode, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.SharedWithEvent, MethodVisibilityType_Enum.SameAsLayoutNode, "'ConfirmNo'", true)]

    [MethodDef("StartPage", MethodType_Enum.EventUserDefinedOnly, MethodVisibilityType_Enum.CommonForPartMethods, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.EventUserDefinedOnly, MethodVisibilityType_Enum.CommonForPartMethods, "'U_OpenPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.EventUserDefinedOnly, MethodVisibilityType_Enum.CommonForPartMethods, "'U_RefreshPage'", false)]

    [MethodDef("GlobalWizardConfirm", MethodType_Enum.SharedWithEvent, MethodVisibilityType_Enum.SameAsLayoutNode, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.EventUserDefinedOnly, MethodVisibilityType_Enum.CommonForPartMethods, "'U_WizardConfirm'", true)]

    [VariableDef("Window", VariableVisibilityType_Enum.CommonForPartMethods, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.CommonForPartMethods, "Message", false)]

    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.SameAsLayoutNode, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.SameAsLayoutNode, "InCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.CommonForPartMethods, "TrnContext", false)]

    [VariableDef("GridState", VariableVisibilityType_Enum.SameAsLayoutNode, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.CommonForPartMethods, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.CommonForPartMethods, "TrnContextAtt", false)]

    [VariableDef("GridStateKey", VariableVisibilityType_Enum.CommonForPartMethods, "GridStateKey", true)]

    [VariableDef("HttpRequest", VariableVisibilityType_Enum.CommonForPartMethods, "HttpRequest", false)]

    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.CommonForPartMethods, "ConfirmationRequired", true)]

    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.SameAsLayoutNode, "ActivityListItem", true)]


    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.CommonForPartMethods, "ConfirmMessage", true)]

    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.SameAsLayoutNode, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.SameAsLayoutNode, "ActivityList", true)]

    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.SameAsLayoutNode, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.CommonForPartMethods, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.SameAsLayoutNode, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.CommonForPartMethods, "ControlsListItem", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.CommonForPartMethods, "ServerDateVariable", true)]

    [VariableDef("GridColumn", VariableVisibilityType_Enum.CommonForPartMethods, "GridColumn", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.CommonForPartMethods, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.CommonForPartMethods, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.CommonForPartMethods, "GridColumnSelectedByDefault", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.CommonForPartMethods, "K2BFilterValuesSDTItem_{InternalName}", true)]

    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.CommonForPartMethods, "MultipleFilterItem_{InternalName}", true)]


    [VariableDef("AttributeName", VariableVisibilityType_Enum.CommonForPartMethods, "AttributeName", true)]

    [VariableDef("StepCompleted", VariableVisibilityType_Enum.CommonForPartMethods, "WizardStepCompleted", true)]

    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.CommonForPartMethods, "WizardMainSDT", true)]

    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.CommonForPartMethods, "ServerNowVariable", true)]


    [VariableDef("WizardData", VariableVisibilityType_Enum.CommonForPartMethods, "WizardData", true)]

    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.CommonForPartMethods, "WizardItemInCollection", true)]

    [VariableDef("GridColumns", VariableVisibilityType_Enum.CommonForPartMethods, "GridColumns", true)]

    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.CommonForPartMethods, "CurrentColumn", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.CommonForPartMethods, "WizardItemIndex", true)]



    [VariableDef("FoundColumn", VariableVisibilityType_Enum.CommonForPartMethods, "FoundColumn", true)]

    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.SameAsLayoutNode, ControlVisibilityType_Enum.OnlyChildLayoutCode, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.SameAsLayoutNode, ControlVisibilityType_Enum.OnlyChildLayoutCode, "Section_CondConf_Dialog_Inner", true)]

    [ControlDef("ButtonConfirmYes", ControlType_Enum.SameAsLayoutNode, ControlVisibilityType_Enum.OnlyChildLayoutCode, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.SameAsLayoutNode, ControlVisibilityType_Enum.OnlyChildLayoutCode, "I_ButtonConfirmNo", true)]

    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.SameAsLayoutNode, ControlVisibilityType_Enum.OnlyChildLayoutCode, "Confirm_Hidden_ActionsTable", true)]

    [ControlDef("TableConditionalConfirm", ControlType_Enum.SameAsLayoutNode, ControlVisibilityType_Enum.OnlyChildLayoutCode, "TableConditionalConfirm", true)]


    [ControlDef("LineSeparatorUserControl", ControlType_Enum.SameAsLayoutNode, ControlVisibilityType_Enum.OnlyChildLayoutCode, "LineSeparatorUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.SameAsLayoutNode, ControlVisibilityType_Enum.OnlyChildLayoutCode, "Table_LineSeparator_ContextHelp_Container", true)]

    [ControlDef("ContextHelpUserControl", ControlType_Enum.SameAsLayoutNode, ControlVisibilityType_Enum.OnlyChildLayoutCode, "ContextHelpUserControl", true)]


    public partial class WebFormNode : BaseDesignerRootNode,
        IVariablesGenerator,
        IMethodsGenerator, IWebFormGenerator,
        IRulesGenerator, IGetCommands,
        INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
    {
        // Supplies the body of the StartPage user subroutine, which is only a one-line comment, so
        // a generated form starts with an empty hook that the user fills in.
        [BaseDesignerNodeMethodImplementerAttribute("StartPage")]
        public static string GenerateStartPageSubroutine()
        {
            return "// This Method Will Be Invoked every Page Load";
        }

        // Supplies the body of the OpenPage user subroutine, which is likewise a one-line comment
        // placeholder.
        [BaseDesignerNodeMethodImplementerAttribute("OpenPage")]
        public static string GenerateOpenPageSubroutine()
        {
            return "// This Method Will Be Invoked on Page Load only once";
        }

        // Builds the Refresh event text; the boolean below is true only when the layout web form
        // is a MasterPageNode, and it selects which of the two branches runs.
        [BaseDesignerNodeMethodImplementerAttribute("Refresh")]
        public string GenerateRefreshEvent()
        {
            StringBuilder eventCode = null;
            bool containsMethods = GetLayoutWebForm() is MasterPageNode;
            eventCode = new StringBuilder();
            // Layout-supplied Refresh code is written first, so every generated statement in
            // either branch comes after it.
            AppendEventCodeFromLayout(eventCode, "Refresh");
            if(!containsMethods)
            {
                // Non-master path: for each grid, the grid's own refresh code is followed by
                // paging, multiple-selection, runtime-selection and SDT updates, so a form with
                // three grids gets three such blocks in SelectGrids order.
                foreach (BaseGridNode grid in this.SelectGrids())
                {
                    grid.AppendRefreshEventCode(eventCode);
                    CodeUpdatePagingControls(eventCode, grid);
                    CodeUpdateMultipleSelectionVariables(eventCode, grid);
                    CodeUpdateRunTimeSelection(eventCode, grid);
                    CodeUpdateSDTRoutines(eventCode, grid);
                }
                // Form-wide refresh steps run after all grid blocks, and security checks come
                // before the RefreshPage call so user code sees the updated state.
                CodeUpdateConditionalConfirmVariables(eventCode);
                CodeInitializeComboActions(eventCode);
                CodeUpdateAttributesSDTRoutines(eventCode);
                CodeCheckAllSecurity(eventCode);
                // Emits a call such as "Do <RefreshPage name>" on a new line, using the name that
                // GetNodeMethodName returns for the RefreshPage method.
                eventCode.AppendFormat("\r\nDo {0}", GetNodeMethodName("RefreshPage"));
            }
            else
            {
                // Master-page path: main object security is emitted first, and the wizard SDT load
                // is added only when GetWizardMainNode returns a node.
                AppendMainObjectSecurityCode(eventCode);
                if (GetWizardMainNode() != null)
                {
                    AppendWizardSDTLoad(eventCode);
                }
                // StartPage is called here, before the initialization code for conditional
                // confirm, grids, multiple selection, attributes, variables and standalone
                // actions.
                eventCode.AppendFormat("\r\nDo {0}", GetNodeMethodName("StartPage"));
                InitializeConditionalConfirm(eventCode);
                CodeGridsInitialization(eventCode);
                AppendMultipleSelectionInitializationCode(eventCode);
                CodeAttributesInitialization(eventCode);
                CodeVariablesInitialization(eventCode);
                CodeInitializeStandAloneActionsRefresh(eventCode);

                // For each grid, the selection and SDT updates are followed by a blank line that
                // separates one grid's block from the next.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    CodeUpdateMultipleSelectionVariables(eventCode, grid);
                    CodeUpdateRunTimeSelection(eventCode, grid);
                    CodeUpdateSDTRoutines(eventCode, grid);
                    eventCode.AppendLine();
                    // Grids that report no HTTP GET refresh code, or whose generated GET code
                    // comes out empty, are skipped, so no empty If/EndIf block is written.
                    if (!grid.HasHttpGetRefreshCode())
                        continue;
                    StringBuilder innerCode = new StringBuilder();
                    grid.AppendHttpGetRefreshCode(innerCode);
                    if (string.IsNullOrEmpty(innerCode.ToString()))
                        continue;
                    // Wraps the grid's GET-only code in an If on the request method; with a
                    // variable name of HttpRequest this emits "If &HttpRequest.Method =
                    // K2BHttpMethod.Get", then the inner code, then EndIf.
                    eventCode.Append(String.Format("\r\nIf &{0}.Method = K2BHttpMethod.Get\r\n", GetNodeVariableName("HttpRequest")));
                    eventCode.Append(innerCode);
                    eventCode.AppendLine("\r\nEndIf");
                }

                // After the grid loop, combo actions come before security here, which is the
                // reverse of the non-master branch; the order decides where each block lands in
                // the event text.
                CodeInitializeComboActions(eventCode);
                CodeCheckAllSecurity(eventCode);
                CodeUpdateAttributesSDTRoutines(eventCode);
                eventCode.AppendFormat("\r\nDo {0}", GetNodeMethodName("RefreshPage"));
            }
            // Runs on both paths, so dynamic layout Refresh code is always the last part of the
            // event.
            AppendDynamicLayoutStandardCode(eventCode, "Refresh");
            return eventCode.ToString();
        }

        // Builds the Start event text and uses the same MasterPageNode test as the Refresh
        // generator to choose a branch.
        [BaseDesignerNodeMethodImplementerAttribute("Start")]
        public string GenerateStartEvent()
        {
            StringBuilder eventCode = null;
            bool containsMethods = GetLayoutWebForm() is MasterPageNode;
            eventCode = new StringBuilder();
            AppendEventCodeFromLayout(eventCode, "Start");
            if(!containsMethods)
            {
                // Non-master path: conditional confirm, grids, attributes, multiple selection,
                // variables and standalone actions are initialized before any request-method
                // check, so they run on every Start.
                InitializeConditionalConfirm(eventCode);
                CodeGridsInitialization(eventCode);
                CodeAttributesInitialization(eventCode);
                AppendMultipleSelectionInitializationCode(eventCode);
                CodeVariablesInitialization(eventCode);
                AppendStandaloneActionStartEventInitializationCode(eventCode);

                // Opens an If on the GET method with no trailing line break; the security code,
                // the OpenPage call and each grid's start code that follow all sit inside this
                // block until the EndIf.
                eventCode.Append(String.Format("\r\nIf &{0}.Method = K2BHttpMethod.Get", GetNodeVariableName("HttpRequest")));
                AppendMainObjectSecurityCode(eventCode);
                eventCode.Append(String.Format("\r\n\tDo {0}", GetNodeMethodName("OpenPage")));
                foreach (BaseGridNode grid in SelectGrids())
                {
                    grid.AppendStartEventCode(eventCode);
                }
                eventCode.AppendLine("\r\nEndIf");
                // StartPage is called after the EndIf, so it runs for every request method, while
                // OpenPage runs only for GET.
                eventCode.AppendFormat("\r\nDo {0}", GetNodeMethodName("StartPage"));
            }
            else
            {
                // Master-page path: security, grid rows-per-page and wizard main and step start
                // code are emitted before the OpenPage call.
                AppendMainObjectSecurityCode(eventCode);
                AppendInitializeGridRowsPerPageCode(eventCode);
                AppendWizardMainStartCode(eventCode);
                AppendWizardStepStartCode(eventCode);
                // The wizard SDT is loaded only when the node is inside a wizard, which is a
                // different test from the GetWizardMainNode check in the Refresh generator.
                if (IsInsideWizard())
                {
                    AppendWizardSDTLoad(eventCode);
                }
                // Unlike the other calls, this one has no leading line break, so it is written
                // straight after whatever the wizard helpers left at the end of the builder.
                eventCode.Append("Do " + GetNodeMethodName("OpenPage"));
                AppendStartEventGridInitializationCode(eventCode);
                AppendStandaloneActionStartEventInitializationCode(eventCode);
                eventCode.AppendLine();
                // Hides the conditional confirm table at start only when the form has a
                // conditional confirm, and writes the control name that GetNodeControlName returns
                // for TableConditionalConfirm.
                if (HasConditionalConfirm())
                {
                    eventCode.Append(GetNodeControlName("TableConditionalConfirm") + ".Visible=False");
                }
                // The line-separator control and the attributes sections are initialized last in
                // this branch, after the confirm table is hidden.
                AppendLineSeparatorUserControlStartCode(eventCode);
                AppendAttributesSectionsInitializationCode(eventCode);
            }
            // Dynamic layout Start code is always appended at the end, whichever branch ran.
            AppendDynamicLayoutStandardCode(eventCode, "Start");
            return eventCode.ToString();
        }

        // Emits initialization code for each multiple-attributes section, in the order that
        // SelectElements returns them.
        void AppendAttributesSectionsInitializationCode(StringBuilder sb)
        {
            // The foreach casts each selected element to AttributesNode, so any element of another
            // type raises an InvalidCastException; an empty result writes nothing.
            IList<BaseDesignerNode> attsSections = SelectElements("//Attributes");
            foreach (AttributesNode sec in attsSections)
            {
                CodeInitializeMultipleAttributesSection(sec, sb);
            }
        }

    }
}
