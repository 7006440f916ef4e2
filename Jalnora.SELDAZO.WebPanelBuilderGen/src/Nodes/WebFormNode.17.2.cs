/*
 * Declares the WebForm designer node, a root node type described almost wholly by attributes on
 * the class rather than by code in its body. The attributes list named controls, variables and
 * methods. Each pairs a key with a string value plus type and visibility settings. A
 * NodeDefinition names the node "WebForm", passes "WebPanel" as a further argument, uses "Title"
 * as its caption property and sets InternalNameVisible to false. The class derives from
 * BaseDesignerRootNode and declares many generator, processor and form interfaces. This file adds
 * no fields or methods, so it holds no state and imposes no call order of its own.
 */
using System;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Reflection does not guarantee the order of attributes, so the grouping and blank lines below
	// are only for reading; entries are told apart by their first argument. MethodDef targets come
	// in two forms: quoted names such as 'U_StartPage', and dotted ones such as
	// K2BT_ModalWindow.OnClose or GlobalEvents.K2BT_ModalConfirmed. Some VariableDef values embed
	// {InternalName}, for example SELDAZOFilterValuesSDT_{InternalName}, unlike the fixed names
	// around them. OutFile, Session, Guid, HttpRequest and both ActivityLog entries pass only a
	// key. The final boolean is false for Start, StartPage, OpenPage, Refresh, RefreshPage,
	// TrnContext, TrnContextAtt, Message and Window, and true for the rest.
	[ControlDef("ModalWebComponent", ControlType_Enum.Normal, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Normal, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindow", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Normal, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]

	[ControlDef("ContextHelpUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]

	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]

    [ControlDef("PopOverWebComponent", ControlType_Enum.Normal, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Normal, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Normal, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]

    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.DefaultValueFromTemplate, "GridColumnSelectedByDefault", true)]

	[VariableDef("GridColumn", VariableVisibilityType_Enum.DefaultValueFromTemplate, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.DefaultValueFromTemplate, "SELDAZOFilterValuesSDT_{InternalName}", true)]

	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.DefaultValueFromTemplate, "ColumnTitle", true)]

    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.DefaultValueFromTemplate, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.DefaultValueFromTemplate, "MultipleFilterItem_{InternalName}", true)]

	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.DefaultValueFromTemplate, "ModalWindowOrigin", true)]
	[MethodDef("Start", MethodType_Enum.Normal, MethodVisibilityType_Enum.Description, "Start", false)]
 	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.DefaultValueFromTemplate, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.DefaultValueFromTemplate, "ModalEventReturnValues", true)]
	[MethodDef("StartPage", MethodType_Enum.NonOverridable, MethodVisibilityType_Enum.Required, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.NonOverridable, MethodVisibilityType_Enum.Required, "'U_OpenPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.Normal, MethodVisibilityType_Enum.Description, "Refresh", false)]

	[NodeDefinition("WebForm", false, "WebPanel", CaptionProperties="Title", InternalNameVisible = false)]

    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Normal, MethodVisibilityType_Enum.Description, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Normal, MethodVisibilityType_Enum.Description, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Normal, MethodVisibilityType_Enum.Description, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Normal, ControlVisibilityType_Enum.Visible, "K2BT_ConfirmDialog", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Normal, MethodVisibilityType_Enum.Description, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Normal, MethodVisibilityType_Enum.Description, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.NonOverridable, MethodVisibilityType_Enum.Required, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Normal, MethodVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Normal, MethodVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("RefreshPage", MethodType_Enum.NonOverridable, MethodVisibilityType_Enum.Required, "'U_RefreshPage'", false)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Normal, MethodVisibilityType_Enum.Hidden, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Normal, MethodVisibilityType_Enum.Hidden, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Normal, MethodVisibilityType_Enum.Hidden, "'ConfirmNo'", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.DefaultValueFromTemplate, "TrnContextAtt", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.DefaultValueFromTemplate, "TrnContext", false)]

    [VariableDef("GridStateKey", VariableVisibilityType_Enum.DefaultValueFromTemplate, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.DefaultValueFromTemplate, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.NonStandard, "GridState", true)]

    [VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("Guid")]

	[VariableDef("Message", VariableVisibilityType_Enum.DefaultValueFromTemplate, "Message", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.DefaultValueFromTemplate, "Window", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.DefaultValueFromTemplate, "ServerDateVariable", true)]

    [VariableDef("SavedGridView", VariableVisibilityType_Enum.DefaultValueFromTemplate, "SavedGridView", true)]

    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.DefaultValueFromTemplate, "WizardItemIndex", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.NonStandard, "ControlsList", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]


    [VariableDef("WizardData", VariableVisibilityType_Enum.DefaultValueFromTemplate, "WizardData", true)]

	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.DefaultValueFromTemplate, "ServerNowVariable", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.DefaultValueFromTemplate, "WizardStepCompleted", true)]

    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.DefaultValueFromTemplate, "WizardItemInCollection", true)]

    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.DefaultValueFromTemplate, "WizardMainSDT", true)]

    [VariableDef("HttpRequest")]

    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.DefaultValueFromTemplate, "ConfirmationRequired", true)]


    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.NonStandard, "ActivityListItem", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.DefaultValueFromTemplate, "AttributeName", true)]


    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.DefaultValueFromTemplate, "ControlsListItem", true)]

    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.DefaultValueFromTemplate, "CurrentColumn", true)]



    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.NonStandard, "MultiRowCurrentIndex", true)]



    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.DefaultValueFromTemplate, "LineSeparatorControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.NonStandard, "LineSeparatorControlsList", true)]


	[VariableDef("ActivityList", VariableVisibilityType_Enum.NonStandard, "ActivityList", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.DefaultValueFromTemplate, "ConfirmMessage", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.DefaultValueFromTemplate, "PopOverControlsItem", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.NonStandard, "InCollection", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.DefaultValueFromTemplate, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.DefaultValueFromTemplate, "FoundColumn", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.NonStandard, "ConfirmationSubId", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.DefaultValueFromTemplate, "PopOverControls", true)]

    [VariableDef("GridColumns", VariableVisibilityType_Enum.DefaultValueFromTemplate, "GridColumns", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.DefaultValueFromTemplate, "GridConfiguration", true)]
    public class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview,
IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm

    {
	}
}
