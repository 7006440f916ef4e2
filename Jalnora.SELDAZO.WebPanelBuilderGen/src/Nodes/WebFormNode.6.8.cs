/*
 * Builds fragments of generated event code for the web form node, written into a shared
 * StringBuilder through AppendWithLine. The class-level attributes declare the methods, user
 * controls and variables the node contributes, and the helper methods look up those names through
 * GetVariableName, GetMethodCodeReference and GetLocalizedControlCodeReference, so a name used in
 * a helper must match an attribute entry. Each helper checks the state of the grid or form first
 * and writes nothing when its condition does not hold. This lets a caller invoke any of them
 * unconditionally while assembling an event body. Apart from the builder, the helpers share no
 * state, so the order in which they are called only sets the order of the emitted lines.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.GXplorer.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Common.Properties;
using Jalnora.Common;
using Jalnora.SELDAZO.Common.Data;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.PopOverNodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebForm;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Designer metadata for the node: one NodeDefinition, then MethodDef, ControlDef and
    // VariableDef entries pairing a logical key with the name used in generated code. The helpers
    // below resolve names by these keys, for example "ConfirmationRequired" or "ActivityList".
    // Three variable names contain the literal text {InternalName}, so their generated names vary
    // with the node's internal name rather than being fixed strings. Renaming a key here without
    // updating every lookup that uses it would break those lookups.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel",
                    typeof(LanviRa.Resources.Icons),
                    InternalNameVisible = false,
                    CaptionProperties = "Title")]
    //Methods
    [MethodDef("Start", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled")]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed")]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_OpenPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]

    [MethodDef("ConfirmDialogOK", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]

    [MethodDef("PopOverActivateComponent", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent")]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent")]

    //User Controls
    [ControlDef("ModalWebComponent", ControlType_Enum.None, ControlVisibilityType_Enum.None, "K2BT_ModalWindowComponent")]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.None, ControlVisibilityType_Enum.None, "K2BT_ConfirmDialog")]
    [ControlDef("ModalWindow", ControlType_Enum.None, ControlVisibilityType_Enum.None, "K2BT_ModalWindow")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.None, ControlVisibilityType_Enum.None, "Table_LineSeparator_ContextHelp_Container")]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.None, "LineSeparatorUserControl")]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.None, "ContextHelpUserControl")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.None, ControlVisibilityType_Enum.None, "PopOver_UC")]
    [ControlDef("PopOverSection", ControlType_Enum.None, ControlVisibilityType_Enum.None, "PopOver_Section")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.None, ControlVisibilityType_Enum.None, "PopOver_WC")]

    //Variables
    [VariableDef("Guid")]
    [VariableDef("Session")]
    [VariableDef("Window", VariableVisibilityType_Enum.External, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.External, "Message", false)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.External, "WizardData")]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Dynamic, "InCollection")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.External, "HttpRequest", false)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.External, "WizardItemIndex")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.External, "WizardStepCompleted")]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.External, "WizardMainSDT")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.External, "WizardItemInCollection")]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.External, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.External, "TrnContextAtt", false)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.External, "ServerNowVariable")]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.External, "ServerDateVariable")]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.External, "ConfirmMessage")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Dynamic, "ControlsList")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.External, "ControlsListItem")]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Dynamic, "ConfirmationSubId")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Dynamic, "ActivityList")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Dynamic, "ActivityListItem")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.External, "ConfirmationRequired")]
    [VariableDef("GridState", VariableVisibilityType_Enum.Dynamic, "GridState")]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.External, "GridStateKey")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.External, "GridStateFilterValue")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Dynamic, "MultiRowCurrentIndex")]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.External, "SavedGridView")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Dynamic, "LineSeparatorControlsList")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.External, "LineSeparatorControlsListItem")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]

    //GridConfiguration
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.External, "GridConfiguration")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.External, "GridColumn")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.External, "GridColumns")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.External, "CurrentColumn")]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.External, "GridColumnSelectedByDefault")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.External, "FoundColumn")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.External, "ColumnTitle")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.External, "AttributeName")]


    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.External, "SELDAZOFilterValuesSDTItem_{InternalName}")]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.External, "MultipleFilterItem_{InternalName}")]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.External, "SELDAZOFilterValuesSDT_{InternalName}")]



    //Popover
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.External, "PopOverSelectedUrl")]

    //Popover Controls SDT
    [VariableDef("OutFile")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.External, "PopOverControls")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.External, "PopOverControlsItem")]

    //Modal Event
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.External, "ModalEventReturnValues")]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.External, "ModalEventProgramName")]

    //Model Window
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.External, "ModalWindowOrigin")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
        IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
        ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, 
            Jalnora.SELDAZO.Common.IForm
    {
        // Emits the paging refresh for one grid: optional counter resets followed by a call to the
        // grid's UpdatePagingControls subroutine.
        protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
        {
            // Both conditions are required. A grid loaded without a base table, or one with
            // HasPaging false, produces no paging code at all.
            if (GetLoadingType(baseGridNode) == BaseGridNode.GridType_Enum.WithBaseTable &&
                baseGridNode.HasPaging)
            {
                // The LoadCount and HasNextPage resets are emitted only for grids with no
                // alternative paging. With alternative paging defined, only the Do call below is
                // written.
                if (!IsAnyAlternativePagingForGridDefined(baseGridNode))
                {
                    AppendWithLine(sb, "&" + baseGridNode.GetVariableName("LoadCount") + "= 0");
                    AppendWithLine(sb, "&" + baseGridNode.GetVariableName("HasNextPage") + "= False");
                }
                // The leading \r\n puts a blank line before the Do statement. The call is emitted
                // in both branches, after any resets, so the subroutine reads the reset values.
                AppendWithLine(sb, "\r\nDo {0}", baseGridNode.GetMethodCodeReference("UpdatePagingControls"));
            }
        }

        // Emits a statement that rebuilds the grid's multiple-selection Items collection from its
        // XMLItems variable.
        protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
        {
            // The type test fails for null and for any other kind of node, so grids without a
            // MultipleSelectionNode emit nothing. The selection node is fetched again for each
            // name below, which assumes every call returns the same node.
            if (GetBaseMultipleSelectionNode(baseGridNode) is MultipleSelectionNode)
            {
                AppendWithLine(sb, string.Concat("&", GetBaseMultipleSelectionNode(baseGridNode).GetVariableName("Items"), ".FromXml(&", GetBaseMultipleSelectionNode(baseGridNode).GetVariableName("XMLItems"), ")"));
            }
        }

        // Emits a call to ApplyGridConfiguration only for an embedded GridNode. Other BaseGridNode
        // subclasses, and GridNodes that are not embedded, add no line.
        protected void AppendApplyGridConfigurationInvokation(StringBuilder sb, BaseGridNode baseGridNode)
        {
            // The cast is reached only after the is check succeeds, because && short-circuits.
            if (baseGridNode is GridNode && ((GridNode)baseGridNode).IsEmbedded)
            {
                AppendWithLine(sb, "Do " + baseGridNode.GetMethodCodeReference("ApplyGridConfiguration"));
            }
        }

        // Emits an If/Else/EndIf block that sets the visibility of the conditional confirm dialog
        // from the runtime value of ConfirmationRequired. Nothing is emitted when the form has no
        // conditional confirm.
        protected void CodeUpdateConditionalConfirmVariables(StringBuilder sb)
        {
            if (HasConditionalConfirm())
            {
                // In the True branch the dialog is shown and ConfirmationSubId is hidden. In the
                // Else branch only the dialog is hidden, and ConfirmationSubId is left as it was.
                AppendWithLine(sb, "If &" + GetVariableName("ConfirmationRequired") + " = True");
                AppendWithLine(sb, this.GetLocalizedControlCodeReference("ConditionalConfirmDialog") + ".Visible = True");
                AppendWithLine(sb, "&" + GetVariableName("ConfirmationSubId") + ".Visible = False");
                AppendWithLine(sb, "Else");
                AppendWithLine(sb, this.GetLocalizedControlCodeReference("ConditionalConfirmDialog") + ".Visible = False");
                AppendWithLine(sb, "EndIf");
            }
        }

        // Writes the initialization code for every visible action group found anywhere beneath
        // this node. The .// path selects nested descendants as well as direct children.
        protected void CodeInitializeComboActions(StringBuilder sb)
        {
            foreach (ActionGroupNode actionGroupNode in SelectElements<ActionGroupNode>(".//ActionGroup"))
            {
                // Groups reported as hidden are skipped entirely, so no initialization code is
                // generated for them.
                if (IsActionGroupHidden(actionGroupNode))
                    continue;

               // Each group is initialized for the Refresh event type, with empty strings and null
               // for the remaining arguments. The code it returns is appended as is.
               AppendWithLine(sb, actionGroupNode.Initialize(string.Empty, Event_Type.Refresh, string.Empty, null));
            }
        }

        // Emits the form-wide authorization check. The output is four blocks in a fixed order:
        // create the activity list, the security code, the SELDAZOIsAuthorizedActivityList call,
        // then the error-handling code. Nothing is written when GetSecurityCode returns false.
        protected void CodeCheckAllSecurity(StringBuilder sb)
        {
            string securityCode;
            string securityErrorCode;
            int number;
            // The securityCode and securityErrorCode strings produced by this call are the only
            // parts of the output not built in this method. The number out value is not used here.
            if (GetSecurityCode(1, out securityCode, out securityErrorCode, out number))
            {
                // The activity list is created before the security code runs and is passed to
                // SELDAZOIsAuthorizedActivityList after it. The security code is expected to fill
                // the list in between, and the error-handling code is placed last so it follows
                // the authorization call.
                AppendWithLine(sb, string.Concat("&", GetVariableName("ActivityList"), " = new SELDAZOActivityList()"));
                AppendWithLine(sb, securityCode);
                AppendWithLine(sb, string.Concat("SELDAZOIsAuthorizedActivityList.Call(&", GetVariableName("ActivityList"), ")"));
                AppendWithLine(sb, securityErrorCode);
            }
        }
    }
}
