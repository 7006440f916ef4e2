/*
 * Builds pieces of generated event code for a web form as plain text and appends them to a
 * StringBuilder supplied by the caller. Each method checks a condition on this node or on a grid
 * node, and appends nothing when the condition fails. Names for generated variables, controls and
 * subroutines are read through the node's string indexer rather than written literally. None of
 * these methods reads anything another has written, so the output order is decided entirely by the
 * order in which the caller invokes them.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.Output;
using System.Xml.Serialization;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Util;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.PageLayout.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.PageLayout;
using Jalnora.Common.Helpers;
using LanviRaPackage.Util;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Events;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Generator;
 using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Util;
using Jalnora.SELDAZO.Common.ProjectVariablesAnalysis;
using Jalnora.SELDAZO.Common.Filters;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The keys passed to the indexer in the methods below, such as ConfirmationRequired,
    // ConditionalConfirmDialog, ConfirmationSubId and ActivityList, appear as first arguments in
    // this attribute list. A new key looked up that way should therefore get a matching
    // VariableDef, ControlDef or MethodDef entry here.
    [VariableDef("Session")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Local, "AttributeName", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons),
        InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Local, "ColumnTitle", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Generic, ControlVisibilityType_Enum.Static, "K2BT_ConfirmDialog", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Local, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Static, "ConfirmationSubId", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Local, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Local, "ControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Static, "ControlsList", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Static, "ContextHelpUserControl", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Local, "CurrentColumn", true)]
    [VariableDef("Guid")]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Static, "InCollection", true)]
    // ---- POPOVER ----//
    [ControlDef("PopOverUserControlName", ControlType_Enum.Generic, ControlVisibilityType_Enum.Static, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Static, "PopOver_WC", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Local, "LineSeparatorControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Static, "LineSeparatorControlsList", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Static, "LineSeparatorUserControl", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Regular, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Generic, ControlVisibilityType_Enum.Static, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Static, "K2BT_ModalWindowComponent", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Regular, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Regular, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Local, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Local, "ModalEventReturnValues", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Local, "ModalWindowOrigin", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Regular, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Local, "Message", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Static, "MultiRowCurrentIndex", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Local, "Window", false)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Local, "GridColumns", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Local, "GridConfiguration", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Local, "GridColumn", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Local, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Static, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Local, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Local, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Local, "HttpRequest", false)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Local, "FoundColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Local, "MultipleFilterItem_{InternalName}", true)]
    [MethodDef("RefreshPage", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Regular, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Local, "WizardData", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Local, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Local, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Local, "WizardMainSDT", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Local, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Local, "PopOverControlsItem", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Local, "PopOverControls", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Generic, ControlVisibilityType_Enum.Static, "PopOver_Section", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Local, "PopOverSelectedUrl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Generic, ControlVisibilityType_Enum.Static, "Table_LineSeparator_ContextHelp_Container", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Regular, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Static, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Static, "ActivityListItem", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Regular, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Regular, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Local, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Local, "ServerNowVariable", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Local, "SavedGridView", true)]
    [VariableDef("OutFile")]
    [MethodDef("StartPage", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Regular, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Regular, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Local, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Local, "TrnContextAtt", false)]
    [MethodDef("Start", MethodType_Enum.Regular, MethodVisibilityType_Enum.Internal, "Start", false)]
    [MethodDef("OpenPage", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.Regular, MethodVisibilityType_Enum.Internal, "Refresh", false)]

    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {

        /// <summary>
        /// Appends a single statement that loads the grid's Items variable from its XMLItems
        /// variable. Both names come from the grid node's own indexer, not this form's. No newline
        /// is written before the statement, so the caller must position it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
        {
            // Grids of other types produce no text at all. A MultipleSelectionNode whose entries
            // resolve to, say, Items and XMLItems yields "&Items.FromXml(&XMLItems)".
            if (baseGridNode is MultipleSelectionNode)
                sb.Append($"&{baseGridNode["Items"]}.FromXml(&{baseGridNode["XMLItems"]})");
        }

        /// <summary>
        /// Appends a call to the grid's ApplyGridConfiguration subroutine, only for grids that
        /// allow column selection at run time. Like the method above, it writes no leading newline.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdateRunTimeSelection(StringBuilder sb, BaseGridNode baseGridNode)
        {
            // The Append after the blank line is the body of this if statement, even though there
            // are no braces. A MultipleSelectionNode, or a GridNode with RunTimeSelection false,
            // writes nothing.
            if (baseGridNode is GridNode gridNode && gridNode.RunTimeSelection)

            sb.Append($"Do {baseGridNode["ApplyGridConfiguration"]}");
        }

        /// <summary>
        /// When the form has a conditional confirm, this emits a six-line If/Else block. The block
        /// shows or hides the confirm dialog control at run time, depending on the
        /// ConfirmationRequired variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdateConditionalConfirmVariables(StringBuilder sb)
        {
            if (this.HasConditionalConfirm())
            {
                // Every line starts with Environment.NewLine, so the block is separated from text
                // already in the buffer but does not end with a newline. With ConfirmationRequired
                // resolving to ConfirmationRequired, the first emitted line is "If
                // &ConfirmationRequired = True".
                sb.Append(Environment.NewLine + "If &" + this["ConfirmationRequired"] + " = True");
                sb.Append(Environment.NewLine + this["ConditionalConfirmDialog"] + ".Visible = True");
                // ConfirmationSubId is hidden only in the True branch. The Else branch below
                // changes just the dialog's visibility.
                sb.Append(Environment.NewLine + "&" + this["ConfirmationSubId"] + ".Visible = False");
                sb.Append(Environment.NewLine + "Else");
                sb.Append(Environment.NewLine + this["ConditionalConfirmDialog"] + ".Visible = False");
                sb.Append(Environment.NewLine + "EndIf");
            }
        }

        /// <summary>
        /// Delegates each ActionGroup element found below this node to CodeInitializeComboAction,
        /// which writes into the same buffer. Groups are handled in the order SelectElements
        /// returns them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeInitializeComboActions(StringBuilder sb)
        {
            foreach (var actionGroups in SelectElements(".//ActionGroup"))
            {
                // The explicit cast assumes every element matched by ".//ActionGroup" is an
                // ActionGroupNode. Any other type fails the cast at run time.
                this.CodeInitializeComboAction(sb, (ActionGroupNode)actionGroups);
            }
        }

        /// <summary>
        /// Emits the run-time authorization check for the form's activities, built from code
        /// fragments that GetSecurityCode returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeCheckAllSecurity(StringBuilder sb)
        {
            string activitiesCode;
            string checkCode;
            int order;
            // All three out values come from GetSecurityCode. When it returns false, nothing is
            // appended, so a form without security code gets no ActivityList statements.
            if (this.GetSecurityCode(1, out activitiesCode, out checkCode, out order))
            {
                // The order of these four lines matters. The list must be created before
                // activitiesCode adds activities to it, and it must be filled before
                // SELDAZOIsAuthorizedActivityList.Call. checkCode comes last because it reads the
                // results of that call.
                sb.Append(Environment.NewLine + "&" + this["ActivityList"] + " = new SELDAZOActivityList()");
                sb.Append(Environment.NewLine + activitiesCode);
                sb.Append(Environment.NewLine + "SELDAZOIsAuthorizedActivityList.Call(&" + this["ActivityList"] + ")");
                sb.Append(Environment.NewLine + checkCode);
            }
        }

        /// <summary>
        /// Collects the Start-event initialization text from every ActionGroup, Action and Actions
        /// element under this node, in three separate passes. The output is therefore grouped by
        /// element kind rather than following document order: every ActionGroup fragment comes
        /// before any Action fragment.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void AppendStandaloneActionStartEventInitializationCode(StringBuilder sb)
        {
            // Each fragment is preceded by a newline. An element whose Initialize returns an empty
            // string still adds a blank line.
            foreach (ActionGroupNode actionGroup in SelectElements(".//ActionGroup"))
            {
                sb.Append(Environment.NewLine + actionGroup.Initialize("", Event_Type.Start));
            }
            // The foreach with a typed loop variable casts each matched element to IInitialize. An
            // element that does not implement it fails at run time.
            foreach (IInitialize initializeAction in SelectElements(".//Action"))
            {
                sb.Append(Environment.NewLine + initializeAction.Initialize("", Event_Type.Start));
            }
            // This is a separate query from the ".//Action" pass above. Each element kind gets its
            // own loop, so its fragments end up in their own group.
            foreach (IInitialize actions in SelectElements(".//Actions"))
            {
                sb.Append(Environment.NewLine + actions.Initialize("", Event_Type.Start));
            }
        }
    }
}
