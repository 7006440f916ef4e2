/*
 * Declares the WebForm designer node entirely through attributes; its class body adds no members.
 * One attribute registers the node type with its icon and the property it draws its caption from.
 * Every other attribute pairs a key with a target name, a kind and a visibility, and each entry
 * falls into one of three groups: named controls, methods, or variables. The methods cover page
 * events, pop-over calls and confirm actions, and the variables cover grids, filters, wizards,
 * activity logs and pop-overs. The class derives from BaseDesignerRootNode and lists many
 * generator and processor interfaces, so the set of generators it takes part in is fixed by that
 * interface list.
 */
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The NodeDefinition marks the node as "WebForm", hides its internal name and takes its
	// caption from the Title property, with the icon given by a resource string plus
	// typeof(Icons). In the entries that follow, the key often differs from the target string:
	// ButtonConfirmYes maps to I_ButtonConfirmYes, ContextualHelpControlsList maps to
	// ControlsList, and SelectedByDefault maps to GridColumnSelectedByDefault. Targets are literal
	// text in several shapes: quoted ('U_StartPage'), dotted (PopOver_UC.ClearComponent) or
	// templated (K2BFilterValuesSDT_{InternalName}). ActivityLogProperty and ActivityLogProperties
	// use the one-argument VariableDef form, and the last boolean differs between entries, for
	// example false for StartPage but true for UserWizardConfirm.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	[ControlDef("ContextHelpUserControl", ControlType_Enum.NamedControl, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.NamedControl, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.NamedControl, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.NotImplemented, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.NamedControl, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.NamedControl, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.NamedControl, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.NamedControl, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.NamedControl, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.NamedControl, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.NotImplemented, MethodVisibilityType_Enum.Internal, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.NotImplemented, MethodVisibilityType_Enum.Internal, "Refresh", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.NotImplemented, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.NotImplemented, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.NotImplemented, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.NotImplemented, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[ControlDef("PopOverSection", ControlType_Enum.NamedControl, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]

	[ControlDef("PopOverUserControlName", ControlType_Enum.NamedControl, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.NamedControl, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]

	[VariableDef("Message", VariableVisibilityType_Enum.Friend, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Friend, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Friend, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
    [VariableDef("GridStateFilterValue",  VariableVisibilityType_Enum.Friend,  "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Friend, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Friend, "TrnContextAtt", false)]
	[VariableDef("GridStateKey",  VariableVisibilityType_Enum.Friend,  "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Friend, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Friend, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Friend, "LineSeparatorControlsListItem", true)]

	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Friend, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Friend, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Friend, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Friend, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Friend, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Friend, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Friend, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Friend, "ColumnTitle", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Friend, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Friend, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Friend, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Friend, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Friend, "GridColumn", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Friend, "ServerNowVariable", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Friend, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Friend, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Friend, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Friend, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Friend, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Friend, "PopOverControlsItem", true)]

	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex",VariableVisibilityType_Enum.Friend, "WizardItemIndex", true)]
	[VariableDef("ActivityLogProperties")]
	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
	}
}
