/*
 * Declares the WebForm designer node, a root node type built on BaseDesignerRootNode. The
 * NodeDefinition attribute registers it under the name WebForm, gives it an icon from the LanviRa
 * icons resource, takes its caption from the Title property and hides its internal name. The
 * ControlDef, VariableDef and MethodDef attributes list the default controls, variables and
 * methods the node carries. Each entry pairs a designer name with a visibility rule and the name
 * used in the generated form. The interface list commits the class to generating variables,
 * methods, rules, dynamic variables, pop-overs and the web form itself, and to supplying commands,
 * default values, property visibility, preview and HTML form processing. This partial declaration
 * adds no members of its own.
 */
using System.Xml.Schema;
using Jalnora.Common.Diagnostics;
using System.Runtime.CompilerServices;
using Jalnora.Core.InteropServices;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.FormControls;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.CurrentView;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Designer names and generated names differ in places: ContextualHelpControlsList becomes
	// ControlsList, SelectedByDefault becomes GridColumnSelectedByDefault, and StepCompleted
	// becomes WizardStepCompleted. Three filter variables carry an {InternalName} placeholder in
	// their generated name. ActivityLogProperty and ActivityLogProperties give only a name. Every
	// Initialize_Abstract method is Visible, while the Initialize_Concrete ones are ReadOnly or
	// follow tab menu rules. The PopOverActivateComponent and PopOverClearComponent methods target
	// PopOver_UC, the same name declared for the PopOverUserControlName control. Likewise,
	// ConfirmYes and ConfirmNo pair with the ButtonConfirmYes and ButtonConfirmNo controls.
	[ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(global::LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	[ControlDef("PopOverSection", ControlType_Enum.FormDefaultControl, ControlVisibilityType_Enum.ApplyTabMenuRules, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.FormDefaultControl, ControlVisibilityType_Enum.ApplyTabMenuRules, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.FormDefaultControl, ControlVisibilityType_Enum.ApplyTabMenuRules, "PopOver_UC", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.ReadOnly, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.ReadOnly, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.ReadOnly, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.ApplyTabMenuRules, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.ApplyTabMenuRules, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.ReadOnly, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.ReadOnly, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.ApplyTabMenuRules, "GridState", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.ReadOnly, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.ReadOnly, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.ReadOnly, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.ReadOnly, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.ApplyTabMenuRules, "ConfirmationSubId", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.ApplyTabMenuRules, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.ApplyTabMenuRules, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.ApplyTabMenuRules, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.ReadOnly, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.ReadOnly, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.ReadOnly, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.ApplyTabMenuRules, "ControlsList", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.ReadOnly, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.ReadOnly, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.ReadOnly, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.ReadOnly, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.ReadOnly, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.ReadOnly, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.ReadOnly, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.ReadOnly, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.ReadOnly, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.ReadOnly, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.ReadOnly, "GridColumn", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.ReadOnly, "ServerNowVariable", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.ReadOnly, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.ReadOnly, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.ReadOnly, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.ReadOnly, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.ReadOnly, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.ReadOnly, "PopOverControlsItem", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.ReadOnly, "WizardItemIndex", true)]
	[VariableDef("ActivityLogProperties")]
	[MethodDef("StartPage", MethodType_Enum.Initialize_Abstract, MethodVisibilityType_Enum.Visible, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Initialize_Abstract, MethodVisibilityType_Enum.Visible, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Initialize_Abstract, MethodVisibilityType_Enum.Visible, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Initialize_Concrete, MethodVisibilityType_Enum.ReadOnly, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Initialize_Concrete, MethodVisibilityType_Enum.ReadOnly, "Refresh", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Initialize_Abstract, MethodVisibilityType_Enum.Visible, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Initialize_Concrete, MethodVisibilityType_Enum.ReadOnly, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Initialize_Concrete, MethodVisibilityType_Enum.ApplyTabMenuRules, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Initialize_Concrete, MethodVisibilityType_Enum.ApplyTabMenuRules, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Initialize_Concrete, MethodVisibilityType_Enum.ApplyTabMenuRules, "'ConfirmYes'", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Initialize_Concrete, MethodVisibilityType_Enum.ReadOnly, "PopOver_UC.ClearComponent", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.FormDefaultControl, ControlVisibilityType_Enum.ApplyTabMenuRules, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.FormDefaultControl, ControlVisibilityType_Enum.ApplyTabMenuRules, "I_ButtonConfirmNo", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.FormDefaultControl, ControlVisibilityType_Enum.ApplyTabMenuRules, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.FormDefaultControl, ControlVisibilityType_Enum.ApplyTabMenuRules, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.FormDefaultControl, ControlVisibilityType_Enum.ApplyTabMenuRules, "ContextHelpUserControl", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.FormDefaultControl, ControlVisibilityType_Enum.ApplyTabMenuRules, "TableConditionalConfirm", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.FormDefaultControl, ControlVisibilityType_Enum.ApplyTabMenuRules, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.FormDefaultControl, ControlVisibilityType_Enum.ApplyTabMenuRules, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.FormDefaultControl, ControlVisibilityType_Enum.ApplyTabMenuRules, "Section_CondConf_Dialog", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
	IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, 
	IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{

	}
}
