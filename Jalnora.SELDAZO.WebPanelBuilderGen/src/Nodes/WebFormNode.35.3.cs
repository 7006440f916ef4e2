/*
 * Declares WebFormNode as a partial class that derives from BaseDesignerRootNode and implements
 * the variable, method, rule, web form, command, pop-over and form interfaces listed on its
 * declaration. This declaration adds no members; its whole content is the metadata in its
 * attributes. Those attributes register the class as the "WebForm" designer node. They also
 * declare, by key, the variables, container controls, events and subroutines that the node
 * contributes. Keep the keys in these attributes stable, because each key is the handle that pairs
 * an entry with its generated name.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
#pragma warning disable CS1591
#pragma warning disable 1570 

    // The first argument of each VariableDef, ControlDef and MethodDef is a key, and the quoted
    // name after the visibility value is what is emitted, so the two can differ: for example, key
    // "StepCompleted" maps to "WizardStepCompleted" and key "ContextualHelpControlsList" maps to
    // "ControlsList". Some entries give only a key, such as "Guid", "OutFile" and "Session". The
    // three filter variables embed an {InternalName} token in their names, which no other entry
    // does. In the method entries, subroutine names are quoted, as in "'U_RefreshPage'", while
    // control events use the Control.Event form, as in "K2BT_ConfirmDialog.OnOKClicked".
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    //Nodes
    [ControlDef("ModalWindow", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    //Variables
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest")]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window")]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext")]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt")]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message")]

    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    
    [VariableDef("Session")]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]

    //To generate the date server variables when any of the controls require it
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]

    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]

    [CodeParseHelper.MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start")]
    [CodeParseHelper.MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [CodeParseHelper.MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [CodeParseHelper.MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_RefreshPage'")]
    [CodeParseHelper.MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [CodeParseHelper.MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]

    //Confirm dialog
    [CodeParseHelper.MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [CodeParseHelper.MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [CodeParseHelper.MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [CodeParseHelper.MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]

    [CodeParseHelper.MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
    [CodeParseHelper.MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_WizardConfirm'", true)]
    [CodeParseHelper.MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [CodeParseHelper.MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_StartPage'")]
    [CodeParseHelper.MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_OpenPage'")]
    [CodeParseHelper.MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, ISelectWebFormGenerator, IGetCommands, INodeGetDefaultValue, IVariablesDefinitionGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
    {
    }
}
