/*
 * Builds the source text of a web form's generated events by appending lines to a caller-supplied
 * StringBuilder through AppendLineCode. The page authorization helper gets its code pieces from
 * GetSecurityCode and surrounds them with calls that use the ActivityList variable. The action
 * helpers query every descendant action group, Action and Actions node and ask each for its Start
 * or Refresh initialization code. The conditional-confirm helper and the two confirm event
 * generators branch on WebFormGenerator, so the same form produces different code for Web and
 * SELDAZOPanel pages.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Interop.CodeSnippets;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using K2BATTIconsResources = LanviRa.Resources.Icons;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.Genexus.Common.Interop.Domains;
using Jalnora.Genexus.Common.Parts.Variables;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Genexus.Common.Attributes;
using Jalnora.Genexus.Common.Types;
using SELDAZO.Packages.Editors.UI.TreeEditor.LayoutManager;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Genexus.Common;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.Interop;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Common.Helpers.Controls;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.Common.Helpers.Structures;
using Jalnora.Genexus.Common.Exceptions;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Exceptions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes declare the variables, methods and controls this node contributes to the
    // generated object; the third argument is the generated name, and some names carry an
    // {InternalName} placeholder. ActivityList, used by CodeCheckAllSecurity, and
    // ConfirmationRequired and ConfirmationSubId, used by InitializeConditionalConfirm, are
    // declared here. The ConfirmYes and ConfirmDialogOK method entries are bound to the two
    // generator methods at the end of the class through their BaseDesignerNodeMethodImplementer
    // names.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(K2BATTIconsResources), CaptionProperties = "Title", InternalNameVisible = false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("Session")]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.EventBody, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.DelegatedEvent, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.DelegatedEvent, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.DelegatedEvent, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.DelegatedEvent, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.DelegatedEvent, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.DelegatedEvent, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.DelegatedEvent, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.DelegatedEvent, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.DelegatedEvent, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.DelegatedEvent, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("OpenPage", MethodType_Enum.EventBody, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.DelegatedEvent, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.DelegatedEvent, MethodVisibilityType_Enum.Private, "Start", false)]
    [MethodDef("StartPage", MethodType_Enum.EventBody, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.EventBody, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Local, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Local, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Local, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Local, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Local, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Local, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Local, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Local, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Local, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IWebFormGenerator, IRulesGenerator, IMethodsGenerator, IGetCommands, INodeIsVisibleProperty, INodeGetDefaultValue, ISelectWebFormGenerator, IAbstractWebFormGenerator, ILanviRaPreview, IVariablesDefinitionGenerator, IForm, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
    {
        #region Initialization

        #region Generator Methods

        // Emits the page-level authorization check into sb. The order is fixed: the activity list
        // is recreated, filled by the authorization code, passed to
        // SELDAZOIsAuthorizedActivityList, and only then followed by the consent code. Emitting
        // the consent code earlier would let it run before the list has been checked.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeCheckAllSecurity(StringBuilder sb)
        {
            // These three locals exist only to receive the out values from GetSecurityCode; only
            // the two code strings are emitted below.
            string authorizationcode;
            string consentauthorizationcode;
            int connectiondefinitionorder;

            // When GetSecurityCode returns false, the method emits nothing at all, not even the
            // list creation, so a page without security code gets no authorization block.
            if (!this.GetSecurityCode(1, out authorizationcode, out consentauthorizationcode, out connectiondefinitionorder))
                return;

            // The leading "&" marks a variable reference in the emitted code. For example, with an
            // ActivityList variable named "ActivityList" this appends "&ActivityList = new
            // SELDAZOActivityList()".
            this.AppendLineCode(sb, "&" + this.ActivityList.Name + " = new SELDAZOActivityList()");

            // The authorization code comes back from GetSecurityCode and is appended as it stands,
            // so it must already be valid event code that fills the list created above.
            this.AppendLineCode(sb, authorizationcode);

            // The list variable is passed by the same "&" name used when it was created, so both
            // lines refer to one variable in the emitted code.
            this.AppendLineCode(sb, "SELDAZOIsAuthorizedActivityList.Call(&" + this.ActivityList.Name + ")");

            this.AppendLineCode(sb, consentauthorizationcode);
        }

        // Emits Start-event initialization in three passes, always in the same order: every
        // descendant ActionGroup, then every Action, then every Actions node. The ".//" paths
        // reach nodes at any depth, and each one is called with an empty first argument and
        // Event_Type.Start. Groups are selected as ActionGroupNode, while the other two passes
        // need only IInitialize. If a query finds no nodes, its pass adds nothing.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void AppendStandaloneActionStartEventInitializationCode(StringBuilder sb)
        {
            foreach (ActionGroupNode actionGroup in this.SelectElements<ActionGroupNode>(".//ActionGroup"))
            {
                // Action groups take part only at Start; the Refresh counterpart below has no
                // group pass.
                this.AppendLineCode(sb, actionGroup.Initialize(string.Empty, Event_Type.Start));
            }

            // A node found by both the ".//Action" and ".//Actions" queries would be initialized
            // once per query, because the passes do not share any record of visited nodes.
            foreach (IInitialize initializeNode in this.SelectElements<IInitialize>(".//Action"))
            {
                this.AppendLineCode(sb, initializeNode.Initialize(string.Empty, Event_Type.Start));
            }

            foreach (IInitialize initializeNode2 in this.SelectElements<IInitialize>(".//Actions"))
            {
                this.AppendLineCode(sb, initializeNode2.Initialize(string.Empty, Event_Type.Start));
            }
        }

        // The Refresh counterpart of the Start helper: it runs the Action and Actions passes with
        // Event_Type.Refresh and skips action groups. Keeping the same Action-then-Actions order
        // as the Start helper makes both events emit their initialization in matching sequence.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeInitializeStandAloneActionsRefresh(StringBuilder sb)
        {
            foreach (IInitialize initializeNode in this.SelectElements<IInitialize>(".//Action"))
            {
                // Each Initialize result is appended as one AppendLineCode call, in query order.
                this.AppendLineCode(sb, initializeNode.Initialize(string.Empty, Event_Type.Refresh));
            }

            foreach (IInitialize initializeNode2 in this.SelectElements<IInitialize>(".//Actions"))
            {
                this.AppendLineCode(sb, initializeNode2.Initialize(string.Empty, Event_Type.Refresh));
            }
        }

        // Emits code only when HasConditionalConfirm is true. The emitted code first clears the
        // ConfirmationRequired flag. For every generator other than Web, it also hides the
        // ConfirmationSubId control.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void InitializeConditionalConfirm(StringBuilder sb)
        {
            if (this.HasConditionalConfirm())
            {
                // The variable object is joined to "&" by string concatenation, so the emitted
                // line uses its string form, for example "&ConfirmationRequired = False".
                this.AppendLineCode(sb, "&" + this.ConfirmationRequired + " = False");
                // Worked case: with WebFormGenerator set to SELDAZOPanel, both lines are emitted.
                // With Web, only the flag reset is emitted, because the Web page uses the
                // K2BT_ConfirmDialog control declared above rather than this visibility toggle.
                if (this.WebFormGenerator != WebFormGenerators_Enum.Web)
                {
                    this.AppendLineCode(sb, "&" + this.ConfirmationSubId + ".Visible = False");
                }
            }
        }
        #endregion

        //Events Generator

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ConfirmYes")]
        public string GenerateConfirmYesEvent()
        {
            // ConfirmYes and ConfirmDialogOK share the same body. Each emits it only for its own
            // generator, SELDAZOPanel here and Web below, so at most one of the two events gets
            // code for a given page.
            if (this.WebFormGenerator == WebFormGenerators_Enum.SELDAZOPanel)
            {
                // The shared body comes from GenerateConfirmOKEventContents, so changing it
                // affects both confirm events.
                return this.GenerateConfirmOKEventContents();
            }
            // Returned for Web and any other non-SELDAZOPanel generator; for Web, the body is
            // produced by GenerateConfirmDialogOKEvent instead.
            return null;
        }

        // Bound to the ConfirmDialogOK method entry, which the attributes delegate to
        // K2BT_ConfirmDialog.OnOKClicked. This is the Web-side half of the pair described in
        // GenerateConfirmYesEvent.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ConfirmDialogOK")]
        public string GenerateConfirmDialogOKEvent()
        {
            // Only the Web generator gets the shared OK body here; SELDAZOPanel gets it through
            // ConfirmYes.
            if (this.WebFormGenerator == WebFormGenerators_Enum.Web)
            {
                return this.GenerateConfirmOKEventContents();
            }
            // For SELDAZOPanel and any other non-Web generator, this event has no body.
            return null;
        }
        #endregion
    }
}
