/*
 * Declares WebFormNode, a root designer node for web forms, whose shape is set almost entirely by
 * attributes rather than by members. VariableDef entries list variables, each with a visibility
 * and a second name. MethodDef entries pair each method key with a MethodType, a visibility and an
 * event string, which is either a quoted name such as 'U_StartPage' or a dotted control or
 * GlobalEvents member. ControlDef entries name generic public controls, and the single
 * NodeDefinition uses the kind WebForm, sets InternalNameVisible to false and names Title in
 * CaptionProperties. The class body is empty; it derives from BaseDesignerRootNode and lists
 * generator, command, preview and form interfaces.
 */
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each VariableDef is the key and the third is a separate name, and the
	// two do not always match. SelectedByDefault maps to GridColumnSelectedByDefault,
	// PopOverControlsSDT to PopOverControls, ContextualHelpControlsList to ControlsList and
	// StepCompleted to WizardStepCompleted, so a rename has to target the right argument. Only the
	// two filter-values entries and MultipleFilterItem carry the {InternalName} token in their
	// third argument. HttpRequest, Message, Window, TrnContextAtt and TrnContext pass an extra
	// false. The two ActivityLog entries give only the key.
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.Protected, "SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[VariableDef("GridStateKey", VariableVisibilityType.Protected, "GridStateKey")]
	[VariableDef("GridState", VariableVisibilityType.Public, "GridState")]
	[VariableDef("GridColumn", VariableVisibilityType.Protected, "GridColumn")]
	[VariableDef("ColumnTitle", VariableVisibilityType.Protected, "ColumnTitle")]
	[VariableDef("AttributeName", VariableVisibilityType.Protected, "AttributeName")]
	[VariableDef("SelectedByDefault", VariableVisibilityType.Protected, "GridColumnSelectedByDefault")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType.Protected, "GridStateFilterValue")]
	[VariableDef("GridConfiguration", VariableVisibilityType.Protected, "GridConfiguration")]
	[VariableDef("CurrentColumn", VariableVisibilityType.Protected, "CurrentColumn")]
	[VariableDef("HttpRequest", VariableVisibilityType.Protected, "HttpRequest", false)]
	[VariableDef("Message", VariableVisibilityType.Protected, "Message", false)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("SavedGridView", VariableVisibilityType.Protected, "SavedGridView")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardData", VariableVisibilityType.Protected, "WizardData")]
	[VariableDef("Window", VariableVisibilityType.Protected, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Public, "MultiRowCurrentIndex")]
	[VariableDef("WizardItemIndex", VariableVisibilityType.Protected, "WizardItemIndex")]
	[VariableDef("WizardMainSDT", VariableVisibilityType.Protected, "WizardMainSDT")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType.Protected, "WizardItemInCollection")]
	[VariableDef("FoundColumn", VariableVisibilityType.Protected, "FoundColumn")]
	[VariableDef("GridColumns", VariableVisibilityType.Protected, "GridColumns")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType.Protected, "PopOverControls")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Protected, "PopOverControlsItem")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType.Protected, "PopOverSelectedUrl")]
	[VariableDef("TrnContextAtt", VariableVisibilityType.Protected, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType.Protected, "TrnContext", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType.Protected, "ServerDateVariable")]
	[VariableDef("ServerNowVariable", VariableVisibilityType.Protected, "ServerNowVariable")]
	[VariableDef("ConfirmMessage", VariableVisibilityType.Protected, "ConfirmMessage")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType.Protected, "ConfirmationRequired")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType.Public, "ConfirmationSubId")]
	[VariableDef("ActivityList", VariableVisibilityType.Public, "ActivityList")]
	[VariableDef("ActivityListItem", VariableVisibilityType.Public, "ActivityListItem")]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType.Protected, "ModalWindowOrigin")]
	[VariableDef("ModalEventProgramName", VariableVisibilityType.Protected, "ModalEventProgramName")]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType.Protected, "ModalEventReturnValues")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType.Public, "ControlsList")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Protected, "ControlsListItem")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType.Public, "LineSeparatorControlsList")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Protected, "LineSeparatorControlsListItem")]
	[VariableDef("InCollection", VariableVisibilityType.Public, "InCollection")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType.Protected, "MultipleFilterItem_{InternalName}")]
	[VariableDef("StepCompleted", VariableVisibilityType.Protected, "WizardStepCompleted")]

	[MethodDef("Refresh", MethodType.System, MethodVisibilityType.Private, "Refresh")]
	[MethodDef("Start", MethodType.System, MethodVisibilityType.Private, "Start")]
	[MethodDef("UserWizardConfirm", MethodType.Event, MethodVisibilityType.Event, "'U_WizardConfirm'", true)]
	[MethodDef("RefreshPage", MethodType.Event, MethodVisibilityType.Event, "'U_RefreshPage'")]
	[MethodDef("StartPage", MethodType.Event, MethodVisibilityType.Event, "'U_StartPage'")]
	[MethodDef("OpenPage", MethodType.Event, MethodVisibilityType.Event, "'U_OpenPage'")]

	[MethodDef("ConfirmYes", MethodType.System, MethodVisibilityType.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType.System, MethodVisibilityType.Public, "'ConfirmNo'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType.System, MethodVisibilityType.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType.System, MethodVisibilityType.Private, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType.System, MethodVisibilityType.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType.System, MethodVisibilityType.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType.System, MethodVisibilityType.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType.System, MethodVisibilityType.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]

	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	[ControlDef("ModalWebComponent", ControlType.Generic, ControlVisibilityType.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType.Generic, ControlVisibilityType.Public, "K2BT_ModalWindow", true)]
	[ControlDef("TableConditionalConfirm", ControlType.Generic, ControlVisibilityType.Public, "TableConditionalConfirm", true)]
	[ControlDef("PopOverUserControlName", ControlType.Generic, ControlVisibilityType.Public, "PopOver_UC", true)]
	[ControlDef("ContextHelpUserControl", ControlType.Generic, ControlVisibilityType.Public, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType.Generic, ControlVisibilityType.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ButtonConfirmYes", ControlType.Generic, ControlVisibilityType.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType.Generic, ControlVisibilityType.Public, "I_ButtonConfirmNo", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.Generic, ControlVisibilityType.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType.Generic, ControlVisibilityType.Public, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType.Generic, ControlVisibilityType.Public, "PopOver_WC", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType.Generic, ControlVisibilityType.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType.Generic, ControlVisibilityType.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType.Generic, ControlVisibilityType.Public, "Section_CondConf_Dialog_Inner", true)]

	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator,
		IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
	}
}
