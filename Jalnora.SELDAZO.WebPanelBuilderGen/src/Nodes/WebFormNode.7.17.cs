/*
 * Declares the WebForm designer root node and, through attributes, the variables, controls and
 * events it contributes to a generated web panel. The NodeDefinition attribute gives the node its
 * name and its icon resource, uses the Title property as its caption, and hides its internal name.
 * Each VariableDef, ControlDef and MethodDef pairs a key with a name string. The strings that
 * WebFormNode.AbstractFormProcessor.cs passes to ChildByInternalName, such as "ModalWindow" and
 * "ConditionalConfirmDialog", match ControlDef keys. The class implements many generator and
 * designer interfaces, but its body here is empty. Members such as UpdateHiddenItemsAbstractForm
 * are declared in WebFormNode.AbstractFormProcessor.cs.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // In several entries the key and the name string differ: ContextualHelpControlsListItem maps
    // to "ControlsListItem", SelectedByDefault to "GridColumnSelectedByDefault", and StepCompleted
    // to "WizardStepCompleted". Names such as SELDAZOFilterValuesSDT_{InternalName} carry a token
    // rather than a fixed name. Single-argument VariableDef entries, such as OutFile, Guid and
    // Session, give no visibility or name. Dotted MethodDef names tie to ControlDef names:
    // K2BT_ConfirmDialog.OnOKClicked and OnCancelClicked go with ConditionalConfirmDialog,
    // K2BT_ModalWindow.OnClose with ModalWindow, and the PopOver_UC events with
    // PopOverUserControlName.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("OutFile")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Protected, "GridState", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("Guid")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Session")]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Protected, "ControlsList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsList", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Protected, "InCollection", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Protected, "ConfirmationSubId", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Protected, "MultiRowCurrentIndex", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Protected, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Protected, "ActivityList", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.External, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ModalWindow", ControlType_Enum.External, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.External, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.External, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [ControlDef("PopOverSection", ControlType_Enum.External, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.External, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.External, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.External, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.External, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.External, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.External, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.External, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.External, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.External, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.External, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.External, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Internal, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
    [MethodDef("StartPage", MethodType_Enum.Internal, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Internal, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Internal, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.External, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.External, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.External, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("Refresh", MethodType_Enum.External, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.External, MethodVisibilityType_Enum.Private, "Start", false)]
    public partial class WebFormNode : BaseDesignerRootNode, 
                                       IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
                                       IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, 
                                       IAbstractWebFormGenerator, ISelectWebFormGenerator, 
                                       INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
    }
}
