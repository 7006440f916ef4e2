/*
 * Builds the source text of the generated Start event for a web form designer node by appending
 * code to one StringBuilder. GenerateStartEvent first copies any Start code found in the layout
 * web panel's events. It then follows either a wizard path or a plain path, chosen by IsWizard on
 * the designer's root node. The plain path wraps page opening, grid loads and activity logging in
 * a check for HTTP GET and calls StartPage afterwards. Both paths end with the dynamic layout
 * standard code. The attributes on the class declare the control, method and variable ids that the
 * generator resolves into names.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands.DefaultCommands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Objects.Spec;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.SELDAZOIterator;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Expressions;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.Common.Attributes;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Services;   
using Jalnora.SELDAZO.Common.WebFormParts.Properties;
using Artech.Common;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties.View;
using Jalnora.SELDAZO.Common.WebFormParts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties.Event;
using Jalnora.SELDAZO.Common.Attributes.WebFormParts;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Objects.Entities;
using Jalnora.SELDAZO.Common.Bindings;
using Jalnora.SELDAZO.Common.Objects.Bindings.Properties;
using Jalnora.SELDAZO.Common.Parts;
using LanviRa.Utils;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, MethodDef and VariableDef maps an id (first argument) to a generated name
    // (fourth argument). The code resolves ids such as OpenPage, StartPage and HttpRequest through
    // UserMethodNameController, VariableNameController or SelectChildByInternalName, so renaming
    // an id here breaks those lookups. Some names carry an {InternalName} placeholder.
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmYes", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Exported, "PopOver_UC.ClearComponent", true)]
                    [ControlDef("TableConditionalConfirm", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "TableConditionalConfirm", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog", true)]
    [MethodDef("StartPage", MethodType_Enum.Internal, MethodVisibilityType_Enum.FormAccessible, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Internal, MethodVisibilityType_Enum.FormAccessible, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Internal, MethodVisibilityType_Enum.FormAccessible, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Exported, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Exported, "Refresh", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Internal, MethodVisibilityType_Enum.FormAccessible, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Exported, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Conditioned, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Conditioned, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Conditioned, "'ConfirmYes'", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.FormAndSession, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.FormAndSession, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.FormAndSession, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Exposed, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Exposed, "InCollection", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.FormAndSession, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.FormAndSession, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Exposed, "GridState", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.FormAndSession, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.FormAndSession, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.FormAndSession, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.FormAndSession, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Exposed, "ConfirmationSubId", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Exposed, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Exposed, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Exposed, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.FormAndSession, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.FormAndSession, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.FormAndSession, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Exposed, "ControlsList", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.FormAndSession, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.FormAndSession, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.FormAndSession, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.FormAndSession, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.FormAndSession, "FoundColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.FormAndSession, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.FormAndSession, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.FormAndSession, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.FormAndSession, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.FormAndSession, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.FormAndSession, "GridColumn", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.FormAndSession, "ServerNowVariable", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.FormAndSession, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.FormAndSession, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.FormAndSession, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.FormAndSession, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.FormAndSession, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.FormAndSession, "PopOverControlsItem", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.FormAndSession, "WizardItemIndex", true)]
    [VariableDef("ActivityLogProperties")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator,
        IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
        ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor,
        IDynamicVariablesGenerator, IPopOverGenerator
    {
        // The attribute ties this method to the Start method id. The returned string is the
        // complete event body: layout code first, then the branch-specific code, then the dynamic
        // layout code.
        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            StringBuilder sb;

            // The wizard check reads the designer's root node, not this node. If the root is not a
            // WebFormNode, the as cast passes null to IsWizard.
            bool isWizard = IsWizard(Designer.RootNode as WebFormNode);
            sb = new StringBuilder();
            // Layout code is appended before anything else, so hand-written Start code from the
            // layout runs ahead of all generated initialization in both branches.
            AppendEventCodeFromLayout(sb, "Start");

            if (isWizard)
            {
                // This opening security block is closed by AppendEndObjectSecurityCode near the
                // end of the branch. Everything appended in between falls inside it, so new wizard
                // code should be added before that closing call.
                AppendStartObjectSecurityCode(sb);
                AppendInitializeGridRowsPerPageCode(sb);
                AppendWizardMainStartCode(sb);
                AppendWizardStepStartCode(sb);

                // Wizard SDT loading is only emitted when this form sits inside a wizard, on top
                // of the main and step start code above.
                if (IsInsideWizard())
                {
                    AppendWizardSDTLoad(sb);
                }

                // Append adds no line break after the Do statement, so the text that follows
                // depends on the next appenders to start their own lines.
                sb.Append("Do " + UserMethodNameController.GetUserMethodName(this, "OpenPage"));
                AppendStartEventGridInitializationCode(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);
                // The line break separates the grid and standalone action code from the
                // conditional confirm and line separator code that follows.
                sb.AppendLine();

                if (HasConditionalConfirm())
                {
                    // The child node returned by SelectChildByInternalName is formatted through
                    // {0}, so its string form becomes the control name. The emitted statement
                    // hides the confirm table until it is needed.
                    sb.AppendFormat("{0}.Visible=False", this.SelectChildByInternalName("TableConditionalConfirm"));
                }

                AppendLineSeparatorUserControlStartCode(sb);
                AppendAttributesSectionsInitializationCode(sb);

                // Pop-over controls code is emitted only when the form is in pop-over mode.
                // FillPopOverSDT is given this node as the source.
                if (IsInPopOverMode(this))
                {
                    AppendPopOverControlsCode(sb);
                }

                // Emits the activity log code for the monitored values. It passes the configured,
                // default and item lists together with the source object, and writes into the same
                // builder.
                Utils.CodeMonitoredValues(this.ActivityLogValue,
                        this.ActivityLogDefaultItems,
                        this.ActivityLogItems,
                        this.KBObject,
                        sb);
                AppendEndObjectSecurityCode(sb);
            }
            else
            {
                // The plain form path. Initialization code here is emitted unconditionally, ahead
                // of the GET check, so it runs on every request.
                InitializeConditionalConfirm(sb);
                CodeGridsInitialization(sb);
                CodeAttributesInitialization(sb);
                AppendMultipleSelectionInitializationCode(sb);
                CodeVariablesInitialization(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);

                // Opens an If on the resolved HttpRequest variable. The security, OpenPage, grid
                // load and activity log code up to EndIf is generated only for GET requests, so a
                // postback skips them.
                sb.Append(String.Format("\r\nIf &{0}.Method = SELDAZOHttpMethod.Get", VariableNameController.GetVariableName(this, "HttpRequest")));
                AppendStartObjectSecurityCode(sb);
                // The leading tab indents the Do statement inside the If block. It only affects
                // how the generated text looks.
                sb.Append(String.Format("\r\n\tDo {0}", UserMethodNameController.GetUserMethodName(this, "OpenPage")));

                // Each grid appends its own load code in the order SelectGrids returns them. A
                // form with no grids adds nothing here.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    grid.AppendGridLoadCode(sb);
                }

                // Same activity log emission as the wizard path, but here it sits inside the GET
                // check.
                Utils.CodeMonitoredValues(this.ActivityLogValue,
                        this.ActivityLogDefaultItems,
                        this.ActivityLogItems,
                        this.KBObject,
                        sb);
                // Closes the security block opened at the start of the If, before EndIf, so the
                // two blocks nest properly.
                AppendEndObjectSecurityCode(sb);
                sb.Append("\r\nEndIf");

                // StartPage is called after EndIf, so unlike OpenPage it runs for every request
                // method.
                sb.AppendFormat("\r\nDo {0}", UserMethodNameController.GetUserMethodName(this, "StartPage"));
            }

            // Shared by both branches, so dynamic layout Start code is always the last part of the
            // event.
            AppendDynamicLayoutStandardCode(sb, "Start");

            return sb.ToString();
        }


        // Casts the node's Source to KBObject. A Source of another type raises an
        // InvalidCastException when this property is read, for example by the activity log calls.
        private KBObject KBObject
        {
            get { return (KBObject)((BaseDesignerNode)this).Source; }
        }

        // Pop-over SDT filling is delegated to the shared helper, which writes into the same
        // builder.
        private void AppendPopOverControlsCode(StringBuilder sb)
        {
            Utils_Shared.FillPopOverSDT(sb, this, false);
        }

        /// <summary>
        /// Append sections initialization code inside the Start event
        /// </summary>
        private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
        {
            // Visits every node matched by the //Attributes selection. The foreach casts each
            // match to AttributesNode, so any other node type matched there would throw. Each
            // section's conditions are appended in document order.
            foreach (AttributesNode attList in SelectElements("//Attributes"))
            {
                AppendSectionConditionsInitializationCode(attList, sb);
            }
        }

        private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
        {
            WebPanel WebPanelLayout;
            string eventCode;
            MethodCode methodCodeMatchingMethodId;
            // The layout object is cast to WebPanel, so a layout of another type throws here.
            WebPanelLayout = (WebPanel)GetLayoutObject();
            // Layout events are read only when the layout's property says it has events code.
            // Otherwise nothing is appended and the Start event holds only generated code.
            if (WebPanelLayout.GetPropertyValue<bool>("LanviRa_LayoutTypeHasEventsCode"))
            {
                eventCode = WebPanelLayout.Parts.Get<EventsPart>().Source;
                // An empty or null events source also leaves the builder unchanged.
                if (!String.IsNullOrEmpty(eventCode))
                {
                    // Parses the events source into fragments and takes the first MethodCode whose
                    // Name equals methodId exactly (case-sensitive string comparison). With
                    // methodId "Start", a second Start block in the layout is ignored.
                    methodCodeMatchingMethodId = CodeFragment.GetParsedEventLines(eventCode).FirstOrDefault(fragment => fragment is MethodCode && ((MethodCode)fragment).Name == methodId) as MethodCode;
                    if (methodCodeMatchingMethodId == null)
                    {
                        // A layout without a matching method contributes nothing.
                        return;
                    }
                    // Unconditional layout code is written before the grid-related code, so the
                    // order of these two calls sets the order of the emitted blocks.
                    AppendUnconditionalEventCodeFromLayout(sb, methodCodeMatchingMethodId);
                    AppendGridRelatedEventCodeFromLayout(sb, methodCodeMatchingMethodId);
                }
            }
        }
    }
}
