/*
 * Declares WebFormNode, a designer root node for web forms. It derives from BaseDesignerRootNode
 * and implements a long list of generator, command, preview and form interfaces, yet its body
 * declares no members of its own. All that this declaration adds is descriptive metadata in
 * attributes: controls, variables and methods listed by a logical name and a second name, and a
 * NodeDefinition that registers the node as "WebForm", takes its caption from the Title property
 * and hides the internal name. Nothing here runs at construction time, so the order of the
 * attributes carries no meaning in this code.
 */
#region

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
#endregion
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Nodes description

    // Each entry pairs a logical name with a second string, which differs in places, such as
    // "ConditionalConfirmDialog" against "K2BT_ConfirmDialog" or "StepCompleted" against
    // "WizardStepCompleted". Several method entries below use dotted strings whose prefix repeats
    // a control's second name, for example "K2BT_ConfirmDialog.OnOKClicked",
    // "K2BT_ModalWindow.OnClose" and "PopOver_UC.ActivateComponent". Renaming one of those control
    // strings without its method strings leaves the two out of step. Three variable strings embed
    // "{InternalName}", and a few VariableDef entries give only a logical name, such as "Guid",
    // "Session" and "OutFile".
    [ControlDef("ContextHelpUserControl", ControlType_Enum.NotDefinedFalseOrBoolean, ControlVisibilityType_Enum.NotDefinedFalseOrBoolean, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.NotDefinedFalseOrBoolean, ControlVisibilityType_Enum.NotDefinedFalseOrBoolean, "LineSeparatorUserControl", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.NotDefinedFalseOrBoolean, ControlVisibilityType_Enum.NotDefinedFalseOrBoolean, "K2BT_ConfirmDialog", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.NotDefinedFalseOrBoolean, ControlVisibilityType_Enum.NotDefinedFalseOrBoolean, "PopOver_WC", true)]
    [ControlDef("ModalWindow", ControlType_Enum.NotDefinedFalseOrBoolean, ControlVisibilityType_Enum.NotDefinedFalseOrBoolean, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.NotDefinedFalseOrBoolean, ControlVisibilityType_Enum.NotDefinedFalseOrBoolean, "K2BT_ModalWindowComponent", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.NotDefinedFalseOrBoolean, ControlVisibilityType_Enum.NotDefinedFalseOrBoolean, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.NotDefinedFalseOrBoolean, ControlVisibilityType_Enum.NotDefinedFalseOrBoolean, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.NotDefinedFalseOrBoolean, ControlVisibilityType_Enum.NotDefinedFalseOrBoolean, "PopOver_UC", true)]

    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.PublicFalseOrBoolean, "GridState", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.PublicFalseOrBoolean, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.PublicFalseOrBoolean, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.PublicFalseOrBoolean, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.PublicFalseOrBoolean, "ActivityListItem", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.PublicFalseOrBoolean, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.PublicFalseOrBoolean, "MultiRowCurrentIndex", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.PublicFalseOrBoolean, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("Guid")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]

    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.NotDefinedFalseOrBoolean, MethodVisibilityType_Enum.PublicFalseOrBoolean, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.NotDefinedFalseOrBoolean, MethodVisibilityType_Enum.PublicFalseOrBoolean, "PopOver_UC.ClearComponent", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.NotDefinedFalseOrBoolean, MethodVisibilityType_Enum.PublicFalseOrBoolean, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.NotDefinedFalseOrBoolean, MethodVisibilityType_Enum.PublicFalseOrBoolean, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.NotDefinedFalseOrBoolean, MethodVisibilityType_Enum.PublicFalseOrBoolean, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.NotDefinedFalseOrBoolean, MethodVisibilityType_Enum.NotDefinedFalseOrBoolean, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.NotDefinedFalseOrBoolean, MethodVisibilityType_Enum.NotDefinedFalseOrBoolean, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.NotDefinedFalseOrBoolean, MethodVisibilityType_Enum.NotDefinedFalseOrBoolean, "'ConfirmNo'", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.NotDefinedFalseOrBoolean, MethodVisibilityType_Enum.NotDefinedFalseOrBoolean, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.NotDefinedFalseOrBoolean, MethodVisibilityType_Enum.NotDefinedFalseOrBoolean, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.NotDefinedFalseOrBoolean, MethodVisibilityType_Enum.PublicFalseOrBoolean, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.NotDefinedFalseOrBoolean, MethodVisibilityType_Enum.PublicFalseOrBoolean, "Start", false)]

    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]

    [VariableDef("Session")]
    [VariableDef("OutFile")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]

    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]

    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    #endregion
    public class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode,
                                       IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands,
                                       INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview,
                                       Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
    {
    }
}
