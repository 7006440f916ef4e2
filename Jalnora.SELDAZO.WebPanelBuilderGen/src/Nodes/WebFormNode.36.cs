/*
 * Declares the designer node for a web form, whose content lies entirely in its attribute list and
 * its base type and interface list. The attributes register, by key, the controls, variables and
 * methods that the node's web panel can hold. Each of them pairs that key with a target name
 * string. The NodeDefinition attribute names the node "WebForm", ties it to "WebPanel", hides its
 * internal name and uses "Title" as its caption property. The class inherits from
 * BaseDesignerRootNode and takes on generator roles for methods, rules, variables, dynamic
 * variables and pop-overs through the interfaces it lists. Its body adds no members.
 */
using System;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// In its full form, each ControlDef, VariableDef and MethodDef gives a key, a kind, a
	// visibility, a target name and a closing flag. Some target names embed the {InternalName}
	// placeholder, as in SELDAZOFilterValuesSDT_{InternalName}. Private methods use single-quoted
	// names such as 'U_StartPage'. Events use either a bare name such as Start or a Control.Event
	// form such as K2BT_ModalWindow.OnClose. The flag is false for Start, StartPage, OpenPage,
	// Refresh, RefreshPage, TrnContextAtt, TrnContext, Message and Window, and true for every
	// other entry that sets it. OutFile, Session, Guid, HttpRequest, ActivityLogProperty and
	// ActivityLogProperties give only a key.
	[ControlDef("ModalWebComponent", ControlType_Enum.Xml, ControlVisibilityType_Enum.Xml, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Xml, ControlVisibilityType_Enum.Xml, "K2BT_ModalWindow", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Xml, ControlVisibilityType_Enum.Xml, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Xml, ControlVisibilityType_Enum.Xml, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Xml, ControlVisibilityType_Enum.Xml, "LineSeparatorUserControl", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Xml, ControlVisibilityType_Enum.Xml, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Xml, ControlVisibilityType_Enum.Xml, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Xml, ControlVisibilityType_Enum.Xml, "PopOver_Section", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Xml, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Xml, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Xml, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Xml, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Xml, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Xml, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Xml, "ModalWindowOrigin", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Framework, "Start", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Xml, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Xml, "ModalEventReturnValues", true)]
	[MethodDef("StartPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Framework, "Refresh", false)]
	[NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Framework, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Framework, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Framework, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Xml, ControlVisibilityType_Enum.Xml, "K2BT_ConfirmDialog", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Framework, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Framework, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Xml, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Xml, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Xml, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Xml, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Xml, "'ConfirmNo'", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Xml, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Xml, "TrnContext", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Xml, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Xml, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("Message", VariableVisibilityType_Enum.Xml, "Message", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Xml, "Window", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Xml, "ServerDateVariable", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Xml, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Xml, "WizardItemIndex", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Xml, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Xml, "ServerNowVariable", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Xml, "WizardStepCompleted", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Xml, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Xml, "WizardMainSDT", true)]
	[VariableDef("HttpRequest")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Xml, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Xml, "AttributeName", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Xml, "ControlsListItem", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Xml, "CurrentColumn", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Xml, "LineSeparatorControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Xml, "ConfirmMessage", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Xml, "PopOverControlsItem", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Xml, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Xml, "FoundColumn", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Xml, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Xml, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Xml, "GridConfiguration", true)]
	public class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
		IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator,
		ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor,IDynamicVariablesGenerator, IPopOverGenerator, Common.IForm
	{
	}
}
