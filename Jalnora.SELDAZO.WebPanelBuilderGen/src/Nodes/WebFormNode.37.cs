/*
 * Declares WebFormNode, a designer root node derived from BaseDesignerRootNode, and describes it
 * through attribute metadata. The NodeDefinition attribute registers the node under the key
 * "WebForm" with "WebPanel" as its third argument. It also sets InternalNameVisible to false and
 * takes the caption from the "Title" property. ControlDef, VariableDef and MethodDef attributes
 * each pair a key with a name, such as "ModalWindow" with "K2BT_ModalWindow" or "RefreshPage" with
 * "'U_RefreshPage'". The class body is empty, so this declaration adds only that metadata, its
 * base type and the generator and form interfaces it lists.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// ControlDef and MethodDef take a key, a kind, a visibility, a target name and a trailing
	// flag. The flag is true on every ControlDef, and false only on the Start, StartPage,
	// OpenPage, Refresh and RefreshPage methods. Method targets come in three forms: quoted names
	// like "'U_OpenPage'", dotted ones like "K2BT_ModalWindow.OnClose" or
	// "GlobalEvents.SELDAZO_WizardConfirm", and bare ones like "Start". Three variable names carry
	// an {InternalName} token, and some variables, such as OutFile, Session and Guid, give only a
	// key. The attribute kinds are interleaved, and reflection does not promise to return
	// attributes in source order.
	[ControlDef("ModalWebComponent", ControlType_Enum.Reference, ControlVisibilityType_Enum.Protected, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Reference, ControlVisibilityType_Enum.Protected, "K2BT_ModalWindow", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Reference, ControlVisibilityType_Enum.Protected, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Reference, ControlVisibilityType_Enum.Protected, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Reference, ControlVisibilityType_Enum.Protected, "LineSeparatorUserControl", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Reference, ControlVisibilityType_Enum.Protected, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Reference, ControlVisibilityType_Enum.Protected, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Reference, ControlVisibilityType_Enum.Protected, "PopOver_Section", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.TypeAndName_Protected, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.TypeAndName_Protected, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.TypeAndName_Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.TypeAndName_Protected, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.TypeAndName_Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.TypeAndName_Protected, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.TypeAndName_Protected, "ModalWindowOrigin", true)]
	[MethodDef("Start", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "Start", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.TypeAndName_Protected, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.TypeAndName_Protected, "ModalEventReturnValues", true)]
	[MethodDef("StartPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Reference, ControlVisibilityType_Enum.Protected, "K2BT_ConfirmDialog", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.TypeAndName_Protected, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.TypeAndName_Protected, "TrnContext", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.TypeAndName_Protected, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.TypeAndName_Protected, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.TypeAndName_Private, "GridState", true)]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("Message", VariableVisibilityType_Enum.TypeAndName_Protected, "Message", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.TypeAndName_Protected, "Window", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.TypeAndName_Protected, "ServerDateVariable", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.TypeAndName_Protected, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.TypeAndName_Protected, "WizardItemIndex", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.TypeAndName_Private, "ControlsList", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.TypeAndName_Protected, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.TypeAndName_Protected, "ServerNowVariable", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.TypeAndName_Protected, "WizardStepCompleted", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.TypeAndName_Protected, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.TypeAndName_Protected, "WizardMainSDT", true)]
	[VariableDef("HttpRequest")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.TypeAndName_Protected, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.TypeAndName_Private, "ActivityListItem", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.TypeAndName_Protected, "AttributeName", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.TypeAndName_Protected, "ControlsListItem", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.TypeAndName_Protected, "CurrentColumn", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.TypeAndName_Private, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.TypeAndName_Protected, "LineSeparatorControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.TypeAndName_Private, "LineSeparatorControlsList", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.TypeAndName_Private, "ActivityList", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.TypeAndName_Protected, "ConfirmMessage", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.TypeAndName_Protected, "PopOverControlsItem", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.TypeAndName_Private, "InCollection", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.TypeAndName_Protected, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.TypeAndName_Protected, "FoundColumn", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.TypeAndName_Private, "ConfirmationSubId", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.TypeAndName_Protected, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.TypeAndName_Protected, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.TypeAndName_Protected, "GridConfiguration", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
	}
}
