using System;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The web form node.
    /// </summary>
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDefAttribute ("Session")]
    [VariableDefAttribute ("OutFile")]
    [MethodDefAttribute ("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Refresh", false)]
    [MethodDefAttribute ("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDefAttribute ("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDefAttribute ("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDefAttribute ("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [VariableDefAttribute ("GridConfiguration", VariableVisibilityType_Enum.NONE, "GridConfiguration", true)]
    [VariableDefAttribute ("CurrentColumn", VariableVisibilityType_Enum.NONE, "CurrentColumn", true)]
    [VariableDefAttribute ("GridColumns", VariableVisibilityType_Enum.NONE, "GridColumns", true)]
    [VariableDefAttribute ("PopOverSelectedUrl", VariableVisibilityType_Enum.NONE, "PopOverSelectedUrl", true)]
    [VariableDefAttribute ("FoundColumn", VariableVisibilityType_Enum.NONE, "FoundColumn", true)]
    [VariableDefAttribute ("AttributeName", VariableVisibilityType_Enum.NONE, "AttributeName", true)]
    [VariableDefAttribute ("ColumnTitle", VariableVisibilityType_Enum.NONE, "ColumnTitle", true)]
    [MethodDefAttribute ("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
    [MethodDefAttribute ("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose", true)]
    [MethodDefAttribute ("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
    [MethodDefAttribute ("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDefAttribute ("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDefAttribute ("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotKeywordUserOverridable, "'U_WizardConfirm'", true)]
    [MethodDefAttribute("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotKeywordUserOverridable, "'U_RefreshPage'", false)]
    [MethodDefAttribute("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotKeywordUserOverridable, "'U_OpenPage'", false)]
    [MethodDefAttribute("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Start", false)]
    [MethodDefAttribute("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotKeywordUserOverridable, "'U_StartPage'", false)]
    [ControlDefAttribute ("ConditionalConfirmDialog", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
    [ControlDefAttribute ("LineSeparatorUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    [ControlDefAttribute ("ContextHelpUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [ControlDefAttribute ("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDefAttribute ("ModalWebComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
    [ControlDefAttribute ("ModalWindow", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
    [ControlDefAttribute ("PopOverWebComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [ControlDefAttribute ("PopOverUserControlName", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [ControlDefAttribute ("PopOverSection", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [VariableDefAttribute ("MultiRowCurrentIndex", VariableVisibilityType_Enum.PRIVATE, "MultiRowCurrentIndex", true)]
    [VariableDefAttribute ("ConfirmationSubId", VariableVisibilityType_Enum.PRIVATE, "ConfirmationSubId", true)]
    [VariableDefAttribute ("ActivityList", VariableVisibilityType_Enum.PRIVATE, "ActivityList", true)]
    [VariableDefAttribute ("ActivityListItem", VariableVisibilityType_Enum.PRIVATE, "ActivityListItem", true)]
    [VariableDefAttribute ("InCollection", VariableVisibilityType_Enum.PRIVATE, "InCollection", true)]
    [VariableDefAttribute ("ContextualHelpControlsList", VariableVisibilityType_Enum.PRIVATE, "ControlsList", true)]
    [VariableDefAttribute ("PopOverControlsSDT", VariableVisibilityType_Enum.NONE, "PopOverControls", true)]
    [VariableDefAttribute ("PopOverControlsSDTItem", VariableVisibilityType_Enum.NONE, "PopOverControlsItem", true)]
    [VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.PRIVATE, "LineSeparatorControlsList", true)]
    [VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.NONE, "LineSeparatorControlsListItem", true)]
    [VariableDefAttribute("ModalEventReturnValues", VariableVisibilityType_Enum.NONE, "ModalEventReturnValues", true)]
    [VariableDefAttribute("ModalEventProgramName", VariableVisibilityType_Enum.NONE, "ModalEventProgramName", true)]
    [VariableDefAttribute("ModalWindowOrigin", VariableVisibilityType_Enum.NONE, "ModalWindowOrigin", true)]
    [VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.NONE, "HttpRequest", false)]
    [VariableDefAttribute("Guid")]
    [VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.NONE, "MultipleFilterItem_{InternalName}", true)]
    [VariableDefAttribute("K2BFilterValuesSDT", VariableVisibilityType_Enum.NONE, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDefAttribute("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.NONE, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDefAttribute("Message", VariableVisibilityType_Enum.NONE, "Message", false)]
    [VariableDefAttribute("Window", VariableVisibilityType_Enum.NONE, "Window", false)]
    [VariableDefAttribute("ActivityLogProperties")]
    [VariableDefAttribute("ActivityLogProperty")]
    [VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.NONE, "TrnContextAtt", false)]
    [VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.NONE, "ConfirmationRequired", true)]
    [VariableDefAttribute("WizardData", VariableVisibilityType_Enum.NONE, "WizardData", true)]
    [VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.NONE, "WizardMainSDT", true)]
    [VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.NONE, "WizardItemInCollection", true)]
    [VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.NONE, "TrnContext", false)]
    [VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.NONE, "WizardStepCompleted", true)]
    [VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.NONE, "WizardItemIndex", true)]
    [VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.NONE, "ConfirmMessage", true)]
    [VariableDefAttribute("GridState", VariableVisibilityType_Enum.PRIVATE, "GridState", true)]
    [VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.NONE, "GridStateKey", true)]
    [VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.NONE, "GridStateFilterValue", true)]
    [VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.NONE, "SavedGridView", true)]
    [VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.NONE, "ServerDateVariable", true)]
    [VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.NONE, "ServerNowVariable", true)]
    [VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.NONE, "ControlsListItem", true)]
    [VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.NONE, "GridColumnSelectedByDefault", true)]
    [VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.NONE, "GridColumn", true)]
	public partial class WebFormNode: BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
    }
}
