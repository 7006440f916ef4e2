/*
 * Declares the WebForm designer node as a root node that takes on many generator interfaces, while
 * the class body here adds no members of its own. What it contributes is carried by attributes:
 * one node definition, then a long run of variable, control and method definitions. Most
 * definitions pair a logical key with a name to emit, and the two often differ:
 * ContextualHelpControlsList emits ControlsList, StepCompleted emits WizardStepCompleted, and
 * ConditionalConfirmDialog emits K2BT_ConfirmDialog. When tracing a generated symbol back to this
 * node, search the emitted name, and when referring to it from code, use the key.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The node definition hides the internal name and takes its caption from the Title property.
	// The icon comes from a resource key paired with its resource type. Most variable definitions
	// below give a key, a visibility, an emitted name and a flag. Four give only a key
	// (ActivityLogProperties, ActivityLogProperty, Session, Guid, OutFile among them) and rely on
	// the attribute's defaults. Three emitted names (K2BFilterValuesSDT, K2BFilterValuesSDTItem,
	// MultipleFilterItem) carry an {InternalName} token where every other name is fixed text.
	// Method definitions name their event in one of three forms: a quoted user event such as
	// 'U_RefreshPage', a Control.Event pair such as K2BT_ModalWindow.OnClose, or a GlobalEvents
	// entry.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),InternalNameVisible=false, CaptionProperties="Title")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn",true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName",true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection",true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex",true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted",true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn",true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView",true)]
	[VariableDef("Session")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle",true)]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault",true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration",true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage",true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired",true)]
	[VariableDef("ActivityListItem",VariableVisibilityType_Enum.Public, "ActivityListItem",true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message",false)]


	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId",true)]
	[VariableDef("ActivityList",VariableVisibilityType_Enum.Public, "ActivityList",true)]

	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue",true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable",true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable",true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey",true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]

	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState",true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem",true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls",true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl",true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues",true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName",true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin",true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "PopOver_WC")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "PopOver_UC")]
	[ControlDef("PopOverSection", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "PopOver_Section")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "ContextHelpUserControl")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl")]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog")]
	[ControlDef("ModalWindow", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow")]
	
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList",true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList",true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem",true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem",true)]

    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex",true)]

	[ControlDef("ModalWebComponent", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent")]

	#region Methods Definitions
	[MethodDef("PopOverClearComponent", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent")]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose")]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed")]
	[MethodDef("Refresh", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("RefreshPage", MethodType_Enum.NonEvent, MethodVisibilityType_Enum.NonEvent, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "'ConfirmYes'")]
	[MethodDef("ConfirmNo", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "'ConfirmNo'")]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked")]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked")]
	[MethodDef("StartPage", MethodType_Enum.NonEvent, MethodVisibilityType_Enum.NonEvent, "'U_StartPage'", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.NonEvent, MethodVisibilityType_Enum.NonEvent, "'U_WizardConfirm'")]
    [MethodDef("OpenPage", MethodType_Enum.NonEvent, MethodVisibilityType_Enum.NonEvent, "'U_OpenPage'",false)]

	#endregion
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection",true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[MethodDef("Start", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, 
        IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, 
        ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, 
        IPopOverGenerator, IForm
    {
    }
}
