/*
 * Builds the source text of a web panel's Start event from this node's tree and its layout object.
 * GenerateStartEvent fills a single StringBuilder in a fixed order: any Start code found in the
 * layout's events part comes first, then one of two bodies picked by IsMainVersion, then the
 * dynamic-layout standard code. The private helpers below each append one part to that shared
 * builder and return nothing. The attribute list declares the controls, methods and variables that
 * the generated code refers to by id, through lookups such as GetControlName, GetVariableName and
 * GetProperty.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.StringFormatHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WizardHelpers;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using System.Linq;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, MethodDef and VariableDef entry pairs an id with the name written into the
    // generated code, and some names carry an {InternalName} placeholder. The ids used further
    // down ("TableConditionalConfirm", "HttpRequest", "OpenPage", "StartPage") all appear in this
    // list, so renaming an id here means changing the matching string lookup as well.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof (Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    #region Nodes Generator

    #region Grid Nodes
    [ControlDef("ContextHelpUserControl", ControlType_Enum.WebForm, ControlVisibilityType_Enum.Normal, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.WebForm, ControlVisibilityType_Enum.Normal, "LineSeparatorUserControl", true)]
    [ControlDef("PopOverSection", ControlType_Enum.WebForm, ControlVisibilityType_Enum.Normal, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.WebForm, ControlVisibilityType_Enum.Normal, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.WebForm, ControlVisibilityType_Enum.Normal, "PopOver_UC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebForm, ControlVisibilityType_Enum.Normal, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.WebForm, ControlVisibilityType_Enum.Normal, "I_ButtonConfirmNo", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.WebForm, ControlVisibilityType_Enum.Normal, "I_ButtonConfirmYes", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.WebForm, ControlVisibilityType_Enum.Normal, "Section_CondConf_Dialog", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.WebForm, ControlVisibilityType_Enum.Normal, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.WebForm, ControlVisibilityType_Enum.Normal, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.WebForm, ControlVisibilityType_Enum.Normal, "TableConditionalConfirm", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("OpenPage", MethodType_Enum.External, MethodVisibilityType_Enum.Internal, "'U_OpenPage'")]

    #endregion

    #region Grid State & Wizards Methods
    [MethodDef("UserWizardConfirm", MethodType_Enum.External, MethodVisibilityType_Enum.Internal, "'U_WizardConfirm'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.External, MethodVisibilityType_Enum.Internal, "'U_RefreshPage'")]
    [MethodDef("StartPage", MethodType_Enum.External, MethodVisibilityType_Enum.Internal, "'U_StartPage'")]
    #endregion

    #region Events
    [MethodDef("ConfirmNo", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("Start", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "Start")]
    [MethodDef("Refresh", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "Refresh")]
    #endregion


    #region Grid State
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Hidden, "Message")]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Hidden, "TrnContext")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Internal, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Internal, "InCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hidden, "TrnContextAtt")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Hidden, "GridStateFilterValue", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Hidden, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Hidden, "ServerDateVariable", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Hidden, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Internal, "GridState", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Hidden, "HttpRequest")]
    #endregion

    #region Conditional Confirms Variables
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hidden, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Internal, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Internal, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Internal, "ActivityListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hidden, "ConfirmMessage", true)]
    #endregion

    #region - Help Context and Controls Variables -
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Internal, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hidden, "ControlsListItem", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Hidden, "ServerNowVariable", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Hidden, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Hidden, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hidden, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Hidden, "PopOverSelectedUrl", true)]
    #endregion - Help Context and Controls Variables -

    #region - Select Window Dialog Variables -
    [VariableDef("Window", VariableVisibilityType_Enum.Hidden, "Window")]
    #endregion - Select Window Dialog Variables -
    #region - Custom Select Variables -
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Hidden, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Hidden, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Hidden, "ColumnTitle", true)]
    #endregion - Custom Select Variables -

    #region - Wizard Variables -
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Hidden, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Hidden, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Hidden, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Hidden, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Hidden, "PopOverControls", true)]
    #endregion - Wizard Variables -

    #region - Activity Log Variables -
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    #endregion - Activity Log Variables -

    #endregion

    #region Node Generator Interafaces

    #region Variables
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue,
        IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region Events an Methods
        #region Public
        // The implementer attribute binds this method to the "Start" method id declared above with
        // MethodDef. The method returns the complete event body as one string, and its parts are
        // appended strictly in order, so moving a call moves that code within the generated event.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            StringBuilder sbCode;
            // This choice of branch governs almost all of the output. The root node's VersionOf is
            // passed through an as-cast, so a VersionOf that is not a WebFormNode reaches
            // IsMainVersion as null.
            bool isMainVersion = IsMainVersion(GetRootNode().VersionOf as WebFormNode);
            sbCode = new StringBuilder();
            // Layout-supplied Start code is appended before either branch, so it runs ahead of the
            // security, grid and wizard initialization below.
            AppendEventCodeFromLayout(sbCode, "Start");
            // The main version emits its whole body unconditionally. Security start and end code
            // wrap every step between them, the activity-log rule included.
            if (isMainVersion)
            {
                //Per-Standalone Version
                AppendStartObjectSecurityCode(sbCode);
                AppendInitializeGridRowsPerPageCode(sbCode);
                AppendWizardMainStartCode(sbCode);
                this.AppendWizardStepStartCode(sbCode);
                // The wizard SDT load is emitted only when the node sits inside a wizard. The
                // main-start and step-start calls above it are made in every case.
                if (IsInsideWizard())
                    AppendWizardSDTLoad(sbCode);
                // No line break is appended after this statement, so the grid initialization
                // appended next must supply its own leading break.
                sbCode.Append("Do " + GetProperty("OpenPage"));
                AppendStartEventGridInitializationCode(sbCode);
                AppendStandaloneActionStartEventInitializationCode(sbCode);
                // This AppendLine ends the block of initialization code. The conditional-confirm
                // line that may follow then starts on its own line.
                sbCode.AppendLine();
                // The TableConditionalConfirm control is only referenced when a conditional
                // confirm exists. In that case it starts hidden.
                if (HasConditionalConfirm())
                    sbCode.Append(GetControlName("TableConditionalConfirm") + ".Visible=False");
                AppendLineSeparatorUserControlStartCode(sbCode);
                AppendAttributesSectionsInitializationCode(sbCode);
                // Pop-over control code is added only when pop-overs are present, so panels
                // without them get no pop-over statements.
                if (HasPopOvers())
                    AppendPopOverControlsCode(sbCode);

                AppendActivityLogRule(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.KBObject, sbCode);
                this.AppendEndObjectSecurityCode(sbCode);
            }
            else
            {
                //Version
                InitializeConditionalConfirm(sbCode);
                CodeGridsInitialization(sbCode);
                CodeAttributesInitialization(sbCode);
                AppendMultipleSelectionInitializationCode(sbCode);
                CodeVariablesInitialization(sbCode);
                AppendStandaloneActionStartEventInitializationCode(sbCode);
                // In a non-main version, all initialization above this line runs on every request.
                // The security code, the OpenPage call, the grid navigation rules and the activity
                // log sit inside this If, so they run only for GET requests. The matching EndIf is
                // appended further down.
                sbCode.Append(String.Format("\r\nIf &{0}.Method = SELDAZOHttpMethod.Get", GetVariableName("HttpRequest")));
                AppendStartObjectSecurityCode(sbCode);
                // The tab character indents the OpenPage call inside the If block. The emitted
                // text reads "Do " followed by the name that GetProperty returns.
                sbCode.Append(String.Format("\r\n\tDo {0}", GetProperty("OpenPage")));

                // Each grid returned by SelectGrids writes its navigation rules straight into the
                // same builder, still inside the GET-only block.
                foreach (BaseGridNode ancestralGrid in this.SelectGrids())
                {
                    ancestralGrid.GenerateNavigationRules(sbCode);
                }

                AppendActivityLogRule(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.KBObject, sbCode);
                this.AppendEndObjectSecurityCode(sbCode);
                // The leading \r\n puts EndIf on its own line, and AppendLine ends that line.
                // Because of that, the StartPage call that follows sits outside the If and runs
                // for every request.
                sbCode.AppendLine("\r\nEndIf");
                sbCode.AppendFormat("\r\nDo {0}", GetProperty("StartPage"));
            }

            // Both branches end with the dynamic-layout standard code for "Start", so it is always
            // the last part of the event body.
            AppendDynamicLayoutStandardCode(sbCode, "Start");

            return sbCode.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendPopOverControlsCode(StringBuilder sb)
        {
            // The whole task is delegated to the shared pop-over helper, which gets this node and
            // a false flag. GenerateStartEvent only reaches this wrapper when HasPopOvers is true.
            PopOverHelper.AppendPopOverControlsCode(sb, this, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
        {
            // The "//Attributes" path selects Attributes nodes at any depth, not only direct
            // children. Each node found gets its own initialization code, in the order
            // SelectElements returns them.
            foreach (AttributesNode ancestralAttributesNode in this.SelectElements("//Attributes"))
            {
                GenerateAttributesNodeInitializeCode(ancestralAttributesNode, sb);
            }

        }
        
        // The method copies the body of one named event from the layout object's events part into
        // the generated code. GenerateStartEvent passes "Start". If the layout has no events code,
        // the source is blank, or no event matches the id, nothing is appended.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
        {
            // This is a direct cast, so a layout object that is not a WebPanel throws
            // InvalidCastException rather than being skipped.
            Jalnora.Genexus.Common.Objects.WebPanel layoutWebPanel = (Jalnora.Genexus.Common.Objects.WebPanel)this.GetLayoutObject();
            // The boolean layout property is checked first. When it is false, the events part is
            // never read or parsed.
            if (layoutWebPanel.GetPropertyValue<bool>("LanviRa_LayoutTypeHasEventsCode"))
            {
                string projectFirstObject = layoutWebPanel.Parts.Get<Jalnora.Genexus.Common.Parts.EventsPart>().Source;
                // Empty or whitespace-only source is treated the same as having no events code.
                if (!String.IsNullOrWhiteSpace(projectFirstObject))
                {
                    var methods = CodeFragment.GetParsedEventLines(projectFirstObject);
                    // The match on MethodId ignores case, so a layout event named "start" matches
                    // "Start". Only the first match is used. The as-cast turns a matching element
                    // that is not a MethodCode into null, and that match is then skipped.
                    MethodCode eventMethod = methods.FirstOrDefault(m => String.Equals(m.MethodId, methodId, StringComparison.InvariantCultureIgnoreCase)) as MethodCode;
                    if (eventMethod != null)
                    {
                        // The unconditional part of the layout event is appended before the
                        // grid-related part. Both are taken from the same parsed MethodCode.
                        AppendUnconditionalEventCodeFromLayout(sb, eventMethod);
                        AppendGridRelatedEventCodeFromLayout(sb, eventMethod);
                    }
                }
            }
                
        }


        #endregion
        #endregion
    }

    #endregion

    #endregion
}
