/*
 * Declares the WebForm root node of the designer. It derives from BaseDesignerRootNode and
 * implements the variable, method, rule, form, command, preview, pop-over and form-processing
 * interfaces named on the class. The class body declares no members of its own. What this
 * declaration adds is the metadata stacked on the class: a node definition, followed by lists of
 * controls, variables and events. Each of these is declared through an attribute and keyed by a
 * short name.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The NodeDefinition gives the node the name "WebForm", sets InternalNameVisible to false and
    // lists Title as its caption property. The ControlDef, VariableDef and MethodDef attributes
    // that follow each pair a key with a target name. The MultipleFilterItem variable and both
    // SELDAZOFilterValues variables embed an {InternalName} token in that name; the other names
    // are fixed strings. The final boolean is true on every entry except five variables (Window,
    // HttpRequest, TrnContextAtt, TrnContext and Message) and five methods (Refresh, Start,
    // RefreshPage, StartPage and OpenPage). ActivityLogProperties and ActivityLogProperty pass
    // only a key.
    [NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDefAttribute("ModalWebComponent", default(ControlType_Enum), ControlVisibilityType_Enum.PRIVATE, "K2BT_ModalWindowComponent", true)]
    [ControlDefAttribute("ContextHelpUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.PRIVATE, "ContextHelpUserControl", true)]
    [ControlDefAttribute("PopOverSection", default(ControlType_Enum), ControlVisibilityType_Enum.PRIVATE, "PopOver_Section", true)]
    [ControlDefAttribute("ModalWindow", default(ControlType_Enum), ControlVisibilityType_Enum.PRIVATE, "K2BT_ModalWindow", true)]
    [ControlDefAttribute("LineSeparatorUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.PRIVATE, "LineSeparatorUserControl", true)]
    [ControlDefAttribute("PopOverWebComponent", default(ControlType_Enum), ControlVisibilityType_Enum.PRIVATE, "PopOver_WC", true)]
    [ControlDefAttribute("TableConditionalConfirm", default(ControlType_Enum), ControlVisibilityType_Enum.PRIVATE, "TableConditionalConfirm", true)]
    [ControlDefAttribute("ButtonConfirmNo", default(ControlType_Enum), ControlVisibilityType_Enum.PRIVATE, "I_ButtonConfirmNo", true)]
    [ControlDefAttribute("ButtonConfirmYes", default(ControlType_Enum), ControlVisibilityType_Enum.PRIVATE, "I_ButtonConfirmYes", true)]
    [ControlDefAttribute("PopOverUserControlName", default(ControlType_Enum), ControlVisibilityType_Enum.PRIVATE, "PopOver_UC", true)]
    [ControlDefAttribute("Section_CondConf_Dialog", default(ControlType_Enum), ControlVisibilityType_Enum.PRIVATE, "Section_CondConf_Dialog", true)]
    [ControlDefAttribute("Confirm_Hidden_ActionsTable", default(ControlType_Enum), ControlVisibilityType_Enum.PRIVATE, "Confirm_Hidden_ActionsTable", true)]
    [ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", default(ControlType_Enum), ControlVisibilityType_Enum.PRIVATE, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDefAttribute("Section_CondConf_DialogInner", default(ControlType_Enum), ControlVisibilityType_Enum.PRIVATE, "Section_CondConf_Dialog_Inner", true)]

    [VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.PUBLIC_READONLY, "AttributeName", true)]
    [VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.PUBLIC_READONLY, "GridColumnSelectedByDefault", true)]
    [VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.PUBLIC_READONLY, "ColumnTitle", true)]
    [VariableDefAttribute("GridConfiguration", VariableVisibilityType_Enum.PUBLIC_READONLY, "GridConfiguration", true)]
    [VariableDefAttribute("ActivityLogProperties")]
    [VariableDefAttribute("ActivityLogProperty")]
    [VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.PUBLIC_READONLY, "PopOverControls", true)]
    [VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.PUBLIC_READONLY, "GridColumns", true)]
    [VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.PUBLIC_READONLY, "CurrentColumn", true)]
    [VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.PUBLIC_READONLY, "PopOverSelectedUrl", true)]
    [VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.PUBLIC_READONLY, "PopOverControlsItem", true)]
    [VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.PUBLIC_READONLY, "SavedGridView", true)]
    [VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.PUBLIC_READONLY, "FoundColumn", true)]
    [VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.PUBLIC_READONLY, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.PUBLIC_READONLY, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDefAttribute("ModalWindowOrigin", VariableVisibilityType_Enum.PUBLIC_READONLY, "ModalWindowOrigin", true)]
    [VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.PUBLIC_READONLY, "GridColumn", true)]
    [VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.PUBLIC_READONLY, "MultipleFilterItem_{InternalName}", true)]
    [VariableDefAttribute("ModalEventProgramName", VariableVisibilityType_Enum.PUBLIC_READONLY, "ModalEventProgramName", true)]
    [VariableDefAttribute("ModalEventReturnValues", VariableVisibilityType_Enum.PUBLIC_READONLY, "ModalEventReturnValues", true)]
    [VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.PUBLIC_READONLY, "ConfirmMessage", true)]
    [VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.PUBLIC_READONLY, "ConfirmationRequired", true)]
    [VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.DEFAULT, "ConfirmationSubId", true)]
    [VariableDefAttribute("Window", VariableVisibilityType_Enum.PUBLIC_READONLY, "Window", false)]
    [VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.DEFAULT, "ActivityList", true)]
    [VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.DEFAULT, "ActivityListItem", true)]
    [VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.DEFAULT, "MultiRowCurrentIndex", true)]
    [VariableDefAttribute("InCollection", VariableVisibilityType_Enum.DEFAULT, "InCollection", true)]
    [VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.PUBLIC_READONLY, "WizardStepCompleted", true)]
    [VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.PUBLIC_READONLY, "ServerNowVariable", true)]
    [VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.DEFAULT, "ControlsList", true)]
    [VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.PUBLIC_READONLY, "HttpRequest", false)]
    [VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PUBLIC_READONLY, "ControlsListItem", true)]
    [VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.DEFAULT, "LineSeparatorControlsList", true)]
    [VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PUBLIC_READONLY, "LineSeparatorControlsListItem", true)]
    [VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.PUBLIC_READONLY, "WizardItemIndex", true)]
    [VariableDefAttribute("WizardData", VariableVisibilityType_Enum.PUBLIC_READONLY, "WizardData", true)]
    [VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.PUBLIC_READONLY, "WizardItemInCollection", true)]
    [VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.PUBLIC_READONLY, "ServerDateVariable", true)]
    [VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.PUBLIC_READONLY, "WizardMainSDT", true)]
    [VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.PUBLIC_READONLY, "TrnContextAtt", false)]
    [VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.PUBLIC_READONLY, "TrnContext", false)]
    [VariableDefAttribute("Message", VariableVisibilityType_Enum.PUBLIC_READONLY, "Message", false)]
    [VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.PUBLIC_READONLY, "GridStateFilterValue", true)]
    [VariableDefAttribute("GridState", VariableVisibilityType_Enum.DEFAULT, "GridState", true)]
    [VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.PUBLIC_READONLY, "GridStateKey", true)]

    [MethodDefAttribute("ModalWindowCloseEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "K2BT_ModalWindow.OnClose", true)]
    [MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "PopOver_UC.ActivateComponent", true)]
    [MethodDefAttribute("ModalCancelledGlobalEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDefAttribute("TransactionConfirmedGlobalEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDefAttribute("PopOverClearComponent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "PopOver_UC.ClearComponent", true)]
    [MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.EVENT, MethodVisibilityType_Enum.DEFAULT, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDefAttribute("ConfirmNo", MethodType_Enum.EVENT, MethodVisibilityType_Enum.DEFAULT, "'ConfirmNo'", true)]
    [MethodDefAttribute("ConfirmYes", MethodType_Enum.EVENT, MethodVisibilityType_Enum.DEFAULT, "'ConfirmYes'", true)]
    [MethodDefAttribute("Refresh", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "Refresh", false)]
    [MethodDefAttribute("Start", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "Start", false)]
    [MethodDefAttribute("UserWizardConfirm", MethodType_Enum.USER, MethodVisibilityType_Enum.USER, "'U_WizardConfirm'", true)]
    [MethodDefAttribute("RefreshPage", MethodType_Enum.USER, MethodVisibilityType_Enum.USER, "'U_RefreshPage'", false)]
    [MethodDefAttribute("StartPage", MethodType_Enum.USER, MethodVisibilityType_Enum.USER, "'U_StartPage'", false)]
    [MethodDefAttribute("OpenPage", MethodType_Enum.USER, MethodVisibilityType_Enum.USER, "'U_OpenPage'", false)]
    public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
    }
}
