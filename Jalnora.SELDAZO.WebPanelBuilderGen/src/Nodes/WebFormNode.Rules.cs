/*
 * Declares, through attributes on WebFormNode, the events, class methods, controls and variables
 * that this root node contributes to the generated web panel, and registers the node as "WebForm"
 * with its icon and with Title as its caption property. The class itself has no members here. It
 * ties the node to its base class BaseDesignerRootNode and to the generator, command, preview and
 * pop-over interfaces that other parts of the class implement. The attribute keys are the names
 * the node's code uses for these items; LineSeparatorControlsList, for example, appears both as a
 * VariableDef key and as the member whose Get() names the variable in the line separator start
 * code.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Generator = Jalnora.SELDAZO.ObjectDesigner.Generator;
using Interop = Jalnora.SELDAZO.ObjectDesigner.Interop;
using Commands = Jalnora.SELDAZO.ObjectDesigner.Commands;
using PopOver = Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // In each MethodDef, ControlDef and VariableDef, the first argument is the key and the quoted
    // string is the generated name. These may differ: the key ContextualHelpControlsList maps to
    // "ControlsList", and ButtonConfirmYes maps to "I_ButtonConfirmYes". Event names such as
    // "'U_StartPage'" keep their single quotes inside the string. Three variable names contain the
    // literal {InternalName} token. ActivityLogProperty and ActivityLogProperties are declared
    // with their key alone.
    [MethodDef("StartPage", Generator.MethodType_Enum.Event, Generator.MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", Generator.MethodType_Enum.Event, Generator.MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", Generator.MethodType_Enum.Event, Generator.MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [ControlDef("PopOverUserControlName", Generator.ControlType_Enum.Bitmap, Generator.ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
    [MethodDef("Start", Generator.MethodType_Enum.Class, Generator.MethodVisibilityType_Enum.Private, "Start", false)]
    [MethodDef("Refresh", Generator.MethodType_Enum.Class, Generator.MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("UserWizardConfirm", Generator.MethodType_Enum.Event, Generator.MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverClearComponent", Generator.MethodType_Enum.Class, Generator.MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [ControlDef("ContextHelpUserControl", Generator.ControlType_Enum.Bitmap, Generator.ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
    [MethodDef("PopOverActivateComponent", Generator.MethodType_Enum.Class, Generator.MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("GlobalWizardConfirm", Generator.MethodType_Enum.Class, Generator.MethodVisibilityType_Enum.Standard, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmNo", Generator.MethodType_Enum.Class, Generator.MethodVisibilityType_Enum.Standard, "'ConfirmNo'", true)]
    [ControlDef("ButtonConfirmYes", Generator.ControlType_Enum.Bitmap, Generator.ControlVisibilityType_Enum.Visible, "I_ButtonConfirmYes", true)]
    [MethodDef("ConfirmYes", Generator.MethodType_Enum.Class, Generator.MethodVisibilityType_Enum.Standard, "'ConfirmYes'", true)]
    [ControlDef("LineSeparatorUserControl", Generator.ControlType_Enum.Bitmap, Generator.ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
    [ControlDef("TableConditionalConfirm", Generator.ControlType_Enum.Bitmap, Generator.ControlVisibilityType_Enum.Visible, "TableConditionalConfirm", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", Generator.ControlType_Enum.Bitmap, Generator.ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("Section_CondConf_Dialog", Generator.ControlType_Enum.Bitmap, Generator.ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", Generator.ControlType_Enum.Bitmap, Generator.ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmNo", Generator.ControlType_Enum.Bitmap, Generator.ControlVisibilityType_Enum.Visible, "I_ButtonConfirmNo", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", Generator.ControlType_Enum.Bitmap, Generator.ControlVisibilityType_Enum.Visible, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("PopOverSection", Generator.ControlType_Enum.Bitmap, Generator.ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
    [Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("PopOverWebComponent", Generator.ControlType_Enum.Bitmap, Generator.ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
    [VariableDef("Message", Generator.VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("TrnContext", Generator.VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("Window", Generator.VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", Generator.VariableVisibilityType_Enum.Standard, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", Generator.VariableVisibilityType_Enum.Standard, "InCollection", true)]
    [VariableDef("GridStateFilterValue", Generator.VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", Generator.VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("GridState", Generator.VariableVisibilityType_Enum.Standard, "GridState", true)]
    [VariableDef("TrnContextAtt", Generator.VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", Generator.VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("HttpRequest", Generator.VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", Generator.VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", Generator.VariableVisibilityType_Enum.Standard, "ConfirmationSubId", true)]
    [VariableDef("ActivityListItem", Generator.VariableVisibilityType_Enum.Standard, "ActivityListItem", true)]
    [VariableDef("ActivityList", Generator.VariableVisibilityType_Enum.Standard, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", Generator.VariableVisibilityType_Enum.Standard, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", Generator.VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", Generator.VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", Generator.VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", Generator.VariableVisibilityType_Enum.Standard, "ControlsList", true)]
    [VariableDef("CurrentColumn", Generator.VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("AttributeName", Generator.VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("GridColumns", Generator.VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", Generator.VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", Generator.VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("ColumnTitle", Generator.VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", Generator.VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", Generator.VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", Generator.VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", Generator.VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", Generator.VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("ServerNowVariable", Generator.VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("WizardItemInCollection", Generator.VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", Generator.VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardData", Generator.VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("StepCompleted", Generator.VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", Generator.VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", Generator.VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", Generator.VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("ActivityLogProperties")]
	public partial class WebFormNode : BaseDesignerRootNode, Interop.IVariablesGenerator, Interop.IMethodsGenerator, Interop.IWebFormGenerator, Interop.IRulesGenerator, Commands.IGetCommands, Interop.INodeGetDefaultValue, Interop.IAbstractWebFormGenerator, Interop.ISelectWebFormGenerator, Interop.INodeIsVisibleProperty, Interop.ILanviRaPreview, IHTMLFormProcessor, Interop.IDynamicVariablesGenerator, PopOver.IPopOverGenerator
	{
    }
}
