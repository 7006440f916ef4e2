/*
 * Declares the WebForm designer root node, WebFormNode, almost entirely through attribute
 * metadata. The class body is empty. The declaration carries NodeDefinition, VariableDef,
 * ControlDef and MethodDef attributes that list, by key, the variables, web controls, events and
 * subroutines tied to the node. The class derives from BaseDesignerRootNode and is declared
 * partial. It names many generator interfaces, such as IVariablesGenerator, IMethodsGenerator,
 * IWebFormGenerator and IPopOverGenerator, along with helper interfaces such as IGetCommands and
 * INodeIsVisibleProperty. Because the attributes are order-free data, a variable, control or
 * method entry can be added by appending another attribute. Existing keys should keep their
 * spelling, since the attributes identify each entry by its key.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // NodeDefinition registers the node under "WebForm", passes false as its second argument,
    // names an icon resource by string and by type, hides the internal name and takes its caption
    // from Title. Each full VariableDef gives a key, a visibility (IfUsed or Always), a generated
    // name and a boolean. Keys and names can differ: StepCompleted maps to WizardStepCompleted.
    // Entries like Guid, Session and OutFile pass only the key. Three filter entries embed the
    // {InternalName} token in their names. Every ControlDef uses Web type and Always visibility.
    // MethodDef binds keys to events (K2BT_ModalWindow.OnClose, GlobalEvents handlers, Refresh,
    // Start) or quoted subroutines such as 'U_OpenPage'.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.IfUsed, "ServerNowVariable", true), VariableDef("ServerDateVariable", VariableVisibilityType_Enum.IfUsed, "ServerDateVariable", true), VariableDef("WizardData", VariableVisibilityType_Enum.IfUsed, "WizardData", true), VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.IfUsed, "GridStateFilterValue", true), VariableDef("TrnContextAtt", VariableVisibilityType_Enum.IfUsed, "TrnContextAtt", false), VariableDef("GridStateKey", VariableVisibilityType_Enum.IfUsed, "GridStateKey", true), VariableDef("GridState", VariableVisibilityType_Enum.Always, "GridState", true), VariableDef("SavedGridView", VariableVisibilityType_Enum.IfUsed, "SavedGridView", true), VariableDef("ActivityLogProperties"), VariableDef("ActivityLogProperty"), VariableDef("WizardItemIndex", VariableVisibilityType_Enum.IfUsed, "WizardItemIndex", true), VariableDef("StepCompleted", VariableVisibilityType_Enum.IfUsed, "WizardStepCompleted", true), VariableDef("WizardMainSDT", VariableVisibilityType_Enum.IfUsed, "WizardMainSDT", true), VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.IfUsed, "WizardItemInCollection", true), VariableDef("TrnContext", VariableVisibilityType_Enum.IfUsed, "TrnContext", false), VariableDef("ConfirmMessage", VariableVisibilityType_Enum.IfUsed, "ConfirmMessage", true), VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Always, "ControlsList", true), VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.IfUsed, "ControlsListItem", true), VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Always, "ConfirmationSubId", true), VariableDef("ActivityList", VariableVisibilityType_Enum.Always, "ActivityList", true), VariableDef("ActivityListItem", VariableVisibilityType_Enum.Always, "ActivityListItem", true), VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.IfUsed, "ConfirmationRequired", true), VariableDef("InCollection", VariableVisibilityType_Enum.Always, "InCollection", true), VariableDef("Window", VariableVisibilityType_Enum.IfUsed, "Window", false), VariableDef("Message", VariableVisibilityType_Enum.IfUsed, "Message", false), VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Always, "MultiRowCurrentIndex", true), VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Always, "LineSeparatorControlsList", true), VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.IfUsed, "LineSeparatorControlsListItem", true), VariableDef("HttpRequest", VariableVisibilityType_Enum.IfUsed, "HttpRequest", false), VariableDef("Guid"), VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.IfUsed, "SELDAZOFilterValuesSDTItem_{InternalName}", true), VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.IfUsed, "MultipleFilterItem_{InternalName}", true), VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.IfUsed, "SELDAZOFilterValuesSDT_{InternalName}", true), VariableDef("SelectedByDefault", VariableVisibilityType_Enum.IfUsed, "GridColumnSelectedByDefault", true), VariableDef("GridColumn", VariableVisibilityType_Enum.IfUsed, "GridColumn", true), VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.IfUsed, "ModalWindowOrigin", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Web, ControlVisibilityType_Enum.Always, "PopOver_WC", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Web, ControlVisibilityType_Enum.Always, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Web, ControlVisibilityType_Enum.Always, "K2BT_ModalWindowComponent", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Web, ControlVisibilityType_Enum.Always, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Web, ControlVisibilityType_Enum.Always, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Web, ControlVisibilityType_Enum.Always, "PopOver_UC", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Always, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Always, "LineSeparatorUserControl", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Web, ControlVisibilityType_Enum.Always, "K2BT_ConfirmDialog", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Stealth, "K2BT_ModalWindow.OnClose", true), MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Stealth, "GlobalEvents.K2BT_ModalConfirmed", true), MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Stealth, "GlobalEvents.K2BT_ModalCancelled", true), MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Stealth, "PopOver_UC.ClearComponent", true), MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Stealth, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Stealth, "Refresh", false), MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Stealth, "Start", false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false), MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false), MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.IfUsed, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.IfUsed, "ModalEventProgramName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.IfUsed, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.IfUsed, "CurrentColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.IfUsed, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.IfUsed, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.IfUsed, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.IfUsed, "AttributeName", true)]
    [VariableDef("Session"), VariableDef("OutFile"), VariableDef("ColumnTitle", VariableVisibilityType_Enum.IfUsed, "ColumnTitle", true), VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.IfUsed, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.IfUsed, "PopOverControlsItem", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
    }
}
