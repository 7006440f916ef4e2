/*
 * Declares the WebForm designer node almost entirely as metadata. Attributes on WebFormNode
 * register the node definition and a fixed catalogue of variables, methods and controls. Each
 * entry gives a key, a visibility value, a name string and a boolean flag. The class derives from
 * BaseDesignerRootNode and lists many generator and form interfaces, but its own body declares no
 * members. Several method entries name events on controls declared in the same list, so those
 * strings are tied to each other.
 */
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// NodeDefinition registers the "WebForm" key with an icon resource, hides the internal name
	// and takes captions from Title. In later entries the key and the name string can differ, as
	// with StepCompleted and WizardStepCompleted, or ContextualHelpControlsList and ControlsList,
	// so neither can be assumed to equal the other. User methods have single-quoted names such as
	// 'U_StartPage'. Standard ones name a control event or a GlobalEvents entry.
	// PopOver_UC.ActivateComponent repeats the PopOver_UC control name, and the modal window and
	// confirm dialog events do the same, so renaming one of those controls means editing the
	// matching event strings too.
	[NodeDefinition("WebForm", false,
		"LanviRa.Resources.Icons, WebPanel",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		CaptionProperties = "Title")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("Session")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("OutFile")]
	[VariableDef("Guid")]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Local, "MultiRowCurrentIndex", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Local, "LineSeparatorControlsList", true)]

	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Local, "GridState", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]

	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Local, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]

	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Local, "InCollection", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]

	[VariableDef("ActivityList", VariableVisibilityType_Enum.Local, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Local, "ActivityListItem", true)]

	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Local, "ConfirmationSubId", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]

	[MethodDef("Start", MethodType_Enum.Standard, MethodVisibilityType_Enum.Null, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Standard, MethodVisibilityType_Enum.Null, "Refresh", false)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]


	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]

	[ControlDef("PopOverSection", ControlType_Enum.Single, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Single, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Single, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Null, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Null, "PopOver_UC.ClearComponent", true)]

	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Single, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Single, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Single, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]


	[ControlDef("ModalWindow", ControlType_Enum.Single, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Single, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Null, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Null, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Null, "GlobalEvents.K2BT_ModalCancelled", true)]

	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Single, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]

	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
	}
}
