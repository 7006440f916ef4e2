/*
 * Declares the designer root node for a web form, derived from BaseDesignerRootNode, as a partial
 * class whose body adds no members. It implements a set of generator, preview, form-processing and
 * pop-over interfaces. It attaches a long list of VariableDef, MethodDef and ControlDef
 * attributes, each declaring a variable, method or control by key. NodeDefinition registers the
 * node under "WebForm" with "WebPanel" as its third argument, hides the internal name, and takes
 * its caption from the Title property.
 */
using System;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each attribute's first argument is a key and, where given, its last string is the name used
	// for the variable, control or event. Three VariableDef entries put the {InternalName}
	// placeholder in that name, while the rest use fixed names. MethodDef names come in two forms:
	// quoted ones such as 'U_OpenPage', and dotted control or global event names such as
	// K2BT_ModalWindow.OnClose. VariableDef entries such as Guid, HttpRequest, OutFile and Session
	// give only a key. Some keys differ from their names, for example StepCompleted maps to
	// WizardStepCompleted, so match on the key rather than the name.
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.AlwaysExternal, "K2BFilterValuesSDTItem_{InternalName}")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.AlwaysExternal, "MultipleFilterItem_{InternalName}")]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.AlwaysExternal, "K2BFilterValuesSDT_{InternalName}")]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.AlwaysExternal, "ModalWindowOrigin")]
	[MethodDef("Refresh", MethodType_Enum.Private, MethodVisibilityType_Enum.AlwaysExternal, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserFromModel, MethodVisibilityType_Enum.External, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Private, MethodVisibilityType_Enum.AlwaysExternal, "Start", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.AlwaysExternal, "ModalEventReturnValues")]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.AlwaysExternal, "ModalEventProgramName")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "PopOver_WC")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "PopOver_UC")]
	[ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "K2BT_ModalWindow")]
	[ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "K2BT_ModalWindowComponent")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "LineSeparatorUserControl")]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "K2BT_ConfirmDialog")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "ContextHelpUserControl")]
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "PopOver_Section")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "Table_LineSeparator_ContextHelp_Container")]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Private, MethodVisibilityType_Enum.AlwaysExternal, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Private, MethodVisibilityType_Enum.AlwaysExternal, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Private, MethodVisibilityType_Enum.AlwaysExternal, "GlobalEvents.K2BT_ModalCancelled", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Pass, "ActivityList")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.AlwaysExternal, "TrnContext", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.AlwaysExternal, "Message", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.AlwaysExternal, "TrnContextAtt", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Pass, "GridState")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.AlwaysExternal, "GridStateKey")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.AlwaysExternal, "LineSeparatorControlsListItem")]
	[VariableDef("Guid")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Pass, "MultiRowCurrentIndex")]
	[VariableDef("Window", VariableVisibilityType_Enum.AlwaysExternal, "Window", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Pass, "InCollection")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.AlwaysExternal, "GridStateFilterValue")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.AlwaysExternal, "WizardItemIndex")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.AlwaysExternal, "WizardItemInCollection")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.AlwaysExternal, "SavedGridView")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.AlwaysExternal, "ServerNowVariable")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.AlwaysExternal, "ServerDateVariable")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.AlwaysExternal, "WizardData")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.AlwaysExternal, "WizardMainSDT")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.AlwaysExternal, "WizardStepCompleted")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Pass, "LineSeparatorControlsList")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.AlwaysExternal, "ControlsListItem")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.AlwaysExternal, "GridColumn")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.AlwaysExternal, "ColumnTitle")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.AlwaysExternal, "GridColumnSelectedByDefault")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.AlwaysExternal, "ConfirmationRequired")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Pass, "ActivityListItem")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Pass, "ConfirmationSubId")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Pass, "ControlsList")]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Private, MethodVisibilityType_Enum.Always, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.AlwaysExternal, "ConfirmMessage")]
	[MethodDef("ConfirmNo", MethodType_Enum.Private, MethodVisibilityType_Enum.Always, "'ConfirmNo'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.UserFromModel, MethodVisibilityType_Enum.External, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Private, MethodVisibilityType_Enum.Always, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Private, MethodVisibilityType_Enum.Always, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserFromModel, MethodVisibilityType_Enum.External, "'U_WizardConfirm'", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.AlwaysExternal, "AttributeName")]
	[MethodDef("ConfirmYes", MethodType_Enum.Private, MethodVisibilityType_Enum.Always, "'ConfirmYes'", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.AlwaysExternal, "PopOverControls")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.AlwaysExternal, "PopOverControlsItem")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Private, MethodVisibilityType_Enum.AlwaysExternal, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Private, MethodVisibilityType_Enum.AlwaysExternal, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("StartPage", MethodType_Enum.UserFromModel, MethodVisibilityType_Enum.External, "'U_StartPage'", false)]
	[VariableDef("HttpRequest")]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.AlwaysExternal, "GridConfiguration")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.AlwaysExternal, "CurrentColumn")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.AlwaysExternal, "GridColumns")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.AlwaysExternal, "PopOverSelectedUrl")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.AlwaysExternal, "FoundColumn")]
	[NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	public partial class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
	}
}
