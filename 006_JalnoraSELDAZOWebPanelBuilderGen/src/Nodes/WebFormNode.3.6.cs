using System;
using System.Text;

using Artech.Common.Framework.IO;
using Artech.Common.Helpers.Structure;
using Artech.Common.Framework.Reference;
using Artech.Common.Properties;
using Artech.Common.Reflection;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Navigator;
using Artech.Architecture.UI.Framework.Selection;
using Artech.Core.UI.Commands;
using Artech.Core.UI.Navigator;
using Artech.Core.UI.Forms;
using Artech.Core.UI.Diagrams;
using Artech.Core.UI.Diagrams.Controls;
using Artech.Core.UI.Diagrams.Objects;
using Artech.Core.UI.Interfaces;
using Artech.Common.Validation;
using Artech.Common.Validation.Keys;
using Artech.Common.Properties.Dependency;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Errors;
using Artech.Common.Framework.Commands;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Generators;
using Jalnora.SELDAZO.Common.Helpers.IO;
using Jalnora.SELDAZO.Common.Helpers.Nodes;
using Jalnora.SELDAZO.Common.Helpers.Progress;
using Jalnora.SELDAZO.Common.Helpers.Layout;
using Jalnora.SELDAZO.Common.Helpers.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Handlers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Model;
using Jalnora.SELDAZO.Common.Model.ObjectDesigner;
using Jalnora.SELDAZO.Common.Information;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Utils.Generator.Files;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// WebForm design node declaration.
    /// </summary>
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties ="Title", InternalNameVisible = false)]

    [VariableDef("OutFile")]
    [VariableDef("Guid")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, defaultValue: "CurrentColumn")]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, defaultValue: "Message", defaultInuse: false)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, defaultValue: "WizardMainSDT")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, defaultValue: "WizardItemInCollection")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, defaultValue: "WizardItemIndex")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, defaultValue: "ColumnTitle")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, defaultValue: "FoundColumn")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, defaultValue: "AttributeName")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, defaultValue: "GridColumns")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, defaultValue: "GridColumn")]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, defaultValue: "GridColumnSelectedByDefault")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, defaultValue: "WizardStepCompleted")]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, defaultValue: "GridState")]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, defaultValue: "GridStateKey")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, defaultValue: "GridStateFilterValue")]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, defaultValue: "K2BFilterValuesSDTItem_{InternalName}"), VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, defaultValue: "K2BFilterValuesSDT_{InternalName}")]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, defaultValue: "MultipleFilterItem_{InternalName}")]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, defaultValue: "SavedGridView")]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, defaultValue: "GridConfiguration")]

    [VariableDef("Window", VariableVisibilityType_Enum.Private, defaultValue: "Window", defaultInuse: false)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, defaultValue: "ModalEventProgramName")]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, defaultValue: "ModalEventReturnValues")]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, defaultValue: "InCollection")]

    //Footer ConfirmPopUp
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, defaultValue: "ConfirmMessage")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, defaultValue: "ConfirmationRequired")]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, defaultValue: "ConfirmationSubId")]

    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, defaultLine: "Table_LineSeparator_ContextHelp_Container", defaultInUse: true)]
    
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, defaultValue: "HttpRequest", defaultInuse: false)]

    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private,defaultValue:"ServerNowVariable")]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, defaultValue: "ServerDateVariable")]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, defaultValue: "TrnContext", defaultInuse: false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, defaultValue: "TrnContextAtt", defaultInuse: false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public,defaultValue: "MultiRowCurrentIndex")]

    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, defaultValue: "ActivityListItem")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, defaultValue: "ActivityList")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]

    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, defaultValue: "ControlsList")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, defaultValue: "ControlsListItem")]

    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, defaultValue: "LineSeparatorControlsList",defaultInuse:true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, defaultValue: "LineSeparatorControlsListItem")]

    //PopOver
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, defaultValue: "PopOverControls")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, defaultValue: "PopOverControlsItem")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, defaultValue: "PopOverSelectedUrl")]

    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, defaultValue:"WizardData")]
    [VariableDef("Session")]

    //Modal
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, defaultValue: "ModalWindowOrigin")]

    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Local, MethodVisibilityType_Enum.Private, defaultInUse:true,
        defaultLine:"GlobalEvents.K2B_WizardConfirm")]
    [MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Protected, defaultLine:"'U_WizardConfirm'", defaultInUse: true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Local, MethodVisibilityType_Enum.Private, defaultInUse:true,defaultLine:"'ConfirmYes'")]
    [MethodDef("ConfirmNo", MethodType_Enum.Local, MethodVisibilityType_Enum.Private, defaultInUse: true, defaultLine: "'ConfirmNo'")]

    //ConfirmPage Dialog
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, defaultLine: "K2BT_ConfirmDialog", defaultInUse: true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Local, MethodVisibilityType_Enum.Private, defaultInUse:true,
        defaultLine:"K2BT_ConfirmDialog.OnOKClicked")]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Local, MethodVisibilityType_Enum.Private, defaultInUse: true, 
        defaultLine: "K2BT_ConfirmDialog.OnCancelClicked")]

    [MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Protected, defaultLine:"'U_StartPage'", defaultInUse: false)]
    [MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Protected, defaultInUse:false,defaultLine:"'U_OpenPage'")]
    [MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Protected, defaultLine:"'U_RefreshPage'", defaultInUse: false)]

    [MethodDef("Refresh", MethodType_Enum.Local, MethodVisibilityType_Enum.Public, defaultLine: "Refresh", defaultInUse: false)]
    [MethodDef("Start", MethodType_Enum.Local, MethodVisibilityType_Enum.Public, defaultLine: "Start", defaultInUse: false)]

    //PopOver
    [ControlDef("ModalWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, defaultLine: "K2BT_ModalWindowComponent", defaultInUse: true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, defaultLine: "PopOver_UC", defaultInUse: true)]
    
    [ControlDef("ModalWindow", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, defaultLine: "K2BT_ModalWindow", defaultInUse: true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, defaultLine: "PopOver_WC", defaultInUse: true)]
    [ControlDef("PopOverSection", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, defaultLine: "PopOver_Section", defaultInUse: true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, defaultLine: "LineSeparatorUserControl", defaultInUse: true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, defaultLine: "ContextHelpUserControl", defaultInUse: true)]

    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Local, MethodVisibilityType_Enum.Public, defaultInUse: true, defaultLine: "K2BT_ModalWindow.OnClose")]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Local, MethodVisibilityType_Enum.Public, defaultInUse: true,defaultLine: "GlobalEvents.K2BT_ModalConfirmed")]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Local, MethodVisibilityType_Enum.Public, defaultInUse: true,defaultLine: "GlobalEvents.K2BT_ModalCancelled")]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Local, MethodVisibilityType_Enum.Public, defaultLine: "PopOver_UC.ActivateComponent", defaultInUse: true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Local, MethodVisibilityType_Enum.Public, defaultLine: "PopOver_UC.ClearComponent", defaultInUse: true)]


    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator,
      IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands,
      INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,ILanviRaPreview,
      LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator,IPopOverGenerator,IForm
    {
        #region Code update methods
        protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
        {

            // The type test makes the method a no-op for grids that are not MultipleSelectionNode,
            // so callers can pass any grid.
            if (baseGridNode is MultipleSelectionNode)
            {
                // For a multiple-selection grid, the items collection is rebuilt from the XML held
                // in the XMLItems variable; no other grid type gets this line.
                sb.AppendLine("&" + baseGridNode.GetProperty("Items") + ".FromXml(&" + baseGridNode.GetProperty("XMLItems") + ")");
            }
        }
        protected void AppendApplyGridConfigurationInvokation(StringBuilder sb, BaseGridNode baseGridNode)
        {
            // Only a GridNode that has a configuration profile gets the call to its
            // apply-configuration subroutine; every other grid emits nothing.
            if (baseGridNode is GridNode)
                if (((GridNode)baseGridNode).HasConfigurationProfile())
                {
                    // The subroutine name comes from the grid's ApplyGridConfiguration property,
                    // so the Do line matches the name used where that subroutine is declared.
                    sb.AppendLine("Do " + baseGridNode.GetProperty("ApplyGridConfiguration"));
                }
        }
        protected void CodeUpdateConditionalConfirmVariables(StringBuilder sb)
        {
            // Nothing is emitted when the form has no conditional confirm, so this call is
            // harmless on forms without the dialog.
            if ((HasConditionalConfirm()))
            {
                // The generated script shows the confirm dialog only when the confirmation
                // variable is True and hides the confirmation sub id at the same time; in every
                // other case the dialog is hidden.
                sb.AppendLine("If &" + GetProperty("ConfirmationRequired") + " = True");
                // The dialog control is looked up by its node and its Object property, so the
                // emitted name follows whatever object the ConditionalConfirmDialog node holds.
                sb.AppendLine(GetSingleNode("ConditionalConfirmDialog").GetProperty("Object") + ".Visible = True");
                sb.AppendLine("&" + GetProperty("ConfirmationSubId") + ".Visible = False");
                sb.AppendLine("Else");
                sb.AppendLine(GetSingleNode("ConditionalConfirmDialog").GetProperty("Object") + ".Visible = False");
                sb.AppendLine("EndIf");
            }
        }

        protected void CodeInitializeComboActions(StringBuilder sb)
        {

            // Every action group under this node at any depth is initialized for the Refresh
            // event, with its script emitted in document order.
            foreach (ActionGroupNode actionGroup in this.SelectElements<ActionGroupNode>(".//ActionGroup"))
            {
                // Action groups that are metadata variants are skipped here, so this refresh pass
                // covers only the remaining groups, unlike the start pass below, which initializes
                // every group.
                if (K2BGridHelper.IsMetadataVariant(actionGroup))
                    continue;
                sb.AppendLine(actionGroup.Initialize("", Event_Type.Refresh, ""));

            }
        }
        protected void CodeCheckAllSecurity(StringBuilder sb)
        {
            string outSecurityCode;
            string outSecurityMessage;
            // The argument 1 and the discarded fourth out value are passed as they stand; only a
            // true result causes any security code to be emitted, so on false nothing is appended.
            bool result = this.GetSecurityCode(1, out outSecurityCode, out outSecurityMessage, out _);
            if (result)
            {
                // The activity list is reset before the generated security code runs, so the items
                // that code adds are the only ones checked and none carry over from an earlier
                // pass.
                sb.AppendLine("&" + GetProperty("ActivityList") + " = new K2BActivityList()");
                // The security code is placed between the list reset and the authorization call
                // because it fills the list that the call then checks; moving it after the call
                // would leave the list empty when checked.
                sb.AppendLine(outSecurityCode);
                sb.AppendLine("K2BIsAuthorizedActivityList.Call(&" + GetProperty("ActivityList") + ")");
                // The message code comes after the call, so it can read the authorization results
                // written into the activity list.
                sb.AppendLine(outSecurityMessage);
            }
        }
        protected void AppendStandaloneActionStartEventInitializationCode(StringBuilder sb)
        {
            // The start pass initializes groups first, then single Action nodes, then Actions
            // containers, and the script is emitted in that same order.
            foreach (ActionGroupNode aux in this.SelectElements<ActionGroupNode>(".//ActionGroup"))
            {
                sb.AppendLine(aux.Initialize("", Event_Type.Start));
            }
            // Nodes matched as Action and as Actions are selected through IInitialize, so only
            // those that implement it produce start code.
            foreach (IInitialize act in this.SelectElements<IInitialize>(".//Action"))
            {
                sb.AppendLine(act.Initialize("", Event_Type.Start));
            }
            foreach (IInitialize act in this.SelectElements<IInitialize>(".//Actions"))
            {
                sb.AppendLine(act.Initialize("", Event_Type.Start));
            }

        }
        #endregion
    }
}
