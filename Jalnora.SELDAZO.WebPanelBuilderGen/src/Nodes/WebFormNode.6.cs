/*
 * Emits generated event-code text into a shared StringBuilder on behalf of a web panel's root form
 * node. Its methods restore multiple-selection collections from XML, run a grid's configuration
 * subroutine, show or hide a conditional confirm dialog, initialize action groups and actions for
 * the Start and Refresh events, and build an activity-list authorization check. None of the
 * methods returns a value; each only appends, so a caller assembles one event body by calling
 * several of them in turn on the same builder. Variable and control names are never hard-coded
 * here but come from the node's properties, so the output follows whatever names those properties
 * resolve to.
 */
using System;
using System.Security.Permissions;
using System.Text;
using System.Xml.XPath;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.SmartViews;
using Artech.Common.SmartViews.Descriptors;
using Artech.Common.Util;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Output;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.VariableList;
using Artech.Genexus.Common.Parts.PatternWid.Captions;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Exceptions;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.RadGrid;
using Jalnora.SELDAZO.Common.Helpers.RadGrid.GridSource;
using Jalnora.SELDAZO.Common.Helpers.WebLibrary;
using Jalnora.SELDAZO.Common.Util.PopOverUtils;
using Jalnora.SELDAZO.Common.WebObjects.GeneXusServices;
using Jalnora.SELDAZO.Common.Logging.Trace;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Util;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Build;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // These attributes register the methods, controls and variables the node contributes to the
    // generated object. Names passed to GetPropertyValue below, such as ActivityList,
    // ConfirmationRequired and ConfirmationSubId, match VariableDef entries, and the methods
    // prefix the result with "&" to form a variable reference in the emitted code.
    [NodeDefinition("WebForm", false, "WebPanel", CaptionProperties = "Title", InternalNameVisible = false)]

    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Standard, MethodVisibilityType_Enum.Hidden, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_StartPage'")]
    [MethodDef("Refresh", MethodType_Enum.Standard, MethodVisibilityType_Enum.InternalAllForms, "Refresh")]
    [MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_RefreshPage'")]
    [MethodDef("ConfirmNo", MethodType_Enum.Standard, MethodVisibilityType_Enum.Hidden, "'ConfirmNo'", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Standard, MethodVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Standard, MethodVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Standard, MethodVisibilityType_Enum.Hidden, "'ConfirmYes'", true)]
    [MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_OpenPage'")]
    [MethodDef("Start", MethodType_Enum.Standard, MethodVisibilityType_Enum.InternalAllForms, "Start")]

    [VariableDef("Guid")]

    [ControlDef("ModalWindow", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "K2BT_ModalWindowComponent", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "PopOver_Section", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "LineSeparatorUserControl", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "Table_LineSeparator_ContextHelp_Container", true)]

    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.InternalAllForms, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.InternalAllForms, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.InternalAllForms, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.InternalAllForms, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.InternalAllForms, "PopOver_UC.ActivateComponent", true)]

    [VariableDef("ActivityList", VariableVisibilityType_Enum.Default, "ActivityList", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.NameFunction, "TrnContext", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.NameFunction, "Message", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.NameFunction, "TrnContextAtt", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Default, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.NameFunction, "GridStateKey", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.NameFunction, "LineSeparatorControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Default, "MultiRowCurrentIndex", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.NameFunction, "Window", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Default, "InCollection", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.NameFunction, "GridStateFilterValue", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.NameFunction, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.NameFunction, "WizardItemInCollection", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Default, "ConfirmationSubId", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.NameFunction, "SavedGridView", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.NameFunction, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.NameFunction, "ServerDateVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.NameFunction, "WizardData", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.NameFunction, "WizardMainSDT", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.NameFunction, "WizardStepCompleted", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Default, "ControlsList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Default, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.NameFunction, "ControlsListItem", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.NameFunction, "GridColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.NameFunction, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.NameFunction, "GridColumnSelectedByDefault", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NameFunction, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Default, "ActivityListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NameFunction, "ConfirmMessage", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.NameFunction, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.NameFunction, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.NameFunction, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.NameFunction, "AttributeName", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.NameFunction, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.NameFunction, "PopOverControlsItem", true)]
    [VariableDef("HttpRequest")]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.NameFunction, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.NameFunction, "CurrentColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.NameFunction, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.NameFunction, "PopOverSelectedUrl", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.NameFunction, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.NameFunction, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.NameFunction, "ModalEventReturnValues", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.NameFunction, "FoundColumn", true)]


    public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Appends a line only when the grid's immediately preceding sibling is a
        // MultipleSelectionNode. Otherwise the builder is left unchanged, so calling this for
        // every grid is harmless.
        protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
        {
            if (baseGridNode.PreviousNode() is MultipleSelectionNode)
            {
                // Restores the selection collection from its XML companion variable. For example,
                // Items "Selected" and XMLItems "SelectedXml" yield
                // "&Selected.FromXml(&SelectedXml)". PreviousNode() is called again for each cast,
                // so it must keep returning the same node.
                sb.AppendLine("&" + ((MultipleSelectionNode)baseGridNode.PreviousNode()).Items + ".FromXml(&" + ((MultipleSelectionNode)baseGridNode.PreviousNode()).XMLItems + ")");
            }
        }

        // Appends a "Do" call only for a GridNode whose NoAccept flag is true. Any other
        // BaseGridNode subclass, or a GridNode with NoAccept false, produces no output.
        protected void AppendApplyGridConfigurationInvokation(StringBuilder sb, BaseGridNode baseGridNode)
        {
            if (baseGridNode is GridNode && ((GridNode)baseGridNode).NoAccept)
            {
                // The ApplyGridConfiguration property supplies the subroutine name. If it is
                // "ApplyGridConfig", the emitted line is "Do ApplyGridConfig".
                sb.AppendLine("Do " + baseGridNode.GetPropertyValue<string>("ApplyGridConfiguration"));
            }
        }

        // Emits an If/Else/EndIf block that drives the confirm dialog's visibility from the
        // ConfirmationRequired variable at runtime. Nothing is emitted when
        // HasConditionalConfirm() is false.
        protected void CodeUpdateConditionalConfirmVariables(StringBuilder sb)
        {
            if (HasConditionalConfirm())
            {
                sb.AppendLine("If &" + this.GetPropertyValue("ConfirmationRequired") + " = True");
                // ObjUtils.GetVariableName yields the dialog's control name. Unlike the variables,
                // it gets no "&" prefix because the line sets a property on a control.
                sb.AppendLine(ObjUtils.GetVariableName(this, "ConditionalConfirmDialog") + ".Visible = True");
                // Hiding the ConfirmationSubId variable happens only in the True branch. The Else
                // branch below touches only the dialog.
                sb.AppendLine("&" + this.GetPropertyValue("ConfirmationSubId") + ".Visible = False");
                sb.AppendLine("Else");
                sb.AppendLine(ObjUtils.GetVariableName(this, "ConditionalConfirmDialog") + ".Visible = False");
                sb.AppendLine("EndIf");
            }
        }

        // Walks every descendant ActionGroup, not only direct children, because the ".//" XPath
        // searches the whole subtree under this node.
        protected void CodeInitializeComboActions(StringBuilder sb)
        {
            foreach (ActionGroupNode actionGroup in this.SelectElements<ActionGroupNode>(".//ActionGroup"))
            {
                // Groups that do not report NeedsInitialization add nothing to the Refresh code.
                if (actionGroup.NeedsInitialization)
                {
                    // Uses Append rather than AppendLine, so the text returned by Initialize must
                    // carry its own line breaks. The empty strings are passed as they stand.
                    sb.Append(actionGroup.Initialize("", Event_Type.Refresh, ""));
                }
            }
        }

        // Builds an authorization block in a fixed order: create a fresh activity list, fill it
        // with the security code, call K2BIsAuthorizedActivityList on it, then emit the header.
        // Reordering would make the call see an empty or stale list, or make the header run before
        // authorization results exist.
        protected void CodeCheckAllSecurity(StringBuilder sb)
        {
            string securityCode;
            string header;
            int side;
            // GetSecurityCode is asked with the argument 1. When it returns false, nothing is
            // appended at all, not even the list creation. The side output is read but not used
            // here.
            if (this.GetSecurityCode(1, out securityCode, out header, out side))
            {
                // Re-creating the list each time means a repeated run of the generated code starts
                // from an empty collection, not from the previous run's entries.
                sb.AppendLine("&" + this.GetPropertyValue("ActivityList") + " = new K2BActivityList()");
                sb.AppendLine(securityCode);
                // The list variable is passed to the authorization call after securityCode, so it
                // holds every activity the security code added.
                sb.AppendLine("K2BIsAuthorizedActivityList.Call(&" + this.GetPropertyValue("ActivityList") + ")");
                // The header comes last, so anything it emits that depends on the list runs after
                // the authorization call.
                sb.AppendLine(header);
            }
        }

        // Emits Start-event initialization in three passes: every ActionGroup, then every Action,
        // then every Actions element, each searched across all descendants. The output keeps that
        // grouping order rather than document order.
        protected void AppendStandaloneActionStartEventInitializationCode(StringBuilder sb)
        {
            // Unlike the Refresh variant above, this pass does not check NeedsInitialization, so
            // each action group adds its Start text.
            foreach (ActionGroupNode actionGroup in this.SelectElements<ActionGroupNode>(".//ActionGroup"))
            {
                // Calls the two-argument Initialize overload for the Start event; the Refresh path
                // uses the three-argument form with an extra empty string.
                sb.Append(actionGroup.Initialize("", Event_Type.Start));
            }
            // Action nodes are selected as IInitialize. Only their initialization contract is used
            // here, so any node type found by this XPath must implement it.
            foreach (IInitialize element in this.SelectElements<IInitialize>(".//Action"))
            {
                sb.Append(element.Initialize("", Event_Type.Start));
            }
            // The Actions pass follows the Action pass. If one element's initialization depends on
            // another's, this order decides which text appears first in the generated Start event.
            foreach (IInitialize element in this.SelectElements<IInitialize>(".//Actions"))
            {
                sb.Append(element.Initialize("", Event_Type.Start));
            }
        }
    }
}
